/*
 * Runs one round of the bomb game in a Unity scene. Awake picks an AI difficulty, and Start builds
 * the map and the player, then shows the home panel. Pressing start spawns the AI actors, runs a
 * countdown and then starts bomb spawning on a timer. Every actor's death event goes to
 * ActorDeath, which keeps a uid-to-kills table, moves the crown and ends the round through GameWin
 * or GameLose. Those save the new difficulty and player mass, add exp, and may show an
 * interstitial ad before the end panel opens. A chain of leaderboard callbacks runs alongside the
 * round and fills GameArchives.mLis_RankDatas, which the end panels copy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// 场景基类
/// </summary>
public class SceneBase : MonoBehaviour
{
    /// <summary>
    /// Uid of the human player's actor. It stays -1 until CreatePlayer runs; then it is 0 on the
    /// tutorial map and otherwise a random value from 0 to 7.
    /// </summary>
    int mPlayerUid = -1;
    /// <summary>
    /// Next uid handed to an AI actor, which also picks its "Birth_" spawn point. It starts at 1
    /// and steps over mPlayerUid: with player uid 2 and three AIs, the AIs get uids 1, 3 and 4.
    /// </summary>
    int mPlayerIndex = 1;

    PlayerActor sPlayerActor;
    CameraMove sCameraMove;
    /// <summary>
    /// Shake component found under the camera in Start and used only by PlayerBeInjured.
    /// </summary>
    ShakeObj sShakeObj;
    Animator An_CameraMov;

    HomePanel sHomePanel;
    TimeDownPanel sTimeDownPanel;
    GameDataPanel sGameDataPanel;
    HandlePanel sHandlePanel;
    WinPanel sWinPanel;

    GameObject mGameMap;
    /// <summary>
    /// Guidance objects, looked up only on the tutorial map and left null on every other map. Every
    /// use checks for null first.
    /// </summary>
    GameObject Obj_Tips;
    GameObject Obj_Tips1;
    GameObject Obj_Tips2;
    /// <summary>
    /// Number of AI actors spawned this round. The round is won when mDeathIndex reaches it.
    /// </summary>
    int mActorIndex = 0;
    /// <summary>
    /// Count of AI deaths this round. Player deaths are not counted.
    /// </summary>
    int mDeathIndex = 0;
    /// <summary>
    /// AI difficulty level. Awake draws it; a win raises it by 1 to at most 8, and a loss lowers it
    /// by 2 to at least 0. It is the start of the per-AI countdown in AIPlayerCreate.
    /// </summary>
    private int _difficulty;

    /// <summary>
    /// The three camera values are public, but CreateMap overwrites them from the map template.
    /// </summary>
    public float CamareOffectX = 4;
    /// <summary>
    /// Duration of the round, set in AnalyticsCustom and passed to the win panel.
    /// </summary>
    System.TimeSpan GameUseTime;
    public float CamareOffectZ = 0;
    public float CamareHeigth = 0;

    GameObject Building;
    int AICount;

    /// <summary>
    /// Running score for the round. It is added as exp at the end of the round and shown on the end
    /// panels.
    /// </summary>
    int AddAllScore = 0;
    /// <summary>
    /// LastExpProgress is read just before AddExp, so it holds the progress from before this
    /// round's score. UpLevel holds what AddExp returns.
    /// </summary>
    float LastExpProgress = 0f;
    int UpLevel = 0;
    /// <summary>
    /// Actor credited with the player's death. It is set only on a non-tutorial loss and handed to
    /// the lose panel.
    /// </summary>
    Actor KillPlayer = null;

    //玩家击杀数据
    Dictionary<int, int> dic_PlayerKillData = new Dictionary<int, int>();

    /// <summary>
    /// _isStartGame turns on after the countdown and gates the camera offset in FixedUpdate.
    /// _isEndGame makes ActorDeath ignore every later death.
    /// </summary>
    bool _isStartGame = false;
    bool _isEndGame = false;
    /// <summary>
    /// Set true only when the whole leaderboard callback chain has finished; any failed step sets
    /// it back to false.
    /// </summary>
    bool IsLoadScores = false;

    /// <summary>
    /// Maps userID to score entry between a LoadScores callback and its LoadUsers callback, so that
    /// profiles can be matched back to rank and value. It is cleared after each batch.
    /// </summary>
    Dictionary<string, IScore> mDic_IScores = new Dictionary<string, IScore>();

    /// <summary>
    /// True when the saved "GA-FirstPlayGame" flag is 0 and no test map is used. It switches on the
    /// tutorial map, the fixed player uid, three AIs, player respawning and the guidance bombs.
    /// </summary>
    bool _isFirstPlayGame;

    MapTemplate sMapTemplate;

    /// <summary>
    /// Scratch vectors reused by FixedUpdate on every physics step.
    /// </summary>
    Vector3 offset = Vector3.zero;
    Vector3 tager = Vector3.zero;

    /// <summary>
    /// Every FracturedObject in the scene at the time the map was created. The array is handed to
    /// every bomb spawned.
    /// </summary>
    FracturedObject[] m_aFracturedObjects;

    //当前炸弹数量
    public int bombIndex = 0;

    //初始引导生成炸弹
    Bomm mbommA = null;
    /// <summary>
    /// The three tutorial bomb slots, A, B and C. A null slot is refilled by the next
    /// FirstPlayGameBombControl tick, and each bomb's explode callback sets its own slot back to
    /// null.
    /// </summary>
    Bomm mbommB = null;
    Bomm mbommC = null;

    #region 统一的场景处理逻辑

    // 场景状态机
    private MT.LiteFSM mSceneModeFSM = new MT.LiteFSM();

    #endregion

    /// <summary>
    /// 当构件被加载之后开始执行
    /// </summary>
    protected virtual void Awake()
    {
        
        // Init runs before GetExpTemp is read on the next line.
        GameArchives.Init();
        // Integer Random.Range excludes the upper bound, so the value lies from Ds up to
        // Difficulty minus 1. The value is drawn again on every scene load.
        _difficulty = Random.Range(GameArchives.GetExpTemp().Ds, GameArchives.GetExpTemp().Difficulty);

        Debug.LogError(_difficulty);
        // When the remote setting is missing, the default of true shows the banner.
        if (RemoteSettings.GetBool("is_open_banner", true))
        {
            GameApplication.Instance.ShowBanner(false);
        }
        else
        {
            GameApplication.Instance.HideBanner();
        }
    }

    /// <summary>
    /// 当构件被激活之后开始执行
    /// </summary>
    protected virtual void Start()
    {
        // Each check only reads the singleton's Instance before the map and player are built; the
        // log notes that the manager is present.
        if (ActorManager.Instance)
        {
            Debug.Log("ActorManager");
        }

        if (PoolManager.Instance)
        {
            Debug.Log("PoolManager");
        }

        if (TimerManager.Instance)
        {
            Debug.Log("TimerManager");
        }

        // CreateMap must run first: it sets _isFirstPlayGame, which CreatePlayer uses to choose
        // the uid, and it sets mGameMap, which CreatePlayer uses as the camera target.
        CreateMap();

        CreatePlayer();

        //初始化相机位置
        sCameraMove.Target = sPlayerActor._LookAtPos;
        // A close framing on the player for the home screen; HomePanelClickStartGame pulls the
        // camera back when play starts.
        sCameraMove.Height = 1.2f;
        sCameraMove.Distance = 3f;

        // This needs sCameraMove, which only CreatePlayer sets.
        sShakeObj = MTUtils.FindComponent<ShakeObj>(sCameraMove.gameObject, "camera");

        //初始化试用炸弹
        GameArchives.IsProbationBomb = false;
        // Trial bomb and trial player state is reset on every scene load.
        GameArchives.BombProbationEffectKey = "";

        //初始化试用玩家
        GameArchives.IsProbationPlayer = false;
        GameArchives.PlayerProbationModelKey = "";

        // The Chinese language uses its own home panel prefab; both branches wire the same start
        // handler and player reference.
        if (MTUtils.GetLanguage() == "chinese")
        {
            sHomePanel = PanelManager.Create<HomePanel>("UI/Prefabs/HomePanel_CN", GameObject.Find("Canvas"), (panel) =>
            {
                panel.Event_OnClickStart += HomePanelClickStartGame;
                panel.sPlayerActor = sPlayerActor;
            }, PanelManager.CloseType.None);
        }
        else
        {
            sHomePanel = PanelManager.Create<HomePanel>("UI/Prefabs/HomePanel", GameObject.Find("Canvas"), (panel) =>
            {
                panel.Event_OnClickStart += HomePanelClickStartGame;
                panel.sPlayerActor = sPlayerActor;
            }, PanelManager.CloseType.None);
        }
    }

    /// <summary>
    /// 创建地图
    /// </summary>
    void CreateMap()
    {

        // A test map skips the progression branches, so _isFirstPlayGame keeps its default of
        // false.
        if (GameSetting.Instance.IsTestMap)
        {
            mGameMap = Singleton<PoolManager>.Instance.CreatePool(GameSetting.Instance.TestMapName, PoolType.Map);
        }
        else
        {

            //第一关
            if (PlayerPrefs.GetInt("GA-FirstPlayGame", 0) == 0)
            {
                // The Chinese tutorial map is renamed to "Map_00", so the template lookup and the
                // analytics below see the same name as on the other branch.
                if (MTUtils.GetLanguage() == "chinese")
                {
                    mGameMap = Singleton<PoolManager>.Instance.CreatePool("Map_00_CN", PoolType.Map);
                    mGameMap.name = "Map_00";
                }
                else
                {
                    mGameMap = Singleton<PoolManager>.Instance.CreatePool("Map_00", PoolType.Map);
                }

                // The tip objects are hidden until HomePanelClickStartGame shows them.
                Obj_Tips = MTUtils.FindGameObjectByName(mGameMap, "obj_tips");
                Obj_Tips1 = MTUtils.FindGameObjectByName(mGameMap, "obj_tips1");
                Obj_Tips2 = MTUtils.FindGameObjectByName(mGameMap, "obj_tips2");

                if (Obj_Tips != null)
                {
                    Obj_Tips.SetActive(false);
                }

                if (Obj_Tips1 != null)
                {
                    Obj_Tips1.SetActive(false);
                }

                if (Obj_Tips2 != null)
                {
                    Obj_Tips2.SetActive(false);
                }

                _isFirstPlayGame = true;
            }
            //第二关
            else
            {
                // The second game always uses Map_01. The flag is saved as soon as the map is
                // chosen, so this map is used only once even if the round is not finished.
                if (PlayerPrefs.GetInt("GA-TwoPlayGame", 0) == 0)
                {
                    mGameMap = Singleton<PoolManager>.Instance.CreatePool("Map_01", PoolType.Map);
                    PlayerPrefs.SetInt("GA-TwoPlayGame", 1);
                }
                else
                {
                    // The road map that comes last in the unlock list wins. Random maps are used
                    // only when no road map is unlocked.
                    List<GameArchives.UnclockData> lis_RoadTypeData = GameArchives.Lis_UnclockData.FindAll(item => item.UnclockType == GameArchives.UnclockPrefab.Road);
                    if (lis_RoadTypeData.Count > 0)
                    {
                        mGameMap = Singleton<PoolManager>.Instance.CreatePool(lis_RoadTypeData[lis_RoadTypeData.Count - 1].UnclockKey, PoolType.Map);
                    }
                    else
                    {
                        // Makes up to 10 random tries of "Map_0" plus an integer from 1 to
                        // RandomMapCount minus 1, keeping only an unlocked name. With
                        // RandomMapCount 5 the candidates are Map_01 to Map_04. From the 11th pass
                        // on, Map_01 is used.
                        string t_map_name = "";
                        int t_index = 0;
                        while (mGameMap == null)
                        {
                            t_index++;
                            if (t_index <= 10)
                            {
                                t_map_name = "Map_0" + Random.Range(1, GameSetting.Instance.RandomMapCount);
                                if (GameArchives.IsUnclockObj(t_map_name))
                                {
                                    mGameMap = Singleton<PoolManager>.Instance.CreatePool(t_map_name, PoolType.Map);
                                }
                            }
                            else
                            {
                                mGameMap = Singleton<PoolManager>.Instance.CreatePool("Map_01", PoolType.Map);
                            }
                        }
                    }
                }

                _isFirstPlayGame = false;
            }
        }

        // The map name is stored for other code to read.
        GameArchives.t_play_map_name = mGameMap.name;

        //下雨控制
        ParticleSystem mRain = MTUtils.FindComponent<ParticleSystem>(mGameMap, "FX_Rain");
        // Rain is switched on in about 10% of loads, and only on maps that have an FX_Rain child.
        float RandNum = Random.Range(0f, 1f);
        if (mRain != null)
        {
            mRain.gameObject.SetActive(RandNum < 0.1f);
        }

        // The template is looked up by the map object's name, which is why the Chinese tutorial
        // map is renamed above.
        sMapTemplate = MapTemplate.Tem(mGameMap.name);

        CamareOffectX = sMapTemplate.CamareOffectX;
        CamareOffectZ = sMapTemplate.CamareOffectZ;
        CamareHeigth = sMapTemplate.CamareHeigth;
        AICount = sMapTemplate.AICount;

        //开启地图附属物
        if (sMapTemplate.Building != "")
        {
            // The template lists building names separated by commas. One is picked with equal
            // odds; integer Random.Range keeps the index inside the array. It is switched on at
            // game start.
            string[] buildings = sMapTemplate.Building.Split(',');

            int sBuildingCount = Random.Range(0, buildings.Length);

            Building = MTUtils.FindGameObjectByName(mGameMap, buildings[sBuildingCount]);
        }

        m_aFracturedObjects = null;
        // Searches the whole scene, so fractured objects outside the map are included too.
        m_aFracturedObjects = (object)GameObject.FindObjectsOfType(typeof(FracturedObject)) as FracturedObject[];

    }

    /// <summary>
    /// 创建玩家方法
    /// </summary>
    void CreatePlayer()
    {
        // The tutorial always uses uid 0. Otherwise the uid is a random value from 0 to 7, which
        // also picks the player's Birth_ spawn point.
        if (_isFirstPlayGame)
        {
            mPlayerUid = 0;
        }
        else
        {
            mPlayerUid = Random.Range(0, 8);
        }

        GameObject gPlayer = Singleton<ActorManager>.Instance.CreateActor(mPlayerUid);
        // The keys of dic_PlayerKillData also serve as the roster of living actors. AIs are
        // removed when they die, and the player's key stays.
        dic_PlayerKillData.Add(mPlayerUid, 0);

        sPlayerActor = gPlayer.GetComponent<PlayerActor>();

        // The 3D audio listener follows the player's look-at point.
        Sound3D.SetAudioListener(sPlayerActor._LookAtPos);

        sPlayerActor.ED_OnDeath += ActorDeath;

        sPlayerActor.ED_OnPlayerBeInjured += PlayerBeInjured;

        sPlayerActor.ED_OnFirstPickUpBomb += FirstPickUpBomb;

        // The camera looks at the map for now; Start then switches it to the player's look-at
        // point.
        sCameraMove = GameObject.Find("Camera").GetComponent<CameraMove>();
        sCameraMove.Target = mGameMap;

        An_CameraMov = sCameraMove.GetComponent<Animator>();
        
        // Spawns at the Birth_ object named after the uid, facing 90° around Y.
        gPlayer.transform.position = GameObject.Find("Birth_" + mPlayerUid).transform.position;
        gPlayer.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    void HomePanelClickStartGame()
    {

        // Play runs at 60 fps; ShowBackToGameEndInterstitialAd drops this to 30 when the round
        // ends.
        Application.targetFrameRate = 60;

        GameApplication.Instance.UnityAnalyticsCustom("levelstart", new System.Collections.Generic.Dictionary<string, object>() { { "MapName", mGameMap.name } });

        ActorTemplate sActorTemplate2 = ActorTemplate.Tem(GameArchives.PlayerModelKey);

        // Persistent use counter for each model: a model started for the third time sends a count
        // of 3.
        int t_ModelUseCount = PlayerPrefs.GetInt("GA-UseModelCount_" + sActorTemplate2.ModelName, 0);
        t_ModelUseCount += 1;
        PlayerPrefs.SetInt("GA-UseModelCount_" + sActorTemplate2.ModelName, t_ModelUseCount);
        GameApplication.Instance.UnityAnalyticsCustom("UseBodyCount", new System.Collections.Generic.Dictionary<string, object>() { { "bodyname", sActorTemplate2.ModelName }, { "count", t_ModelUseCount } });

        // Maps whose template has an animator play their named animation when play starts.
        if (sMapTemplate.IsHaveAnimator)
        {
            mGameMap.GetComponent<Animator>().Play(sMapTemplate.AnimatorName);
        }

        SampleSound2D.PlayBackground(sMapTemplate.BGMKey);

        // Obj_Tips and Obj_Tips2 are shown; Obj_Tips1 stays hidden until FirstPickUpBomb swaps it
        // in for Obj_Tips.
        if (Obj_Tips != null)
        {
            Obj_Tips.SetActive(true);
        }

        if (Obj_Tips2 != null)
        {
            Obj_Tips2.SetActive(true);
        }

        // Pulls back from the home-screen close-up to frame the map, using the template height and
        // a distance of 7.
        sCameraMove.Target = mGameMap;
        sCameraMove.Height = CamareHeigth;
        sCameraMove.Distance = 7f;

        if (Building != null)
        {
            Building.gameObject.SetActive(true);
        }

        // Start time read by AnalyticsCustom to work out the round's duration.
        GameArchives.s_start_game_time = System.DateTime.Now;
        sHomePanel.FadeOutAndDestroy();

        // AI spawning runs as a coroutine, so the leaderboard fetch below starts at once and runs
        // alongside it.
        StartCoroutine(AIPlayerCreate());

        LoadScores();
    }

    /// <summary>
    /// Ai玩家创建
    /// </summary>
    IEnumerator AIPlayerCreate()
    {
        // The handle panel sends joystick angle and release straight to the player actor.
        sHandlePanel = PanelManager.Create<HandlePanel>("UI/Prefabs/HandlePanel", GameObject.Find("Canvas"), (panel) =>
        {
            panel.sPlayerActor = sPlayerActor;
            panel.OnMoveAngle += sPlayerActor.HandleMoveAngle;
            panel.OnMoveEnd += sPlayerActor.HandleMoveEnd;
        });

        // Waits half a second before the first AI appears.
        yield return new WaitForSeconds(0.5f);

        // A local copy that drops by 1 per AI, so earlier AIs get a higher grade. With _difficulty
        // 6 and four AIs the values are 6, 5, 4 and 3, giving high, high, medium and medium.
        int difficulty = _difficulty;

        if (GameSetting.Instance.IsTestMap)
        {
            // The tutorial always spawns three AIs; otherwise the count comes from the test
            // settings or the map template.
            mActorIndex = _isFirstPlayGame ? 3 : GameSetting.Instance.AICount;
        }
        else
        {
            mActorIndex = _isFirstPlayGame ? 3 : AICount;
        }


        for (int i = 0; i < mActorIndex; i++)
        {
            // Skips the player's uid, so no AI shares it or its spawn point.
            if (mPlayerUid == mPlayerIndex)
            {
                mPlayerIndex++;
            }

            GameObject gAIPlayer = Singleton<ActorManager>.Instance.CreateAIActor(mPlayerIndex, _isFirstPlayGame);

            AIActor sAIActor = gAIPlayer.GetComponent<AIActor>();

            sAIActor.PlayerUid = mPlayerUid;

            sAIActor._isGuidance = _isFirstPlayGame;

            sAIActor.ED_OnDeath += ActorDeath;

            // Integer Random.Range picks a model index from 0 to 4.
            sAIActor.ChangeModel(Random.Range(0, 5), out bool t_IsMutation);

            // The AI whose loop index equals GameArchives.PlayerColor gets color 4; every other AI
            // gets its loop index as its color. With PlayerColor 1 and four AIs the colors are 0,
            // 4, 2 and 3.
            if (GameArchives.PlayerColor == i)
            {
                sAIActor.ChangeColor(4);
            }
            else
            {
                sAIActor.ChangeColor(i);
            }

            // Grades: a value above 4 is high, 1 to 4 is medium, and 0 or below is low.
            if (difficulty > 4)
            {
                sAIActor.GradeDifficulty = GameSetting.Instance.GradeDifficulty_high;
            }
            else if (difficulty <= 4 && difficulty > 0)
            {
                sAIActor.GradeDifficulty = GameSetting.Instance.GradeDifficulty_medium;
            }
            else
            {
                sAIActor.GradeDifficulty = GameSetting.Instance.GradeDifficulty_low;
            }

            difficulty--;

            GameObject t_birth = GameObject.Find("Birth_" + mPlayerIndex);

            gAIPlayer.transform.position = t_birth.transform.position;
            gAIPlayer.transform.rotation = t_birth.transform.rotation;
            // Registers the AI with zero kills, which also adds it to the living roster.
            dic_PlayerKillData.Add(mPlayerIndex, 0);

            SampleSound2D.PlayEffect("generate");
            // Spawn effect at the AI's position, sent back to the pool after 5 seconds.
            ParticleSystem mChild = Singleton<PoolManager>.Instance.CreatePool("generate/generate", PoolType.Effect).GetComponent<ParticleSystem>();
            mChild.Play();
            mChild.transform.position = gAIPlayer.transform.position;
            Singleton<PoolManager>.Instance.RecyclePool(5f, mChild.gameObject);

            mPlayerIndex++;

            // Staggers the spawns by 0.1 seconds.
            yield return new WaitForSeconds(0.1f);
        }

        // The countdown panel opens only after every AI exists; its end event starts play in
        // OnTimeDownEnd.
        sTimeDownPanel = PanelManager.Create<TimeDownPanel>("UI/Prefabs/321goPanel", GameObject.Find("Canvas"), (panel) =>
        {
            panel.ED_OnTimeDownEnd += OnTimeDownEnd;

            panel._isGuidance = _isFirstPlayGame;
        }, PanelManager.CloseType.None);
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    private void OnTimeDownEnd()
    {
        // Turns on the player's play state only now, after the countdown.
        sPlayerActor._isStartGame = true;

        sGameDataPanel = PanelManager.Create<GameDataPanel>("UI/Prefabs/GameDataPanel", GameObject.Find("Canvas"), (panel) =>
        {
            // Actors left, counting every AI plus the player.
            panel.mSurplus = mActorIndex + 1;
        });

        StartCreateBomb();

        _isStartGame = true;

        // Creates a HUD for every actor still in the roster.
        foreach (int key in dic_PlayerKillData.Keys)
        {
            Singleton<ActorManager>.Instance.GetActor(key).CreateHUDPanel();
        }

    }

    /// <summary>
    /// 玩家受伤
    /// </summary>
    private void PlayerBeInjured()
    {
        // Only shakes the camera; damage is handled elsewhere.
        sShakeObj.ShakeCamera();
    }

    /// <summary>
    /// 第一次拾起炸弹，更变引导文字
    /// </summary>
    private void FirstPickUpBomb()
    {
        // Swaps the first tip for the second once the player first picks up a bomb.
        if (Obj_Tips != null)
        {
            Obj_Tips.SetActive(false);
        }

        if (Obj_Tips1 != null)
        {
            Obj_Tips1.SetActive(true);
        }
    }

    /// <summary>
    /// 处理角色死亡
    /// </summary>
    /// <param name="actor"></param>
    private void ActorDeath(Actor actor)
    {
        // Once the round has ended, every later death is ignored, including ones fired during the
        // win or lose sequence.
        if (_isEndGame)
        {
            return;
        }

        if (actor._uid == mPlayerUid)
        {
            // In the tutorial the player cannot lose: a fresh actor with the same uid is created
            // at the spawn point and the round goes on.
            if (_isFirstPlayGame)
            {
                GameObject gPlayer = Singleton<ActorManager>.Instance.CreateActor(mPlayerUid);
                gPlayer.SetActive(true);
                sPlayerActor = gPlayer.GetComponent<PlayerActor>();

                // Clears any velocity left on the new actor's rigidbody before it is placed.
                sPlayerActor.sRigidbody.velocity = Vector3.zero;

                sPlayerActor.CreateHUDPanel();

                gPlayer.transform.position = GameObject.Find("Birth_" + mPlayerUid).transform.position;
                gPlayer.transform.rotation = Quaternion.Euler(0f, 90f, 0f);

                SampleSound2D.PlayEffect("generate");
                ParticleSystem mChild = Singleton<PoolManager>.Instance.CreatePool("generate/generate", PoolType.Effect).GetComponent<ParticleSystem>();
                mChild.Play();
                mChild.transform.position = gPlayer.transform.position;
                Singleton<PoolManager>.Instance.RecyclePool(5f, mChild.gameObject);

            }
            else
            {
                // The killer is the actor set as ActivatePlayer, or the player itself when none is
                // set.
                if (actor.ActivatePlayer != null)
                {
                    KillPlayer = actor.ActivatePlayer;
                }
                else
                {
                    KillPlayer = actor;
                }

                SampleSound2D.PlayEffect("death");
                sGameDataPanel.PopupKO(actor.transform);
                // Set before the lose coroutine starts, so no later death can trigger a second
                // ending.
                _isEndGame = true;
                GameApplication.Instance.TapticImpact(MTApplication.TapticImpactType.Medium);
                AnalyticsCustom();
                StopCreateBomb();
                StartCoroutine(GameLose());
            }
        }
        else
        {
            // An AI died: the actor count, sound and KO popup update first.
            sGameDataPanel.Surplue();
            SampleSound2D.PlayEffect("death");
            sGameDataPanel.PopupKO(actor.transform);

            // The credited killer grows by 0.2 in every axis per kill. The levelup effect is
            // recycled after 2 seconds, using a DOTween from 1 to 1 with an empty setter only as a
            // timer.
            if (actor.ActivatePlayer != null)
            {
                actor.ActivatePlayer.transform.localScale += Vector3.one * 0.2f;
                Transform levelup = Singleton<PoolManager>.Instance.CreatePool("levelup/levelup", PoolType.Effect).transform;
                levelup.parent = actor.ActivatePlayer.transform;
                levelup.localPosition = Vector3.zero;
                DOTween.To(() => 1, (int a) => { }, 1, 2f).OnComplete(() =>
                {
                    Singleton<PoolManager>.Instance.RecycleObj(levelup.gameObject);
                });

                // Drops ten coins; the second argument grows by 0.15 per coin, from 0 to 1.35.
                for (int i = 0; i < 10; i++)
                {
                    Singleton<PoolManager>.Instance.CreatePool("Gold/Gold", PoolType.Bomm).GetComponent<PopupGold>().Popup(actor.transform.position, i * 0.15f);
                }


                // A kill is counted only while the killer is still in the roster; killers who have
                // already died were removed.
                if (dic_PlayerKillData.ContainsKey(actor.ActivatePlayer._uid))
                {
                    dic_PlayerKillData[actor.ActivatePlayer._uid] += 1;
                }

                // When the player made the kill, the kill tip shows the victim's name and the
                // player's smoke effect steps up.
                if (actor.ActivatePlayer._uid == mPlayerUid)
                {
                    sGameDataPanel.ShowKillTips(actor._name);
                    sPlayerActor.SmookEffectUp();
                }
            }

            // Removing the dead AI takes it out of the crown ranking and out of the debug key
            // handlers.
            if (dic_PlayerKillData.ContainsKey(actor._uid))
            {
                dic_PlayerKillData.Remove(actor._uid);
            }

            mDeathIndex++;

            UpdateRanking();

            // Every spawned AI is dead: the win score goes both to the running total and to the
            // panel display, and the win sequence starts.
            if (mDeathIndex >= mActorIndex)
            {
                sPlayerActor.HideHUD();

                AddAllScore += GameSetting.Instance.WinScore;

                sGameDataPanel.AddScore(GameSetting.Instance.WinScore);


                _isEndGame = true;

                AnalyticsCustom();

                StopCreateBomb();

                StartCoroutine(GameWin());

                // Because the tutorial player respawns instead of losing, winning is the only way
                // the tutorial flag gets saved.
                if (PlayerPrefs.GetInt("GA-FirstPlayGame", 0) == 0)
                {
                    PlayerPrefs.SetInt("GA-FirstPlayGame", 1);
                }
            }
        }
    }

    /// <summary>
    /// 赢得游戏
    /// </summary>
    IEnumerator GameWin()
    {
        // Raises the difficulty by 1, to at most 8, and saves it right away.
        _difficulty += 1;
        if (_difficulty >= 8)
        {
            _difficulty = 8;
        }

        PlayerPrefs.SetInt("GA-Difficulty", _difficulty);
        PlayerPrefs.Save();

        // Drains the popup list from the front until it is empty. Entries that are not null and
        // not yet recycled are parented to the player and flown to it.
        while (PopupGold.Lis_PopupGold.Count > 0)
        {
            if (PopupGold.Lis_PopupGold[0] != null)
            {
                if (!PopupGold.Lis_PopupGold[0].IsRecycle)
                {
                    PopupGold.Lis_PopupGold[0].transform.parent = sPlayerActor.transform;

                    PopupGold.Lis_PopupGold[0].RecycleToPlayer(sPlayerActor.transform);
                }
            }

            PopupGold.Lis_PopupGold.RemoveAt(0);
        }

        yield return new WaitForSeconds(0.5f);

        sHandlePanel.FadeOutAndDestroy();

        sPlayerActor.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        sPlayerActor._animator.Play("victory");
        // Kinematic, so physics cannot move the player during the victory animation.
        sPlayerActor.sRigidbody.isKinematic = true;

        SampleSound2D.PlayEffect("victory");
        SampleSound2D.PlayEffect("victory02");
        SampleSound2D.PlayEffect("victory03");

        yield return new WaitForSeconds(1.5f);

        // The timings run: 0.5 s, then the victory animation and three sounds, then 1.5 s, then
        // the happy pose with a close camera.
        sGameDataPanel.gameObject.SetActive(false);
        
        sPlayerActor.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        sPlayerActor.gameObject.SetActive(true);
        sPlayerActor._Gunsight.gameObject.SetActive(false);
        sPlayerActor.ThrowPickup();
        sPlayerActor._animator.Play("Happy");
        // Turning the component off stops its per-frame updates for the rest of the scene.
        sPlayerActor.enabled = false;

        sCameraMove.Target = sPlayerActor._LookAtPos;
        // The camera looks down 1.5 units from the player's look-at point, from height 3 and
        // distance 5.
        sCameraMove.TargetOffset = new Vector3(0, -1.5f, 0);
        sCameraMove.Height = 3.0f;
        sCameraMove.Distance = 5f;

        Transform levelup = Singleton<PoolManager>.Instance.CreatePool("levelup/+20", PoolType.Effect).transform;
        levelup.position = sPlayerActor.transform.position - new Vector3(0, 0, 1);

        ParticleSystem mFX_Happy = Singleton<PoolManager>.Instance.CreatePool("Happy/Happy", PoolType.Effect).GetComponent<ParticleSystem>();
        mFX_Happy.Play();
        mFX_Happy.transform.position = sPlayerActor.transform.position;
        Singleton<PoolManager>.Instance.RecyclePool(5f, mFX_Happy.gameObject);

        GameArchives.SetPlayerGameNewTime(GameUseTime);

        // Progress is read before AddExp so the panel gets the pre-round value. AddExp receives
        // AddAllScore, which by now includes the win score.
        LastExpProgress = GameArchives.GetExpProgress();
        UpLevel = GameArchives.AddExp(AddAllScore);

        // A win lowers the player's mass by 0.05, to no less than 0.5: 0.52 becomes 0.5 and 0.7
        // becomes 0.65.
        if (GameArchives.PlayerMass - 0.05f < 0.5f)
        {
            GameArchives.PlayerMass = 0.5f;
        }
        else
        {
            GameArchives.PlayerMass -= 0.05f;
        }

        yield return new WaitForSeconds(0.5f);

        // The end panel opens either now or after an interstitial ad.
        ShowBackToGameEndInterstitialAd(true);

    }

    /// <summary>
    /// 失败游戏
    /// </summary>
    IEnumerator GameLose()
    {

        // A loss lowers the difficulty by 2, to no less than 0: 1 becomes 0 and 5 becomes 3.
        _difficulty -= 2;
        if (_difficulty <= 0)
        {
            _difficulty = 0;
        }

        PlayerPrefs.SetInt("GA-Difficulty", _difficulty);
        PlayerPrefs.Save();

        yield return new WaitForSeconds(0.5f);

        sHandlePanel.FadeOutAndDestroy();

        LastExpProgress = GameArchives.GetExpProgress();
        UpLevel = GameArchives.AddExp(AddAllScore);

        // A loss raises the mass by 0.1, to no more than 1: 0.95 becomes 1 and 0.6 becomes 0.7.
        if (GameArchives.PlayerMass + 0.1f > 1f)
        {
            GameArchives.PlayerMass = 1f;
        }
        else
        {
            GameArchives.PlayerMass += 0.1f;
        }


        yield return new WaitForSeconds(0.5f);

        sGameDataPanel.gameObject.SetActive(false);

        ShowBackToGameEndInterstitialAd(false);

    }

    /// <summary>
    /// 继续游戏
    /// </summary>
    void OnClickContinue()
    {
        GameApplication.Instance.TapticImpact(MTApplication.TapticImpactType.Heavy);

        // Returns every pooled object before GameScene loads again, which starts over from Awake.
        Singleton<PoolManager>.Instance.RecycleAllPool();
        PanelManager.LoadScene("GameScene");
    }

    #region 游戏结束插屏广告
    /// <summary>
    /// 显示游戏后退出插屏广告
    /// </summary>
    public void ShowBackToGameEndInterstitialAd(bool isWin)
    {
        // Drops to 30 fps outside of play.
        Application.targetFrameRate = 30;

        if (GameApplication.Instance.IsInterstitialAdAvailable())
        {
            // An ad shows only when one is loaded and at least show_interstitial_ads_time seconds
            // have passed since the last one, 300 by default. The end panel then opens from the
            // ad's callback; in every other case it opens at once, and the analytics action names
            // which case happened.
            if ((System.DateTime.Now - GameArchives.s_last_show_ads_time).TotalSeconds >= RemoteSettings.GetInt("show_interstitial_ads_time", 300))
            {
                GameArchives.s_last_show_ads_time = System.DateTime.Now;

                GameApplication.Instance.ShowInterstitialAd(new System.Action(() =>
                {
                    OpenGameEndPanel(isWin);
                }));

                GameApplication.Instance.UnityAnalyticsCustom("interstitial", new System.Collections.Generic.Dictionary<string, object>() { { "action", "start" }, { "from", "finish" } });

            }
            else
            {
                OpenGameEndPanel(isWin);
                GameApplication.Instance.UnityAnalyticsCustom("interstitial", new System.Collections.Generic.Dictionary<string, object>() { { "action", "countdown" }, { "from", "background" } });
            }
        }
        else
        {
            OpenGameEndPanel(isWin);
            GameApplication.Instance.UnityAnalyticsCustom("interstitial", new System.Collections.Generic.Dictionary<string, object>() { { "action", "notload" }, { "from", "finish" } });
        }
    }

    /// <summary>
    /// Both panels get a copy of the rank list, so later leaderboard callbacks that rebuild
    /// GameArchives.mLis_RankDatas do not change a panel that is already open.
    /// </summary>
    private void OpenGameEndPanel(bool isWin)
    {
        if (isWin)
        {
            sWinPanel = PanelManager.Create<WinPanel>("UI/Prefabs/WinPanel", GameObject.Find("Canvas"), (panel) =>
            {
                panel.Event_OnClickContinue += OnClickContinue;
                panel.PlayerGameTime = GameUseTime;
                panel.Kills = sGameDataPanel.mKillIndex;
                panel.AddAllScore = AddAllScore;
                panel.LastExpProgress = LastExpProgress;
                panel.UpLevel = UpLevel;
                panel.lis_RankData = new List<WinPanel.RankData>(GameArchives.mLis_RankDatas);
            });
        }
        else
        {
            PanelManager.Create<LosePanel>("UI/Prefabs/LosePanel", GameObject.Find("Canvas"), (panel) =>
            {
                panel.Event_OnClickContinue += OnClickContinue;
                panel.mKills = sGameDataPanel.mKillIndex;
                // Adds the data panel's count of remaining actors to the lose panel's current
                // ranking value.
                panel.mRanking += sGameDataPanel.mSurplus;
                panel.AddAllScore = AddAllScore;
                panel.LastExpProgress = LastExpProgress;
                panel.UpLevel = UpLevel;
                panel.KillPlayer = KillPlayer;
                panel.lis_RankData = new List<WinPanel.RankData>(GameArchives.mLis_RankDatas);
            });
        }
    }
    #endregion

    /// <summary>
    /// 统计数据
    /// </summary>
    void AnalyticsCustom()
    {

        // Records the end time and GameUseTime. The seconds are cut down to a whole number, so
        // 95.7 s becomes 95.
        GameArchives.OnLineGameTimes++;

        GameArchives.s_end_game_time = System.DateTime.Now;
        GameUseTime = GameArchives.s_end_game_time - GameArchives.s_start_game_time;

        int t_time = (int)(GameArchives.s_end_game_time - GameArchives.s_start_game_time).TotalSeconds;

        // "fristfinish" is sent once, for the first non-tutorial round that ends; the saved flag
        // blocks later sends.
        if (!_isFirstPlayGame && PlayerPrefs.GetInt("GA-FirstEndGame", 0) == 0)
        {
            GameApplication.Instance.UnityAnalyticsCustom("fristfinish",
                                                        new System.Collections.Generic.Dictionary<string,
                                                        object>() { { "MapName", mGameMap.name }, { "Kill", sGameDataPanel.mKillIndex }, { "Ranking", mActorIndex - mDeathIndex }, { "Time", t_time } });

            PlayerPrefs.SetInt("GA-FirstEndGame", 1);
        }

        // Ranking is the number of AIs still alive: 5 spawned and 2 dead gives 3. MaxLevelState is
        // sent as no less than 0.
        GameApplication.Instance.UnityAnalyticsCustom("levelfinish",
                                                        new System.Collections.Generic.Dictionary<string,
                                                        object>() { { "MapName", mGameMap.name }, { "AiLevel", _difficulty }, { "Kill", sGameDataPanel.mKillIndex }, { "Score", AddAllScore }, { "Ranking", (mActorIndex - mDeathIndex) }, { "Time", t_time }, { "MaxLevelState", sPlayerActor.MaxSmookEffectLevel < 0 ? 0 : sPlayerActor.MaxSmookEffectLevel } });
    }

    /// <summary>
    /// 更新排名
    /// </summary>
    void UpdateRanking()
    {
        // Finds the single actor with the most kills, above zero. A tie keeps whichever key the
        // dictionary lists first. When nobody has a kill, mUid stays -1 and every crown is hidden.
        int mUid = -1;
        int mKills = 0;
        foreach (int key in dic_PlayerKillData.Keys)
        {
            if (dic_PlayerKillData[key] > mKills)
            {
                if (dic_PlayerKillData[key] > 0)
                {
                    mKills = dic_PlayerKillData[key];
                    mUid = key;
                }
            }
        }
        // Only the leader's crown is shown; every other living actor's crown is hidden.
        foreach (int key in dic_PlayerKillData.Keys)
        {
            if (mUid != -1)
            {
                Singleton<ActorManager>.Instance.GetActor(key).Crown.gameObject.SetActive(key == mUid);
            }
            else
            {
                Singleton<ActorManager>.Instance.GetActor(key).Crown.gameObject.SetActive(false);
            }
        }
    }

    #region 生成炸弹处理逻辑
    /// <summary>
    /// 开始生成炸弹
    /// </summary>
    void StartCreateBomb()
    {
        // The tutorial ticks every 0.5 s from the start; normal rounds wait 2 s and then tick
        // every 0.5 s. The methods are named by string, so renaming them breaks these calls and
        // the matching cancels.
        if (_isFirstPlayGame)
        {
            InvokeRepeating("FirstPlayGameBombControl", 0f, 0.5f);
        }
        else
        {
            InvokeRepeating("BombControl", 2.0f, 0.5f);
        }
    }

    /// <summary>
    /// 停止生成炸弹
    /// </summary>
    void StopCreateBomb()
    {
        // Cancels whichever spawner is running; StopCreateBomb is called on both win and loss.
        if (IsInvoking("BombControl"))
        {
            CancelInvoke("BombControl");
        }

        if (IsInvoking("FirstPlayGameBombControl"))
        {
            CancelInvoke("FirstPlayGameBombControl");
        }
    }

    #region 引导炸弹
    /// <summary>
    /// 引导逻辑控制
    /// </summary>
    void FirstPlayGameBombControl()
    {
        // Each 0.5 s tick refills any empty guidance slot with a Bomb_0 at its fixed settings
        // position. The slot's explode callback clears it, so a new bomb appears within half a
        // second of an explosion.
        if (mbommA == null)
        {
            mbommA = Singleton<PoolManager>.Instance.CreatePool("Bomb_0", PoolType.Bomm).GetComponent<Bomm>();
            mbommA._isGuidance = true;
            mbommA.BirthPos = GameSetting.Instance.OneBombPos;
            mbommA.TransState(BommStateType.Birth);
            mbommA.ED_OnBombExplode += CreateOneBomb;
            mbommA.m_aFracturedObjects = m_aFracturedObjects;

            // The hit handler is added only while the bomb's delegate is null, so a reused pooled
            // bomb does not get it twice.
            if (mbommA.OnBombHitForPlayer == null)
            {
                mbommA.OnBombHitForPlayer += BombHitForPlayer;
            }
        }

        if (mbommB == null)
        {
            mbommB = Singleton<PoolManager>.Instance.CreatePool("Bomb_0", PoolType.Bomm).GetComponent<Bomm>();
            mbommB._isGuidance = true;
            mbommB.BirthPos = GameSetting.Instance.TwoBombPos;
            mbommB.TransState(BommStateType.Birth);
            mbommB.ED_OnBombExplode += CreateTwoBomb;
            mbommB.m_aFracturedObjects = m_aFracturedObjects;
            if (mbommB.OnBombHitForPlayer == null)
            {
                mbommB.OnBombHitForPlayer += BombHitForPlayer;
            }
        }

        if (mbommC == null)
        {
            mbommC = Singleton<PoolManager>.Instance.CreatePool("Bomb_0", PoolType.Bomm).GetComponent<Bomm>();
            mbommC._isGuidance = true;
            mbommC.BirthPos = GameSetting.Instance.ThreeBombPos;
            mbommC.TransState(BommStateType.Birth);
            mbommC.ED_OnBombExplode += CreateThreeBomb;
            mbommC.m_aFracturedObjects = m_aFracturedObjects;

            if (mbommC.OnBombHitForPlayer == null)
            {
                mbommC.OnBombHitForPlayer += BombHitForPlayer;
            }
        }
    }

    /// <summary>
    /// 第一颗炸弹爆炸回调
    /// </summary>
    void CreateOneBomb()
    {
        // Empties slot A, so the next tick spawns a new guidance bomb there.
        mbommA = null;
    }

    /// <summary>
    /// 第二颗炸弹爆炸回调
    /// </summary>
    void CreateTwoBomb()
    {
        mbommB = null;
    }

    /// <summary>
    /// 第三颗炸弹爆炸回调
    /// </summary>
    void CreateThreeBomb()
    {
        mbommC = null;
    }
    #endregion

    /// <summary>
    /// 控制炸弹生成
    /// </summary>
    void BombControl()
    {
        // At most MaxBombIndex bombs are alive at once: the count rises on each spawn and
        // OnBombExplode lowers it.
        if (bombIndex < GameSetting.Instance.MaxBombIndex)
        {
            string bombName = "Bomb_0";

            // Integer Random.Range gives 0 to 99. The thresholds add up: with 40, 70 and 90, a
            // roll of 0–40 gives Bomb_0, 41–70 gives Bomb_1, 71–90 gives Bomb_2 and 91–99 gives
            // Bomb_3.
            float rate = Random.Range(0, 100);

            if (rate <= GameSetting.Instance.RedBombProb)
            {
                bombName = "Bomb_0";
            }
            else if (rate <= GameSetting.Instance.LandmineBombProb && rate > GameSetting.Instance.RedBombProb)
            {
                bombName = "Bomb_1";
            }
            else if (rate <= GameSetting.Instance.FrozenBombProb && rate > GameSetting.Instance.LandmineBombProb)
            {
                bombName = "Bomb_2";
            }
            else
            {
                bombName = "Bomb_3";
            }

            Bomm sBomb = Singleton<PoolManager>.Instance.CreatePool(bombName, PoolType.Bomm).GetComponent<Bomm>();
            sBomb._isGuidance = false;
            sBomb.TransState(BommStateType.Birth);
            sBomb.ED_OnBombExplode += OnBombExplode;
            sBomb.m_aFracturedObjects = m_aFracturedObjects;
            if (sBomb.OnBombHitForPlayer == null)
            {
                sBomb.OnBombHitForPlayer += BombHitForPlayer;
            }

            bombIndex += 1;
        }
    }

    /// <summary>
    /// 炸弹击中玩家，给玩家加分
    /// </summary>
    /// <param name="isNow"></param>
    void BombHitForPlayer(bool isNow)
    {
        // Each call goes one way only: a true flag adds HitScore to the running total, and a false
        // flag adds it to the data panel's score instead.
        if (isNow)
        {
            AddAllScore += GameSetting.Instance.HitScore;
        }
        else
        {
            sGameDataPanel.AddScore(GameSetting.Instance.HitScore);
        }
    }

    /// <summary>
    /// 炸弹爆炸回调函数
    /// </summary>
    void OnBombExplode()
    {
        // Frees one place under the MaxBombIndex cap.
        bombIndex -= 1;
    }

    #endregion

    #region 请求好友排名信息
    //排名加载信息
    void LoadScores()
    {
        // Starts the leaderboard chain: a first load, then the top three, then a window around the
        // local player. It needs gc_highscores to exist, and it does nothing otherwise.
        IsLoadScores = false;

        if (GameArchives.gc_highscores != null)
        {
            GameArchives.gc_highscores.id = "grp.BombPartyScore";
            GameArchives.gc_highscores.LoadScores(ScoresLoaded);
        }

    }
    void ScoresLoaded(bool success)
    {
        if (success)
        {
            // Range is (from, count), so this loads ranks 1 to 3.
            GameArchives.gc_highscores.range = new Range(1, 3);
            GameArchives.gc_highscores.LoadScores(ScoresNewLoaded);
        }
        else
        {
            IsLoadScores = false;
        }
    }
    void ScoresNewLoaded(bool success)
    {
        if (success)
        {
            // Dictionary.Add throws if a userID appears twice in one batch.
            mDic_IScores.Clear();

            int t_index = 0;
            string[] keyarr = new string[GameArchives.gc_highscores.scores.Length];
            foreach (var t in GameArchives.gc_highscores.scores)
            {
                mDic_IScores.Add(t.userID, t);

                keyarr[t_index] = t.userID;
                t_index++;
            }

            Social.LoadUsers(keyarr, (IUserProfile[] Users) =>
            {
                // Rebuilds the shared rank list from the top-three batch. The local player's entry
                // carries AddAllScore as it stands at this moment.
                GameArchives.mLis_RankDatas.Clear();
                foreach (var t in Users)
                {
                    if (t.id == GameArchives.GameCenterID) //自己
                    {
                        GameArchives.mLis_RankDatas.Add(new WinPanel.RankData(t.id, t.userName, t.image, mDic_IScores[t.id].rank, mDic_IScores[t.id].formattedValue, AddAllScore, IsLocalPlayer: true));
                    }
                    else
                    {
                        GameArchives.mLis_RankDatas.Add(new WinPanel.RankData(t.id, t.userName, t.image, mDic_IScores[t.id].rank, mDic_IScores[t.id].formattedValue, 0));
                    }
                }

                mDic_IScores.Clear();
                // A local rank of 100 or better loads ranks 1 to 100. Otherwise 100 entries start
                // 50 places above the player: rank 230 loads ranks 180 to 279.
                if (GameArchives.gc_highscores.localUserScore.rank <= 100)
                {
                    GameArchives.gc_highscores.range = new Range(1, 100);
                }
                else
                {
                    GameArchives.gc_highscores.range = new Range(GameArchives.gc_highscores.localUserScore.rank - 50, 100);
                }

                GameArchives.gc_highscores.LoadScores(ScoresNewLoadedB);
            });

        }
        else
        {
            IsLoadScores = false;
        }
    }
    void ScoresNewLoadedB(bool success)
    {
        if (success)
        {
            int t_index = 0;
            string[] keyarr = new string[GameArchives.gc_highscores.scores.Length];
            foreach (var t in GameArchives.gc_highscores.scores)
            {
                mDic_IScores.Add(t.userID, t);

                keyarr[t_index] = t.userID;
                t_index++;
            }
            Social.LoadUsers(keyarr, (IUserProfile[] Users) =>
            {
                // This batch is added to the list built from the top three, not put in its place.
                foreach (var t in Users)
                {
                    if (t.id == GameArchives.GameCenterID) //自己
                    {
                        GameArchives.mLis_RankDatas.Add(new WinPanel.RankData(t.id, t.userName, t.image, mDic_IScores[t.id].rank, mDic_IScores[t.id].formattedValue, AddAllScore, IsLocalPlayer: true));
                    }
                    else
                    {
                        GameArchives.mLis_RankDatas.Add(new WinPanel.RankData(t.id, t.userName, t.image, mDic_IScores[t.id].rank, mDic_IScores[t.id].formattedValue, 0));
                    }
                }

                mDic_IScores.Clear();

                // Set only after both batches have been turned into rank entries.
                IsLoadScores = true;
            });
        }
        else
        {
            IsLoadScores = false;
        }
    }

    #endregion

    void FixedUpdate()
    {
        // Works only during play; before the countdown ends and after the round ends, the camera
        // offset is left alone.
        if (sCameraMove != null && _isStartGame && !_isEndGame)
        {
            //偏移点
            offset = sCameraMove.TargetOffset;

            // The player's x is clamped to ±5 and scaled so that ±5 maps to ±CamareOffectX. With
            // CamareOffectX 4, x 2.5 gives an offset of 2, and x 8 is clamped to 5, giving 4. The
            // offset's y keeps the camera's current value.
            tager = sPlayerActor.transform.position;
            if (System.Math.Abs(tager.x) > 5)
            {
                if (tager.x > 0)
                {
                    tager.x = 5;
                }
                else
                {
                    tager.x = -5;
                }
            }

            offset.x = tager.x * CamareOffectX / 5f;
            offset.z = CamareOffectZ;

            sCameraMove.TargetOffset = offset;
        }
    }

    /// <summary>
    /// 场景保持更新
    /// </summary>
    protected virtual void Update()
    {
        // Ticks the scene-mode state machine once per frame; SwitchSceneMode sets its next state.
        mSceneModeFSM.Update(Time.deltaTime);

        // Key "c" is handled twice: this block awards the kill score for every living AI, and a
        // later block adds 100 gold. One press does both.
        if (Input.GetKeyDown("c"))
        {
            List<int> mActorKeys = new List<int>();
            foreach (var item in dic_PlayerKillData.Keys)
            {
                if (item != sPlayerActor._uid)
                {
                    mActorKeys.Add(item);
                }
            }

            for (int i = 0; i < mActorKeys.Count; i++)
            {
                Transform sKO = Singleton<PoolManager>.Instance.CreatePool("levelup/+5", PoolType.Effect).transform;
                sKO.parent = Camera.main.transform;
                sKO.position = Singleton<ActorManager>.Instance.GetActor(mActorKeys[i]).transform.position;

                AddAllScore += GameSetting.Instance.KillScore;
                // The score goes to the running total at once; the panel adds it after the 1.5 s
                // flight to camera-local point (0, 3, 6.6).
                sKO.DOLocalMove(new Vector3(0, 3f, 6.6f), 1.5f).OnComplete(() =>
                {
                    SampleSound2D.PlayEffect("fraction");
                    sGameDataPanel.AddScore(GameSetting.Instance.KillScore);
                    Singleton<PoolManager>.Instance.RecycleObj(sKO.gameObject);

                }).SetEase(Ease.InSine);
            }
        }

        if (Input.GetKeyDown("x"))
        {
            for (int i = 0; i < 1; i++)
            {
                // Spawns one extra AI at the next spawn point. This actor is not added to the
                // roster and no death handler is wired to it.
                GameObject gAIPlayer = Singleton<ActorManager>.Instance.CreateAIActor(mPlayerIndex);
                gAIPlayer.transform.position = GameObject.Find("Birth_" + mPlayerIndex).transform.position;
                mPlayerIndex++;
            }
        }

        if (Input.GetKeyDown("q"))
        {
            for (int i = 0; i < 6; i++)
            {
                // Six each of Bomb_1 and Bomb_3, spawned outside the bombIndex count.
                Singleton<PoolManager>.Instance.CreatePool("Bomb_1", PoolType.Bomm).GetComponent<Bomm>().TransState(BommStateType.Birth);
                Singleton<PoolManager>.Instance.CreatePool("Bomb_3", PoolType.Bomm).GetComponent<Bomm>().TransState(BommStateType.Birth);
            }
        }

        if (Input.GetKeyDown("m"))
        {
            // The keys are copied first because ActorDeath removes entries from
            // dic_PlayerKillData, and changing a dictionary while it is being enumerated throws.
            List<int> mActorKeys = new List<int>();
            foreach (var item in dic_PlayerKillData.Keys)
            {
                if (item != sPlayerActor._uid)
                {
                    mActorKeys.Add(item);
                }
            }

            for (int i = 0; i < mActorKeys.Count; i++)
            {
                ActorDeath(Singleton<ActorManager>.Instance.GetActor(mActorKeys[i]));
            }
        }

        if (Input.GetKeyDown("c"))
        {
            GameArchives.AddGold(100);
        }

        if (Input.GetKeyDown("a"))
        {
            GameArchives.AddExp(40000);
        }

        if (Input.GetKeyDown("l"))
        {
            // Same reload path as OnClickContinue.
            Singleton<PoolManager>.Instance.RecycleAllPool();
            PanelManager.LoadScene("GameScene");
        }

        if (Input.GetKeyDown("d"))
        {
            for (int i = 0; i < 5; i++)
            {
                // Five coins at the player's position.
                Singleton<PoolManager>.Instance.CreatePool("Gold/Gold", PoolType.Bomm).GetComponent<PopupGold>().Popup(sPlayerActor.transform.position);
            }
        }

        if (Input.GetKeyDown("t"))
        {
            PanelManager.Create<LevelPanel>("UI/Prefabs/LevelPanel", GameObject.Find("Canvas"));
        }
    }

    /// <summary>
    /// 当构件被销毁之前执行
    /// </summary>
    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// 切换场景逻辑
    /// </summary>
    public void SwitchSceneMode<MODEPROXY>()
    {
        // The state is named by the type's simple Name, so two proxy types with the same name in
        // different namespaces lead to the same state.
        mSceneModeFSM.NextState = typeof(MODEPROXY).Name;
    }
}
