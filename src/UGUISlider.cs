using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// A progress bar: Value, 0 to 1, is the fillAmount of the Image on the same object.
/// </summary>
public class UGUISlider : MonoBehaviour
{
    Image sImage;

    public float Value
    {
        get
        {
            return Fill.fillAmount;
        }
        set
        {
            Fill.fillAmount = value;
        }
    }

    /// <summary>
    /// Looked up on first use, since callers may set Value before this object's Awake.
    /// </summary>
    Image Fill
    {
        get
        {
            if (sImage == null)
            {
                sImage = GetComponent<Image>();
            }
            return sImage;
        }
    }

    /// <summary>
    /// Moves Value to target over 0.5 s of unscaled time, then calls onComplete if given.
    /// </summary>
    public void TweenAdd(float target, ED_Void onComplete, Ease ease = Ease.Linear)
    {
        DOTween.To(() => Value, (v) => { Value = v; }, target, 0.5f).SetEase(ease).SetUpdate(true).OnComplete(() =>
        {
            onComplete?.Invoke();
        });
    }
}
