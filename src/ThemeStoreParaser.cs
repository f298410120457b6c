/*
 * Turns a theme store JSON reply into a ThemeBeanResult. GetThemeBeanResult reads the all, hot and
 * new modules and hands each contents array to GetBeanList. GetBeanList maps every entry to a
 * ThemeBean by its numeric id and fills the download, thumbnail and price fields for network
 * bundles. Entries that fail the id or pay-type checks are dropped.
 */
using System.Collections.Generic;
using SimpleJSON;

public class ThemeStoreParaser
{
    public const string KEY_MODULE_HOT = "list_hot";
    public const string KEY_MODULE_NEW = "list_new";
    public const string KEY_MODULE_ALL = "list_all";
    public const string KEY_MODULE_VERSION = "version";

    public const string KEY_LIST_CONTENTS = "contents";
    public const string KEY_CONTENT_INFO = "contentInfo";

    public const string KEY_NAME = "name";
    public const string KEY_ID = "pkgname";
    public const string KEY_THUMB = "preview";
    public const string KEY_URL = "downurl";
    public const string KEY_VER_NAME = "versionname";
    public const string KEY_VER_CODE = "versioncode";

    public const string KEY_PRICE = "price";
    public const string KEY_PAY_TYPE = "paytype";

    /// <summary>
    /// Stripped from the pkgname to leave the numeric id.
    /// </summary>
    private const string ID_PREFIX = "com.solitaire.";

    public const int PAY_TYPE_COIN = 3;
    public const int PAY_TYPE_WIN = 4;



    public static ThemeBeanResult GetThemeBeanResult(string jsonStr)
    {
        UnityEngine.Debug.Log("[ThemeStoreParaser] -> GetThemeBeanResult str = " + jsonStr);
        ThemeBeanResult listResult = new ThemeBeanResult();

        JSONClass rootJson = SimpleJSON.JSON.Parse(jsonStr).AsObject;

        // A missing module leaves its list null.
        if (rootJson[ThemeStoreParaser.KEY_MODULE_ALL] != null)
        {
            listResult.allList = ThemeStoreParaser.GetBeanList(rootJson[ThemeStoreParaser.KEY_MODULE_ALL][ThemeStoreParaser.KEY_LIST_CONTENTS].AsArray);
        }

        if (rootJson[ThemeStoreParaser.KEY_MODULE_HOT] != null)
            listResult.hotList = ThemeStoreParaser.GetBeanList(rootJson[ThemeStoreParaser.KEY_MODULE_HOT][ThemeStoreParaser.KEY_LIST_CONTENTS].AsArray);

        if (rootJson[ThemeStoreParaser.KEY_MODULE_NEW] != null)
            listResult.newList = ThemeStoreParaser.GetBeanList(rootJson[ThemeStoreParaser.KEY_MODULE_NEW][ThemeStoreParaser.KEY_LIST_CONTENTS].AsArray);

        return listResult;
    }

    public static List<ThemeBean> GetBeanList(JSONArray listJson)
    {
        List<ThemeBean> list = new List<ThemeBean>();

        for (int i = 0; i < listJson.Count; i++)
        {
            JSONClass itemRoot = listJson[i][ThemeStoreParaser.KEY_CONTENT_INFO].AsObject;

            //id 解码
            string pkgName = (string)itemRoot[ThemeStoreParaser.KEY_ID] ?? string.Empty;
            pkgName = pkgName.Replace(ThemeStoreParaser.ID_PREFIX, string.Empty);
            int id = -1;
            int.TryParse(pkgName, out id);
            if (id <= 0)
            {
                continue;
            }

            ThemeBean bean = ThemeParser.GetBean(id + string.Empty);
            // Repeats of the same bean within one list are dropped.
            if (list.Contains(bean))
            {
                continue;
            }
            // Only network bundles take URLs and a price from the JSON; other beans are added as
            // ThemeParser built them.
            if (bean.bundleType == ThemeBean.BUNDLE_TYPE_NET)
            {
                bean.downUrl = itemRoot[ThemeStoreParaser.KEY_URL];
                bean.thumbUrl = itemRoot[ThemeStoreParaser.KEY_THUMB];
                int payType = itemRoot[ThemeStoreParaser.KEY_PAY_TYPE].AsInt;
                // An entry with any pay type other than coin is not added.
                if (payType != ThemeStoreParaser.PAY_TYPE_COIN)
                {
                    continue;
                }

                int price = itemRoot[ThemeStoreParaser.KEY_PRICE].AsInt;
                if (payType == ThemeStoreParaser.PAY_TYPE_COIN)
                {
                    bean.price = price;
                }
                else if (payType == ThemeStoreParaser.PAY_TYPE_WIN)
                {
                    bean.winCount = price;
                }

                if (bean.id > 0)
                {
                    // tab mirrors the id. It is later passed to stat uploads such as BACKDROP_USE.
                    bean.tab = bean.id;
                }
            }

            list.Add(bean);
        }
        return list;
    }
}
