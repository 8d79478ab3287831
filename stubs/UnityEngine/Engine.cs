// Stand-in for the Unity player loop. Not a Unity API: the player program and the tests call
// Engine.Step to run frames of a fixed delta. Each frame: scene loads, Start, FixedUpdate and
// Rigidbody motion, Update, invokes and coroutines, LateUpdate, then the destroys of the frame.
// Also holds Time and Input, which the frame loop drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    /// <summary>Seconds of game time per frame (before Time.timeScale).</summary>
    public static float FrameTime = 1f / 60f;

    /// <summary>Set by the player: no frame runs before FrameTime has passed on the clock since the one before.</summary>
    public static bool RealTime;

    /// <summary>Exceptions thrown by game callbacks; Unity logs them and goes on, and so does the loop.</summary>
    public static readonly List<Exception> Exceptions = new List<Exception>();

    internal const int DontDestroyScene = -1;
    internal static int CurrentScene;
    internal static bool BuildingAsset;
    internal static event Action OnReset;

    static int sSuspend;
    static readonly List<GameObject> sObjects = new List<GameObject>();
    static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
    static readonly List<Object> sDestroyQueue = new List<Object>();
    static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
    static readonly List<Timer> sTimers = new List<Timer>();
    static readonly Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();

    class Timer
    {
        public float At;
        public float Repeat = -1f;
        public bool Unscaled;
        public MonoBehaviour Behaviour;
        public string Method;
        public Object Owner;
        public Action Action;
    }

    /// <summary>Runs N frames.</summary>
    public static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            Frame();
        }
    }

    /// <summary>Runs frames for the given seconds (at a time scale of 1, of game time).</summary>
    public static void StepSeconds(float seconds)
    {
        Step(Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-3)));
    }

    static readonly System.Diagnostics.Stopwatch sClock = System.Diagnostics.Stopwatch.StartNew();
    static double sNextFrame;

    /// <summary>Waits for the frame's time on the clock; after a longer pause (waiting for a command) the clock starts again from now.</summary>
    static void Pace()
    {
        double t_now = sClock.Elapsed.TotalSeconds;
        if (sNextFrame > t_now)
        {
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(sNextFrame - t_now));
        }
        else if (t_now - sNextFrame > FrameTime)
        {
            sNextFrame = t_now;
        }
        sNextFrame += FrameTime;
    }

    /// <summary>Destroys every object (as quitting does) and drops timers and coroutines and restarts time, for a fresh run.</summary>
    public static void Reset()
    {
        foreach (GameObject go in sObjects.Where(g => g.transform.parent == null).ToList())
        {
            DestroyNow(go);
        }
        sObjects.Clear();
        sBehaviours.Clear();
        sDestroyQueue.Clear();
        sCoroutines.Clear();
        sTimers.Clear();
        Exceptions.Clear();
        CurrentScene = 0;
        sSuspend = 0;
        Time.Reset();
        Input.Reset();
        OnReset?.Invoke();
    }

    static void Frame()
    {
        if (RealTime)
        {
            Pace();
        }
        Time.Advance(FrameTime);
        Input.BeginFrame();
        SceneManagement.SceneManager.ProcessPending();
        RunStarts();
        // FixedUpdate runs exactly once a frame here, and the physics step equals the frame time.
        // Unity runs FixedUpdate zero or more times a frame, at its own fixed step.
        CallAll("FixedUpdate");
        foreach (Rigidbody body in AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.Components()).OfType<Rigidbody>().ToList())
        {
            body.Step(Time.fixedDeltaTime * Time.timeScale);
        }
        RunStarts();
        CallAll("Update");
        RunTimers();
        RunCoroutines();
        RunStarts();
        CallAll("LateUpdate");
        while (sDestroyQueue.Count > 0)
        {
            Object o = sDestroyQueue[0];
            sDestroyQueue.RemoveAt(0);
            DestroyNow(o);
        }
    }

    internal static IEnumerable<GameObject> AllObjects() { return sObjects.Where(g => !g.mDestroyed).ToList(); }

    internal static void Register(GameObject go) { sObjects.Add(go); }
    internal static void RegisterBehaviour(MonoBehaviour mb) { sBehaviours.Add(mb); }

    internal static IDisposable Suspend()
    {
        sSuspend++;
        return new Resume();
    }

    class Resume : IDisposable
    {
        public void Dispose() { sSuspend--; }
    }

    /// <summary>
    /// Brings the behaviours of go's hierarchy (or the one component given) in line with their
    /// active state: Awake on first activation, then OnEnable / OnDisable as they change.
    /// </summary>
    internal static void Refresh(GameObject go, Component only = null)
    {
        if (sSuspend > 0 || go.mIsAsset || go.mDestroyed)
        {
            return;
        }
        bool active = go.activeInHierarchy;
        foreach (Component c in only != null ? new List<Component> { only } : go.Components().ToList())
        {
            if (!(c is MonoBehaviour mb) || mb.mDestroyed)
            {
                continue;
            }
            if (active && !mb.mAwoken)
            {
                mb.mAwoken = true;
                CallMessage(mb, "Awake");
            }
            bool want = active && mb.mEnabled;
            if (want && !mb.mOnEnabled)
            {
                mb.mOnEnabled = true;
                CallMessage(mb, "OnEnable");
            }
            else if (!want && mb.mOnEnabled)
            {
                mb.mOnEnabled = false;
                CallMessage(mb, "OnDisable");
            }
        }
        if (only == null)
        {
            foreach (Transform child in go.transform)
            {
                Refresh(child.gameObject);
            }
        }
    }

    static void RunStarts()
    {
        foreach (MonoBehaviour mb in sBehaviours.ToList())
        {
            if (!mb.mDestroyed && !mb.mStarted && mb.mAwoken && mb.isActiveAndEnabled)
            {
                mb.mStarted = true;
                CallMessage(mb, "Start");
            }
        }
    }

    static void CallAll(string message)
    {
        foreach (MonoBehaviour mb in sBehaviours.ToList())
        {
            if (!mb.mDestroyed && mb.mStarted && mb.isActiveAndEnabled)
            {
                CallMessage(mb, message);
            }
        }
    }

    static MethodInfo FindMethod(Type type, string name, int args)
    {
        if (!sMethods.TryGetValue((type, name, args), out MethodInfo found))
        {
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethod);
            }
            sMethods[(type, name, args)] = found;
        }
        return found;
    }

    /// <summary>Calls a message method by name, also private; true when the behaviour has one.</summary>
    internal static bool CallMessage(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
    {
        MethodInfo m = (withArg ? FindMethod(mb.GetType(), name, 1) : null) ?? FindMethod(mb.GetType(), name, 0);
        if (m == null)
        {
            return false;
        }
        try
        {
            object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            if (result is IEnumerator routine)
            {
                StartCoroutine(mb, routine);
            }
        }
        catch (TargetInvocationException e)
        {
            Report(e.InnerException);
        }
        catch (ArgumentException e)
        {
            Report(e);
        }
        return true;
    }

    internal static void Report(Exception e)
    {
        Exceptions.Add(e);
        Debug.LogException(e);
    }

    internal static void Run(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Report(e);
        }
    }

    #region Timers and Invoke

    /// <summary>Runs action after delay seconds of game (or unscaled) time, unless owner is destroyed first.</summary>
    internal static void Schedule(float delay, Action action, Object owner, bool unscaled)
    {
        sTimers.Add(new Timer { At = (unscaled ? Time.unscaledTime : Time.time) + delay, Action = action, Owner = owner, Unscaled = unscaled });
    }

    internal static void AddInvoke(MonoBehaviour mb, string method, float delay, float repeat)
    {
        sTimers.Add(new Timer { At = Time.time + delay, Repeat = repeat, Behaviour = mb, Method = method, Owner = mb });
    }

    internal static void CancelInvoke(MonoBehaviour mb, string method)
    {
        sTimers.RemoveAll(t => t.Behaviour == (object)mb && (method == null || t.Method == method));
    }

    internal static bool IsInvoking(MonoBehaviour mb, string method)
    {
        return sTimers.Any(t => t.Behaviour == (object)mb && (method == null || t.Method == method));
    }

    static void RunTimers()
    {
        foreach (Timer t in sTimers.Where(t => t.At <= (t.Unscaled ? Time.unscaledTime : Time.time)).OrderBy(t => t.At).ToList())
        {
            if (!sTimers.Contains(t))
            {
                continue;
            }
            if (t.Owner is object && t.Owner.mDestroyed)
            {
                sTimers.Remove(t);
                continue;
            }
            if (t.Repeat > 0)
            {
                t.At += t.Repeat;
            }
            else
            {
                sTimers.Remove(t);
            }
            if (t.Behaviour is object)
            {
                if (!CallMessage(t.Behaviour, t.Method))
                {
                    Debug.LogError("Trying to Invoke method: " + t.Behaviour.GetType().Name + "." + t.Method + " couldn't be called.");
                }
            }
            else
            {
                Run(t.Action);
            }
        }
    }

    #endregion

    #region Coroutines

    internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
    {
        if (routine == null)
        {
            return null;
        }
        if (!mb.gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { mOwner = mb };
        co.mStack.Push(routine);
        sCoroutines.Add(co);
        Advance(co);
        return co;
    }

    static void Advance(Coroutine co)
    {
        while (co.mStack.Count > 0)
        {
            IEnumerator top = co.mStack.Peek();
            bool moved;
            try
            {
                moved = top.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                moved = false;
                co.mStack.Clear();
            }
            if (!moved)
            {
                if (co.mStack.Count > 0)
                {
                    co.mStack.Pop();
                }
                continue;
            }
            object wait = top.Current;
            if (wait is IEnumerator nested)
            {
                co.mStack.Push(nested);
                continue;
            }
            co.mWait = wait;
            co.mResumeFrame = Time.frameCount + 1;
            if (wait is WaitForSeconds ws)
            {
                co.mResumeAt = Time.time + ws.mSeconds;
            }
            return;
        }
        co.mDone = true;
        sCoroutines.Remove(co);
    }

    static bool Ready(Coroutine co)
    {
        switch (co.mWait)
        {
            case WaitForSeconds _:
                return Time.time >= co.mResumeAt - 1e-5f;
            case AsyncOperation op:
                return op.isDone;
            case Coroutine inner:
                return inner.mDone;
            default:
                return Time.frameCount >= co.mResumeFrame;
        }
    }

    static void RunCoroutines()
    {
        foreach (Coroutine co in sCoroutines.ToList())
        {
            if (co.mDone)
            {
                continue;
            }
            if (co.mOwner.mDestroyed || !co.mOwner.gameObject.activeInHierarchy)
            {
                co.mDone = true;
                sCoroutines.Remove(co);
                continue;
            }
            if (Ready(co))
            {
                Advance(co);
            }
        }
    }

    #endregion

    #region Destroy

    internal static void QueueDestroy(Object obj)
    {
        if (!sDestroyQueue.Contains(obj))
        {
            sDestroyQueue.Add(obj);
        }
    }

    internal static void DestroyNow(Object obj)
    {
        if (obj.mDestroyed)
        {
            return;
        }
        if (obj is GameObject go)
        {
            var behaviours = go.GetComponentsInChildren<MonoBehaviour>(true);
            foreach (MonoBehaviour mb in behaviours.Where(b => b.mOnEnabled))
            {
                mb.mOnEnabled = false;
                CallMessage(mb, "OnDisable");
            }
            foreach (MonoBehaviour mb in behaviours.Where(b => b.mAwoken))
            {
                CallMessage(mb, "OnDestroy");
            }
            go.transform.mParent?.mChildren.Remove(go.transform);
            go.transform.mParent = null;
            MarkDestroyed(go);
        }
        else if (obj is Component c && !(c is Transform))
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.mOnEnabled)
                {
                    mb.mOnEnabled = false;
                    CallMessage(mb, "OnDisable");
                }
                if (mb.mAwoken)
                {
                    CallMessage(mb, "OnDestroy");
                }
                Forget(mb);
            }
            c.gameObject?.RemoveComponent(c);
            c.mDestroyed = true;
        }
        else if (!(obj is Component))
        {
            obj.mDestroyed = true;
        }
    }

    static void MarkDestroyed(GameObject go)
    {
        foreach (Transform child in go.transform)
        {
            MarkDestroyed(child.gameObject);
        }
        foreach (Component c in go.Components())
        {
            c.mDestroyed = true;
            if (c is MonoBehaviour mb)
            {
                Forget(mb);
            }
        }
        go.mDestroyed = true;
        sObjects.Remove(go);
    }

    static void Forget(MonoBehaviour mb)
    {
        sBehaviours.Remove(mb);
        sTimers.RemoveAll(t => t.Behaviour == (object)mb);
        foreach (Coroutine co in sCoroutines.Where(co => co.mOwner == (object)mb).ToList())
        {
            co.mDone = true;
            sCoroutines.Remove(co);
        }
    }

    #endregion
}

