// Stand-in for the Unity engine's Debug, Application, Screen and LayerMask; not the real engine.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Log and LogWarning reach the console only when env ENGINE_LOG=1; errors always go to stderr.</summary>
    public static class Debug
    {
        private static readonly bool sVerbose = Environment.GetEnvironmentVariable("ENGINE_LOG") == "1";

        public static void Log(object message) { if (sVerbose) Console.WriteLine(message); }
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) { if (sVerbose) Console.WriteLine("[warning] " + message); }
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Console.Error.WriteLine("[error] " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Console.Error.WriteLine("[exception] " + exception);
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public static class Application
    {
        /// <summary>EngineLoop.DataRoot/persistent, created on access.</summary>
        public static string persistentDataPath => Folder("persistent");
        /// <summary>EngineLoop.DataRoot/cache, created on access.</summary>
        public static string temporaryCachePath => Folder("cache");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() { }

        private static string Folder(string name)
        {
            string path = Path.Combine(EngineLoop.DataRoot, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public struct LayerMask
    {
        private static readonly string[] sNames = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Invisible" };
        private int mMask;

        public int value { get => mMask; set => mMask = value; }
        public static implicit operator int(LayerMask m) => m.mMask;
        public static implicit operator LayerMask(int i) => new LayerMask { mMask = i };

        public static int NameToLayer(string layerName) => Array.IndexOf(sNames, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < sNames.Length ? sNames[layer] ?? "" : "";
    }
}
