/*
 * PopupTips makes the panel under the Canvas object and stores the text in mTips; SuperOnStart
 * puts it on tx_tips, and HideTips fades and destroys the panel 1.5 s later.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short toast on tx_tips that fades after 1.5 s.
/// </summary>
public class PopupTipsPanel : EffectWidget
{
    public string mTips = "";

    public static void PopupTips(string tips)
    {
        PanelManager.Create<PopupTipsPanel>("UI/Prefabs/PopupTipsPanel", GameObject.Find("Canvas"), (panel) =>
        {
            panel.mTips = tips;
        });
    }

    protected override void SuperOnStart()
    {
        MTUtils.FindComponent<Text>(gameObject, "tx_tips").text = mTips;
        Invoke("HideTips", 1.5f);
    }

    void HideTips()
    {
        FadeOutAndDestroy();
    }
}
