// Stand-in for UnityEngine.Resources, reading the game's assets in their plainest text form from
// Resources/ next to the running assembly (paths match without regard to case):
//
//   Load<GameObject>(p)      p.prefab   a prefab, in the text format below
//   Load<T : ScriptableObject>(p) p.asset   "Field: value" lines over the class defaults
//   Load<TextAsset>(p)       p.txt      the text
//   LoadAll<Sprite>(p)       p.sprites  one sprite name a line
//   Load<Texture2D / AudioClip>(p)      an object named after an existing placeholder file p.*
//
// Prefab text format: one object a line, two spaces of indent per level make a child of the line
// above with one level less; a leading '-' makes the object inactive; blank lines and lines
// starting with '#' are skipped.
//
//   name: Comp Comp(field=value field=value)
//
// The name runs to the first ':' and may hold spaces. Components are class names from any loaded
// assembly; a Transform is always there, and naming RectTransform replaces it. Inside the
// parentheses each field or property is set from a value: a number, true/false, a word, a vector
// "x,y" or "x,y,z", a colour "#RRGGBB" or "#RRGGBBAA", a sprite name (for Sprite fields), or the
// name of another object of the same prefab (for GameObject and component fields). An Animator
// takes its clips the same way: `Animator(clipname=Function:arg|Function:arg ...)`; Play(clip) sends
// each event in order, one every 0.2 s, as SendMessage(Function, arg).
//
// Example:
//   Panel: RectTransform(sizeDelta=768,1365) CanvasGroup
//     btn_start: RectTransform(sizeDelta=300,120) Image Button
//       -tx_label: Text(text=@1001)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class TextAsset : Object
{
    public TextAsset(string text) { this.text = text; }
    public string text { get; }
}

public static class Resources
{
    static readonly Dictionary<string, object> sCache = new Dictionary<string, object>();

    /// <summary>The Resources folder; defaults to Resources/ beside the running assembly.</summary>
    public static string RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");

    /// <summary>The file for path + extension, matching each part without regard to case.</summary>
    internal static string Resolve(string path, string extension)
    {
        string dir = RootPath;
        string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
        for (int i = 0; i < parts.Length; i++)
        {
            if (!Directory.Exists(dir))
            {
                return null;
            }
            bool last = i == parts.Length - 1;
            string found = last
                ? Directory.GetFiles(dir).FirstOrDefault(f => extension == null
                    ? string.Equals(Path.GetFileNameWithoutExtension(f), parts[i], StringComparison.OrdinalIgnoreCase)
                    : string.Equals(Path.GetFileName(f), parts[i] + extension, StringComparison.OrdinalIgnoreCase))
                : Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
            if (found == null)
            {
                return null;
            }
            dir = found;
        }
        return dir;
    }

    public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

    public static Object Load(string path) { return Load(path, typeof(GameObject)); }

    public static Object Load(string path, Type type)
    {
        string key = type.Name + ":" + path.ToLowerInvariant();
        if (sCache.TryGetValue(key, out object cached))
        {
            return (Object)cached;
        }
        Object result = null;
        string file;
        if (type == typeof(GameObject) || type == typeof(Object))
        {
            file = Resolve(path, ".prefab");
            result = file == null ? null : PrefabParser.Parse(File.ReadAllLines(file), Path.GetFileName(path));
        }
        else if (typeof(ScriptableObject).IsAssignableFrom(type))
        {
            file = Resolve(path, ".asset");
            if (file != null)
            {
                var so = ScriptableObject.CreateInstance(type);
                so.name = Path.GetFileName(path);
                foreach (string line in File.ReadAllLines(file).Where(l => l.Contains(":")))
                {
                    int colon = line.IndexOf(':');
                    PrefabParser.SetMember(so, line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim(), null);
                }
                result = so;
            }
        }
        else if (type == typeof(TextAsset))
        {
            file = Resolve(path, ".txt");
            result = file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }
        else if (type == typeof(Sprite))
        {
            string sheet = Path.GetDirectoryName(path.Replace('\\', '/'));
            result = LoadAll<Sprite>(sheet ?? "").FirstOrDefault(s => s.name == Path.GetFileName(path));
        }
        else
        {
            file = Resolve(path, null);
            if (file != null)
            {
                result = (Object)Activator.CreateInstance(type, true);
                result.name = Path.GetFileNameWithoutExtension(file);
            }
        }
        if (result != null)
        {
            sCache[key] = result;
        }
        return result;
    }

    public static T[] LoadAll<T>(string path) where T : Object
    {
        if (typeof(T) != typeof(Sprite))
        {
            T one = Load<T>(path);
            return one == null ? new T[0] : new[] { one };
        }
        string key = "sheet:" + path.ToLowerInvariant();
        if (!sCache.TryGetValue(key, out object sheet))
        {
            string file = Resolve(path, ".sprites");
            sheet = file == null ? new Sprite[0] : File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l != "").Select(l => new Sprite { name = l }).ToArray();
            sCache[key] = sheet;
        }
        return (T[])(object)sheet;
    }

    /// <summary>A sprite of this name from any sprite sheet under Resources/.</summary>
    internal static Sprite FindSprite(string name)
    {
        if (!Directory.Exists(RootPath))
        {
            return null;
        }
        foreach (string file in Directory.GetFiles(RootPath, "*.sprites", SearchOption.AllDirectories))
        {
            string rel = Path.GetRelativePath(RootPath, file);
            Sprite s = LoadAll<Sprite>(rel.Substring(0, rel.Length - ".sprites".Length)).FirstOrDefault(x => x.name == name);
            if (s != null)
            {
                return s;
            }
        }
        return null;
    }

    public static AsyncOperation UnloadUnusedAssets()
    {
        var op = new AsyncOperation();
        op.Complete();
        return op;
    }

}

