using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Round HUD: survivors left, score, KO marks over fallen actors and the player's kill tips.
/// </summary>
public class GameDataPanel : EffectWidget
{
    /// <summary>
    /// Actors still standing, the player included.
    /// </summary>
    public int mSurplus = 0;

    /// <summary>
    /// The player's kills this round.
    /// </summary>
    public int mKillIndex = 0;

    int mScore = 0;
    Text tx_surplus;
    Text tx_score;
    Text tx_killname;
    GameObject mKillTips;
    RectTransform sp_ko;
    RectTransform sCanvas;

    protected override void SuperOnAwake()
    {
        tx_surplus = MTUtils.FindComponent<Text>(gameObject, "tx_surplus");
        tx_score = MTUtils.FindComponent<Text>(gameObject, "tx_score");
        mKillTips = MTUtils.FindGameObjectByName(gameObject, "KillTips");
        tx_killname = MTUtils.FindComponent<Text>(gameObject, "tx_killname");
        sp_ko = MTUtils.FindComponent<RectTransform>(gameObject, "sp_ko");
        sCanvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
    }

    protected override void SuperOnStart()
    {
        tx_surplus.text = "" + mSurplus;
        tx_score.text = "" + mScore;
    }

    public void Surplue()
    {
        mSurplus--;
        tx_surplus.text = "" + mSurplus;
    }

    public void AddScore(int score)
    {
        mScore += score;
        tx_score.text = "" + mScore;
    }

    /// <summary>
    /// Shows a copy of sp_ko for a second over the target's screen point (sp_ko's parent is
    /// canvas-sized and centred).
    /// </summary>
    public void PopupKO(Transform target)
    {
        Vector3 t_view = Camera.main.WorldToViewportPoint(target.position);
        RectTransform t_ko = Instantiate(sp_ko, sp_ko.parent);
        t_ko.gameObject.SetActive(true);
        t_ko.anchoredPosition = new Vector2((t_view.x - 0.5f) * sCanvas.sizeDelta.x, (t_view.y - 0.5f) * sCanvas.sizeDelta.y);
        DOTween.To(() => 0f, (float a) => { }, 1f, 1f).OnComplete(() =>
        {
            Destroy(t_ko.gameObject);
        });
    }

    /// <summary>
    /// Counts the player's kill and shows the fallen actor's name for two seconds.
    /// </summary>
    public void ShowKillTips(string name)
    {
        mKillIndex++;
        tx_killname.text = name;
        mKillTips.SetActive(true);
        CancelInvoke("HideKillTips");
        Invoke("HideKillTips", 2f);
    }

    void HideKillTips()
    {
        mKillTips.SetActive(false);
    }
}
