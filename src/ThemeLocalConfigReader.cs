/*
 * Returns the built-in pack ids of one type. The Resources config is parsed on the first call and
 * cached for later ones.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The built-in pack ids, read once from Resources/Themes/local_packs (one array per type name).
/// </summary>
public class ThemeLocalConfigReader
{
    private const string CONFIG_PATH = "Themes/local_packs";

    private static JSONNode sConfig;

    public static string[] GetLocalResourceArray(ThemeConfigType type)
    {
        if (sConfig == null)
        {
            sConfig = JSON.Parse(Resources.Load<TextAsset>(CONFIG_PATH).text);
        }
        // The key is the enum name, such as "CardBack". A type missing from the config gives an
        // empty array, and GameTheme then falls back to string.Empty.
        JSONNode ids = sConfig[type.ToString()];
        if (ids == null)
        {
            return new string[0];
        }
        JSONArray idArray = ids.AsArray;
        string[] result = new string[idArray.Count];
        for (int i = 0; i < result.Length; i++)
        {
            // Each element becomes a string through SimpleJSON's implicit conversion.
            result[i] = idArray[i];
        }
        return result;
    }
}
