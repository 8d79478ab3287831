/*
 * Fills a name tag: the caller sets the three public fields before start, and SuperOnStart writes
 * the name, shows a flag texture only when a flag key is given, and marks the player's own tag
 * with an orange name and an indicator image.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDPanel : UGUIHUD {
    protected override void SuperOnAwake()
    {
        base.SuperOnAwake();
    }

    public string PlayerName = "";

    public string PlayerFlag = "";

    public bool isPlayer = false;

    protected override void SuperOnStart()
    {
        base.SuperOnStart();
        MTUtils.FindComponent<Text>(gameObject, "tx_name").text = PlayerName;
        if (PlayerFlag=="") {
            MTUtils.FindComponent<RawImage>(gameObject, "sp_flag").gameObject.SetActive(false);
        } else {
            MTUtils.FindComponent<RawImage>(gameObject, "sp_flag").gameObject.SetActive(true);
            MTUtils.FindComponent<RawImage>(gameObject, "sp_flag").texture = UGUITexture.GetFlagTexture(PlayerFlag);
        }

        if (isPlayer)
        {
            // Only the player's tag is recolored; other tags keep the prefab's text color.
            MTUtils.FindComponent<Text>(gameObject, "tx_name").color = UGUITools.colorHx16toRGB("#FF7F00");
            MTUtils.FindComponent<Image>(gameObject, "isPlayer").gameObject.SetActive(true);
        }
        else
        {
            MTUtils.FindComponent<Image>(gameObject, "isPlayer").gameObject.SetActive(false);
        }
    }
}
