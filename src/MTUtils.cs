using UnityEngine;

/// <summary>
/// Small helpers shared by every panel, and the sound, music and vibrate switches kept in
/// PlayerPrefs (on by default).
/// </summary>
public class MTUtils
{
    /// <summary>
    /// Searches root and all its descendants, also inactive ones, depth first, for an object of
    /// that name holding a T. Null if there is none.
    /// </summary>
    public static T FindComponent<T>(GameObject root, string name) where T : Component
    {
        if (root.name == name)
        {
            T t_Comp = root.GetComponent<T>();
            if (t_Comp != null)
            {
                return t_Comp;
            }
        }
        for (int i = 0; i < root.transform.childCount; i++)
        {
            T t_Comp = FindComponent<T>(root.transform.GetChild(i).gameObject, name);
            if (t_Comp != null)
            {
                return t_Comp;
            }
        }
        return null;
    }

    /// <summary>
    /// Searches root and all its descendants, also inactive ones, depth first. Null if none.
    /// </summary>
    public static GameObject FindGameObjectByName(GameObject root, string name)
    {
        if (root.name == name)
        {
            return root;
        }
        for (int i = 0; i < root.transform.childCount; i++)
        {
            GameObject t_Obj = FindGameObjectByName(root.transform.GetChild(i).gameObject, name);
            if (t_Obj != null)
            {
                return t_Obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Loads the prefab at the Resources path and makes a copy under parent.
    /// </summary>
    public static GameObject InstantiateDump(string path, GameObject parent)
    {
        GameObject t_Prefab = Resources.Load<GameObject>(path);
        return Object.Instantiate(t_Prefab, parent.transform);
    }

    /// <summary>
    /// The system language in lower case, e.g. "english" or "chinese".
    /// </summary>
    public static string GetLanguage()
    {
        return Application.systemLanguage.ToString().ToLower();
    }

    public static bool IsOpenSoundEffect
    {
        get { return PlayerPrefs.GetInt("MT-IsOpenSoundEffect", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("MT-IsOpenSoundEffect", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static bool IsOpenMusicEffect
    {
        get { return PlayerPrefs.GetInt("MT-IsOpenMusicEffect", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("MT-IsOpenMusicEffect", value ? 1 : 0);
            PlayerPrefs.Save();
            // The running background stops or plays again with the switch.
            SampleSound2D.RefreshBackground();
        }
    }

    public static bool IsOpenVibrateEffect
    {
        get { return PlayerPrefs.GetInt("MT-IsOpenVibrateEffect", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("MT-IsOpenVibrateEffect", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
