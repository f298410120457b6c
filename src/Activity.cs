/*
 * Loads the "activity" remote config, makes sure its single asset bundle is on disk with the
 * expected MD5, and then serves prefabs, prechecks and values from that config. Init subscribes to
 * RemoteConfigHelper and requests the config. OnConfigLoaded parses it and starts a file check,
 * OnAssetsChecked and OnAssetsDownloadFinish download again while any file is reported incomplete,
 * and SetConfigReady then raises onReadyEvent. All state is static, so the accessor methods only
 * work once the config has been parsed and the bundle written.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class Activity
{

    public const string CONFIG_NAME = "activity";

    /// <summary>
    /// Stays null until the first config arrives, so the Precheck, Load and chestOnWinCoinTimes
    /// members must not run before then.
    /// </summary>
    private static JSONNode configJson = null;
    /// <summary>
    /// Parallel arrays: entry i of fileNames, urls and md5 describes the same file, and
    /// OnConfigLoaded gives each exactly one entry.
    /// </summary>
    private static string[] fileNames;
    private static string[] urls;
    private static string[] md5;
    public static DateTime validSince { get; private set; }
    public static DateTime validUntil { get; private set; }

    public static bool isInValidTime
    {
        get
        {
            DateTime now = DateTime.Now;
            // Inclusive at both ends, compared in local time: true when validSince <= now <=
            // validUntil.
            return now.CompareTo(validSince) >= 0 && now.CompareTo(validUntil) <= 0;
        }
    }

    public delegate void OnReady();
    public static event OnReady onReadyEvent;

    /// <summary>
    /// Set once and never cleared, even if a later config load starts another check.
    /// </summary>
    private static bool _isReady = false;
    public static bool isReady
    {
        get
        {
            return _isReady;
        }
    }

    public static void Init()
    {
        RemoteConfigHelper.Instance.configLoadedEvent += OnConfigLoaded;
        RemoteConfigHelper.Instance.GetConfigOnlineOrFromCacheAsync(CONFIG_NAME);
    }

    private static void OnConfigLoaded(string configName, string configContent)
    {
        Debug.Log("OnConfigLoaded: " + configName);
        // If parsing yields null, nothing else happens and isReady stays false.
        configJson = JSON.Parse(configContent);
        if (configJson != null) {
            JSONClass assetInfo = configJson["asset_bundle"].AsObject;
            fileNames = new[] { (string)assetInfo["file_name"] };
            urls = new[] { (string)assetInfo["url"] };
            md5 = new[] { (string)assetInfo["md5"] };
            // DateTime.Parse throws FormatException on unparsable text, which stops the chain
            // before the file check.
            validSince = DateTime.Parse(configJson["valid_since"]);
            validUntil = DateTime.Parse(configJson["valid_until"]);
            // The check runs on a worker thread and reports back on the main thread with the
            // indexes of files that are missing or whose MD5 differs.
            RemoteConfigHelper.Instance.CheckFilesAsync(configName, fileNames, md5, OnAssetsChecked);
        }
    }

    private static void OnAssetsChecked(int[] incompletes)
    {
        Debug.Log("OnAssetsChecked imcompletes count = " + incompletes.Length);
        if (incompletes.Length > 0) {
            // Any incomplete index triggers a download of the whole list.
            RemoteConfigHelper.Instance.DownloadFilesAsync(CONFIG_NAME, fileNames, urls, OnAssetsDownloadFinish);
        } else {
            SetConfigReady();
        }
    }

    private static void OnAssetsDownloadFinish(int[] incompletes)
    {
        if (incompletes.Length > 0) {
            // Downloads repeat, with this method as the callback again, until a pass reports no
            // failed indexes.
            RemoteConfigHelper.Instance.DownloadFilesAsync(CONFIG_NAME, fileNames, urls, OnAssetsDownloadFinish);
        } else {
            SetConfigReady();
        }
    }

    private static void SetConfigReady()
    {
        _isReady = true;
        // A C# event with no subscribers is null, hence the check.
        if (onReadyEvent != null) {
            onReadyEvent();
        }
        Debug.Log("SetConfigReady");
    }

    public static bool PrecheckGameMenu()
    {
        return Prechecker.RunCheck(configJson["game_menu"].AsObject["precheck"].AsObject);
    }

    public static bool PrecheckChestOnWin()
    {
        return Prechecker.RunCheck(configJson["video_chest_on_win"].AsObject["precheck"].AsObject);
    }

    public static GameObject LoadGameMenuAsset()
    {
        return LoadGameObject(configJson["game_menu"].AsObject["prefab_name"]);
    }

    public static GameObject LoadSummaryAsset()
    {
        return LoadGameObject(configJson["summary"].AsObject["prefab_name"]);
    }

    public static GameObject LoadChestOnWinAsset()
    {
        return LoadGameObject(configJson["video_chest_on_win"].AsObject["prefab_name"]);
    }

    /// <summary>
    /// Reopens the bundle from the first file's persistent path on each call, then unloads it with
    /// false so the returned prefab stays usable.
    /// </summary>
    public static GameObject LoadGameObject(string assetName)
    {
        AssetBundle assets = AssetBundle.LoadFromFile(RemoteConfigHelper.GetFilesPersistentPath(CONFIG_NAME, fileNames[0]));
        GameObject gameObject = assets.LoadAsset<GameObject>(assetName);
        assets.Unload(false);
        return gameObject;
    }

    public static float chestOnWinCoinTimes
    {
        get
        {
            return configJson["video_chest_on_win"].AsObject["coin_times"].AsFloat;
        }
    }
}
