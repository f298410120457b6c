// Stand-in for the Android app around the game (its Java classes, its config and store servers);
// not the real host app. AndroidJavaClass/AndroidJavaObject calls land here, dispatched by Java class and method
// name; the host answers the game with GameObject.Find(name).SendMessage(method, text), as the app's
// UnitySendMessage does. Billing lives in HostBilling.cs.
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

public static partial class HostStandIn
{
    public const string UNITY_PLAYER = "com.unity3d.player.UnityPlayer";
    public const string REMOTE_CONFIG_MANAGER = "com.tellera.card.remote_configs.RemoteConfigManager";
    public const string APP_HOST = "com.tellera.card.AppHost";
    private const string ACTIVITY = "com.unity3d.player.UnityPlayerActivity";
    private const string FILE = "java.io.File";

    /// <summary>Every line the host printed, in order (for tests).</summary>
    public static readonly List<string> Log = new List<string>();

    private static string sRemoteConfigDir;
    private static string sStoreDir;

    /// <summary>Folder of &lt;name&gt;.json remote configs (the config server). Env HOST_REMOTE_CONFIG_DIR,
    /// else DataRoot/host/remote-config, read when used.</summary>
    public static string RemoteConfigDir
    {
        get { return sRemoteConfigDir ?? Setting("HOST_REMOTE_CONFIG_DIR", "remote-config"); }
        set { sRemoteConfigDir = value; }
    }

    /// <summary>Folder of the store catalogs theme.json, backdrop.json, cardback.json, cardface.json.
    /// Env HOST_STORE_DIR, else DataRoot/host/store, read when used.</summary>
    public static string StoreDir
    {
        get { return sStoreDir ?? Setting("HOST_STORE_DIR", "store"); }
        set { sStoreDir = value; }
    }

    private static string Setting(string envName, string folder)
    {
        string env = Environment.GetEnvironmentVariable(envName);
        return string.IsNullOrEmpty(env) ? Path.Combine(EngineLoop.DataRoot, "host", folder) : env;
    }

    /// <summary>Empties the log.</summary>
    public static void Clear()
    {
        lock (Log) Log.Clear();
    }

    /// <summary>Empties the log and drops the folder settings set in code.</summary>
    public static void Reset()
    {
        Clear();
        sRemoteConfigDir = null;
        sStoreDir = null;
    }

    public static object GetStatic(string className, string fieldName)
    {
        if (className == UNITY_PLAYER && fieldName == "currentActivity") return new AndroidJavaObject(ACTIVITY);
        // An unknown static field prints a line and gives null here, whereas the engine's
        // AndroidJavaObject.GetStatic throws when the Java field does not exist.
        Print("[host] unknown static field " + className + "." + fieldName);
        return null;
    }

    public static object CallStatic(string className, string methodName, object[] args)
    {
        if (className == REMOTE_CONFIG_MANAGER && methodName == "getConfiguration") {
            GetConfiguration((string)Arg(args, 1));
            return null;
        }
        if (className == APP_HOST) {
            switch (methodName) {
                case "sendMessage":
                    HandleMessage(IntArg(args, 0), IntArg(args, 1), IntArg(args, 2), (string)Arg(args, 3));
                    return null;
                case "upload101":
                    Print("[host] upload101 action=" + Arg(args, 0) + " entrance=" + Arg(args, 1) + " tab=" + Arg(args, 2)
                        + " count=" + Arg(args, 3) + " realtime=" + Arg(args, 4));
                    return null;
                case "uacTrackEvent":
                    Print("[host] uacTrackEvent " + Arg(args, 0) + " " + Arg(args, 1));
                    return null;
            }
        }
        Print("[host] unknown static call " + className + "." + methodName);
        return null;
    }

    public static object Call(AndroidJavaObject target, string methodName, object[] args)
    {
        string className = target == null ? null : target.javaClassName;
        if (className == ACTIVITY && methodName == "getFilesDir") {
            var dir = new AndroidJavaObject(FILE);
            dir.payload = Application.persistentDataPath;
            return dir;
        }
        if (className == FILE && methodName == "getPath") return target.payload;
        // An unknown method prints a line and gives null here, whereas a call through the engine's
        // Java bridge throws when the Java method does not exist.
        Print("[host] unknown call " + className + "." + methodName);
        return null;
    }

    private static void GetConfiguration(string name)
    {
        string path = Path.Combine(RemoteConfigDir, name + ".json");
        if (!File.Exists(path)) {
            Print("[host] no remote config " + path);
            return;
        }
        SendToGame("RemoteConfigHelper", "OnConfigRetrieveSuccess", name + "," + File.ReadAllText(path));
    }

    private static void HandleMessage(int what, int arg1, int arg2, string extra)
    {
        switch (what) {
            case 4201: SendCatalog(what, "theme.json"); break;
            case 4202: SendCatalog(what, "backdrop.json"); break;
            case 4203: SendCatalog(what, "cardback.json"); break;
            case 4204: SendCatalog(what, "cardface.json"); break;
            case 4105: Print("[host] open url " + extra); break;
            case 4106: Print("[host] open store page"); break;
            case 4401: Purchase(arg1); break;
            case 4402: GetFree(arg1); break;
            default: Print("[host] message " + what + " " + arg1 + " " + arg2 + " " + extra); break;
        }
    }

    /// <summary>Answers a catalog request with {"what": request+100, "arg1": 0, "arg2": 0, "extra": catalog}.</summary>
    private static void SendCatalog(int request, string fileName)
    {
        string path = Path.Combine(StoreDir, fileName);
        if (!File.Exists(path)) {
            Print("[host] no store catalog " + path);
            return;
        }
        var message = new JSONClass();
        message["what"] = request + 100;
        message["arg1"] = 0;
        message["arg2"] = 0;
        message["extra"] = File.ReadAllText(path);
        SendToGame("ThemeStore", "HandleStoreResult", message.ToString());
    }

    /// <summary>UnitySendMessage: calls the method on the named scene object, or prints that nothing received it.</summary>
    private static void SendToGame(string objectName, string method, string text)
    {
        GameObject target = GameObject.Find(objectName);
        if (target == null) {
            Print("[host] nothing received " + objectName + "." + method + ": no object \"" + objectName + "\"");
            return;
        }
        Print("[host] -> " + objectName + "." + method + " " + Shorten(text));
        // The message is delivered at once, inside the Java call. Android's UnitySendMessage
        // instead queues it for Unity's main thread, so the game receives it later.
        target.SendMessage(method, text);
    }

    private static string Shorten(string text)
    {
        return text.Length <= 200 ? text : text.Substring(0, 200) + "... (" + text.Length + " chars)";
    }

    private static void Print(string line)
    {
        Console.WriteLine(line);
        lock (Log) Log.Add(line);
    }

    private static object Arg(object[] args, int index)
    {
        return args != null && index < args.Length ? args[index] : null;
    }

    private static int IntArg(object[] args, int index)
    {
        object value = Arg(args, index);
        return value == null ? 0 : Convert.ToInt32(value);
    }
}