/// <summary>Builds a prefab asset from its text (format at the top of this file).</summary>
internal static class PrefabParser
{
    static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

    internal static GameObject Parse(string[] lines, string assetName)
    {
        var stack = new List<GameObject>();
        var pending = new List<(object target, string member, string value)>();
        var all = new List<GameObject>();
        GameObject root = null;
        bool wasBuilding = Engine.BuildingAsset;
        Engine.BuildingAsset = true;
        try
        {
            foreach (string raw in lines)
            {
                if (raw.Trim() == "" || raw.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                int indent = (raw.Length - raw.TrimStart(' ').Length) / 2;
                string line = raw.Trim();
                bool inactive = line.StartsWith("-");
                if (inactive)
                {
                    line = line.Substring(1);
                }
                int colon = line.IndexOf(':');
                string name = (colon < 0 ? line : line.Substring(0, colon)).Trim();
                var go = new GameObject(name);
                go.SetActiveRaw(!inactive);
                all.Add(go);
                root = root ?? go;
                if (indent > 0)
                {
                    go.transform.SetParent(stack[indent - 1].transform, false);
                }
                if (stack.Count > indent)
                {
                    stack.RemoveRange(indent, stack.Count - indent);
                }
                stack.Add(go);
                if (colon >= 0)
                {
                    AddComponents(go, line.Substring(colon + 1), pending);
                }
            }
            foreach (var (target, member, value) in pending)
            {
                SetMember(target, member, value, all);
            }
        }
        finally
        {
            Engine.BuildingAsset = wasBuilding;
        }
        return root;
    }

    static void AddComponents(GameObject go, string text, List<(object, string, string)> pending)
    {
        int i = 0;
        while (i < text.Length)
        {
            if (text[i] == ' ')
            {
                i++;
                continue;
            }
            int start = i;
            while (i < text.Length && text[i] != ' ' && text[i] != '(')
            {
                i++;
            }
            string typeName = text.Substring(start, i - start);
            string args = "";
            if (i < text.Length && text[i] == '(')
            {
                int close = text.IndexOf(')', i);
                args = text.Substring(i + 1, close - i - 1);
                i = close + 1;
            }
            Type type = FindType(typeName) ?? throw new InvalidDataException("Unknown component " + typeName + " on " + go.name);
            Component c = go.AddComponent(type);
            foreach (string pair in args.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                pending.Add((c, pair.Substring(0, eq), pair.Substring(eq + 1)));
            }
        }
    }

    static Type FindType(string name)
    {
        if (!sTypes.TryGetValue(name, out Type found))
        {
            found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => t.Name == name && typeof(Component).IsAssignableFrom(t)).OrderBy(t => t.Namespace != null && !t.Namespace.StartsWith("UnityEngine")).FirstOrDefault();
            if (found != null)
            {
                sTypes[name] = found;
            }
        }
        return found;
    }

    /// <summary>Sets a field or property (also non-public) from its text value.</summary>
    internal static void SetMember(object target, string member, string value, List<GameObject> objects)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            FieldInfo f = t.GetField(member, flags);
            if (f != null)
            {
                f.SetValue(target, Convert(value, f.FieldType, objects));
                return;
            }
            PropertyInfo p = t.GetProperty(member, flags);
            if (p != null && p.CanWrite)
            {
                p.SetValue(target, Convert(value, p.PropertyType, objects));
                return;
            }
        }
        if (target is IPrefabValues extra)
        {
            extra.SetPrefabValue(member, value);
            return;
        }
        throw new InvalidDataException("No member " + member + " on " + target.GetType().Name);
    }

    static object Convert(string value, Type type, List<GameObject> objects)
    {
        var inv = System.Globalization.CultureInfo.InvariantCulture;
        float[] Numbers() { return value.Split(',').Select(s => float.Parse(s, inv)).ToArray(); }
        if (type == typeof(string)) { return value; }
        if (type == typeof(int)) { return int.Parse(value, inv); }
        if (type == typeof(long)) { return long.Parse(value, inv); }
        if (type == typeof(float)) { return float.Parse(value, inv); }
        if (type == typeof(double)) { return double.Parse(value, inv); }
        if (type == typeof(bool)) { return value == "true" || value == "1"; }
        if (type.IsEnum) { return Enum.Parse(type, value, true); }
        if (type == typeof(Vector2)) { float[] n = Numbers(); return new Vector2(n[0], n[1]); }
        if (type == typeof(Vector3)) { float[] n = Numbers(); return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0); }
        if (type == typeof(Color))
        {
            if (value.StartsWith("#"))
            {
                int H(int i) { return i + 2 <= value.Length ? System.Convert.ToInt32(value.Substring(i, 2), 16) : 255; }
                return new Color(H(1) / 255f, H(3) / 255f, H(5) / 255f, H(7) / 255f);
            }
            float[] n = Numbers();
            return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
        }
        if (type == typeof(Sprite)) { return Resources.FindSprite(value); }
        if (objects != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
        {
            GameObject go = objects.FirstOrDefault(o => o.name == value);
            return go == null ? null : type == typeof(GameObject) ? go : (object)go.GetComponent(type);
        }
        if (typeof(Object).IsAssignableFrom(type)) { return Resources.Load(value, type); }
        throw new InvalidDataException("Cannot read " + value + " as " + type.Name);
    }
}

/// <summary>A component that takes prefab values other than its fields (Animator clips).</summary>
internal interface IPrefabValues
{
    void SetPrefabValue(string key, string value);
}
