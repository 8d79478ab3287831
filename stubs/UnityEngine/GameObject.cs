// Stand-in for UnityEngine.GameObject: components, active state with Awake/OnEnable/OnDisable,
// Find by name among active objects, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

/// <summary>
/// Imitates UnityEngine.GameObject: every object keeps its Transform as component 0, and
/// activation, component lookups and Find go through the hierarchy and Engine's list of objects.
/// </summary>
public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public sealed class GameObject : Object
{
    readonly List<Component> mComponents = new List<Component>();
    bool mActiveSelf = true;
    internal bool mIsAsset;
    internal int mScene;
    /// <summary>
    /// Any string is accepted here, whereas Unity throws when a tag that is not defined in the
    /// project is assigned.
    /// </summary>
    public string tag = "Untagged";

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        mIsAsset = Engine.BuildingAsset;
        mScene = Engine.CurrentScene;
        var t = new Transform();
        t.mGameObject = this;
        mComponents.Add(t);
        if (!mIsAsset)
        {
            Engine.Register(this);
        }
        foreach (Type c in components)
        {
            AddComponent(c);
        }
    }

    public Transform transform { get { return (Transform)mComponents[0]; } }
    public GameObject gameObject { get { return this; } }
    public bool activeSelf { get { return mActiveSelf; } }

    public bool activeInHierarchy
    {
        get { return mActiveSelf && !mDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }


    internal IEnumerable<Component> Components() { return mComponents; }
    internal void RemoveComponent(Component c) { mComponents.Remove(c); }
    internal void SetActiveRaw(bool value) { mActiveSelf = value; }

    internal void SetScene(int scene)
    {
        mScene = scene;
        foreach (Transform child in transform)
        {
            child.gameObject.SetScene(scene);
        }
    }

    public void SetActive(bool value)
    {
        if (mActiveSelf == value)
        {
            return;
        }
        mActiveSelf = value;
        Engine.Refresh(this);
    }


    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    public Component AddComponent(Type type)
    {
        Component c;
        if (type == typeof(Transform))
        {
            return transform;
        }
        if (type == typeof(RectTransform))
        {
            if (transform is RectTransform rt)
            {
                return rt;
            }
            var r = new RectTransform();
            r.mGameObject = this;
            r.TakeOver(transform);
            mComponents[0] = r;
            return r;
        }
        c = (Component)Activator.CreateInstance(type, true);
        c.mGameObject = this;
        mComponents.Add(c);
        if (c is MonoBehaviour mb && !mIsAsset)
        {
            Engine.RegisterBehaviour(mb);
        }
        Engine.Refresh(this, c);
        return c;
    }

    public T GetComponent<T>() { return mComponents.OfType<T>().FirstOrDefault(); }
    public Component GetComponent(Type type) { return mComponents.FirstOrDefault(type.IsInstanceOfType); }
    public T[] GetComponents<T>() { return mComponents.OfType<T>().ToArray(); }

    public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var result = new List<T>();
        Collect(this, includeInactive, result);
        return result.ToArray();
    }

    static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
    {
        if (!includeInactive && !go.activeInHierarchy)
        {
            return;
        }
        result.AddRange(go.mComponents.OfType<T>());
        foreach (Transform child in go.transform)
        {
            Collect(child.gameObject, includeInactive, result);
        }
    }

    /// <summary>Calls the named method (also private) on every MonoBehaviour of this active object.</summary>
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        if (!activeInHierarchy)
        {
            return;
        }
        bool received = false;
        foreach (MonoBehaviour mb in mComponents.OfType<MonoBehaviour>().ToList())
        {
            received |= Engine.CallMessage(mb, methodName, value, true);
        }
        if (!received && options == SendMessageOptions.RequireReceiver)
        {
            Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }
    }

    /// <summary>The first active object with this name, or a "a/b" path from a root.</summary>
    public static GameObject Find(string name)
    {
        if (name.Contains("/"))
        {
            string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject root in Engine.AllObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
            {
                Transform t = root.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
        return Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

}
