using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A computer actor named after a random rank row. Outside the tutorial it walks to the nearest
/// free bomb, picks it up and throws it at the nearest actor, or at the player with the chance of
/// GradeDifficulty.x percent, drawn once a bomb.
/// </summary>
public class AIActor : Actor
{
    public int PlayerUid = -1;
    public bool _isGuidance = false;
    public Vector3 GradeDifficulty;

    Rigidbody sRigidbody;
    bool mAttackPlayer;

    protected override void Awake()
    {
        base.Awake();
        sRigidbody = GetComponent<Rigidbody>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        var t_lis = RankTemplate.Lis();
        RankTemplate t_rank = t_lis[Random.Range(0, t_lis.Count)];
        _name = t_rank.PlayerName;
        mFlag = t_rank.NationalFlag.ToLower();
    }

    protected override void PickUp(Bomm bomm)
    {
        base.PickUp(bomm);
        mAttackPlayer = Random.Range(0, 100) < GradeDifficulty.x;
    }

    protected override void Update()
    {
        base.Update();
        if (_isGuidance)
        {
            return;
        }
        Actor t_player = mHoldBomm != null && mAttackPlayer ? Lis_Actor.Find(item => item is PlayerActor) : null;
        Transform t_target = mHoldBomm == null
            ? Nearest(Bomm.Lis_Bomm.FindAll(item => item.mState == BommStateType.Idle))
            : t_player != null ? t_player.transform : Nearest(Lis_Actor.FindAll(item => item != this));
        if (t_target == null)
        {
            sRigidbody.velocity = Vector3.zero;
            return;
        }
        Vector3 t_dir = t_target.position - transform.position;
        t_dir.y = 0;
        transform.rotation = Quaternion.Euler(0f, Mathf.Atan2(t_dir.x, t_dir.z) * Mathf.Rad2Deg - 90f, 0f);
        // Within throwing reach of the target it stops and throws.
        if (mHoldBomm != null && t_dir.magnitude < 4f)
        {
            sRigidbody.velocity = Vector3.zero;
            ThrowPickup();
        }
        else
        {
            sRigidbody.velocity = transform.right * GameSetting.Instance.PlayerAccel;
        }
    }

    /// <summary>
    /// The first of the list nearest to this actor on the ground, or null.
    /// </summary>
    Transform Nearest<T>(List<T> list) where T : Component
    {
        Transform t_nearest = null;
        foreach (T t_item in list)
        {
            if (t_nearest == null || Bomm.FlatDistance(t_item.transform.position, transform.position) < Bomm.FlatDistance(t_nearest.position, transform.position))
            {
                t_nearest = t_item.transform;
            }
        }
        return t_nearest;
    }
}
