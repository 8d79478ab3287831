// Stand-in for UnityEngine.Object: names, Unity's null (false once destroyed), Instantiate with
// copied fields, Destroy at frame end, DontDestroyOnLoad and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    string mName = "";
    internal bool mDestroyed;

    public string name
    {
        get { return GetName(); }
        set { SetName(value); }
    }

    protected virtual string GetName() { return mName; }
    protected virtual void SetName(string value) { mName = value; }

    /// <summary>
    /// Uses the short type name, so a GameObject named Cube reads "Cube (GameObject)", where Unity
    /// gives the full name with its namespace, "Cube (UnityEngine.GameObject)".
    /// </summary>
    public override string ToString() { return name + " (" + GetType().Name + ")"; }

    static bool IsNull(Object o) { return o is null || o.mDestroyed; }

    public static implicit operator bool(Object o) { return !IsNull(o); }

    public static bool operator ==(Object x, Object y)
    {
        bool xn = IsNull(x), yn = IsNull(y);
        return xn || yn ? xn && yn : ReferenceEquals(x, y);
    }

    public static bool operator !=(Object x, Object y) { return !(x == y); }
    public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
    public override int GetHashCode() { return base.GetHashCode(); }

    public static void Destroy(Object obj)
    {
        if (!IsNull(obj))
        {
            Engine.QueueDestroy(obj);
        }
    }

    /// <summary>
    /// allowDestroyingAssets is ignored and anything is destroyed, unlike Unity, which refuses to
    /// destroy an asset unless it is true.
    /// </summary>
    public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
    {
        if (!IsNull(obj))
        {
            Engine.DestroyNow(obj);
        }
    }

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        if (go != null)
        {
            go.transform.root.gameObject.SetScene(Engine.DontDestroyScene);
        }
    }

    public static Object[] FindObjectsOfType(Type type)
    {
        var found = Engine.AllObjects().Where(go => go.activeInHierarchy)
            .SelectMany(go => go.Components()).Where(c => type.IsInstanceOfType(c)
            && (!(c is Behaviour b) || b.enabled)).ToList();
        Array result = Array.CreateInstance(type, found.Count);
        for (int i = 0; i < found.Count; i++)
        {
            result.SetValue(found[i], i);
        }
        return (Object[])result;
    }

    public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
    public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

    public static T Instantiate<T>(T original) where T : Object { return (T)Copy(original, null); }
    public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Copy(original, parent); }

    /// <summary>
    /// Copies the hierarchy of a GameObject (or of a component's GameObject) with each component's
    /// serialized fields; references into the copied hierarchy point at the copies. Awake and
    /// OnEnable run on the copies once the whole hierarchy exists.
    /// </summary>
    static Object Copy(Object original, Transform parent)
    {
        if (IsNull(original))
        {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        GameObject source = original as GameObject ?? ((Component)original).gameObject;
        var map = new Dictionary<Object, Object>();
        GameObject copy;
        using (Engine.Suspend())
        {
            copy = CopyTree(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map);
                }
            }
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
        }
        Engine.Refresh(copy);
        return map[original];
    }

    static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
    {
        var go = new GameObject(source.name);
        go.tag = source.tag;
        go.SetActiveRaw(source.activeSelf);
        map[source] = go;
        foreach (Component c in source.Components().ToList())
        {
            Component cc = c is Transform ? (c is RectTransform ? go.AddComponent<RectTransform>() : go.transform) : go.AddComponent(c.GetType());
            map[c] = cc;
            if (c is Transform t)
            {
                CopyFields(t, cc, map);
            }
        }
        foreach (Transform child in source.transform)
        {
            GameObject cg = CopyTree(child.gameObject, map);
            cg.transform.SetParent(go.transform, false);
        }
        return go;
    }

    internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
    {
        Assembly stubs = typeof(Object).Assembly;
        for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = t.Assembly == stubs || f.IsPublic || f.IsDefined(typeof(SerializeField));
                if (!serialized || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)))
                {
                    continue;
                }
                object value = f.GetValue(from);
                if (TryCopyValue(f.FieldType, value, map, t.Assembly == stubs, out object copied))
                {
                    f.SetValue(to, copied);
                }
            }
        }
        if (from is Behaviour b)
        {
            ((Behaviour)to).mEnabled = b.mEnabled;
        }
    }

    static bool TryCopyValue(Type type, object value, Dictionary<Object, Object> map, bool engineField, out object copied)
    {
        copied = value;
        // UnityEvent fields are not copied, so a clone keeps the event its own constructor made,
        // without the persistent listeners Unity copies from the original.
        if (typeof(Delegate).IsAssignableFrom(type) || typeof(Events.UnityEventBase).IsAssignableFrom(type))
        {
            return false;
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            if (value is Object o && map.TryGetValue(o, out Object mapped))
            {
                copied = mapped;
            }
            return true;
        }
        if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType)
        {
            return true;
        }
        Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        if (element != null && (typeof(Object).IsAssignableFrom(element) || element.IsValueType || element == typeof(string)))
        {
            if (value == null)
            {
                return true;
            }
            var items = ((IEnumerable)value).Cast<object>().Select(v => v is Object o && map.TryGetValue(o, out Object m) ? m : v).ToList();
            if (type.IsArray)
            {
                Array arr = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    arr.SetValue(items[i], i);
                }
                copied = arr;
            }
            else
            {
                var list = (IList)Activator.CreateInstance(type);
                items.ForEach(v => list.Add(v));
                copied = list;
            }
            return true;
        }
        // Other class-typed fields are copied by reference only on stub classes; on game classes,
        // such as a field of a [Serializable] class, the clone keeps its own value, whereas Unity
        // deep-copies serializable classes.
        return engineField;
    }
}

public class ScriptableObject : Object
{
    /// <summary>
    /// Only the constructor runs here; Unity's CreateInstance also calls the new object's Awake and
    /// OnEnable.
    /// </summary>
    public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type); }
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

[AttributeUsage(AttributeTargets.Class)]
public class CreateAssetMenuAttribute : Attribute
{
    public string menuName;
}

[AttributeUsage(AttributeTargets.Class)]
public class ExecuteInEditMode : Attribute { }
