/*
 * Drives the end-of-game panel. It shows kills and score, animates experience with one full bar
 * per level gained, reveals unlocked gift icons one per level-up, and scrolls a leaderboard to the
 * player. When no rows are supplied it builds them from rank templates. Supplied rows fill the
 * podium first; the rest are re-sorted with the player's current experience, renumbered and cut to
 * a window of up to 20 rows. A finished rewarded ad doubles the score, adds gold and rebuilds the
 * rows. Awake finds the widgets, and Start fills the data and schedules the animations.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class WinPanel : EffectWidget
{
    public List<RankData> lis_RankData = new List<RankData>();
    List<RankItem> lis_TopThree = new List<RankItem>();
    Dictionary<int, RankItem> mDic_RankItem = new Dictionary<int, RankItem>();
    List<string> Lis_GiftIcom = new List<string>();//有几个礼包在显示
    public ED_Void Event_OnClickContinue;
    public ED_Void Event_OnClickNoAds;
    public TimeSpan PlayerGameTime;
    public int Kills;
    public int AddAllScore;
    /// <summary>
    /// Bar fraction from before this game. Start sets the slider to it before the gain animation
    /// runs.
    /// </summary>
    public float LastExpProgress;
    /// <summary>
    /// Number of levels gained this game. Zero takes the plain progress path in PlayExpAdd.
    /// </summary>
    public int UpLevel;
    Text tx_exp;
    ParticleSystem uilevelup;

    UGUISlider slider_level;
    Text mTx_BestTime;
    Text mTx_Kills;
    Button btn_Noad;
    GoldPanel sGoldPanel;

    ExpTemplate NowExpTemp;
    Animator sAnimator;
    protected override void SuperOnAwake()
    {
        GameArchives.t_page_table_now = 3;
        mContent = MTUtils.FindComponent<RectTransform>(gameObject, "Content");
        // The continue button does nothing unless a handler is subscribed.
        MTUtils.FindComponent<Button>(gameObject, "btn_Continue").onClick.AddListener(delegate ()
        {
            if(Event_OnClickContinue != null)
            {
                Event_OnClickContinue();
            }
        });
        mRanking_Model = MTUtils.FindComponent<RankItem>(gameObject, "ranking_model");
        mListView = MTUtils.FindComponent<ListScrollRect>(gameObject, "Content");
        mScrollRect = MTUtils.FindComponent<RectTransform>(gameObject, "PlayerRanking");
        mTx_BestTime = MTUtils.FindComponent<Text>(gameObject, "tx_BestTime");
        mTx_Kills = MTUtils.FindComponent<Text>(gameObject, "tx_Kills");
        btn_Noad = MTUtils.FindComponent<Button>(gameObject, "btn_Noad");
        btn_Noad.onClick.AddListener(OnClickAds);
        sGoldPanel = GoldPanel.Create(mTx_Kills.transform.parent.gameObject);
        uilevelup = MTUtils.FindComponent<ParticleSystem>(gameObject, "uilevelup");
        sAnimator = MTUtils.FindComponent<Animator>(gameObject, "GiftPanel");
        // The gift panel starts hidden. Start shows it only after a level-up that comes with
        // unlocked items.
        sAnimator.gameObject.SetActive(false);

        slider_level = MTUtils.FindComponent<UGUISlider>(gameObject, "slider_level");
        // An animation event named ChangeLevelIcon on levelicon calls ChangeLevelIcon.
        MTUtils.FindComponent<UGUIAnimationEvent>(gameObject, "levelicon").SetCallBackEvent("ChangeLevelIcon", ChangeLevelIcon);
    }


    protected override void SuperOnStart()
    {
        // The bar starts at the previous progress; PlayExpAdd later tweens it forward.
        slider_level.Value = LastExpProgress;

        NowExpTemp = GameArchives.GetExpTemp();
        if (UpLevel > 0)
        {
            // After level-ups the icon first shows the old level: current level minus UpLevel. For
            // example, level 7 after gaining 2 shows level_5.
            MTUtils.FindComponent<Image>(gameObject, "levelicon").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Level, "level_" + (GameArchives.GetExpTemp().Level - UpLevel));
            if (GameArchives.Lis_UnclockData.Count > 0)
            {
                sAnimator.gameObject.SetActive(true);
            }
            for (int i = 0; i < GameArchives.Lis_UnclockData.Count; i++)
            {
                Lis_GiftIcom.Add(GameArchives.Lis_UnclockData[i].UnclockIcon);
            }

            // The gift panel refuses to close while any gift icon is still queued. ChangeLevelIcon
            // dequeues one icon per level-up animation.
            MTUtils.FindComponent<Button>(sAnimator.gameObject, "bg").onClick.AddListener(delegate ()
            {
                if (Lis_GiftIcom.Count > 0)
                {
                    UnityEngine.Debug.Log("--------Have Gift Not Show");
                    return;
                }
                sAnimator.gameObject.SetActive(false);
            });

        }
        else
        {
            MTUtils.FindComponent<Image>(gameObject, "levelicon").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Level, "level_" + NowExpTemp.Level);
        }

        tx_exp = MTUtils.FindComponent<Text>(gameObject, "tx_exp");
        tx_exp.gameObject.SetActive(false);

        if (lis_RankData.Count == 0)
        {
            InitData();
        }
        else
        {
            // The first three supplied rows go to the podium slots ranking_0 to ranking_2 and are
            // removed from the list. If a slot is not found, its row stays in the list.
            for (int a = 0; a < 3; a++)
            {
                RankItem t_RankItem = MTUtils.FindComponent<RankItem>(gameObject, "ranking_" + a);
                if (t_RankItem)
                {
                    t_RankItem.SetRankData = lis_RankData[0];
                    lis_RankData.RemoveAt(0);
                }
            }



            List<RankData> t_newData = new List<RankData>();

            //一定可以在区段里面找到自己
            mMapGardeDataIndex = lis_RankData.FindIndex(temp => temp.Id == GameArchives.GameCenterID);
            // The player's row takes the current experience as its score before sorting.
            lis_RankData[mMapGardeDataIndex].MaxScore = GameArchives.PlayerExp.ToString();
            // Sorts by score, highest first, after stripping thousands separators; ties are
            // ordered by the old Ranking, ascending. For example, "1,200" comes before "900".
            lis_RankData.Sort((t1, t2) =>
            {
                string t_Score_1 = t2.MaxScore.Replace(",", "");
                string t_Score_2 = t1.MaxScore.Replace(",", "");
                int cp = int.Parse(t_Score_1).CompareTo(int.Parse(t_Score_2));
                if (cp == 0)
                {
                    return t1.Ranking.CompareTo(t2.Ranking);
                }
                else
                {
                    return cp;
                }
            });
            // The index is looked up again because sorting moved the player's row.
            mMapGardeDataIndex = lis_RankData.FindIndex(temp => temp.Id == GameArchives.GameCenterID);

            // Rows above the player keep their old ranks. The player and every row below are
            // numbered on from the row above. For example, if the row above is ranked 40, the
            // player becomes 41 and the next rows 42, 43 and so on.
            if (mMapGardeDataIndex == 0)//如果是第一个
            {
                lis_RankData[mMapGardeDataIndex].Ranking = 1;
            }
            else
            {
                lis_RankData[mMapGardeDataIndex].Ranking = lis_RankData[mMapGardeDataIndex - 1].Ranking + 1;
            }

            for (int a = mMapGardeDataIndex + 1; a < lis_RankData.Count; a++)
            {
                lis_RankData[a].Ranking = lis_RankData[a - 1].Ranking + 1;
            }


            //取出10个自己的名次；
            if (mMapGardeDataIndex < 10)
            {
                // The window holds up to 20 rows. It starts at the top when the player is in the first
                // 10 and ends at the bottom when the player is in the last 10. Otherwise it starts
                // 10 above the player. For example, index 35 of 60 shows indices 25 to 44.
                t_newData = lis_RankData.GetRange(0, Mathf.Min(20, lis_RankData.Count));
            }
            else if (mMapGardeDataIndex > lis_RankData.Count - 10)
            {
                // With fewer than 20 rows, the start clamps to 0 and the whole list is taken.
                t_newData = lis_RankData.GetRange(Mathf.Max(0, lis_RankData.Count - 20), Mathf.Min(20, lis_RankData.Count));
            }
            else
            {
                t_newData = lis_RankData.GetRange(mMapGardeDataIndex - 10, 20);
            }
            lis_RankData.Clear();
            lis_RankData = new List<RankData>(t_newData);
            // From here on the index is relative to the window, which is what ContentToMaxMap and
            // the list view use.
            mMapGardeDataIndex = lis_RankData.FindIndex(temp => temp.Id == GameArchives.GameCenterID);
        }


        mTx_Kills.text = Kills + "";
        mTx_BestTime.text = AddAllScore + "";
        // The list view gets the row count, with InstantiateItem as the row factory and
        // UpdateItemInfo to fill rows by data index.
        mListView.ED_UpdateItem += UpdateItemInfo;
        mListView.ListViewTranCount(lis_RankData.Count, InstantiateItem);
        // Both calls go by method name through Invoke: the experience animation starts after 0.2 s
        // and the scroll after 0.3 s. Renaming either method stops it without a compile error.
        Invoke("PlayExpAdd", 0.2f);
        Invoke("ContentToMaxMap", 0.3f);

    }

    void PlayExpAdd()
    {

        // With level-ups, the bar fills to 1 once per level, and OnUpLevelEnd chains the remaining
        // bars.
        if (UpLevel > 0)
        {
            sUpLevel = UpLevel;
            slider_level.TweenAdd(1, OnUpLevelEnd);
        }
        else
        {
            // At level 25 the bar is set full with no tween and the counter is hidden.
            if (NowExpTemp.Level == 25)
            {
                slider_level.Value = 1f;
                tx_exp.gameObject.SetActive(false);
                return;
            }
            slider_level.TweenAdd(GameArchives.GetExpProgress(), null);
            tx_exp.gameObject.SetActive(true);
            // The counter shows experience gained within the level over that level's span. For
            // example, PlayerExp 1500, LastExp 1000 and MaxExp 2000 give 500/1000.
            tx_exp.text = (GameArchives.PlayerExp - NowExpTemp.LastExp) + "/" + (NowExpTemp.MaxExp - NowExpTemp.LastExp);
        }
    }

    /// <summary>
    /// Level-ups still to animate. OnUpLevelEnd counts it down, and ChangeLevelIcon reads it to
    /// pick the icon.
    /// </summary>
    int sUpLevel;
    /// <summary>
    /// Runs when a full-bar tween ends and plays level_up on the icon. It then restarts from empty
    /// for the next level with a sound, or after the last level tweens to the current progress.
    /// </summary>
    void OnUpLevelEnd()
    {
        MTUtils.FindComponent<Animator>(gameObject, "levelicon").Play("level_up");
        sUpLevel--;
        if (sUpLevel > 0)
        {
            slider_level.Value = 0f;
            slider_level.TweenAdd(1, OnUpLevelEnd);
            SampleSound2D.PlayEffect("leveUp");
        }
        else
        {
            if (NowExpTemp.Level == 25)
            {
                slider_level.Value = 1f;
            }
            else
            {
                slider_level.Value = 0f;
                slider_level.TweenAdd(GameArchives.GetExpProgress(), null);
            }
            // Here any level of 25 or more hides the counter, while the full bar above needs
            // exactly 25.
            if (NowExpTemp.Level >= 25)
            {
                tx_exp.gameObject.SetActive(false);
                return;
            }
            tx_exp.gameObject.SetActive(true);
            tx_exp.text = (GameArchives.PlayerExp - NowExpTemp.LastExp) + "/" + (NowExpTemp.MaxExp - NowExpTemp.LastExp);
        }
    }
    /// <summary>
    /// Shows level NowExpTemp.Level minus sUpLevel. For example, level 7 with one level-up still
    /// counted shows level_6.
    /// </summary>
    void ChangeLevelIcon()
    {
        //如果有数据就换获得的经验值
        MTUtils.FindComponent<Image>(gameObject, "levelicon").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Level, "level_" + (NowExpTemp.Level - sUpLevel));
        if (Lis_GiftIcom.Count > 0) //有礼包就刷新
        {
            // Each call shows the oldest queued gift icon and removes it, so the gift panel can
            // close only after one call per queued gift.
            MTUtils.FindComponent<Image>(gameObject, "icon_gift").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, Lis_GiftIcom[0]);
            Lis_GiftIcom.RemoveAt(0);
            sAnimator.Play("giftup");
            SampleSound2D.PlayEffect("exhibition");
        }

        uilevelup.Play();
    }

    /// <summary>
    /// Builds a window of up to 20 rows around the player from the rank templates, then fills the
    /// podium with the player inserted at the right place.
    /// </summary>
    void InitData()
    {
        List<RankTemplate> t_Temp = RankTemplate.Lis();

        double t_PlayerExp = GameArchives.PlayerExp;


        int t_Index = 0; //自己的排名
        for (int a = 0; a < t_Temp.Count; a++)
        {
            // Templates are walked from the top. The first one whose Exp the player's experience
            // strictly exceeds fixes the player's rank at a + 1; an equal value does not count.
            if (t_PlayerExp > t_Temp[a].Exp)
            {
                t_Index = a;
                lis_RankData.Add(new RankData(GameArchives.PlayerName, GameArchives.PlayerNationality, a + 1, GameArchives.PlayerExp, AddAllScore, true));
                // There are 9 rows below the player, plus 10 - a more near the top. For example, a
                // = 3 gives 3 rows above, the player and 16 below, 20 in all. At a = 15, the 15
                // rows above are trimmed to 10.
                int t_Count = 9;
                if (a < 10)
                {
                    t_Count = t_Count + (10 - a);
                }
                for (int b = 0; b < t_Count; b++)
                {
                    if (a + b < t_Temp.Count)
                    {
                        // Template rows below the player show one rank lower, since the player
                        // takes their place.
                        lis_RankData.Add(new RankData(t_Temp[a + b].PlayerName, t_Temp[a + b].NationalFlag.ToLower(), t_Temp[a + b].Ranking + 1, t_Temp[a + b].Exp));
                        // Dropping from the front keeps at most 20 rows.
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
                // If the player beats no template, the player is placed last with a rank equal to
                // the template count.
                if (a == t_Temp.Count - 1)
                {
                    t_Index = t_Temp.Count;
                    lis_RankData.Add(new RankData(GameArchives.PlayerName, GameArchives.PlayerNationality, t_Temp.Count, GameArchives.PlayerExp, AddAllScore, true));
                    if (lis_RankData.Count >= 20)
                    {
                        lis_RankData.RemoveAt(0);
                    }
                }
                else
                {
                    lis_RankData.Add(new RankData(t_Temp[a].PlayerName, t_Temp[a].NationalFlag.ToLower(), t_Temp[a].Ranking, t_Temp[a].Exp));
                    // Trimming at 20 keeps at most 19 rows above the player, leaving room for the
                    // player's row.
                    if (lis_RankData.Count >= 20)
                    {
                        lis_RankData.RemoveAt(0);
                    }
                }

            }
        }

        // Rows built here are matched by IsPlayer rather than by Id.
        mMapGardeDataIndex = lis_RankData.FindIndex(temp => temp.IsPlayer);

        //如果是第一名需要重做最前面三名；
        bool isFrist = false;
        for (int a = 0; a < 3; a++)
        {
            // The player takes the first slot at or after t_Index. Setting t_Index to 99999 stops
            // any second insert, and isFrist shifts the later template rows one slot down and one
            // rank lower. A shifted row whose slot is not found is skipped by the check below.
            if (t_Index <= a)
            {
                RankItem t_RankItem = MTUtils.FindComponent<RankItem>(gameObject, "ranking_" + a);
                t_RankItem.SetRankData = new RankData(GameArchives.PlayerName, GameArchives.PlayerNationality, a + 1, GameArchives.PlayerExp);
                t_Index = 99999;
                isFrist = true;
            }
            RankItem c_RankItem = MTUtils.FindComponent<RankItem>(gameObject, "ranking_" + (isFrist ? a + 1 : a));
            if (c_RankItem)
            {
                // Template ids 1001 to 1003 hold ranks one to three; below the player each is one
                // rank lower.
                RankTemplate t_Top = RankTemplate.Tem(1000 + a + 1);
                c_RankItem.SetRankData = new RankData(t_Top.PlayerName, t_Top.NationalFlag.ToLower(), isFrist ? t_Top.Ranking + 1 : t_Top.Ranking, t_Top.Exp);
            }
        }
    }

    RectTransform mContent;
    RectTransform mScrollRect;


    int mMapGardeDataIndex;
    /// <summary>
    /// Jumps to show the end of the list, then tweens over 1.5 s until the row above the player, or
    /// the player's row at index 0, is at the top. It refreshes the list view when done.
    /// </summary>
    void ContentToMaxMap()
    {
        // The scroll range is the content height minus the viewport height. Both targets are
        // capped at this value.
        float t_MaxDis = mContent.rect.height - mScrollRect.rect.height;
        float t_MapImaginUpperX = mListView.GetAnchoredPositionByDataIndex(mMapGardeDataIndex - 1 >= 0 ? (mMapGardeDataIndex - 1) : mMapGardeDataIndex).y;
        // Row positions are negated into a content offset and capped at t_MaxDis.
        t_MapImaginUpperX = -t_MapImaginUpperX > t_MaxDis ? t_MaxDis : -t_MapImaginUpperX;

        float t_MapImaginLowerX = -mListView.GetAnchoredPositionByDataIndex(lis_RankData.Count - 1).y - mScrollRect.rect.height > t_MaxDis ? t_MaxDis : -mListView.GetAnchoredPositionByDataIndex(lis_RankData.Count - 1).y - mScrollRect.rect.height;

        mContent.anchoredPosition = new Vector2(mContent.anchoredPosition.x, t_MapImaginLowerX);
        DOTween.To(() => mContent.anchoredPosition.y, a =>
         {
             mContent.anchoredPosition = new Vector2(mContent.anchoredPosition.x, a);
         }, t_MapImaginUpperX, 1.5f).SetEase(Ease.InOutCubic).OnComplete(() =>
          {
              mListView.UpdateShow();
          });
    }



    void OnClickAds()
    {

        // Only an available ad is shown. A cancelled or unavailable ad is only reported to
        // analytics.
        if (GameApplication.Instance.IsIncentivizedAdAvailable())
        {
            GameApplication.Instance.ShowIncentivizedAd((bool b) =>
            {
                if (b)
                {
                    // Disabling the button allows one reward per panel. The reward doubles the
                    // score, plays a gold effect at the button and adds 200 gold.
                    btn_Noad.interactable = false;
                    GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>
                    {
                        {"action", "finish"},
                    });

                    AddAllScore *= 2;
                    mTx_BestTime.text = AddAllScore + "";
                    ParticleSystem t_ParticleSystem = Singleton<PoolManager>.Instance.CreatePool("gold/gold03", PoolType.Effect).GetComponent<ParticleSystem>();
                    t_ParticleSystem.Play();
                    t_ParticleSystem.transform.position = btn_Noad.transform.position;
                    Singleton<PoolManager>.Instance.RecyclePool(4, t_ParticleSystem.gameObject);
                    SampleSound2D.Play3DEffect(gameObject, "gold");
                    GameArchives.AddGold(200, 4);
                    // Rebuilding from templates replaces any supplied rows, resets the podium and
                    // recomputes the player's index before the list and scroll are refreshed.
                    lis_RankData.Clear();
                    InitData();

                    mListView.UpdateShow();
                    Invoke("ContentToMaxMap", 0.3f);
                }
                else
                {
                    GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>
                    {
                        {"action", "fail"},
                        {"reason", "cancel"},
                        {"network", Application.internetReachability.ToString()}
                    });
                }
            });
        }
        else
        {
            GameApplication.Instance.UnityAnalyticsCustom("rewardedVideo", new Dictionary<string, object>//广告观看的统计
            {
                {"action", "fail"},
                {"reason", "notready"},
                {"network", Application.internetReachability.ToString()}
            });

        }
    }

    Transform InstantiateItem(int modelIndex, int dataIndex)
    {
        try
        {
            RankData t_tempData = lis_RankData[dataIndex];
        }
        catch (Exception)
        {
        }
        // Clones the row prefab under the list view and records it by model index. Dictionary.Add
        // throws if the same model index is added twice.
        RankItem t_Clone = Instantiate(mRanking_Model, mListView.transform);
        t_Clone.gameObject.SetActive(true);
        t_Clone.name = "PlayerRank_" + modelIndex;
        mDic_RankItem.Add(modelIndex, t_Clone);
        return t_Clone.transform;
    }
    void UpdateItemInfo(int modelIndex, int dataIndex)
    {
        // Model indices not created by InstantiateItem and data indices past the end are ignored,
        // so those rows keep their previous data.
        if (mDic_RankItem.ContainsKey(modelIndex) && lis_RankData.Count > dataIndex)
        {
            mDic_RankItem[modelIndex].SetRankData = lis_RankData[dataIndex];
        }
    }

    ListScrollRect mListView;
    RankItem mRanking_Model;

    /// <summary>
    /// There are two kinds of row. Local rows have no Id and get IsPlayer from the caller. Rows
    /// with an Id are marked as the player when the Id equals GameCenterID or IsLocalPlayer is set.
    /// </summary>
    public class RankData
    {
        public string Id = "";
        public string Name = "";
        public string NationalFlag = "";
        public int Ranking;
        public string MaxScore = "0";
        public int AddScore;
        public Texture2D Icon;
        public bool IsPlayer;
        public bool IsGameCenter;

        /// <summary>
        /// The score is stored as text. The sort in SuperOnStart strips commas and parses it back.
        /// </summary>
        public RankData(string name, string nf, int ranking, int maxscore = 0, int score = 0, bool isplayer = false)
        {
            Name = name;
            NationalFlag = nf;
            MaxScore = maxscore + "";
            Ranking = ranking;
            AddScore = score;
            IsPlayer = isplayer;
        }
        public RankData(string id, string name, Texture2D icon, int ranking, string maxscore, int score, bool isGamecenter = true, bool IsLocalPlayer = false)
        {
            Id = id;
            if (GameArchives.GameCenterID == Id || IsLocalPlayer)
            {
                IsPlayer = true;
            }
            Name = name;
            Icon = icon;
            // Id rows keep the score text as given, which can include thousands separators.
            MaxScore = maxscore;
            Ranking = ranking;
            AddScore = score;
            IsGameCenter = isGamecenter;
        }
    }
}
