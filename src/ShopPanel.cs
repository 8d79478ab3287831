using UnityEngine.UI;

/// <summary>
/// The shop page; its close button fires ED_OnClickClose and closes it.
/// </summary>
public class ShopPanel : EffectWidget
{
    public PlayerActor sPlayerActor;
    public ED_Void ED_OnClickClose;

    protected override void SuperOnAwake()
    {
        MTUtils.FindComponent<Button>(gameObject, "btn_close").onClick.AddListener(() =>
        {
            ED_OnClickClose?.Invoke();
            FadeOutAndDestroy();
        });
    }
}
