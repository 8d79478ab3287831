using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily sign-in: claiming gives gold once a day, stores the day for HomePanel, flies the coins
/// to Target and closes.
/// </summary>
public class SignInPanel : EffectWidget
{
    public ED_Void ED_OnClickClose;

    /// <summary>
    /// Where the coins fly to (the gold label).
    /// </summary>
    public Transform Target;

    Button btn_claim;
    RectTransform sp_coin;

    protected override void SuperOnAwake()
    {
        btn_claim = MTUtils.FindComponent<Button>(gameObject, "btn_claim");
        btn_claim.onClick.AddListener(OnClickClaim);
        sp_coin = MTUtils.FindComponent<RectTransform>(gameObject, "sp_coin");
    }

    void OnClickClaim()
    {
        btn_claim.interactable = false;
        DateTime t_now = DateTime.Now;
        // Already claimed today (opened from btn_signin): it only closes.
        if (PlayerPrefs.GetInt("GA-SignInDate", 0) == t_now.DayOfYear && PlayerPrefs.GetInt("GA-SignInYear", 0) == t_now.Year)
        {
            Close();
            return;
        }
        GameArchives.AddGold(100);
        PlayerPrefs.SetInt("GA-SignInDate", t_now.DayOfYear);
        PlayerPrefs.SetInt("GA-SignInYear", t_now.Year);
        PlayerPrefs.Save();
        SampleSound2D.PlayEffect("gold");
        Vector3 t_start = sp_coin.position;
        sp_coin.gameObject.SetActive(true);
        DOTween.To(() => 0f, (t) =>
        {
            sp_coin.position = Vector3.Lerp(t_start, Target.position, t);
        }, 1f, 0.6f).OnComplete(Close);
    }

    void Close()
    {
        ED_OnClickClose?.Invoke();
        FadeOutAndDestroy();
    }
}
