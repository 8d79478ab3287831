/*
 * Gives a UI object press feedback and a click callback. A press fades the CanvasGroup alpha to
 * 0.3 over 0.1 s with a light haptic pulse. Dragging off the pressed object restores the alpha,
 * and dragging back onto it dims it again. Releasing while still touched fires onClick, an
 * optional sound and a medium pulse, then restores the alpha. mTouched guards both fades so each
 * one starts once per change of state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
public class CustomButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Action onClick;
    public bool NeedClickUpSound = true;
    CanvasGroup mCanvasGroup;
    bool mTouched;
    protected virtual void Start()
    {
        mCanvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (!mCanvasGroup)
        {
            mCanvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    void OnEnable()
    {
        // Re-enabling a button that was disabled while pressed brings it back to full alpha.
        Untouch();
    }

    void Touch()
    {
        if (!mTouched)
        {
            // Fades use the CanvasGroup as their tween id, so this call stops an opposite fade
            // that is still running. SetUpdate(true) keeps the fade going when the time scale is
            // zero.
            DOTween.Kill(mCanvasGroup);
            DOTween.To(() => mCanvasGroup.alpha, (a) => { mCanvasGroup.alpha = a; }, 0.3f, 0.1f).SetUpdate(true).SetEase(Ease.Linear).SetId(mCanvasGroup);
            GameApplication.Instance.TapticImpact(MTApplication.TapticImpactType.Light);
            mTouched = true;
        }

    }

    void Untouch()
    {
        if (mTouched)
        {
            DOTween.Kill(mCanvasGroup);
            DOTween.To(() => mCanvasGroup.alpha, (a) => { mCanvasGroup.alpha = a; }, 1f, 0.1f).SetUpdate(true).SetEase(Ease.Linear).SetId(mCanvasGroup);
            mTouched = false;
        }
    }

    /// <summary>
    /// Walks up the parents from the object under the pointer. It is true only when the pressed
    /// object is that object or one of its ancestors.
    /// </summary>
    bool IsInButton(PointerEventData eventData)
    {
        var t_TestObj = eventData.pointerEnter;
        while (t_TestObj)
        {

            if (t_TestObj == eventData.pointerPress)
            {
                return true;
            }

            if (t_TestObj.transform.parent)
            {
                t_TestObj = t_TestObj.transform.parent.gameObject;
            }
            else
            {
                break;
            }
        }
        return false;
    }
    public void OnBeginDrag(PointerEventData eventData)
    {

    }

    public void OnDrag(PointerEventData eventData)
    {
        if (IsInButton(eventData))
        {
            Touch();
        }
        else
        {
            Untouch();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Touch();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (mTouched)
        {
            if (onClick != null)
            {
                onClick();
            }
            if (NeedClickUpSound)
            {
                SampleSound2D.PlayEffect("2001");
            }
            GameApplication.Instance.TapticImpact(MTApplication.TapticImpactType.Medium);
        }
        Untouch();
    }
}
