using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes objects from Prefabs/&lt;type&gt;/&lt;name&gt; and keeps recycled ones, inactive under
/// this object, for reuse by the same name and type.
/// </summary>
public class PoolManager : Singleton<PoolManager>
{
    /// <summary>
    /// Recycled objects by pool key.
    /// </summary>
    Dictionary<string, List<GameObject>> Dic_Recycled = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Live objects this pool made, with their pool key, so renaming one does not matter.
    /// </summary>
    Dictionary<GameObject, string> Dic_Live = new Dictionary<GameObject, string>();

    /// <summary>
    /// Raised by RecycleAllPool, so delayed recycles started before it do nothing.
    /// </summary>
    int mRecycleAllCount;

    /// <summary>
    /// Returns a recycled object of that name and type, activated, or else a new copy of
    /// Prefabs/type/name. Its name is the last part of the path, e.g. "Gold/Gold" gives "Gold".
    /// A null parent puts it at the scene root.
    /// </summary>
    public GameObject CreatePool(string name, PoolType type, GameObject parent = null)
    {
        string t_Key = type + "/" + name;
        Transform t_Parent = parent == null ? null : parent.transform;
        GameObject t_Obj = null;
        List<GameObject> t_List;
        if (Dic_Recycled.TryGetValue(t_Key, out t_List))
        {
            while (t_Obj == null && t_List.Count > 0)
            {
                t_Obj = t_List[t_List.Count - 1];
                t_List.RemoveAt(t_List.Count - 1);
            }
        }
        if (t_Obj == null)
        {
            t_Obj = Instantiate(Resources.Load<GameObject>("Prefabs/" + t_Key), t_Parent);
            t_Obj.name = name.Substring(name.LastIndexOf('/') + 1);
        }
        else
        {
            t_Obj.transform.parent = t_Parent;
            t_Obj.SetActive(true);
        }
        Dic_Live[t_Obj] = t_Key;
        return t_Obj;
    }

    /// <summary>
    /// Deactivates the object and parks it here for reuse. Objects this pool did not make are
    /// parked under their name.
    /// </summary>
    public void RecycleObj(GameObject obj)
    {
        string t_Key;
        if (!Dic_Live.TryGetValue(obj, out t_Key))
        {
            t_Key = obj.name;
        }
        Dic_Live.Remove(obj);
        obj.SetActive(false);
        obj.transform.parent = transform;
        List<GameObject> t_List;
        if (!Dic_Recycled.TryGetValue(t_Key, out t_List))
        {
            t_List = new List<GameObject>();
            Dic_Recycled.Add(t_Key, t_List);
        }
        if (!t_List.Contains(obj))
        {
            t_List.Add(obj);
        }
    }

    /// <summary>
    /// Recycles the object after delay seconds of game time, or of real time when useGameTime is
    /// false. Nothing happens if the object was destroyed or RecycleAllPool ran meanwhile.
    /// </summary>
    public void RecyclePool(float delay, GameObject obj, bool useGameTime = true)
    {
        StartCoroutine(RecycleLater(delay, obj, useGameTime, mRecycleAllCount));
    }

    IEnumerator RecycleLater(float delay, GameObject obj, bool useGameTime, int recycleAllCount)
    {
        while (delay > 0)
        {
            yield return null;
            delay -= useGameTime ? Time.deltaTime : Time.unscaledDeltaTime;
        }
        if (obj != null && recycleAllCount == mRecycleAllCount)
        {
            RecycleObj(obj);
        }
    }

    /// <summary>
    /// Recycles every live object this pool made. Objects a scene load destroyed are forgotten.
    /// </summary>
    public void RecycleAllPool()
    {
        mRecycleAllCount++;
        List<GameObject> t_Objs = new List<GameObject>(Dic_Live.Keys);
        for (int i = 0; i < t_Objs.Count; i++)
        {
            if (t_Objs[i] != null)
            {
                RecycleObj(t_Objs[i]);
            }
        }
        Dic_Live.Clear();
    }
}
