using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the actors of a round and finds them by uid.
/// </summary>
public class ActorManager : Singleton<ActorManager>
{
    Dictionary<int, Actor> Dic_Actor = new Dictionary<int, Actor>();

    /// <summary>
    /// The player's actor from Prefabs/Actor/PlayerActor.
    /// </summary>
    public GameObject CreateActor(int uid)
    {
        return Create<PlayerActor>(uid, "Prefabs/Actor/PlayerActor");
    }

    /// <summary>
    /// An AI actor from Prefabs/Actor/AIActor.
    /// </summary>
    public GameObject CreateAIActor(int uid, bool isGuidance = false)
    {
        GameObject t_Obj = Create<AIActor>(uid, "Prefabs/Actor/AIActor");
        t_Obj.GetComponent<AIActor>()._isGuidance = isGuidance;
        return t_Obj;
    }

    /// <summary>
    /// The actor of that uid, or null.
    /// </summary>
    public Actor GetActor(int uid)
    {
        Actor t_Actor;
        Dic_Actor.TryGetValue(uid, out t_Actor);
        return t_Actor;
    }

    /// <summary>
    /// An actor of that uid and kind that still exists, e.g. one recycled (deactivated) after its
    /// death, is activated and reused; otherwise a new one is made at the scene root.
    /// </summary>
    GameObject Create<T>(int uid, string path) where T : Actor
    {
        Actor t_Actor = GetActor(uid);
        if (t_Actor != null && t_Actor is T)
        {
            t_Actor.gameObject.SetActive(true);
            return t_Actor.gameObject;
        }
        GameObject t_Obj = Instantiate(Resources.Load<GameObject>(path));
        t_Actor = t_Obj.GetComponent<Actor>();
        t_Actor._uid = uid;
        Dic_Actor[uid] = t_Actor;
        return t_Obj;
    }
}
