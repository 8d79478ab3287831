/*
 * Runs the end-of-match screen after a loss: level badge, experience bar, unlocked gifts, match
 * stats, the killer's name and a ranking list. Callers set the public fields (ranking, kills,
 * score, previous progress, level-up count, killer, optional rank rows) before start. SuperOnStart
 * fills the texts and builds up to 20 ranking rows, either from the rank templates or by
 * re-sorting the given rows. It then starts the experience animation and the list scroll on short
 * delays. During level-ups, OnUpLevelEnd, the animation event ChangeLevelIcon and the gift popup
 * share sUpLevel and the queue of gift icons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;



public class LosePanel : EffectWidget
{

    public string GiftIcon = "";

    /// <summary>
    /// Queue of unlocked gift icons. ChangeLevelIcon shows and removes them one per level-up, and
    /// the popup refuses to close while any are left.
    /// </summary>
    private List<string> Lis_GiftIcom = new List<string>();
        
    public Actor        KillPlayer;

    public ED_Void      Event_OnClickContinue;

    public ED_Void      Event_OnClickNoAds;

    public int          mRanking = 0;

    public int          mKills = 0;

    public int          AddAllScore;

    /// <summary>
    /// Bar fill before this match's experience is added; SuperOnStart puts the slider here before
    /// any tween runs.
    /// </summary>
    public float        LastExpProgress = 0;

    /// <summary>
    /// Number of levels gained this match; it drives how many times the bar fills to 1 before
    /// settling.
    /// </summary>
    public int          UpLevel = 0;

    private Text        tx_exp;

    private ExpTemplate NowExpTemp;

    private ParticleSystem uilevelup;

    private Animator    sAnimator;

    private UGUISlider  slider_level;

    /// <summary>
    /// Called each time the bar tween reaches 1. It plays the level_up animation and counts one
    /// level off. While levels remain, it restarts the bar from 0, so UpLevel 2 gives two full
    /// passes and then a final tween to the current progress.
    /// </summary>
    private void OnUpLevelEnd()
    {
        MTUtils.FindComponent<Animator>(gameObject, "levelicon").Play("level_up");
        sUpLevel--;
        if (sUpLevel>0)
        {
            slider_level.Value = 0;
            slider_level.TweenAdd(1, OnUpLevelEnd, Ease.Linear);
        }
        else
        {
            // At level 25 the bar is shown full and the experience text is hidden instead of
            // tweening to a progress value.
            if (NowExpTemp.Level == 25)
            {
                slider_level.Value = 1f;
                tx_exp.gameObject.SetActive(false);
            }
            else
            {
                slider_level.Value = 0;
                slider_level.TweenAdd(GameArchives.GetExpProgress(), null);
                tx_exp.gameObject.SetActive(true);
                // The text shows experience within the current level over that level's span. For
                // example, PlayerExp 150, LastExp 100 and MaxExp 300 give "50/200".
                tx_exp.text = (GameArchives.PlayerExp - NowExpTemp.LastExp) + "/" + (NowExpTemp.MaxExp - NowExpTemp.LastExp);
            }
        }
    }

    /// <summary>
    /// Level-ups still to play. It is set from UpLevel and decremented in OnUpLevelEnd, and
    /// ChangeLevelIcon reads it to choose the badge.
    /// </summary>
    private int sUpLevel = 0;

    private void PlayExpAdd()
    {
        // With level-ups, the bar first fills to 1 and OnUpLevelEnd chains the rest; otherwise it
        // tweens straight to the current progress.
        if (UpLevel > 0)
        {
            sUpLevel = UpLevel;
            slider_level.TweenAdd(1, OnUpLevelEnd, Ease.Linear);
        }
        else
        {
            if (NowExpTemp.Level == 25)
            {
                tx_exp.gameObject.SetActive(false);
                slider_level.Value = 1f;
            }
            else
            {
                slider_level.TweenAdd(GameArchives.GetExpProgress(), null);
                tx_exp.gameObject.SetActive(true);
                tx_exp.text = (GameArchives.PlayerExp - NowExpTemp.LastExp) + "/" + (NowExpTemp.MaxExp - NowExpTemp.LastExp);
            }
        }
    }

    protected override void SuperOnAwake()
    {
        GameArchives.t_page_table_now = 4;
        mContent = MTUtils.FindComponent<RectTransform>(gameObject, "Content");
        mRanking_Model = MTUtils.FindComponent<RankItem>(gameObject, "ranking_model");
        // The list view and mContent are both looked up on the object named Content.
        mListView = MTUtils.FindComponent<ListScrollRect>(gameObject, "Content");
        mScrollRect = MTUtils.FindComponent<RectTransform>(gameObject, "PlayerRanking");
        MTUtils.FindComponent<Button>(gameObject, "btn_Continue").onClick.AddListener(() =>
        {
            Event_OnClickContinue?.Invoke();
        });
        MTUtils.FindComponent<Button>(gameObject, "btn_Noad").onClick.AddListener(() =>
        {
            Event_OnClickNoAds?.Invoke();
        });

        uilevelup = MTUtils.FindComponent<ParticleSystem>(gameObject, "uilevelup");

        sAnimator = MTUtils.FindComponent<Animator>(gameObject, "GiftPanel");
        sAnimator.gameObject.SetActive(false);

        slider_level = MTUtils.FindComponent<UGUISlider>(gameObject, "slider_level");
        // The levelicon animation fires ChangeLevelIcon by name, which swaps the badge partway
        // through each level_up clip.
        MTUtils.FindComponent<UGUIAnimationEvent>(gameObject, "levelicon").SetCallBackEvent("ChangeLevelIcon", ChangeLevelIcon);
    }

    protected override void SuperOnStart()
    {
        slider_level.Value = LastExpProgress;
        NowExpTemp = GameArchives.GetExpTemp();
        if (UpLevel>0)
        {
            // With level-ups, the badge starts at the old level, for example level_3 when the
            // current level is 5 and UpLevel is 2, and ChangeLevelIcon steps it up.
            MTUtils.FindComponent<Image>(gameObject, "levelicon").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Level, "level_" + (GameArchives.GetExpTemp().Level - UpLevel));
            if (GameArchives.Lis_UnclockData.Count>0)
            {
                sAnimator.gameObject.SetActive(true);
            }
            for (var i = 0; i < GameArchives.Lis_UnclockData.Count; i++)
            {
                Lis_GiftIcom.Add(GameArchives.Lis_UnclockData[i].UnclockIcon);
            }
            // The gift popup closes only after every queued gift icon has been shown.
            MTUtils.FindComponent<Button>(sAnimator.gameObject, "bg").onClick.AddListener(()=> {
                if (Lis_GiftIcom.Count>0)
                {
                    Debug.Log("--------Have Gift Not Show");
                    return;
                }
                sAnimator.gameObject.SetActive(false);
            });
        }
        else
        {
            MTUtils.FindComponent<Image>(gameObject, "levelicon").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Level, "level_" + GameArchives.GetExpTemp().Level);
        }
        tx_exp = MTUtils.FindComponent<Text>(gameObject, "tx_exp");
        tx_exp.gameObject.SetActive(false);

        MTUtils.FindComponent<Text>(gameObject, "tx_ranking").text = $"{ mRanking }";
        MTUtils.FindComponent<Text>(gameObject, "tx_kills").text = StringTemplate.Tem("@1022").text + mKills;
        MTUtils.FindComponent<Text>(gameObject, "tx_score").text = StringTemplate.Tem("@1023").text + AddAllScore;

        MTUtils.FindComponent<Text>(gameObject, "tx_killname").text = KillPlayer._name;


        SampleSound2D.StopBackground();
        SampleSound2D.PlayEffect("gameOver");
        // With no rows given, InitData builds them from the rank templates. Otherwise the given
        // rows are re-ranked with the player's new experience.
        if (lis_RankData.Count == 0)
        {
            InitData();
        }
        else
        {
            // The first three given rows are dropped before re-ranking.
            lis_RankData.RemoveAt(0);
            lis_RankData.RemoveAt(0);
            lis_RankData.RemoveAt(0);
            var mtempData = new List<WinPanel.RankData>();
            mMapGardeDataIndex = lis_RankData.FindIndex(temp => temp.Id == GameArchives.GameCenterID);
            lis_RankData[mMapGardeDataIndex].MaxScore = "" + GameArchives.PlayerExp;
            // Sorts by MaxScore descending, parsed as an integer after stripping commas, so
            // "1,200" ranks above "950". Equal scores keep ascending Ranking order.
            lis_RankData.Sort((WinPanel.RankData t1, WinPanel.RankData t2) =>
            {
                var r1 = t2.MaxScore.Replace(",","");
                var s1 = t1.MaxScore.Replace(",","");
                var r = (int.Parse(r1).CompareTo(int.Parse(s1)));
                if (r==0)
                {
                    return t1.Ranking.CompareTo(t2.Ranking);

                }
                else {
                    return r;
                }
            });
            // Rows above the player keep their ranks. The player's rank is one more than the row
            // above, or 1 at the top, and each row after is renumbered consecutively.
            mMapGardeDataIndex = lis_RankData.FindIndex(temp => temp.Id == GameArchives.GameCenterID);
            if (mMapGardeDataIndex==0)
            {
                lis_RankData[mMapGardeDataIndex].Ranking = 1;
            }
            else {
                lis_RankData[mMapGardeDataIndex].Ranking = lis_RankData[mMapGardeDataIndex-1].Ranking + 1;
            }
            for (int i = mMapGardeDataIndex + 1; i < lis_RankData.Count; i++)
            {
                lis_RankData[i].Ranking = lis_RankData[i-1].Ranking + 1;
            }
            // The window is up to 20 rows: the top 20 if the player is in the first ten, the last 20
            // near the end, and otherwise ten rows above the player and nine below.
            if (mMapGardeDataIndex<10)
            {
                mtempData = lis_RankData.GetRange(0, Mathf.Min(20, lis_RankData.Count));
            }
            else if (mMapGardeDataIndex>lis_RankData.Count-10)
            {
                mtempData = lis_RankData.GetRange(Mathf.Max(0, lis_RankData.Count - 20), Mathf.Min(20, lis_RankData.Count));
            }
            else {
                mtempData = lis_RankData.GetRange(mMapGardeDataIndex-10, 20);
            }
            lis_RankData.Clear();
            lis_RankData = new List<WinPanel.RankData>(mtempData);
            // The player's index is found again because it now refers to the shortened window.
            mMapGardeDataIndex = lis_RankData.FindIndex(temp => temp.Id == GameArchives.GameCenterID);
        }
        mListView.ED_UpdateItem += UpdateItemInfo;
        // The list view creates item objects through InstantiateItem and fills them through
        // UpdateItemInfo as rows come into view.
        mListView.ListViewTranCount(lis_RankData.Count, InstantiateItem, 0);
        // Both steps are started by Invoke with method names, so renames must match these strings.
        Invoke("PlayExpAdd", 0.2f);

        Invoke("ContentToMaxMap", 0.3f);
    }

    private void ChangeLevelIcon()
    {
        // sUpLevel has already been decremented when this event fires. With level 5 and two
        // level-ups, the badge becomes level_4 and then level_5.
        MTUtils.FindComponent<Image>(gameObject, "levelicon").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Level, "level_" + (NowExpTemp.Level - sUpLevel));
        if (Lis_GiftIcom.Count > 0)
        {
            MTUtils.FindComponent<Image>(gameObject, "icon_gift").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, Lis_GiftIcom[0]);
            Lis_GiftIcom.RemoveAt(0);
            sAnimator.Play("giftup");
        }
        uilevelup.Play();
    }

    #region RankList
    /// <summary>
    /// Spawned row views keyed by the list view's model index; the same view is reused for
    /// different data indexes.
    /// </summary>
    private Dictionary<int, RankItem> mDic_RankItem = new Dictionary<int, RankItem>();

    public List<WinPanel.RankData> lis_RankData = new List<WinPanel.RankData>();

    /// <summary>
    /// Walks the rank templates in list order until the player's experience is strictly greater
    /// than an entry's. Entries passed before that are added with a cap that keeps at most 19. The
    /// player is inserted at rank i + 1, and the following templates are added with their ranking
    /// shifted down by one.
    /// </summary>
    private void InitData()
    {
        var temps = RankTemplate.Lis();
        var stemp = GameArchives.PlayerExp;
        for (var i = 0; i < temps.Count; i++)
        {
            if (stemp > temps[i].Exp)
            {
                lis_RankData.Add(new WinPanel.RankData(GameArchives.PlayerName, GameArchives.PlayerNationality, i + 1, GameArchives.PlayerExp, AddAllScore, true));
                // Nine rows follow the player, plus 10 - i when the player is within the first
                // ten. For example, i = 3 gives 3 rows above, the player and 16 below, so there
                // are 20 rows. Deep in the list, the cap leaves 10 above and 9 below.
                var mLastCount = 9;
                if (i<10)
                {
                    mLastCount += (10 - i);
                }
                for (int j = 0; j < mLastCount; j++)
                {
                    if (i + j < temps.Count)
                    {
                        lis_RankData.Add(new WinPanel.RankData(temps[i + j].PlayerName, temps[i + j].NationalFlag.ToLower(), temps[i + j].Ranking + 1, temps[i + j].Exp, 0, false));
                        // Past 20 rows the oldest one is dropped, so the window slides down with
                        // each added template.
                        if (lis_RankData.Count > 20)
                        {
                            lis_RankData.RemoveAt(0);
                        }
                    }
                }
                break;
            }
            else
            {
                // If no template has less experience, the player takes the last template's place
                // with rank equal to the template count, and that template is not added.
                if (i==temps.Count-1)
                {
                    lis_RankData.Add(new WinPanel.RankData(GameArchives.PlayerName, GameArchives.PlayerNationality, temps.Count, GameArchives.PlayerExp, AddAllScore, true));
                    if (lis_RankData.Count>=20)
                    {
                        lis_RankData.RemoveAt(0);
                    }
                    continue;
                }

                lis_RankData.Add(new WinPanel.RankData(temps[i].PlayerName, temps[i].NationalFlag.ToLower(), temps[i].Ranking, temps[i].Exp, 0, false));
                if (lis_RankData.Count>=20)
                {
                    lis_RankData.RemoveAt(0);
                }
                continue;
            }
        }

        // The index points at the player's row and is used by ContentToMaxMap as the scroll
        // target.
        mMapGardeDataIndex = lis_RankData.FindIndex(temp => temp.IsPlayer);
    }

    private int mMapGardeDataIndex = 0;

    private ListScrollRect mListView;

    private RectTransform mContent;

    private RectTransform mScrollRect;

    private RankItem mRanking_Model;

    private void ContentToMaxMap ()
    {
        // Largest y Content can scroll to before its bottom passes the viewport.
        float mMinY = mContent.rect.height - mScrollRect.rect.height;
        // Targets the row just above the player, or the player's own row at index 0, with the
        // negated row y capped at the maximum scroll.
        float tempY = mListView.GetAnchoredPositionByDataIndex(mMapGardeDataIndex-1 >= 0 ? mMapGardeDataIndex-1 : mMapGardeDataIndex).y;
        tempY = -tempY > mMinY ? mMinY : -tempY;
        // Start position: the last row's negated y minus the viewport height, capped the same way,
        // so the list opens near its bottom.
        float tempY2 = -mListView.GetAnchoredPositionByDataIndex(lis_RankData.Count - 1).y - mScrollRect.rect.height > mMinY ? mMinY : -mListView.GetAnchoredPositionByDataIndex(lis_RankData.Count - 1).y - mScrollRect.rect.height;

        // The list snaps to the bottom, then eases over 1.5 seconds up to the player's row and
        // refreshes the visible items when done.
        mContent.anchoredPosition = new Vector2(mContent.anchoredPosition.x, tempY2);
        DOTween.To(() => mContent.anchoredPosition.y, (float a) =>
        {
            mContent.anchoredPosition = new Vector2(mContent.anchoredPosition.x, a);
        }, tempY, 1.5f).SetEase(Ease.InOutCubic).OnComplete(()=> {mListView.UpdateShow();});
    }

    private void UpdateItemInfo(int modelIndex, int dataIndex)
    {
        // Skips model indexes that have no spawned view and data indexes past the end of the rows.
        if (mDic_RankItem.ContainsKey(modelIndex) && lis_RankData.Count > dataIndex)
        {
            mDic_RankItem[modelIndex].SetRankData = lis_RankData[dataIndex];
        }
    }

    private Transform InstantiateItem(int modelIndex, int dataIndex)
    {
        var mItem = Instantiate(mRanking_Model, mListView.transform);
        mItem.gameObject.SetActive(true);
        mItem.name = "PlayerRank_" + modelIndex;
        // Dictionary.Add throws if the list view asks for the same model index twice.
        mDic_RankItem.Add(modelIndex, mItem);
        return mItem.transform;
    }

    #endregion
}