public static class Time
{
    public static float time { get; private set; }
    public static float deltaTime { get; private set; }
    public static float unscaledTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static float fixedDeltaTime { get; set; } = 1f / 60f;
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; private set; }

    internal static void Advance(float delta)
    {
        frameCount++;
        // Every frame overwrites fixedDeltaTime with the frame time, so a value a script sets
        // lasts only until the next frame. In Unity the value stays and sets the physics step.
        fixedDeltaTime = delta;
        unscaledDeltaTime = delta;
        unscaledTime += delta;
        deltaTime = delta * timeScale;
        time += deltaTime;
    }

    internal static void Reset()
    {
        time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
        timeScale = 1f;
        frameCount = 0;
    }
}

/// <summary>
/// These are only some of Unity's keys, numbered in order from 0. Unity's KeyCode values follow
/// character codes (Space is 32, A is 97), so casts between ints and keys differ from Unity's.
/// </summary>
public enum KeyCode
{
    None, Backspace, Tab, Return, Escape, Space,
    Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    UpArrow, DownArrow, RightArrow, LeftArrow
}

/// <summary>
/// Keys the player presses are down (and up) during the next frame only. PressKey is the
/// stand-in's entry for the player program and the tests.
/// </summary>
public static class Input
{
    static readonly HashSet<string> sQueued = new HashSet<string>();
    static readonly HashSet<string> sThisFrame = new HashSet<string>();

