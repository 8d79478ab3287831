using UnityEngine;
using DG.Tweening;

/// <summary>
/// Makes panels from their prefabs and changes scenes through the loading scene.
/// </summary>
public class PanelManager
{
    /// <summary>
    /// The open effect: None shows the panel at once, FadeIn fades its alpha from 0 to 1.
    /// </summary>
    public enum CloseType
    {
        None, FadeIn
    }

    /// <summary>
    /// Copies the prefab under parent and calls init with the panel after its Awake and before its
    /// Start. A scale other than 1 grows the panel from that scale to 1 with the ease.
    /// </summary>
    public static T Create<T>(string path, GameObject parent, ED_1Param<T> init = null, CloseType closeType = CloseType.None, float scale = 1f, Ease ease = Ease.Linear) where T : Component
    {
        GameObject t_Obj = MTUtils.InstantiateDump(path, parent);
        T t_Panel = t_Obj.GetComponent<T>();
        if (init != null)
        {
            init(t_Panel);
        }
        if (closeType == CloseType.FadeIn)
        {
            CanvasGroup t_Group = t_Obj.GetComponent<CanvasGroup>();
            if (t_Group == null)
            {
                t_Group = t_Obj.AddComponent<CanvasGroup>();
            }
            t_Group.alpha = 0f;
            // The id lets FadeOutAndDestroy replace this fade.
            DOTween.To(() => t_Group.alpha, (a) => { t_Group.alpha = a; }, 1f, 0.3f).SetUpdate(true).SetId(t_Group);
        }
        if (scale != 1f)
        {
            Transform t_Trans = t_Obj.transform;
            t_Trans.localScale = Vector3.one * scale;
            DOTween.To(() => t_Trans.localScale.x, (s) => { t_Trans.localScale = Vector3.one * s; }, 1f, 0.3f).SetEase(ease).SetUpdate(true);
        }
        return t_Panel;
    }

    public static void LoadScene(string name)
    {
        LoadingScene.GotoScene(name);
    }
}
