// Stand-in for the Unity engine's AssetBundle; not the real engine. A bundle file is plain text, one
// asset name per line; the assets it gives are blank placeholders named after the asset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly string mPath;
        private readonly List<string> mNames = new List<string>();
        private readonly Dictionary<string, Object> mLoaded = new Dictionary<string, Object>();

        private AssetBundle(string path)
        {
            mPath = path;
            name = Path.GetFileNameWithoutExtension(path);
            foreach (string line in File.ReadAllLines(path))
                if (line.Trim().Length > 0) mNames.Add(line.Trim());
        }

        /// <summary>Null when there is no file at <paramref name="path"/>.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle(path) : null;
        }

        private static string Key(string assetName)
        {
            return assetName.Replace('\\', '/').ToLowerInvariant();
        }

        public bool Contains(string assetName)
        {
            return mNames.Exists(n => Key(n) == Key(assetName));
        }

        public T LoadAsset<T>(string assetName) where T : Object
        {
            return LoadAsset(assetName, typeof(T)) as T;
        }

        /// <summary>A blank object of <paramref name="type"/> when the bundle lists the name, else null.
        /// Loading the same name and type again gives the same object.</summary>
        public Object LoadAsset(string assetName, Type type)
        {
            if (!Contains(assetName)) return null;
            string key = Key(assetName) + "|" + type.FullName;
            Object asset;
            if (mLoaded.TryGetValue(key, out asset) && asset != null) return asset;
            string shortName = Path.GetFileNameWithoutExtension(assetName.Replace('\\', '/'));
            if (type == typeof(GameObject)) {
                GameObject go = new GameObject(shortName);
                go.SetActive(false);
                Resources.Register(mPath + ":" + assetName, go);
                asset = go;
            } else if (type == typeof(TextAsset)) {
                asset = new TextAsset(string.Empty);
            } else if (type == typeof(Sprite)) {
                asset = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            } else if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Object)) {
                asset = new Texture2D(1, 1);
            } else if (type == typeof(AudioClip)) {
                asset = new AudioClip();
            } else {
                return null;
            }
            asset.name = shortName;
            mLoaded[key] = asset;
            return asset;
        }

        /// <summary>With true, the objects loaded from the bundle are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object asset in mLoaded.Values)
                    if (asset != null) Destroy(asset);
            mLoaded.Clear();
        }
    }
}
