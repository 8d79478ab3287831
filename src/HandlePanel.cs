/*
 * Drives a floating on-screen joystick. A pointer press puts both the base (p_rocker) and the knob
 * (rocker) at the touch point, shows the HUD and raises OnMoveStart. Each drag step turns the
 * knob's direction from the base into a yaw rotation, sent through OnMoveAngle. It also pulls the
 * base along so it never trails the knob by more than maxDistance. Releasing hides the HUD and
 * raises OnMoveEnd. While a drag is active, FixedUpdate keeps Rect_HUDUI over the player's
 * Raycast_down point on screen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HandlePanel : EffectWidget
{
    public bool haveMaxDistance = true;
    public float maxDistance = 50f;        //点击时摇杆背景与摇杆之间的距离

    public PlayerActor sPlayerActor;
    private RectTransform Rect_P_Rocker;
    private RectTransform Rect_Rocker;
    private Quaternion Player_Orientation;

    public ED_1Param<Quaternion> OnMoveAngle;
    public ED_Void OnMoveEnd;
    public ED_Void OnMoveStart;

    RectTransform sCanvas;
    RectTransform Rect_HUDUI;
    RectTransform sp_hud;

    bool isDrag;

    protected override void SuperOnAwake()
    {
        // Page index shared through GameArchives; the home screen sets 2.
        GameArchives.t_page_table_now = 1;
        InitUI();
    }

    protected override void SuperOnStart()
    {
    }

    void InitUI()
    {
        Rect_P_Rocker = MTUtils.FindComponent<RectTransform>(gameObject, "p_rocker");
        Rect_Rocker = MTUtils.FindComponent<RectTransform>(gameObject, "rocker");
        UGUIDrag p_rocker_Drag = MTUtils.FindComponent<UGUIDrag>(gameObject, "rocker");
        p_rocker_Drag.Event_PointerDown += OnRockerPointerDown;
        p_rocker_Drag.Event_Draging += OnRockerDraging;
        p_rocker_Drag.Event_DragEnd += OnRockerDragEnd;
        sCanvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
        Rect_HUDUI = MTUtils.FindComponent<RectTransform>(gameObject, "Rect_HUDUI");
        sp_hud = MTUtils.FindComponent<RectTransform>(gameObject, "sp_hud");
    }

    void OnRockerPointerDown(RectTransform rect_ob, Vector2 p2)
    {
        Rect_HUDUI.gameObject.SetActive(true);
        Rect_P_Rocker.anchoredPosition = p2;
        Rect_Rocker.anchoredPosition = p2;
        OnMoveStart?.Invoke();
        sp_hud.anchoredPosition = (Rect_Rocker.anchoredPosition - Rect_P_Rocker.anchoredPosition) * 0.5f;
        HUDFollow();
        isDrag = true;
    }

    float euler_y;
    void OnRockerDraging(RectTransform rect_ob, Vector2 p2)
    {
        // Angle at the base between the point one unit above it and the knob, used as the facing
        // direction.
        euler_y = UGUITools.GetAngleMin(Rect_P_Rocker.anchoredPosition + Vector2.up, Rect_P_Rocker.anchoredPosition, rect_ob.anchoredPosition);
        // Shifted by 90 degrees to become the yaw; for example, an angle of 90 gives a yaw of 0.
        po.y = euler_y - 90;
        Player_Orientation = Quaternion.Euler(po);
        OnMoveAngle?.Invoke(Player_Orientation);
        if (haveMaxDistance && Vector2.Distance(Rect_P_Rocker.anchoredPosition, Rect_Rocker.anchoredPosition) > maxDistance)
        {
            Vector2 oriPos = Rect_P_Rocker.anchoredPosition;
            // Drags the base toward the knob until the gap is exactly maxDistance; with the base
            // at (0,0), the knob at (80,0) and a max of 50, the base moves to (30,0).
            Rect_P_Rocker.anchoredPosition = Rect_Rocker.anchoredPosition - Vector2.ClampMagnitude(Rect_Rocker.anchoredPosition - oriPos, maxDistance);
        }
        sp_hud.anchoredPosition = (Rect_Rocker.anchoredPosition - Rect_P_Rocker.anchoredPosition) * 0.7f * 2.5f;
    }

    void OnRockerDragEnd(RectTransform rect_ob, Vector2 p2)
    {
        Rect_HUDUI.gameObject.SetActive(false);
        OnMoveEnd?.Invoke();
        isDrag = false;
    }

    /// <summary>
    /// Only y is ever written, so x and z stay zero and the rotation is a pure yaw.
    /// </summary>
    Vector3 po = Vector3.zero;
    void FixedUpdate()
    {
        if (isDrag)
        {
            HUDFollow();
        }
    }

    Vector2 ObjPos;

    public void HUDFollow()
    {
        ObjPos = Camera.main.WorldToViewportPoint(sPlayerActor.Raycast_down.position);
        // Viewport coordinates run from 0 to 1, so scaling by the canvas size gives canvas units;
        // for example, 0.5 on a canvas 1080 wide gives 540.
        ObjPos.x = sCanvas.sizeDelta.x * ObjPos.x;
        ObjPos.y = sCanvas.sizeDelta.y * ObjPos.y;
        Rect_HUDUI.GetComponent<RectTransform>().anchoredPosition = ObjPos;
    }
}
