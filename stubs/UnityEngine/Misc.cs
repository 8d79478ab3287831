// Stand-ins for the smaller UnityEngine types the game calls: Debug (a log kept in memory and
// written to standard error), PlayerPrefs (a file under Application.persistentDataPath),
// Application, Screen, Camera (orthographic and perspective viewport maths), Animator (clips of
// events), ParticleSystem, Rigidbody (moved by its velocity, no solver), audio, renderers and assets,
// ScreenCapture (a blank PNG) and RemoteSettings (a missing key gives the default).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Imitates the small Unity types the game calls, keeping logs, prefs, capture and remote values in
/// memory or files so code runs without an engine.
/// </summary>
public static class Debug
{
    public static TextWriter Output = Console.Error;
    public static readonly List<string> Lines = new List<string>();

    static Debug()
    {
        Engine.OnReset += () => Lines.Clear();
    }

    static void Write(string kind, object message)
    {
        string line = kind + message;
        Lines.Add(line);
        if (Lines.Count > 5000)
        {
            Lines.RemoveRange(0, 1000);
        }
        Output?.WriteLine(line);
    }

    public static void Log(object message) { Write("", message); }
    public static void LogError(object message) { Write("Error: ", message); }
    public static void LogException(Exception e) { Write("Exception: ", e); }
}

public static class PlayerPrefs
{
    static Dictionary<string, object> sValues;
    static string sLoadedFrom;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }

    static Dictionary<string, object> Values
    {
        get
        {
            if (sValues == null || sLoadedFrom != FilePath)
            {
                sLoadedFrom = FilePath;
                sValues = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (string[] p in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                    {
                        string v = p[2].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
                        sValues[p[0]] = p[1] == "i" ? int.Parse(v) : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                    }
                }
            }
            return sValues;
        }
    }

    static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

    public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
    public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
    public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
    public static void SetInt(string key, int value) { Values[key] = value; }
    public static void SetFloat(string key, float value) { Values[key] = value; }
    public static void SetString(string key, string value) { Values[key] = value ?? ""; }

    public static void DeleteAll()
    {
        Values.Clear();
        Save();
    }

    public static void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
            + Convert.ToString(kv.Value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t")));
    }
}

public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Japanese, Korean, Spanish, Unknown }

public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public enum RuntimePlatform { Android, IPhonePlayer, LinuxPlayer }

public static class Application
{
    /// <summary>Settable in the stand-in so a test or the player can choose where saves go.</summary>
    public static string persistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "persistent");
    public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    /// <summary>
    /// Always Android whatever the host, where Unity reports the platform it is running on.
    /// </summary>
    public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
    public static int targetFrameRate { get; set; } = -1;
    /// <summary>
    /// Always true, even where Unity, in the editor outside play mode, gives false.
    /// </summary>
    public static bool isPlaying { get { return true; } }
}

public static class Screen
{
    /// <summary>
    /// Settable here so the screen size can be chosen, whereas Unity's Screen.width and height are
    /// read-only.
    /// </summary>
    public static int width { get; set; } = 1080;
    public static int height { get; set; } = 1920;
}

public class Camera : Behaviour
{
    public bool orthographic;
    public float orthographicSize = 5f;
    public float fieldOfView = 60f;
    public int depth;

    public float aspect { get { return (float)Screen.width / Screen.height; } }

    /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
    public static Camera main
    {
        get { return Engine.AllObjects().Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
    }

    /// <summary>Half the view's height at distance z: the orthographic size, or the frustum at z.</summary>
    float HalfHeight(float z) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z; }

    public Vector3 WorldToViewportPoint(Vector3 p)
    {
        Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
        float h = HalfHeight(local.z);
        if (h == 0)
        {
            return new Vector3(0.5f, 0.5f, local.z);
        }
        return new Vector3(local.x / (2 * h * aspect) + 0.5f, local.y / (2 * h) + 0.5f, local.z);
    }

    public Vector3 ViewportToWorldPoint(Vector3 v)
    {
        float h = HalfHeight(v.z);
        var local = new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z);
        return transform.position + transform.rotation * local;
    }

}