    public static void PressKey(string key) { sQueued.Add(Normalize(key)); }

    static string Normalize(string key)
    {
        key = key.Trim().ToLowerInvariant();
        return key.Length == 6 && key.StartsWith("alpha") ? key.Substring(5) : key;
    }

    static string Name(KeyCode key) { return Normalize(key.ToString()); }

    internal static void BeginFrame()
    {
        sThisFrame.Clear();
        sThisFrame.UnionWith(sQueued);
        sQueued.Clear();
    }

    internal static void Reset()
    {
        sQueued.Clear();
        sThisFrame.Clear();
    }

    /// <summary>
    /// An unknown key name returns false here, whereas Unity throws an ArgumentException. Names are
    /// the KeyCode names in lower case with Alpha dropped, so the up arrow is "uparrow" here, but
    /// Unity calls it "up".
    /// </summary>
    public static bool GetKeyDown(string name) { return sThisFrame.Contains(Normalize(name)); }
    public static bool GetKeyDown(KeyCode key) { return sThisFrame.Contains(Name(key)); }
    /// <summary>
    /// This is true only in the frame the key was pressed. In Unity, GetKeyUp is true in the frame
    /// the key is released.
    /// </summary>
    public static bool GetKeyUp(string name) { return GetKeyDown(name); }
    public static bool GetKeyUp(KeyCode key) { return GetKeyDown(key); }
    /// <summary>
    /// This is true only in the frame the key was pressed. In Unity, GetKey stays true in every
    /// frame the key is held down.
    /// </summary>
    public static bool GetKey(string name) { return GetKeyDown(name); }
    public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
}
