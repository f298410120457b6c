// Stand-in for the Unity engine's player loop and Time; not the real engine. EngineLoop is stand-in only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double sTime;
        public static float deltaTime { get; internal set; }
        public static float time => (float)sTime;
        public static float realtimeSinceStartup => (float)sTime;
        public static int frameCount { get; internal set; }
    }

    /// <summary>Stand-in only: does the engine's part of running frames in simulated time.</summary>
    public static class EngineLoop
    {
        /// <summary>Scene objects (not assets), in creation order.</summary>
        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, double>> sDelayedDestroys = new List<KeyValuePair<Object, double>>();
        private static string sDataRoot;

        /// <summary>Folder of persistentDataPath, temporaryCachePath and playerprefs.json; default env
        /// GAME_DATA_DIR, else &lt;temp&gt;/game-data.</summary>
        public static string DataRoot
        {
            get
            {
                if (sDataRoot == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    sDataRoot = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "game-data") : env;
                }
                return sDataRoot;
            }
            set { sDataRoot = value; }
        }

        /// <summary>One frame: time advances by deltaTime; due delayed Destroys; pending Starts; Updates;
        /// coroutines; LateUpdates; OnEngineFrame of active components.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.sTime += deltaTime;
            Time.frameCount++;

            foreach (var d in sDelayedDestroys.ToArray())
                if (d.Value <= Time.sTime && sDelayedDestroys.Remove(d)) Object.Destroy(d.Key);

            GameObject[] objs = sObjects.ToArray();
            ForEachBehaviour(objs, m => m.mEnableCalled && !m.mStarted, m =>
            {
                m.mStarted = true;
                if (Messages.Call(m, "Start") is IEnumerator routine) m.StartCoroutine(routine);
            });
            ForEachBehaviour(objs, m => m.mEnableCalled && m.mStarted, m => Messages.Call(m, "Update"));
            Coroutines.Tick();
            ForEachBehaviour(objs, m => m.mEnableCalled && m.mStarted, m => Messages.Call(m, "LateUpdate"));
            foreach (GameObject go in objs)
                foreach (Component c in go.mComponents.ToArray())
                    if (go.IsLive && !c.mDestroyed && !(c is Behaviour b && !b.enabled)) c.OnEngineFrame();
        }

        private static void ForEachBehaviour(GameObject[] objs, Func<MonoBehaviour, bool> when, Action<MonoBehaviour> action)
        {
            foreach (GameObject go in objs)
            {
                if (!go.IsLive) continue;
                foreach (Component c in go.mComponents.ToArray())
                    if (c is MonoBehaviour m && !m.mDestroyed && go.IsLive && when(m)) action(m);
            }
        }

        /// <summary>Runs frames of <paramref name="dt"/> until <paramref name="seconds"/> of simulated time have passed.</summary>
        public static void RunFor(float seconds, float dt = 1 / 60f)
        {
            double end = Time.sTime + seconds - 1e-6;
            while (Time.sTime < end) RunFrame(dt);
        }

        /// <summary>Destroys every scene object and registered prefab without callbacks, stops coroutines,
        /// sets time and frame count to 0, seeds Random with 0 and reloads PlayerPrefs.</summary>
        public static void Reset()
        {
            foreach (GameObject go in sObjects.ToArray()) MarkDestroyed(go);
            foreach (GameObject go in Resources.sPrefabs.Values) MarkDestroyed(go);
            sObjects.Clear();
            Resources.sPrefabs.Clear();
            sDelayedDestroys.Clear();
            Coroutines.Clear();
            Time.sTime = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Random.InitState(0);
            PlayerPrefs.Reload();
        }

        private static void MarkDestroyed(GameObject go)
        {
            var all = new List<GameObject>();
            go.Collect(all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.mComponents) c.mDestroyed = true;
                g.mDestroyed = true;
            }
        }
    }
}