/// <summary>
/// Plays clips of events only: Play(clip) sends the clip's events in order, one every 0.2 s of
/// game time, as SendMessage(Function, arg). Clips come from the prefab
/// (Animator(clip=Function:arg|Function ...)).
/// </summary>
public class Animator : Behaviour, IPrefabValues
{
    Dictionary<string, string> mClips = new Dictionary<string, string>();
    [NonSerialized] int mGeneration;

    public string CurrentClip { get; private set; }

    void IPrefabValues.SetPrefabValue(string key, string value) { mClips[key] = value; }

    public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
    {
        CurrentClip = stateName;
        int generation = ++mGeneration;
        if (!mClips.TryGetValue(stateName, out string events) || events == "")
        {
            return;
        }
        string[] list = events.Split('|');
        for (int i = 0; i < list.Length; i++)
        {
            string[] e = list[i].Split(new[] { ':' }, 2);
            Engine.Schedule(0.2f * (i + 1), () =>
            {
                if (generation == mGeneration && isActiveAndEnabled)
                {
                    gameObject.SendMessage(e[0], e.Length > 1 ? e[1] : null);
                }
            }, this, false);
        }
    }

}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }
    public void Play() { isPlaying = true; }
    public void Stop() { isPlaying = false; }
    /// <summary>
    /// Does nothing here, as no particles exist, where Unity's Clear removes live particles.
    /// </summary>
    public void Clear() { }
}


/// <summary>Moved by its velocity each fixed step unless kinematic; no gravity, collisions or solver.</summary>
public class Rigidbody : Component
{
    public Vector3 velocity;
    public bool isKinematic;


    internal void Step(float dt)
    {
        if (!isKinematic)
        {
            transform.position += velocity * dt;
        }
    }
}

public class AudioClip : Object { }
public class Texture : Object { }
public class Texture2D : Texture { }
public class Sprite : Object { }

public class Material : Object
{
    public Color color = Color.white;
}

public class Renderer : Component
{
    public bool enabled = true;
    public Material sharedMaterial = new Material();
    [NonSerialized] Material mMaterial;

    /// <summary>This renderer's own copy of the shared material, made on first use as in Unity.</summary>
    public Material material
    {
        get { return mMaterial ?? (mMaterial = new Material { color = sharedMaterial.color, name = sharedMaterial.name }); }
        set { mMaterial = value; }
    }
}

public class MeshRenderer : Renderer { }

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public Color color = Color.white;
}

public class AudioListener : Behaviour
{
    public static float volume = 1f;
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop;
    public float volume = 1f;
    public bool isPlaying { get; private set; }

    public void Play() { isPlaying = clip != null; Log("play"); }
    /// <summary>
    /// The delay is ignored and the clip starts at once, where Unity waits the given number of
    /// samples.
    /// </summary>
    public void Play(ulong delay) { Play(); }
    /// <summary>
    /// The delay is ignored here as well, where Unity waits that many seconds.
    /// </summary>
    public void PlayDelayed(float delay) { Play(); }
    public void Stop() { isPlaying = false; Log("stop"); }

    /// <summary>There is no audio output: playing and stopping a clip go to the log.</summary>
    void Log(string action)
    {
        if (clip != null)
        {
            Debug.Log("Sound: " + action + " " + clip.name);
        }
    }
}

public static class ScreenCapture
{
    static readonly byte[] sBlankPng = System.Convert.FromBase64String(
        "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");

    public static void CaptureScreenshot(string filename)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
        // The file is written at once, relative to the working directory, whereas Unity writes it
        // at the end of the frame and on mobile places a relative name under
        // Application.persistentDataPath.
        File.WriteAllBytes(filename, sBlankPng);
    }
}

public static class RemoteSettings
{
    /// <summary>The remote values; empty unless a test or the player sets some.</summary>
    public static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

    static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }
    public static bool GetBool(string key, bool defaultValue = false) { return Get(key, defaultValue); }
    public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
    public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
    public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
}
