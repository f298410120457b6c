using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inactive copies of prefabs, kept by resource path for reuse.
/// </summary>
public class ObjectPool
{
    private static ObjectPool sInstance;

    private Dictionary<string, Stack<GameObject>> mPool = new Dictionary<string, Stack<GameObject>>();

    public static ObjectPool Instance {
        get {
            if (sInstance == null) {
                sInstance = new ObjectPool();
            }
            return sInstance;
        }
    }

    public void PreloadObjects(string resPath, int count)
    {
        for (int i = 0; i < count; i++) {
            RecycleObject(resPath, CreateObject(resPath));
        }
    }

    /// <summary>
    /// An inactive copy of the prefab at resPath; the caller activates it.
    /// </summary>
    public GameObject GetObject(string resPath)
    {
        Stack<GameObject> stack;
        if (mPool.TryGetValue(resPath, out stack)) {
            while (stack.Count > 0) {
                GameObject obj = stack.Pop();
                // Skips copies destroyed meanwhile, e.g. with the scene.
                if (obj != null) {
                    return obj;
                }
            }
        }
        return CreateObject(resPath);
    }

    public void RecycleObject(string resPath, GameObject obj)
    {
        obj.SetActive(false);
        Stack<GameObject> stack;
        if (!mPool.TryGetValue(resPath, out stack)) {
            stack = new Stack<GameObject>();
            mPool.Add(resPath, stack);
        }
        stack.Push(obj);
    }

    private GameObject CreateObject(string resPath)
    {
        GameObject obj = Object.Instantiate(Resources.Load<GameObject>(resPath));
        obj.SetActive(false);
        return obj;
    }
}
