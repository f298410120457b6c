/*
 * Holds the parsed hot, new and all lists, plus a flag marking network-loaded data.
 */
using System.Collections.Generic;

public class ThemeBeanResult
{
    public List<ThemeBean> hotList;
    public List<ThemeBean> newList;
    public List<ThemeBean> allList;
    public bool hasLoadNetData = false;
}
