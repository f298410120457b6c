using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound clips by name, one AudioSource a channel, on the "SoundManager" object.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private const string SOUND_PATH = "Sounds/";

    private static SoundManager sInstance;

    private Dictionary<int, AudioSource> mChannels = new Dictionary<int, AudioSource>();

    public static SoundManager GetInstance()
    {
        if (sInstance == null) {
            new GameObject("SoundManager").AddComponent<SoundManager>();
        }
        return sInstance;
    }

    void Awake()
    {
        sInstance = this;
    }

    /// <summary>
    /// Plays Resources "Sounds/name" on the channel, replacing what the channel played.
    /// </summary>
    public void PlayAudio(int channel, string name, bool loop = false)
    {
        AudioSource source;
        if (!mChannels.TryGetValue(channel, out source)) {
            source = gameObject.AddComponent<AudioSource>();
            mChannels.Add(channel, source);
        }
        source.clip = Resources.Load<AudioClip>(SOUND_PATH + name);
        source.loop = loop;
        source.Play();
    }

    public void StopAudio(int channel)
    {
        AudioSource source;
        if (mChannels.TryGetValue(channel, out source)) {
            source.Stop();
        }
    }
}
