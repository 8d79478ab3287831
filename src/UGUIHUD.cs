using UnityEngine;

/// <summary>
/// A panel that follows a world Target over the Canvas. Each LateUpdate it places itself at the
/// Target's viewport point scaled by the Canvas size, as HandlePanel.HUDFollow does, so it
/// belongs under a Canvas-sized parent anchored at the lower left.
/// </summary>
public class UGUIHUD : EffectWidget
{
    public Transform Target;
    public Vector3 Offset;

    RectTransform sRectTransform;
    RectTransform sCanvas;

    protected override void SuperOnAwake()
    {
        sRectTransform = GetComponent<RectTransform>();
        sCanvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
    }

    void LateUpdate()
    {
        // A destroyed Target counts as null, and the panel then stays where it is.
        if (Target == null)
        {
            return;
        }
        Vector2 t_Pos = Camera.main.WorldToViewportPoint(Target.position + Offset);
        t_Pos.x = sCanvas.sizeDelta.x * t_Pos.x;
        t_Pos.y = sCanvas.sizeDelta.y * t_Pos.y;
        sRectTransform.anchoredPosition = t_Pos;
    }
}
