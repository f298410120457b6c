/*
 * Fetches named JSON configs either online or from a cache under the persistent data folder, and
 * checks and downloads the files a config lists. Instance creates the singleton on first access;
 * its Awake resolves the storage path, creates the RemoteConfigs folder and calls Activity.Init.
 * Disk reads and writes and MD5 hashing run on ThreadPool threads, and MainThreadHandler passes
 * their results back to the main thread before callbacks or configLoadedEvent fire. A config is
 * cached at RemoteConfigs/<name>/<name>, and its files sit beside it in RemoteConfigs/<name>/.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;

public class RemoteConfigHelper : MonoBehaviour
{

    public const string DIR_NAME = "RemoteConfigs";

    public delegate void OnConfigLoaded(string configName, string configContent);
    public event OnConfigLoaded configLoadedEvent;

    private static RemoteConfigHelper sInstance;

    public static RemoteConfigHelper Instance
    {
        get
        {
            if (sInstance == null) {
                GameObject gameObject = new GameObject("RemoteConfigHelper");
                // AddComponent runs Awake at once, and Awake assigns sInstance, so the getter
                // returns the new component.
                gameObject.AddComponent<RemoteConfigHelper>();
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Written once in Awake and read from worker threads through the path helpers.
    /// </summary>
    private static volatile string persistentDataPath = null;

    void Awake()
    {
        if (sInstance == null) {
            sInstance = this;
            DontDestroyOnLoad(this);
            if (persistentDataPath == null) {
                // On Android the path comes from the Java activity's getFilesDir through JNI;
                // elsewhere it is Unity's persistentDataPath.
                if (Application.platform == RuntimePlatform.Android) {
                    var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    var currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
                    persistentDataPath = currentActivity.Call<AndroidJavaObject>("getFilesDir").Call<string>("getPath");
                } else {
                    persistentDataPath = Application.persistentDataPath;
                }
            }
            string path = System.IO.Path.Combine(persistentDataPath, DIR_NAME);
            if (!System.IO.Directory.Exists(path)) {
                System.IO.Directory.CreateDirectory(path);
                Debug.Log("create dir");
            }

            // init
            Activity.Init();
        } else {
            // A second instance removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    IEnumerator GetConfigOnlineDebug(string name)
    {
        WWW www = new WWW("http://203.0.113.10/" + name + ".json");

        yield return www;

        // On success the result is fed into the same handler, in the "<name>,<content>" format.
        if (string.IsNullOrEmpty(www.error)) {
            OnConfigRetrieveSuccess(name + "," + www.text);
        }
    }

    void GetConfigOnlineInWorker(string name)
    {
        Debug.Log("GetConfigOnline:" + name);

        // The JNI request is queued to run on the main thread, so this method returns before it is
        // issued.
        MainThreadHandler.Instance.Enqueue(() => {
            Debug.Log("Get config = " + name);
            AndroidJavaClass unityPlayerActivityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var activityObject = unityPlayerActivityClass.GetStatic<AndroidJavaObject>("currentActivity");
            var managerClass = new AndroidJavaClass("com.tellera.card.remote_configs.RemoteConfigManager");
            managerClass.CallStatic("getConfiguration", activityObject, name);
        });
    }

    void OnConfigRetrieveSuccess(string config)
    {
        Debug.Log("OnConfigRetrieveSuccess:\n" + config);
        if (config != null) {
            // Text before the first comma is the name and everything after, commas included, is
            // the content; e.g. "activity,{\"a\":1}" gives "activity" and {"a":1}. Without a
            // comma, IndexOf returns -1 and Substring throws.
            int commaIndex = config.IndexOf(',');
            string configName = config.Substring(0, commaIndex);
            string configContent = config.Substring(commaIndex + 1);
            string filePath = GetFilesPersistentPath(configName, configName);
            // A plain file sitting at the config's directory path is deleted before the directory
            // is created.
            if (File.Exists(GetConfigPersistentPath(configName))) {
                File.Delete(GetConfigPersistentPath(configName));
            }
            if (!Directory.Exists(GetConfigPersistentPath(configName))) {
                Directory.CreateDirectory(GetConfigPersistentPath(configName));
            }

            // The cache write happens on a worker, so configLoadedEvent can fire before the file
            // is on disk.
            ThreadPool.QueueUserWorkItem(delegate {
                File.WriteAllText(filePath, configContent);
            });

            OnConfigLoadedImpl(configName, configContent);
        }
    }

    void OnConfigLoadedImpl(string configName, string configContent)
    {
        Debug.Log("OnConfigLoadedImpl: " + configName);
        if (configLoadedEvent != null) {
            configLoadedEvent(configName, configContent);
        }
    }

    void GetConfigOnlineOrFromCacheInWorker(object state)
    {
        string configName = (string)state;
        Debug.Log("GetConfigOnlineOrFromCache: " + configName);
        string filePath = GetFilesPersistentPath(configName, configName);
        if (File.Exists(filePath)) {
            Debug.Log("File exists: " + filePath);
            DateTime time = File.GetLastWriteTime(filePath);
            // The cache is used only if written less than 6 hours ago; e.g. at 5.5 h it is read
            // locally, and at 6 h or more it is fetched again.
            if (DateTime.Now.Subtract(time).TotalHours < 6) {
                Debug.Log("File NOT older than 6h: " + filePath);
                string configContent = File.ReadAllText(filePath);
                // The file is read on the worker, but event handlers run on the main thread.
                MainThreadHandler.Instance.Enqueue(() => OnConfigLoadedImpl(configName, configContent));
            } else {
                Debug.Log("File older than 6h: " + filePath);
                GetConfigOnlineInWorker(configName);
            }
        } else {
            Debug.Log("File NOT exists: " + filePath);
            GetConfigOnlineInWorker(configName);
        }
    }

    static string GetConfigPersistentPath(string configName)
    {
        // CombineWithin throws ArgumentException for a name that resolves outside the folder, e.g.
        // "../x".
        return CombineWithin(System.IO.Path.Combine(RemoteConfigHelper.persistentDataPath, DIR_NAME), configName);
    }

    public static string GetFilesPersistentPath(string configName, string fileName)
    {
        return CombineWithin(GetConfigPersistentPath(configName), fileName);
    }

    private static string CombineWithin(string baseDir, string name)
    {
        string combined = System.IO.Path.Combine(baseDir, name);
        // The base is reduced to a full path with no trailing separator, and exactly one separator
        // is appended for the check. That way a sibling such as "RemoteConfigsX" is not taken as
        // inside, and a name resolving to the base itself, like ".", is rejected.
        string basePath = System.IO.Path.GetFullPath(baseDir).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
        string fullPath = System.IO.Path.GetFullPath(combined);
        if (!fullPath.StartsWith(basePath + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal)) {
            throw new ArgumentException("Path is outside of " + baseDir + ": " + name);
        }
        return combined;
    }

    public static string GetFileMD5(string filePath)
    {
        MD5 fileMd5 = new MD5CryptoServiceProvider();
        FileStream file = new FileStream(filePath, FileMode.Open);
        // FileMode.Open throws for a missing file, so callers check existence first.
        byte[] retVal = fileMd5.ComputeHash(file);
        file.Dispose();
        StringBuilder sb = new StringBuilder();
        // Each byte becomes two lowercase hex digits, 32 characters in all; the comparison in
        // CheckFilesAsync is case-sensitive, so config md5 values must be lowercase.
        for (int i = 0; i < retVal.Length; i++) {
            sb.Append(retVal[i].ToString("x2"));
        }
        return sb.ToString();
    }

    public void GetConfigOnlineOrFromCacheAsync(string configName)
    {
        ThreadPool.QueueUserWorkItem(GetConfigOnlineOrFromCacheInWorker, configName);
    }

    public void CheckFilesAsync(string configName, string[] fileNames, string[] md5, System.Action<int[]> onFinish)
    {
        Debug.Log("CheckFilesAsync: " + configName);
        ThreadPool.QueueUserWorkItem((object state) => {
            var rets = new System.Collections.Generic.List<int>();
            for (int i = 0; i < fileNames.Length; i++) {
                string filePath = GetFilesPersistentPath(configName, fileNames[i]);
                bool exists = File.Exists(filePath);
                // A missing file keeps the empty value and is marked incomplete by the exists
                // test.
                string realMd5 = string.Empty;
                if (exists) {
                    realMd5 = GetFileMD5(filePath);
                }
                Debug.Log("filePath = " + filePath + "\nexists = " + exists + "\nrealMd5 = " + realMd5 + "\nmd5 = " + md5[i]);

                // Results are indexes into fileNames, not names; an empty array means every file
                // is present and matches.
                if (!exists || realMd5 != md5[i]) {
                    rets.Add(i);
                }
            }
            Debug.Log("CheckFilesAsync Done");
            var filesArray = rets.ToArray();
            MainThreadHandler.Instance.Enqueue(() => onFinish(filesArray));
        });
    }

    public void DownloadFilesAsync(string configName, string[] fileNames, string[] urls, System.Action<int[]> onFinish)
    {
        Debug.Log("DownloadFilesAsync:" + configName);
        StartCoroutine(DownloadFilesImpl(configName, fileNames, urls, onFinish));
    }

    IEnumerator DownloadFilesImpl(string configName, string[] fileNames, string[] urls, System.Action<int[]> onFinish)
    {
        // counter counts finished files. Failures add to it at once, successes add to it after
        // their write, and both run on the main thread. onFinish fires when the count reaches the
        // number of files.
        int counter = 0;
        var rets = new System.Collections.Generic.List<int>();
        // Downloads run one after another, since each yield waits for its request, while each
        // finished file's write runs alongside later downloads.
        for (int i = 0; i < urls.Length; i++) {
            WWW www = new WWW(urls[i]);
            Debug.Log("start Download file:" + urls[i]);
            yield return www;
            byte[] data = www.bytes;
            if (string.IsNullOrEmpty(www.error)) {
                Debug.Log("finish Download file:" + urls[i]);
                // urls drives the loop but the count is compared with fileNames.Length, so both
                // arrays must have the same length.
                var filesCount = fileNames.Length;

                // Async write file
                WriteFileAsync(GetFilesPersistentPath(configName, fileNames[i]), data, () => {
                    MainThreadHandler.Instance.Enqueue(() => {
                        counter++;
                        Debug.Log("counter = " + counter + " files count = " + filesCount);
                        if (counter == filesCount) {
                            // rets is read when the last write finishes, so failures recorded
                            // earlier are included.
                            onFinish(rets.ToArray());
                        }
                    });
                });
            } else {
                Debug.Log("Download File error: " + www.error);
                rets.Add(i);
                counter++;
                Debug.Log("counter = " + counter + " files count = " + fileNames.Length);
                if (counter == fileNames.Length) {
                    onFinish(rets.ToArray());
                }
            }
        }
    }

    void WriteFileAsync(string filePath, byte[] data, System.Action onFinish)
    {
        ThreadPool.QueueUserWorkItem((object state) => {
            // Overwrites any existing file. The callback runs on this worker thread, which is why
            // DownloadFilesImpl hands the counting over to the main thread.
            File.WriteAllBytes(filePath, data);
            Debug.Log("finish write file");
            onFinish();
        });
    }
}
