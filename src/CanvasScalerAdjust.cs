/*
 * Runs on Awake in both edit and play mode. It scales the canvas by Scale and sets its world
 * camera's orthographic size so that the view covers at least MinWidth by MinHeight canvas units.
 * It then sizes the RectTransform to the visible area, rounded to whole units.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 解决canvas分辨率自适应失效问题
/// </summary>
[ExecuteInEditMode]
public class CanvasScalerAdjust : MonoBehaviour
{
    public float Scale = 0.01f;
    public float MinWidth = 768;
    public float MinHeight = 1280;

    void ResetCamera()
    {
        Camera t_Camera = GetComponent<Canvas>().worldCamera;
        transform.localScale = Vector3.one * Scale;

        //调整摄像机大小，使canvas填充支持最小尺寸
        Vector2 t_Size = t_Camera.ViewportToWorldPoint(new Vector2(1, 1)) - t_Camera.ViewportToWorldPoint(new Vector2(0, 0));
        // This gives canvas units per unit of orthographic size on each axis. For example, a
        // height of 2 × size divided by size × 0.01 is 200, so the default 1280 needs a size of
        // 6.4.
        t_Size /= (t_Camera.orthographicSize * Scale);
        t_Camera.orthographicSize = Mathf.Max(MinWidth / t_Size.x, MinHeight / t_Size.y);

        //设置canvas实际大小
        t_Size = t_Camera.ViewportToWorldPoint(new Vector2(1, 1)) - t_Camera.ViewportToWorldPoint(new Vector2(0, 0));
        t_Size /= Scale;
        t_Size.x = (int)(t_Size.x + 0.5f);
        t_Size.y = (int)(t_Size.y + 0.5f);
        GetComponent<RectTransform>().sizeDelta = t_Size;
    }

    void Awake()
    {
        ResetCamera();
    }
}
