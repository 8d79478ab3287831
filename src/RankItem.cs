/*
 * Displays one row of the ranking list. Awake caches the child widgets, and each assignment to
 * SetRankData stores the row and redraws it at once. Start redraws any data that was already
 * assigned. Rows for the player use the second background, and the flag image is always hidden.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RankItem : MonoBehaviour
{
    #region UI

    private RawImage sp_NationalFlag;

    private Image sp_bg_01;

    private Image sp_bg_02;

    private Text tx_Ranking;

    private Text tx_Name;

    private Text tx_Time;

    private Text tx_Add;

    #endregion

    #region DataBind

    public WinPanel.RankData SetRankData {
        get
        {
            return mRankData;
        }
        set
        {
            mRankData = value;
            UpdateShowData(mRankData);
        }
    }

    private WinPanel.RankData mRankData;

    #endregion

    private void Awake()
    {   
        sp_NationalFlag = MTUtils.FindComponent<RawImage>(gameObject, "sp_NationalFlag");
        tx_Ranking = MTUtils.FindComponent<Text>(gameObject, "tx_ranking");
        tx_Name = MTUtils.FindComponent<Text>(gameObject, "tx_name");
        tx_Time = MTUtils.FindComponent<Text>(gameObject, "tx_time");
        tx_Add = MTUtils.FindComponent<Text>(gameObject, "tx_add");
        sp_bg_01 = MTUtils.FindComponent<Image>(gameObject, "sp_bg_01");
        sp_bg_02 = MTUtils.FindComponent<Image>(gameObject, "sp_bg_02");
    }

    private void Start()
    {
        // Redraws data that was set before Start; rows without data stay as they are.
        if (mRankData!=null)
        {
            SetRankData = mRankData;
        }
    }

    private void UpdateShowData(WinPanel.RankData data)
    {
        sp_bg_01.gameObject.SetActive(!data.IsPlayer);
        sp_bg_02.gameObject.SetActive(data.IsPlayer);
        sp_NationalFlag.gameObject.SetActive(false);
        tx_Ranking.text = $"{data.Ranking}";
        tx_Name.text = data.Name;
        tx_Time.text = data.MaxScore;
        // A positive AddScore shows as "+120" for 120; zero or negative values leave the field
        // blank.
        if (data.AddScore > 0)
        {
            tx_Add.text = "+" + data.AddScore;
        }
        else
        {
            tx_Add.text = "";
        }
    }
}
