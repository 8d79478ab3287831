using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An arena actor: model and colour, name tag, the bomb it carries, and its death by a blast.
/// </summary>
public class Actor : MonoBehaviour
{
    /// <summary>
    /// Every active actor, for pickups and blasts.
    /// </summary>
    public static List<Actor> Lis_Actor = new List<Actor>();

    public int _uid;
    public string _name = "";

    /// <summary>
    /// Whoever last threw the bomb that reached this actor; null when nobody threw it.
    /// </summary>
    public Actor ActivatePlayer;

    public ED_1Param<Actor> ED_OnDeath;

    public Transform Crown;

    /// <summary>
    /// The bomb carried now, or null.
    /// </summary>
    public Bomm mHoldBomm;

    protected string mFlag = "";
    protected int mModelIndex = 0;
    protected string mModelName = "";
    GameObject mModel;
    HUDPanel sHUDPanel;

    protected virtual void Awake()
    {
        Crown = MTUtils.FindComponent<Transform>(gameObject, "Crown");
    }

    protected virtual void OnEnable()
    {
        ActivatePlayer = null;
        Lis_Actor.Add(this);
    }

    protected virtual void OnDisable()
    {
        Lis_Actor.Remove(this);
    }

    /// <summary>
    /// Picks up a bomb it touches, and carries the one it holds above its head.
    /// </summary>
    protected virtual void Update()
    {
        if (mHoldBomm == null)
        {
            foreach (Bomm t_bomm in Bomm.Lis_Bomm)
            {
                if (t_bomm.mState == BommStateType.Idle && Bomm.FlatDistance(t_bomm.transform.position, transform.position) < 1f)
                {
                    PickUp(t_bomm);
                    break;
                }
            }
        }
        else
        {
            mHoldBomm.transform.position = transform.position + Vector3.up * 1.5f;
        }
    }

    protected virtual void PickUp(Bomm bomm)
    {
        mHoldBomm = bomm;
        bomm.TransState(BommStateType.Hold);
    }

    /// <summary>
    /// Throws the bomb it holds along its facing with GameSetting.ThrowForce (x along the facing, the model's local +x; y up).
    /// </summary>
    public void ThrowPickup()
    {
        if (mHoldBomm == null)
        {
            return;
        }
        Vector3 t_force = GameSetting.Instance.ThrowForce;
        mHoldBomm.Throw(this, transform.right * t_force.x + Vector3.up * t_force.y);
        mHoldBomm = null;
    }

    /// <summary>
    /// Shows model index+step (wrapping) and returns its colour rows; unlocked is true when the
    /// model is stored as unlocked or is a default model.
    /// </summary>
    public virtual List<ColorTemplate> ChangeModel(int step, out bool unlocked)
    {
        List<ActorTemplate> t_lis = ActorTemplate.Lis();
        mModelIndex = ((mModelIndex + step) % t_lis.Count + t_lis.Count) % t_lis.Count;
        mModelName = t_lis[mModelIndex].ModelName;
        unlocked = t_lis[mModelIndex].Default || GameArchives.IsUnclockObj(mModelName);
        if (mModel != null)
        {
            Destroy(mModel);
        }
        mModel = Instantiate(Resources.Load<GameObject>("Prefabs/Model/" + mModelName), transform);
        return ColorTemplate.Lis().FindAll(item => item.ModelName == mModelName);
    }

    /// <summary>
    /// Paints the model with colour index of its colour rows.
    /// </summary>
    public virtual void ChangeColor(int index)
    {
        List<ColorTemplate> t_lis = ColorTemplate.Lis().FindAll(item => item.ModelName == mModelName);
        Color t_color = UGUITools.colorHx16toRGB(t_lis[index % t_lis.Count].Color);
        foreach (Renderer t_renderer in mModel.GetComponentsInChildren<Renderer>(true))
        {
            t_renderer.material.color = t_color;
        }
    }

    /// <summary>
    /// Makes the name tag that follows this actor over the canvas.
    /// </summary>
    public void CreateHUDPanel()
    {
        sHUDPanel = PanelManager.Create<HUDPanel>("UI/Prefabs/HUDPanel", GameObject.Find("Canvas"), (panel) =>
        {
            panel.PlayerName = _name;
            panel.PlayerFlag = mFlag;
            panel.isPlayer = this is PlayerActor;
            panel.Target = transform;
        });
    }

    public void HideHUD()
    {
        if (sHUDPanel != null)
        {
            sHUDPanel.DirectDestroy();
        }
    }

    /// <summary>
    /// Killed by a blast: the bomb it holds drops, the HUD goes and the actor is recycled
    /// (deactivated) before ED_OnDeath fires, so a respawn through ActorManager reuses this object
    /// and the handlers on it.
    /// </summary>
    public virtual void Death(Actor killer)
    {
        ActivatePlayer = killer;
        if (mHoldBomm != null)
        {
            mHoldBomm.TransState(BommStateType.Idle);
            mHoldBomm = null;
        }
        HideHUD();
        gameObject.SetActive(false);
        ED_OnDeath?.Invoke(this);
    }
}
