/*
 * Shows a queue of unlock rewards one at a time. On start, the panel takes the first entry in
 * Lis_UnclockData, sets its icon and plays the animator state for its type. Named animation events
 * then call back into the panel. An unlock event passes the entry's key to the matching delegate
 * and removes the entry. The popup-end event runs the cycle again on the next entry. When the list
 * is empty the panel destroys itself. Lis_UnclockData is read in SuperOnStart, so it must be
 * filled before then.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class GiftPanel :EffectWidget
{
    public ED_Void_S OnUnclockEffect;
    public ED_Void_S OnUnclockCharacter;
    public ED_Void OnUnclockMap;
    public ED_Void_S OnUnclockColor;

    /// <summary>
    /// Works as a queue: only index 0 is shown, and each unlock callback removes index 0 before the
    /// next cycle reads it again.
    /// </summary>
    public List<GameArchives.UnclockData> Lis_UnclockData = new List<GameArchives.UnclockData>();
    public string Icon = "";

    private Image GiftIcon;
    private Animator sAnimator;
    private UGUIAnimationEvent sUGUIAnimationEvent;

    public enum GiftType
    {
        Color,Map,Character
    }

    protected override void SuperOnAwake()
    {
        sAnimator = gameObject.GetComponent<Animator>();
        sUGUIAnimationEvent = gameObject.GetComponent<UGUIAnimationEvent>();
        // These keys must match the event names fired by the animation clips; a clip firing an
        // unregistered name reaches none of these methods.
        sUGUIAnimationEvent.SetCallBackEvent("GiftPopupEnd", GiftPopupEnd);
        GiftIcon = MTUtils.FindComponent<Image>(gameObject, "GiftIcon");
        sUGUIAnimationEvent.SetCallBackEvent("UnclockColor", UnclockColor);
        sUGUIAnimationEvent.SetCallBackEvent("UnclockMap", UnclockMap);
        sUGUIAnimationEvent.SetCallBackEvent("UnclockCharacter", UnclockCharacter);
    }

    protected override void SuperOnStart()
    {
        DoCallBack();
    }

    private void DoCallBack()
    {
        if (Lis_UnclockData.Count > 0)
        {
            GiftIcon.sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, Lis_UnclockData[0].UnclockIcon);
            // Type codes map to states: 1 is color, 2 is map and 3 is character. Any other value
            // plays no state.
            if (Lis_UnclockData[0].UnclockType == 1)
            {
                sAnimator.Play("giftgetcolor");
            }
            else if (Lis_UnclockData[0].UnclockType == 2)
            {
                sAnimator.Play("giftgetmap");
            }
            else if (Lis_UnclockData[0].UnclockType == 3)
            {
                sAnimator.Play("giftgetcharacter");
            }
        }
        else
        {
            DirectDestroy();
        }
    }

    void GiftPopupEnd()
    {
        DoCallBack();
    }

    void UnclockColor()
    {
        OnUnclockColor?.Invoke(Lis_UnclockData[0].UnclockKey);
        if (Lis_UnclockData.Count > 0)
        {
            Lis_UnclockData.RemoveAt(0);
        }
    }

    void UnclockMap()
    {
        OnUnclockMap?.Invoke();
        if (Lis_UnclockData.Count > 0)
        {
            Lis_UnclockData.RemoveAt(0);
        }
    }

    void UnclockCharacter()
    {
        OnUnclockCharacter?.Invoke(Lis_UnclockData[0].UnclockKey);
        if (Lis_UnclockData.Count > 0)
        {
            Lis_UnclockData.RemoveAt(0);
        }
    }

    void UnclockEffect()
    {
        OnUnclockEffect?.Invoke(Lis_UnclockData[0].UnclockKey);
        if (Lis_UnclockData.Count > 0)
        {
            Lis_UnclockData.RemoveAt(0);
        }
    }


}
