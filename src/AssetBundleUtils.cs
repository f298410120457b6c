/*
 * Lists the downloaded theme packs by the names of their bundle files, and loads each bundle file
 * at most once per path. Loaded bundles stay in a static dictionary keyed by file path, so later
 * calls for the same path return the same bundle without reading the file again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Lists the downloaded packs and loads bundles once, keeping them loaded for reuse
/// (built-in bundles must not be unloaded).
/// </summary>
public class AssetBundleUtils
{
    private static Dictionary<string, AssetBundle> sBundles = new Dictionary<string, AssetBundle>();

    public static JSONArray GetDownloadedAssetArr()
    {
        JSONArray ids = new JSONArray();
        string dir = ThemePathUtils.GetDownloadPath();
        if (Directory.Exists(dir))
        {
            string[] files = Directory.GetFiles(dir, "*.bundle");
            // The ordinal sort makes the id order independent of the file system's listing order
            // and of the current culture.
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                // Only the file name without ".bundle" becomes the id, so "x/abc.bundle" is listed
                // as "abc".
                ids.Add(Path.GetFileNameWithoutExtension(file));
            }
        }
        return ids;
    }

    public static AssetBundle LoadFromLocalFile(string path)
    {
        AssetBundle bundle;
        // A cached entry that now compares equal to null (a destroyed Unity object) is loaded
        // again. A failed load is not cached, so the next call tries the file again.
        if (!sBundles.TryGetValue(path, out bundle) || bundle == null)
        {
            bundle = AssetBundle.LoadFromFile(path);
            if (bundle != null)
            {
                sBundles[path] = bundle;
            }
        }
        return bundle;
    }
}
