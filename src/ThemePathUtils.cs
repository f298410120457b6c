using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Where pack bundles live: built-in ones next to the game under Resources/Themes, downloaded ones
/// under the persistent data folder. Asset names inside a bundle start with "Themes/&lt;id&gt;".
/// </summary>
public class ThemePathUtils
{
    private const string DIR_NAME = "Themes";
    private const string BUNDLE_EXTENSION = ".bundle";

    public static string GetBundlePath(string id)
    {
        if (ThemeParser.GetBean(id).bundleType == ThemeBean.BUNDLE_TYPE_APK)
        {
            return Path.Combine(AppContext.BaseDirectory, "Resources", DIR_NAME, id + BUNDLE_EXTENSION);
        }
        return Path.Combine(GetDownloadPath(), id + BUNDLE_EXTENSION);
    }

    public static string GetDownloadPath()
    {
        return Path.Combine(Application.persistentDataPath, DIR_NAME);
    }

    public static string GetAssetParentPath(string id)
    {
        return DIR_NAME + "/" + id;
    }
}
