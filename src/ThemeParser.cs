using System;

/// <summary>
/// Builds a bean from a pack id. The id range gives the type; packs listed by
/// ThemeLocalConfigReader are built in, all others come from the network.
/// </summary>
public class ThemeParser
{
    public static ThemeBean GetBean(string id)
    {
        ThemeBean bean = new ThemeBean();
        int.TryParse(id, out bean.id);
        bean.type = GetType(bean.id);
        string[] localArray = ThemeLocalConfigReader.GetLocalResourceArray(bean.type);
        if (Array.IndexOf(localArray, bean.id + string.Empty) >= 0)
        {
            bean.bundleType = ThemeBean.BUNDLE_TYPE_APK;
        }
        else
        {
            bean.bundleType = ThemeBean.BUNDLE_TYPE_NET;
        }
        return bean;
    }

    private static ThemeConfigType GetType(int id)
    {
        switch (id / 1000000)
        {
            case 1:
                return ThemeConfigType.Backdrop;
            case 2:
                return ThemeConfigType.CardFace;
            case 3:
                return ThemeConfigType.CardBack;
            case 4:
                return ThemeConfigType.MainTheme;
            default:
                return ThemeConfigType.Undefined;
        }
    }
}
