using UnityEngine;
using DG.Tweening;

/// <summary>
/// Base of every panel. Awake and Start call SuperOnAwake and SuperOnStart, which panels
/// override instead of declaring Awake or Start.
/// </summary>
public class EffectWidget : MonoBehaviour
{
    void Awake()
    {
        SuperOnAwake();
    }

    void Start()
    {
        SuperOnStart();
    }

    protected virtual void SuperOnAwake()
    {
    }

    protected virtual void SuperOnStart()
    {
    }

    /// <summary>
    /// Fades the CanvasGroup alpha to 0 in unscaled time, then destroys the object. A CanvasGroup
    /// is added if the object has none. The fade replaces a running open fade.
    /// </summary>
    public void FadeOutAndDestroy()
    {
        CanvasGroup t_Group = GetComponent<CanvasGroup>();
        if (t_Group == null)
        {
            t_Group = gameObject.AddComponent<CanvasGroup>();
        }
        DOTween.Kill(t_Group);
        DOTween.To(() => t_Group.alpha, (a) => { t_Group.alpha = a; }, 0f, 0.3f).SetUpdate(true).SetId(t_Group).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    public void DirectDestroy()
    {
        Destroy(gameObject);
    }
}
