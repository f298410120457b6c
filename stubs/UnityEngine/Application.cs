// Stand-in for the Unity engine's Debug, Application, Screen and LayerMask; not the real engine.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Log reaches the console only when env ENGINE_LOG=1; errors always go to stderr.</summary>
    public static class Debug
    {
        private static readonly bool sVerbose = Environment.GetEnvironmentVariable("ENGINE_LOG") == "1";

        public static void Log(object message) { if (sVerbose) Console.WriteLine(message); }
        public static void LogError(object message) => Console.Error.WriteLine("[error] " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("[exception] " + exception);
    }

    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        /// <summary>EngineLoop.DataRoot/persistent, created on access.</summary>
        public static string persistentDataPath => Folder("persistent");
        /// <summary>EngineLoop.DataRoot/cache, created on access.</summary>
        public static string temporaryCachePath => Folder("cache");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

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

        public static int NameToLayer(string layerName) => Array.IndexOf(sNames, layerName);
    }
}
