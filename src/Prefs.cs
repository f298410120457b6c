/*
 * Wraps PlayerPrefs with change notification. SetInt and SetString compare the new value with the
 * stored one and tell the key's listeners only when they differ. The getters read straight
 * through. Bools are stored as ints, and writes reach disk only when Save is called. The constants
 * name keys for the theme store counters and versions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's settings and counters, kept in PlayerPrefs. Listeners hear the key of a value that
/// SetInt or SetString changed.
/// </summary>
public class Prefs
{
    public const string UNSEEN_NEW_BACKDROP_COUNT = "unseen_new_backdrop_count";
    public const string UNSEEN_BACKDROP_CHANGE = "unseen_backdrop_change";
    public const string STORE_VERSION_BACKDROP = "store_version_backdrop";
    public const string UNSEEN_NEW_THEME_COUNT = "unseen_new_theme_count";
    public const string UNSEEN_THEME_CHANGE = "unseen_theme_change";
    public const string STORE_VERSION_THEME = "store_version_theme";
    public const string UNSEEN_NEW_CARDFACE_COUNT = "unseen_new_cardface_count";
    public const string UNSEEN_CARDFACE_CHANGE = "unseen_cardface_change";
    public const string STORE_VERSION_CARDFACE = "store_version_cardface";
    public const string UNSEEN_NEW_CARDBACK_COUNT = "unseen_new_cardback_count";
    public const string UNSEEN_CARDBACK_CHANGE = "unseen_cardback_change";
    public const string STORE_VERSION_CARDBACK = "store_version_cardback";

    private static Prefs sInstance;

    private Dictionary<string, List<Action<string>>> mListeners = new Dictionary<string, List<Action<string>>>();

    public static Prefs Instance {
        get {
            if (sInstance == null) {
                sInstance = new Prefs();
            }
            return sInstance;
        }
    }

    public bool GetBool(string key)
    {
        // Any nonzero int reads as true. An unset key reads as 0, so it is false.
        return GetInt(key) != 0;
    }

    public int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }

    public void SetInt(string key, int value)
    {
        // Example: SetInt(k, 3) when k already holds 3 still writes but notifies nobody. An unset
        // key reads as 0, so SetInt(k, 0) on it is silent too.
        bool changed = PlayerPrefs.GetInt(key) != value;
        PlayerPrefs.SetInt(key, value);
        if (changed) {
            NotifyValueChange(key);
        }
    }

    /// <summary>
    /// The empty string when the key is not set.
    /// </summary>
    public string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }

    public void SetString(string key, string value)
    {
        // An unset key reads as the empty string, so setting "" on it counts as no change.
        bool changed = PlayerPrefs.GetString(key) != value;
        PlayerPrefs.SetString(key, value);
        if (changed) {
            NotifyValueChange(key);
        }
    }

    public void Save()
    {
        PlayerPrefs.Save();
    }

    public void AddOnValueChangeListener(string key, Action<string> listener)
    {
        List<Action<string>> listeners;
        if (!mListeners.TryGetValue(key, out listeners)) {
            listeners = new List<Action<string>>();
            mListeners.Add(key, listeners);
        }
        // Nothing checks for duplicates: a listener added twice is called twice for each change.
        listeners.Add(listener);
    }

    private void NotifyValueChange(string key)
    {
        List<Action<string>> listeners;
        if (!mListeners.TryGetValue(key, out listeners)) {
            return;
        }
        // Callers never remove their listeners, so those of destroyed objects are dropped here.
        listeners.RemoveAll(l => l.Target is UnityEngine.Object && (UnityEngine.Object)l.Target == null);
        // Iterating over a copy lets a listener add listeners to this key while notification is
        // running.
        foreach (Action<string> listener in listeners.ToArray()) {
            listener(key);
        }
    }
}
