// Stand-in for UnityEngine.SceneManagement. Scenes are not files here: the player program registers
// a builder for each scene name (RegisterScene), and a load runs that builder at the start of the
// next frame. Single loads destroy every object not kept by DontDestroyOnLoad; Additive loads add.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public static class SceneManager
{
    static readonly Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
    static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> sPending = new List<(string, LoadSceneMode, AsyncOperation)>();
    static int sHandles;

    static SceneManager()
    {
        Engine.OnReset += () => sPending.Clear();
    }

    /// <summary>Stand-in entry: the code that builds the scene of this name.</summary>
    public static void RegisterScene(string name, Action builder) { sBuilders[name] = builder; }

    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
    {
        Check(sceneName);
        sPending.Add((sceneName, mode, null));
    }

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
    {
        Check(sceneName);
        var op = new AsyncOperation();
        sPending.Add((sceneName, mode, op));
        return op;
    }

    static void Check(string sceneName)
    {
        if (!sBuilders.ContainsKey(sceneName))
        {
            throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        }
    }

    internal static void ProcessPending()
    {
        while (sPending.Count > 0)
        {
            var (name, mode, op) = sPending[0];
            sPending.RemoveAt(0);
            int handle = ++sHandles;
            int saved = Engine.CurrentScene;
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in Engine.AllObjects().Where(g => g.transform.parent == null && g.mScene != Engine.DontDestroyScene))
                {
                    Engine.DestroyNow(go);
                }
                saved = handle;
            }
            Engine.CurrentScene = handle;
            Engine.Run(sBuilders[name]);
            Engine.CurrentScene = saved;
            op?.Complete();
        }
    }
}
