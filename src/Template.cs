using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A table row read from Resources/Config/&lt;class name&gt;.txt: tab-separated, the first line
/// the field names. Each column fills the public field of its name (int, float, bool as 1/0 or
/// true/false, string); columns without a field are skipped. The first column also fills key.
/// The file is read once.
/// </summary>
public class Template<T> where T : Template<T>, new()
{
    public string key;

    /// <summary>
    /// The row's cells as text, which Tem compares with.
    /// </summary>
    string[] mCells;

    static List<T> Lis_Rows;

    /// <summary>
    /// A new list of every row in file order, so callers may remove from it.
    /// </summary>
    public static List<T> Lis()
    {
        return new List<T>(Rows());
    }

    /// <summary>
    /// The first row whose first columns equal the keys as text, e.g. Tem(1001) finds key "1001".
    /// Null if none.
    /// </summary>
    public static T Tem(params object[] keys)
    {
        foreach (T t_Row in Rows())
        {
            bool t_Match = keys.Length <= t_Row.mCells.Length;
            for (int i = 0; t_Match && i < keys.Length; i++)
            {
                t_Match = Convert.ToString(keys[i], CultureInfo.InvariantCulture) == t_Row.mCells[i];
            }
            if (t_Match)
            {
                return t_Row;
            }
        }
        return null;
    }

    static List<T> Rows()
    {
        if (Lis_Rows == null)
        {
            Lis_Rows = new List<T>();
            string[] t_Lines = Resources.Load<TextAsset>("Config/" + typeof(T).Name).text.Split('\n');
            string[] t_Names = t_Lines[0].TrimEnd('\r').Split('\t');
            for (int i = 1; i < t_Lines.Length; i++)
            {
                string t_Line = t_Lines[i].TrimEnd('\r');
                if (t_Line == "")
                {
                    continue;
                }
                T t_Row = new T();
                t_Row.mCells = t_Line.Split('\t');
                t_Row.key = t_Row.mCells[0];
                for (int j = 0; j < t_Names.Length && j < t_Row.mCells.Length; j++)
                {
                    FieldInfo t_Field = typeof(T).GetField(t_Names[j]);
                    if (t_Field != null)
                    {
                        t_Field.SetValue(t_Row, Parse(t_Field.FieldType, t_Row.mCells[j]));
                    }
                }
                Lis_Rows.Add(t_Row);
            }
        }
        return Lis_Rows;
    }

    static object Parse(Type type, string text)
    {
        if (type == typeof(int))
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }
        if (type == typeof(float))
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
        if (type == typeof(bool))
        {
            return text == "1" || text.ToLower() == "true";
        }
        return text;
    }
}
