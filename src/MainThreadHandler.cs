using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs work queued from other threads on the main thread, in order, during Update.
/// Instance must first be read on the main thread, which creates the GameObject.
/// </summary>
public class MainThreadHandler : MonoBehaviour
{

    private static MainThreadHandler sInstance;

    private readonly Queue<Action> mActions = new Queue<Action>();

    public static MainThreadHandler Instance
    {
        get
        {
            if (sInstance == null) {
                GameObject gameObject = new GameObject("MainThreadHandler");
                gameObject.AddComponent<MainThreadHandler>();
            }
            return sInstance;
        }
    }

    void Awake()
    {
        if (sInstance == null) {
            sInstance = this;
            DontDestroyOnLoad(this);
        } else {
            Destroy(this);
        }
    }

    public void Enqueue(Action action)
    {
        lock (mActions) {
            mActions.Enqueue(action);
        }
    }

    void Update()
    {
        Action[] actions;
        lock (mActions) {
            actions = mActions.ToArray();
            mActions.Clear();
        }
        for (int i = 0; i < actions.Length; i++) {
            actions[i]();
        }
    }
}
