using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The local player's actor: moved by the joystick, throws on release, stores its model and
/// colour choices.
/// </summary>
public class PlayerActor : Actor
{
    public ED_Void ED_OnPlayerBeInjured;
    public ED_Void ED_OnFirstPickUpBomb;

    public GameObject _LookAtPos;
    public Transform Raycast_down;
    public Transform _Gunsight;
    public Animator _animator;
    public Rigidbody sRigidbody;

    /// <summary>
    /// No moving before the countdown ends.
    /// </summary>
    public bool _isStartGame = false;

    /// <summary>
    /// Highest kill-streak level reached; -1 before any.
    /// </summary>
    public int MaxSmookEffectLevel = -1;

    int mSmookEffectLevel = -1;
    bool mIsPickedUp = false;

    protected override void Awake()
    {
        base.Awake();
        _LookAtPos = MTUtils.FindGameObjectByName(gameObject, "LookAtPos");
        Raycast_down = MTUtils.FindComponent<Transform>(gameObject, "Raycast_down");
        _Gunsight = MTUtils.FindComponent<Transform>(gameObject, "Gunsight");
        _animator = GetComponent<Animator>();
        sRigidbody = GetComponent<Rigidbody>();
        mModelIndex = GameArchives.PlayerModel;
    }

    public void HandleMoveAngle(Quaternion angle)
    {
        if (!_isStartGame)
        {
            return;
        }
        transform.rotation = angle;
        sRigidbody.velocity = transform.right * GameSetting.Instance.PlayerAccel;
    }

    public void HandleMoveEnd()
    {
        sRigidbody.velocity = Vector3.zero;
        ThrowPickup();
    }

    protected override void PickUp(Bomm bomm)
    {
        base.PickUp(bomm);
        if (!mIsPickedUp)
        {
            mIsPickedUp = true;
            ED_OnFirstPickUpBomb?.Invoke();
        }
    }

    /// <summary>
    /// Raises the kill-streak level; it starts again after a death.
    /// </summary>
    public void SmookEffectUp()
    {
        mSmookEffectLevel++;
        MaxSmookEffectLevel = Mathf.Max(MaxSmookEffectLevel, mSmookEffectLevel);
    }

    public override void Death(Actor killer)
    {
        ED_OnPlayerBeInjured?.Invoke();
        mSmookEffectLevel = -1;
        base.Death(killer);
    }

    public override List<ColorTemplate> ChangeModel(int step, out bool unlocked)
    {
        List<ColorTemplate> t_lis = base.ChangeModel(step, out unlocked);
        GameArchives.SetSelectModel(mModelIndex, mModelName);
        return t_lis;
    }

    /// <summary>
    /// Shows the named model without storing it as the player's choice.
    /// </summary>
    public List<ColorTemplate> ChangeModel(string modelName, out bool unlocked, bool isTemporary)
    {
        return base.ChangeModel(ActorTemplate.Lis().FindIndex(item => item.ModelName == modelName) - mModelIndex, out unlocked);
    }

    public override void ChangeColor(int index)
    {
        base.ChangeColor(index);
        GameArchives.SetSelectColor(index);
    }
}
