// Stand-in for the ad SDK (AdManager, BannerManager); not the real SDK. No ads are fetched: on the
// StartFirstFrame event a blank banner of a fixed height is announced to the listeners.
using System;
using System.Collections.Generic;

public class AdManager
{
    public enum BelverioAdState { Shown, Finished }
}

public class BannerManager
{
    public enum SourceEvent { StartFirstFrame }

    /// <summary>Height in pixels of the stand-in's blank banner.</summary>
    public const int BANNER_HEIGHT = 150;

    private static BannerManager sInstance;

    private readonly List<Action<AdManager.BelverioAdState, int>> mListeners = new List<Action<AdManager.BelverioAdState, int>>();

    public static BannerManager GetInstance()
    {
        if (sInstance == null) sInstance = new BannerManager();
        return sInstance;
    }

    /// <summary>Stand-in only (tests): drops the instance with its listeners and banner.</summary>
    public static void Reset()
    {
        sInstance = null;
    }

    public void AddBannerListener(Action<AdManager.BelverioAdState, int> listener)
    {
        mListeners.Add(listener);
    }

    public void RemoveBannerListener(Action<AdManager.BelverioAdState, int> listener)
    {
        mListeners.Remove(listener);
    }

    public void InjectEvent(SourceEvent sourceEvent)
    {
        if (sourceEvent == SourceEvent.StartFirstFrame) {
            Notify(AdManager.BelverioAdState.Shown, BANNER_HEIGHT);
        }
    }

    public void CloseBanner()
    {
        Notify(AdManager.BelverioAdState.Finished, 0);
    }

    private void Notify(AdManager.BelverioAdState state, int height)
    {
        foreach (var listener in mListeners.ToArray()) listener(state, height);
    }
}
