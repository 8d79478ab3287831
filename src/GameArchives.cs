/*
 * Keeps the player's progress as static state mirrored into PlayerPrefs: profile values under
 * "GA-" keys, and unlock flags under "UnClock-" and "UnClockEffect-" keys. Reading Inst, or
 * calling Init, runs setup once. Login seeds default unlocks on first run and counts distinct
 * login days. InitInfo then starts platform authentication and loads the saved values. Experience
 * goes through AddExp, which saves it, reports it to the leaderboard and unlocks gifts for each
 * level crossed. The authentication callback takes the platform name and loads leaderboard scores,
 * raising local experience when the leaderboard holds more. Many setters save PlayerPrefs
 * immediately.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.SocialPlatforms;

public class GameArchives
{
    public static DateTime s_start_game_time = DateTime.Now;
    public static DateTime s_end_game_time = DateTime.Now;

    public static DateTime s_last_show_ads_time = DateTime.Now;

    public static DateTime s_game_time = DateTime.Now;

    public static int t_page_table_now = 0;                // 选中页数
    public static string t_play_map_name = "";                   //  选中关卡名
    public static float s_bullet_speed = 10;                      // 子弹速度
    public static float s_vertical_spacing = 1.2f;                      // 进度条增量
    private static GameArchives _gamearchives = null;
    public static GameArchives Inst
    {
        get
        {
            // The instance is created first, then the static Init; isInit makes every later call
            // to Init a no-op, whether it comes through here or directly.
            if (_gamearchives == null) { _gamearchives = new GameArchives(); Init(); }
            return _gamearchives;
        }
    }

    public static SpriteRenderer sSpriteRenderer { get; set; }

    public static int LoginTimes { get; private set; }
    public static bool IsChangeName = false;

    //后台操作时间集合
    public static List<DateTime> BackstageOperationTimes { get; set; }
    //联机游戏次数
    public static int OnLineGameTimes { get; set; }

    public static int UnLockBossCount { get; set; }
    static string sPlayerName = "";
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so this gives a name from Player500 to
    /// Player9998. InitInfo uses it as the fallback PlayerName, and a successful authentication
    /// replaces it with the platform user name.
    /// </summary>
    public static string GameCenterName { get; set; } = "Player" + UnityEngine.Random.Range(500, 9999);
    public static string GameCenterID { get; set; } = "";
    public static int GameCenterRank { get; set; } = -1;
    public static string GameCenterFormattedValue { get; set; } = "0";
    public static bool IsLogingGameCenter = false;

    public static bool isOpen_Signin = true;  //奖励金币广告

    //玩家国籍
    public static string PlayerNationality { get; set; }
    //玩家体重
    public static float PlayerMass
    {
        // Nothing is cached: each read goes to PlayerPrefs, and 1.0 is returned when the key has
        // never been written.
        get { return PlayerPrefs.GetFloat("GA-PlayerMass", 1.0f); }
        set { PlayerPrefs.SetFloat("GA-PlayerMass", value); }
    }
    //玩家使用 名字
    public static string PlayerName
    {
        get { return sPlayerName; }
        set
        {
            // Replacing an existing non-empty name with a different one sets the flag, and the
            // flag is saved. For example, "" to "A" leaves the flag alone, while "A" to "B" sets
            // it. The name is written and saved even when it is unchanged.
            if (sPlayerName != value && sPlayerName != "")
            {
                IsChangeName = true;
                PlayerPrefs.SetInt("GA-IsChangeName", 1);
            }
            sPlayerName = value;
            PlayerPrefs.SetString("GA-PlayerName", sPlayerName);
            PlayerPrefs.Save();
        }
    }
    //玩家使用 颜色
    public static Material PlayerMaterial { get; set; }
    //玩家使用 模型
    public static string PlayerModelKey { get; set; }
    //玩家使用 炸弹效果
    public static string BombEffectKey { get; set; }
    public static int PlayerModel { get; set; }
    public static int PlayerColor { get; set; }

    //玩家体验 模型
    public static string PlayerProbationModelKey { get; set; }

    //玩家体验 体验
    public static string BombProbationEffectKey { get; set; }
    public static bool IsProbationPlayer = false;
    public static bool IsProbationBomb = false;
    public static int TipsContinuousFailureCount { get; set; }
    public static int TipsUseTimes
    {
        get { return sTipsUseTimes; }
        set
        {
            sTipsUseTimes = value;
            PlayerPrefs.SetInt("GA-TipsUseTimes", sTipsUseTimes);
            PlayerPrefs.Save();
        }
    }
    public static int RestartUseTimes
    {
        get { return sRestartUseTimes; }
        set
        {
            sRestartUseTimes = value;
            PlayerPrefs.SetInt("GA-RestartUseTimes", sRestartUseTimes);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// The backing field is 0 until InitInfo loads the saved value through this setter, which also
    /// writes it back. AddGold and UseGold also go through here, so every balance change is saved
    /// at once.
    /// </summary>
    public static int GoldCount
    {
        get { return sGoldCount; }
        set
        {
            sGoldCount = value;
            PlayerPrefs.SetInt("GA-GoldCount", sGoldCount);
            PlayerPrefs.Save();
        }
    }
    public static int TipsCount
    {
        get { return sTipsCount; }
        set
        {
            sTipsCount = value;
            PlayerPrefs.SetInt("GA-TipsCount", sTipsCount);
            PlayerPrefs.Save();
        }
    }
    private static int sTipsUseTimes;
    private static int sRestartUseTimes;
    private static int sGoldCount;
    private static int sTipsCount;

    /// <summary>
    /// 是不是android平台的
    /// </summary>
    public static bool IsAndroidPackage()
    {
        return true;
    }

    /// <summary>
    /// 是不是国内广告渠道
    /// </summary>
    public static bool IsDomesticAdChannel()
    {
        return false;
    }

    /// <summary>
    /// 是不是测试包
    /// </summary>
    public static bool IsTestFlightPackage()
    {
        return false;
    }

    private static bool isInit = false;

    /// <summary>
    /// 初始化
    /// </summary>
    public static void Init()
    {
        // isInit is set before Login and InitInfo run, so a call made from inside them cannot
        // start setup a second time.
        if (!isInit)
        {
            isInit = true;
            Login();
            InitInfo();
        }
    }
    /// <summary>
    /// 登陆记录
    /// </summary>
    private static void Login()
    {
        // Runs only while the first-run flag is 0. It marks default maps and colors as unlocked by
        // key and default actors by ModelName. It also unlocks effect "0" through ShopUnclock type
        // "4", which sends an analytics event too.
        if (PlayerPrefs.GetInt("GA-IsFirstLoginTimes", 0) == 0)
        {
            //初始化玩家数据
            PlayerPrefs.SetInt("GA-IsFirstLoginTimes", 1);
            List<MapTemplate> list = MapTemplate.Lis();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Default)
                {
                    Debug.LogError(" 解锁1 = "+list[i].key);
                    PlayerPrefs.SetInt("UnClock-" + list[i].key, 1);
                }
            }
            ShopUnclock("4", "0");
            List<ActorTemplate> list2 = ActorTemplate.Lis();
            for (int i = 0; i < list2.Count; i++)
            {
                if (list2[i].Default)
                {
                    Debug.LogError(" 解锁2 = " + list2[i].ModelName);
                    PlayerPrefs.SetInt("UnClock-" + list2[i].ModelName, 1);
                }
            }
            List<ColorTemplate> list3 = ColorTemplate.Lis();
            for (int i = 0; i < list3.Count; i++)
            {
                if (list3[i].Default)
                {
                    Debug.LogError(" 解锁3 = " + list3[i].key);
                    PlayerPrefs.SetInt("UnClock-" + list3[i].key, 1);
                }
            }
            PlayerPrefs.Save();
        }

        // This list is replaced on every Init, so earlier entries do not survive.
        BackstageOperationTimes = new List<DateTime>();

        LoginTimes = PlayerPrefs.GetInt("GA-LoginTimes", 0);
        // The parts are not zero-padded, which is harmless because the string is only compared for
        // equality. LoginTimes therefore counts distinct calendar days with a launch, not the
        // number of launches.
        string date = string.Format("{0}-{1}-{2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
        if (date != PlayerPrefs.GetString("GA-LastLoginDate", ""))//当天首次登陆次数
        {
            LoginTimes++;
            PlayerPrefs.SetInt("GA-LoginTimes", LoginTimes);
            PlayerPrefs.SetString("GA-LastLoginDate", date);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// 初始化玩家信息
    /// </summary>
    private static void InitInfo()
    {
        // The result arrives in GameCenterLoadScores. On success it can set PlayerName to the
        // platform name, and later ScoresLoaded can raise PlayerExp above the value loaded below.
        Social.localUser.Authenticate(GameCenterLoadScores);
        PlayerNationality = PlayerPrefs.GetString("GA-Nationality", MTUtils.GetLanguage());
        PlayerExp = PlayerPrefs.GetInt("GA-PlayerExp", 0);
        PlayerMass = PlayerPrefs.GetFloat("GA-PlayerMass", 0.4f);
        IsChangeName = PlayerPrefs.GetInt("GA-IsChangeName", 0) != 0 ? true : false;
        // On this first assignment sPlayerName is still "", so the setter never sets IsChangeName
        // here; it only writes and saves the name.
        PlayerName = PlayerPrefs.GetString("GA-PlayerName", GameCenterName);
        // PlayerExp must be loaded before this line. AddExp compares against this template to
        // detect level-ups, and while it is null AddExp reports no level-ups.
        PlayerExpTemp = GetExpTemp();

        UpdateUnclock();

        PlayerModel = PlayerPrefs.GetInt("GA-PlayerModel", 0);
        PlayerColor = PlayerPrefs.GetInt("GA-PlayerColor", 0);
        BombEffectKey = PlayerPrefs.GetString("GA-BombEffectKey", "0");
        // The fastest time is stored as a tick count in a string. "0" means no record, which
        // SetPlayerGameNewTime treats as unset.
        PlayerFastestTime = TimeSpan.FromTicks(long.Parse(PlayerPrefs.GetString("GA-PlayerFastestTime", "0")));

        GoldCount = PlayerPrefs.GetInt("GA-GoldCount", 0);
        TipsCount = PlayerPrefs.GetInt("GA-TipsCount", 0);
    }

    public static TimeSpan PlayerFastestTime { get; set; }

    public static bool SetPlayerGameNewTime(TimeSpan time)
    {
        // Accepts the time when it is faster or when no record exists. For example, with 0 stored
        // ticks any time becomes the new record. The key is written without PlayerPrefs.Save, so
        // it reaches disk on a later Save or when the application quits.
        if (PlayerFastestTime.Ticks > time.Ticks || PlayerFastestTime.Ticks == 0)
        {
            PlayerFastestTime = time;
            PlayerPrefs.SetString("GA-PlayerFastestTime", PlayerFastestTime.Ticks.ToString());
            return true;
        }
        return false;
    }

    private void OnClickNoAds()
    {
    }

    public static int PlayerExp { get; set; }
    public static ExpTemplate PlayerExpTemp { get; set; }


    //等级模板
    static List<ExpTemplate> lis_ExpTemplate = ExpTemplate.Lis();
    /// <summary>
    /// 增加经验
    /// </summary>
    public static int AddExp(int exp)
    {
        PlayerExp += exp;
        PlayerPrefs.SetInt("GA-PlayerExp", PlayerExp);
        PlayerPrefs.Save();
        GameApplication.Instance.ReportScoreToLeaderboard(PlayerExp, "grp.BombPartyScore");
        // Returns how many levels were crossed. For example, going from level 2 to level 4 logs
        // "levelup" for levels 3 and 4, applies each one's gift, and returns 2. If PlayerExpTemp
        // is null, nothing is logged, 0 is returned and PlayerExpTemp stays null.
        ExpTemplate mExpTemp = GetExpTemp();
        int count = 0;
        if (PlayerExpTemp != null && mExpTemp.key != PlayerExpTemp.key)
        {
            List<ExpTemplate> lis = ExpTemplate.Lis();
            for (int i = 0; i < lis.Count; i++)
            {
                // The range is exclusive of the old level and inclusive of the new one, so the
                // level the player already held is never rewarded again.
                if (lis[i].Level > PlayerExpTemp.Level && lis[i].Level <= mExpTemp.Level)
                {
                    GameApplication.Instance.UnityAnalyticsCustom("levelup", new Dictionary<string, object> { { "level", lis[i].Level } });
                    count++;
                    if (lis[i].GiftIcon != "")
                    {
                        UnclockObjectives(lis[i].GiftIcon, lis[i].UnclockGift);
                    }
                }
            }
            PlayerExpTemp = mExpTemp;
        }
        return count;
    }
    public static ExpTemplate GetExpTemp()
    {
        // Picks the first template whose MaxExp exceeds PlayerExp, or the last one. With MaxExp
        // 100, 300 and 600 and PlayerExp 150, index 0 passes and index 1 breaks, so the second
        // template is returned; with PlayerExp 1000 the last template is returned. lis[0] requires
        // a non-empty list.
        List<ExpTemplate> lis = ExpTemplate.Lis();
        ExpTemplate temp = lis[0];
        for (int i = 0; i < lis.Count; i++)
        {
            if (PlayerExp >= lis[i].MaxExp && i != lis.Count - 1)
            {
                temp = lis[i];
            }
            else
            {
                temp = lis[i];
                break;
            }
        }
        return temp;
    }
    public static float GetExpProgress()
    {
        // Gives the progress between the previous threshold and the next one. With 100, 300, 600
        // and PlayerExp 150: preMaxExp becomes 100, then (150 - 100) / (300 - 100) = 0.25. Once
        // PlayerExp reaches the second-to-last MaxExp (300 here), it returns 1 without looking
        // further. An empty list gives 0.
        int preMaxExp = 0;
        float result = 0;
        for (int i = 0; i < lis_ExpTemplate.Count; i++)
        {
            if (PlayerExp >= lis_ExpTemplate[i].MaxExp)
            {
                preMaxExp = lis_ExpTemplate[i].MaxExp;
                if (i == lis_ExpTemplate.Count - 2)
                {
                    result = 1;
                    return 1;
                }
            }
            else
            {
                result = (PlayerExp - preMaxExp * 1f) / (lis_ExpTemplate[i].MaxExp - preMaxExp * 1f);
                break;
            }
        }
        return result;
    }
    public class MapDataCollect
    {
        public int Garde;
        public float DrawLength;
        public int PlayCount;
        public int Pass;
        public int ThreeStarPass;
        public MapDataCollect(int garde, float drawlength, int playcount, int pass, int three)
        {
            Garde = garde;
            DrawLength = drawlength;
            PlayCount = playcount;
            Pass = pass;
            ThreeStarPass = three;
        }
        /// <summary>
        /// Negative counts are shown as 0 and joined with ";", so Pass -1 and ThreeStarPass 2 give
        /// "0;2".
        /// </summary>
        public string GetV6()
        {
            return (Pass <= 0 ? 0 : Pass) + ";" + (ThreeStarPass <= 0 ? 0 : ThreeStarPass);
        }
    }

    //解锁对象集合
    public static List<UnclockData> Lis_UnclockData = new List<UnclockData>();

    public class UnclockPrefab
    {
        public const int Road = 2; // map unlock type
    }

    public class UnclockData
    {
        public int UnclockType = -1;
        public string UnclockKey = "";
        public string UnclockIcon = "";
        public UnclockData(int type, string icon, string key)
        {
            UnclockType = type;
            UnclockIcon = icon;
            UnclockKey = key;
        }
    }
    /// <summary>
    /// 获取解锁对象
    /// </summary>
    public static void UnclockObjectives(string icon, string str_data)
    {
        Debug.LogError(" 解锁u = " + str_data);
        string[] s_str_date = str_data.Split(',');
        if (s_str_date.Length >= 2)
        {
            for (int i = 0; i < s_str_date.Length; i += 2)
            {
                string type = s_str_date[i];
                switch (type)
                {
                    case "1":
                        List<ColorTemplate> ls = ColorTemplate.Lis().FindAll(item => item.UnclockID == s_str_date[i + 1]);
                        for (int j = 0; j < ls.Count; j++)
                        {
                            PlayerPrefs.SetInt("UnClock-" + ls[j].key, 1);
                        }
                        PlayerPrefs.Save();
                        Lis_UnclockData.Add(new UnclockData(1, icon, ls[0].key));
                        break;
                    case "2":
                        PlayerPrefs.SetInt("UnClock-" + s_str_date[i + 1], 1);
                        PlayerPrefs.Save();
                        Lis_UnclockData.Add(new UnclockData(2, icon, s_str_date[i + 1]));
                        break;
                    case "3":
                        PlayerPrefs.SetInt("UnClock-" + s_str_date[i + 1], 1);
                        PlayerPrefs.Save();
                        Lis_UnclockData.Add(new UnclockData(3, icon, s_str_date[i + 1]));
                        break;
                    case "4":
                        PlayerPrefs.SetInt("UnClockEffect-" + s_str_date[i + 1], 1);
                        PlayerPrefs.Save();
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 商城解锁
    /// </summary>
    public static void ShopUnclock(string type, string data)
    {
        switch (type)
        {
            case "1":
            case "2":
                break;
            case "3":
                GameApplication.Instance.UnityAnalyticsCustom("unclockActor", new Dictionary<string, object> { { "modelname", data } });
                PlayerPrefs.SetInt("UnClock-" + data, 1);
                PlayerPrefs.Save();
                break;
            case "4":
                GameApplication.Instance.UnityAnalyticsCustom("unclockEffect", new Dictionary<string, object> { { "effect", data } });
                PlayerPrefs.SetInt("UnClockEffect-" + data, 1);
                PlayerPrefs.Save();
                break;
        }
    }
    public static Dictionary<string, int> Dic_GroupMaxPassLevel = new Dictionary<string, int>();
    //地图集合
    public static Dictionary<int, Dictionary<string, GameArchives.MapDataCollect>> Dic_MapDataCollect = new Dictionary<int, Dictionary<string, GameArchives.MapDataCollect>>();
    public static List<WinPanel.RankData> mLis_RankDatas = new List<WinPanel.RankData>();

    /// <summary>
    /// 解锁对象
    /// </summary>
    public static bool IsUnclockObj(string key)
    {
        // Only the stored value 1 counts as unlocked. These keys are written by Login,
        // UnclockObjectives, UpdateUnclock and ShopUnclock type "3".
        return PlayerPrefs.GetInt("UnClock-" + key, 0) == 1;
    }
    /// <summary>
    /// 解锁效果
    /// </summary>
    public static bool IsUnclockEffect(string key)
    {
        return PlayerPrefs.GetInt("UnClockEffect-" + key, 0) == 1;
    }
    /// <summary>
    /// 解锁商品根据等级初始化
    /// </summary>
    public static void UpdateUnclock()
    {
        // Reapplies the gifts of every template whose MaxExp is at or below PlayerExp and whose
        // GiftIcon is set, so repeated calls set the same flags again. The pairs are parsed as in
        // UnclockObjectives, except that type "4" is ignored and nothing is recorded in
        // Lis_UnclockData. InitInfo and ScoresLoaded call it after experience is loaded or raised.
        List<ExpTemplate> lis = ExpTemplate.Lis();
        for (int i = 0; i < lis.Count; i++)
        {
            if (lis[i].MaxExp <= PlayerExp && lis[i].GiftIcon != "")
            {
                string[] s_str_date = lis[i].UnclockGift.Split(',');
                if (s_str_date.Length >= 2)
                {
                    for (int j = 0; j < s_str_date.Length; j += 2)
                    {
                        string type = s_str_date[j];
                        switch (type)
                        {
                            case "1":
                                List<ColorTemplate> ls = ColorTemplate.Lis().FindAll(item => item.UnclockID == s_str_date[j + 1]);
                                for (int k = 0; k < ls.Count; k++)
                                {
                                    Debug.LogError(" 解锁v = " + s_str_date[j + 1]);
                                    PlayerPrefs.SetInt("UnClock-" + ls[k].key, 1);
                                }
                                PlayerPrefs.Save();
                                break;
                            case "2":
                                Debug.LogError(" 解锁vv = " + s_str_date[j + 1]);
                                PlayerPrefs.SetInt("UnClock-" + s_str_date[j + 1], 1);
                                PlayerPrefs.Save();
                                break;
                            case "3":
                                Debug.LogError(" 解锁vvv = " + s_str_date[j + 1]);
                                PlayerPrefs.SetInt("UnClock-" + s_str_date[j + 1], 1);
                                PlayerPrefs.Save();
                                break;
                        }
                    }
                }
            }
        }
    }

    public static void SetSelectBombEffect(string key)
    {
        BombEffectKey = key;
        PlayerPrefs.SetString("GA-BombEffectKey", key);
        PlayerPrefs.Save();
    }
    public static void SetSelectModel(int index, string key)
    {
        // "GA-ChangeModel" is set once, the first time a different index is chosen, and is never
        // cleared here. Only the index is saved; PlayerModelKey is kept in memory only.
        if (PlayerModel != index && PlayerPrefs.GetInt("GA-ChangeModel", 0) == 0)
        {
            PlayerPrefs.SetInt("GA-ChangeModel", 1);
        }
        PlayerModel = index;
        PlayerModelKey = key;
        PlayerPrefs.SetInt("GA-PlayerModel", index);
        PlayerPrefs.Save();
    }
    public static void SetSelectColor(int key)
    {
        PlayerColor = key;
        PlayerPrefs.SetInt("GA-PlayerColor", key);
        PlayerPrefs.Save();
    }
    //消费金额获得金币
    public static void AddGold(int count, int from = 0)
    {
        // Goes through the GoldCount setter, so the new total is saved immediately.
        GoldCount += count;
    }
    //消费金币
    public static void UseGold(int count, int from)
    {
        // The balance is not checked, so a count larger than GoldCount leaves a negative total.
        GoldCount -= count;
    }
    public static void GameCenterLoadScores(bool success)
    {
        // Records whether authentication succeeded, as reported by the Social API callback.
        IsLogingGameCenter = success;
        if (success)
        {
            GameCenterName = Social.localUser.userName;
            GameCenterID = Social.localUser.id;
            if (!IsChangeName)
            {
                // If PlayerName already holds a different non-empty name, the setter itself sets
                // IsChangeName, so later successful callbacks leave the name unchanged.
                PlayerName = GameCenterName;
            }

            gc_highscores = Social.CreateLeaderboard();

            // Same leaderboard id that AddExp reports experience to, so the local user's score
            // there reflects their experience.
            gc_highscores.id = "grp.BombPartyScore";
            //Starts retreiving the scores for the leaderboard. Any filter changes (timespan, etc) must be set before calling this.
            gc_highscores.LoadScores(ScoresLoaded);
        }
        else
        {
            Debug.Log("Failed to authenticate");
        }
    }
    public static ILeaderboard gc_highscores;

    private static void ScoresLoaded(bool success)
    {
        if (success)
        {
            GameCenterRank = gc_highscores.localUserScore.rank;
            GameCenterFormattedValue = gc_highscores.localUserScore.formattedValue;
            Debug.Log("---1----" + GameCenterName + "   " + GameCenterRank + " " + GameCenterFormattedValue + "\n");
            int exp;
            // Commas are removed before parsing, so "1,250" becomes 1250. A failed parse leaves
            // exp at 0, so PlayerExp is not changed.
            int.TryParse(GameCenterFormattedValue.Replace(",", ""), out exp);
            // Experience is only ever raised, never lowered. The value is written without Save,
            // and PlayerExpTemp is left unchanged.
            if (PlayerExp < exp)
            {
                PlayerExp = exp;
                PlayerPrefs.SetInt("GA-PlayerExp", PlayerExp);
                UpdateUnclock();
            }
            // The array is sized to the score count, so index stays in bounds. The collected IDs
            // are used only to load user profiles, whose names are logged.
            string[] userIds = new string[gc_highscores.scores.Length];
            string highscoresString = "Highscores:\n";
            int index = 0;
            foreach (var score in gc_highscores.scores)
            {
                highscoresString += "\t" + score.userID + " " + score.formattedValue + " " + score.date + "\n";
                Debug.Log("---2---" + highscoresString);
                userIds[index] = score.userID;
                index++;
            }
            Social.LoadUsers(userIds, Users =>
            {
                foreach (var user in Users)
                {
                    Debug.Log("---Name--" + user.userName);
                }
            });
        }
        else
        {
            Debug.Log("-----No scores loaded");
        }
    }
}
