using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sounds by SoundTemplate key on AudioSources of one object kept through scene loads.
/// Effects play only while MTUtils.IsOpenSoundEffect, the background only while
/// MTUtils.IsOpenMusicEffect. Each effect key has its own source, so several effects can play at
/// once and replaying a key restarts it.
/// </summary>
public class SampleSound2D
{
    static GameObject sSoundObj;
    static AudioSource sBackground;
    static Dictionary<string, AudioSource> Dic_Effect = new Dictionary<string, AudioSource>();

    /// <summary>
    /// The background source, with its object made on first use.
    /// </summary>
    static AudioSource Background
    {
        get
        {
            if (sSoundObj == null)
            {
                sSoundObj = new GameObject("SampleSound2D");
                Object.DontDestroyOnLoad(sSoundObj);
                sBackground = sSoundObj.AddComponent<AudioSource>();
            }
            return sBackground;
        }
    }

    public static void PlayEffect(string key)
    {
        if (!MTUtils.IsOpenSoundEffect)
        {
            return;
        }
        AudioSource t_Source;
        // A source whose object was destroyed counts as null and is made again.
        if (!Dic_Effect.TryGetValue(key, out t_Source) || t_Source == null)
        {
            t_Source = Background.gameObject.AddComponent<AudioSource>();
            Dic_Effect[key] = t_Source;
        }
        t_Source.PlayDelayed(SetClip(t_Source, key));
    }

    /// <summary>
    /// Replaces the running background. With music off the clip is kept and plays once music is
    /// switched on.
    /// </summary>
    public static void PlayBackground(string key, float delay = 0)
    {
        Background.Stop();
        float t_Delay = SetClip(sBackground, key) + delay;
        if (MTUtils.IsOpenMusicEffect)
        {
            sBackground.PlayDelayed(t_Delay);
        }
    }

    public static void StopBackground()
    {
        if (sBackground != null)
        {
            sBackground.Stop();
            sBackground.clip = null;
        }
    }

    /// <summary>
    /// Plays the background clip or stops it after the music switch changed.
    /// </summary>
    public static void RefreshBackground()
    {
        if (sBackground != null && sBackground.clip != null)
        {
            if (MTUtils.IsOpenMusicEffect)
            {
                sBackground.Play();
            }
            else
            {
                sBackground.Stop();
            }
        }
    }

    /// <summary>
    /// Plays an effect on an AudioSource of obj itself, added if it has none.
    /// </summary>
    public static void Play3DEffect(GameObject obj, string key)
    {
        if (!MTUtils.IsOpenSoundEffect)
        {
            return;
        }
        AudioSource t_Source = obj.GetComponent<AudioSource>();
        if (t_Source == null)
        {
            t_Source = obj.AddComponent<AudioSource>();
        }
        t_Source.PlayDelayed(SetClip(t_Source, key));
    }

    /// <summary>
    /// Sets the key's clip, loop and volume on the source and returns the key's delay.
    /// </summary>
    static float SetClip(AudioSource source, string key)
    {
        string t_ClipPath;
        bool t_IsLoop;
        float t_Delay;
        float t_Volume;
        Sound2DKey2AudioProxy.OnKey2Audio(key, out t_ClipPath, out t_IsLoop, out t_Delay, out t_Volume);
        source.clip = Resources.Load<AudioClip>(t_ClipPath);
        source.loop = t_IsLoop;
        source.volume = t_Volume;
        return t_Delay;
    }
}
