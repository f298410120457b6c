// Stand-in for the Unity engine's Resources and TextAsset; not the real engine. Prefabs are registered in code
// (Resources.Register, stand-in only); text assets are read from <AppContext.BaseDirectory>/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private string mText;
        private byte[] mBytes;

        public TextAsset(string text) { mText = text; }
        internal TextAsset(byte[] bytes) { mBytes = bytes; }

        public string text => mText ?? (mText = new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF'));
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> sPrefabs = new Dictionary<string, GameObject>();
        private static readonly string[] sTextExtensions = { ".json", ".txt", "" };

        /// <summary>Stand-in only: <paramref name="prefab"/> and its children become an asset loadable by
        /// <paramref name="path"/>: no lifecycle messages, not found by GameObject.Find; Instantiate copies it into the scene.</summary>
        public static void Register(string path, GameObject prefab)
        {
            var all = new List<GameObject>();
            prefab.Collect(all);
            foreach (GameObject go in all)
            {
                go.mIsAsset = true;
                EngineLoop.sObjects.Remove(go);
                foreach (Component c in go.mComponents)
                    if (c is MonoBehaviour m) Coroutines.StopAll(m);
            }
            sPrefabs[path] = prefab;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>A registered prefab (or its component); a TextAsset from the resources folder; a blank
        /// placeholder of other asset types (Sprite, Texture2D, AudioClip...) named after the path; else null.</summary>
        public static Object Load(string path, Type type)
        {
            if (sPrefabs.TryGetValue(path, out GameObject go) && Object.IsAlive(go))
            {
                if (type.IsInstanceOfType(go)) return go;
                if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string root = Path.Combine(AppContext.BaseDirectory, "Resources");
                foreach (string ext in sTextExtensions)
                {
                    string file = Path.Combine(root, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
                return null;
            }
            if (type.IsAbstract || typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type)
                || type.GetConstructor(Type.EmptyTypes) == null)
                return null;
            var placeholder = (Object)Activator.CreateInstance(type);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}
