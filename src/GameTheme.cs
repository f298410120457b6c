/// <summary>
/// The pack in use for each theme type, kept in Prefs under "theme_config_&lt;Type&gt;". Until one is
/// chosen, the first built-in pack of the type is used.
/// </summary>
public class GameTheme
{
    private const string PREF_KEY_PREFIX = "theme_config_";

    private static GameTheme mInstance;

    public static GameTheme instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GameTheme();
            }
            return mInstance;
        }
    }

    public void ChangeConfig(ThemeConfigType type, string id)
    {
        Prefs.Instance.SetString(PREF_KEY_PREFIX + type, id);
        Prefs.Instance.Save();
    }

    public string GetConfig(ThemeConfigType type)
    {
        string id = Prefs.Instance.GetString(PREF_KEY_PREFIX + type);
        if (string.IsNullOrEmpty(id))
        {
            string[] localArray = ThemeLocalConfigReader.GetLocalResourceArray(type);
            id = localArray.Length > 0 ? localArray[0] : string.Empty;
        }
        return id;
    }
}
