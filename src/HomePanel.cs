/*
 * Runs the home screen. SuperOnAwake sets the page index, starts the background music and adds the
 * gold counter. It also wires the start, ads, ranking, shop, sign-in, level, color, settings and
 * model-switch buttons. SuperOnStart applies the saved name, model and color, then picks one of
 * three popups: sign-in, probation or pending gifts. Each model change returns color templates,
 * which decide which of the eight swatches show and whether Start or Unlock is offered. Pending
 * unlocks from GameArchives are handed to a GiftPanel. Their color buttons stay hidden until that
 * panel calls back.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HomePanel : EffectWidget
{
    public PlayerActor sPlayerActor;
    public ED_Void Event_OnClickStart;

    LevelPanel sLevelPanel;

    UGUISlider slider_level;
    InputField input_name;
    Button Settingpanel;
    Button btn_ads;
    Button btn_start;
    Button btn_unclock;
    RectTransform Settine;
    Image mSp_music, mSp_sound, mSp_vibrate;//音效按钮背景

    Animator IsUnclock;

    List<Image> mLis_ColorImage = new List<Image>();
    /// <summary>
    /// Color buttons hidden until GiftPanel reports them unlocked, keyed by unlock key.
    /// </summary>
    Dictionary<string, GameObject> Dic_ColorButton = new Dictionary<string, GameObject>();

    GoldPanel sGoldPanel;

    protected override void SuperOnAwake()
    {
        // Page index shared through GameArchives; HandlePanel sets 1.
        GameArchives.t_page_table_now = 2;
        SampleSound2D.PlayBackground("homePage_BGM", 0);
        //Top
        RectTransform sp_top = MTUtils.FindComponent<RectTransform>(gameObject, "sp_top");
        // The counter's label transform is later handed to SignInPanel as its Target.
        sGoldPanel = GoldPanel.Create(sp_top.gameObject);
        //start
        input_name = MTUtils.FindComponent<InputField>(gameObject, "input_name");
        input_name.onValueChanged.AddListener(OnNameChanged);
        btn_start = MTUtils.FindComponent<Button>(gameObject, "btn_start");
        btn_unclock = MTUtils.FindComponent<Button>(gameObject, "btn_unclock");
        btn_start.onClick.AddListener(OnClickStart);
        btn_ads = MTUtils.FindComponent<Button>(gameObject, "btn_ads");
        btn_ads.onClick.AddListener(OnClickAds);
        //ranking
        Button btn_ranking = MTUtils.FindComponent<Button>(gameObject, "btn_ranking");
        btn_ranking.onClick.AddListener(OnClickRanking);
        //shop
        Button btn_shop = MTUtils.FindComponent<Button>(gameObject, "btn_shop");
        btn_shop.onClick.AddListener(OnClickShop);
        //SignIn
        if (GameArchives.isOpen_Signin)
        {
            Button btn_signin = MTUtils.FindComponent<Button>(gameObject, "btn_signin");
            btn_signin.onClick.AddListener(OnClickSignIn);
        }
        else
        {
            MTUtils.FindComponent<Button>(gameObject, "btn_signin").gameObject.SetActive(false);
        }

        //Level
        Button sp_level = MTUtils.FindComponent<Button>(gameObject, "sp_level");
        sp_level.onClick.AddListener(delegate ()
        {
            // Only one LevelPanel is created while this reference holds; once that panel is
            // destroyed, Unity's null check passes again and a new one can be opened.
            if (sLevelPanel == null)
            {
                sLevelPanel = PanelManager.Create<LevelPanel>("UI/Prefabs/LevelPanel", GameObject.Find("Canvas"), null, PanelManager.CloseType.FadeIn, 0.9f, Ease.OutBack);
            }
        });
        slider_level = MTUtils.FindComponent<UGUISlider>(gameObject, "slider_level");
        slider_level.Value = GameArchives.GetExpProgress();
        MTUtils.FindComponent<Image>(gameObject, "levelicon").sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Level, "level_" + GameArchives.GetExpTemp().Level);
        IsUnclock = MTUtils.FindComponent<Animator>(gameObject, "IsUnclock");
        ExpTemplate sExpTemplate = GameArchives.GetExpTemp();
        // From level 25 the experience text is hidden. Below that, it shows progress within the
        // current level: PlayerExp 150, LastExp 100 and MaxExp 300 display "50/200".
        if (sExpTemplate.Level >= 25)
        {
            MTUtils.FindComponent<Text>(gameObject, "tx_exp").gameObject.SetActive(false);
        }
        else
        {
            MTUtils.FindComponent<Text>(gameObject, "tx_exp").text = (GameArchives.PlayerExp - sExpTemplate.LastExp) + "/" + (sExpTemplate.MaxExp - sExpTemplate.LastExp);
        }
        //color
        for (int i = 0; i < 8; i++)
        {
            mLis_ColorImage.Add(MTUtils.FindComponent<Image>(gameObject, "color_" + i));
        }
        // Each delegate captures a literal index, so swatch i always selects color i.
        MTUtils.FindComponent<Button>(gameObject, "color_0").onClick.AddListener(delegate () { OnClickSelectColor(0); });
        MTUtils.FindComponent<Button>(gameObject, "color_1").onClick.AddListener(delegate () { OnClickSelectColor(1); });
        MTUtils.FindComponent<Button>(gameObject, "color_2").onClick.AddListener(delegate () { OnClickSelectColor(2); });
        MTUtils.FindComponent<Button>(gameObject, "color_3").onClick.AddListener(delegate () { OnClickSelectColor(3); });
        MTUtils.FindComponent<Button>(gameObject, "color_4").onClick.AddListener(delegate () { OnClickSelectColor(4); });
        MTUtils.FindComponent<Button>(gameObject, "color_5").onClick.AddListener(delegate () { OnClickSelectColor(5); });
        MTUtils.FindComponent<Button>(gameObject, "color_6").onClick.AddListener(delegate () { OnClickSelectColor(6); });
        MTUtils.FindComponent<Button>(gameObject, "color_7").onClick.AddListener(delegate () { OnClickSelectColor(7); });
        // The settings button and Settingpanel itself both call the same toggle, so a click on
        // either opens or closes settings.
        MTUtils.FindComponent<Button>(gameObject, "btn_setting").onClick.AddListener(OnClickCloseSetting);
        Settine = MTUtils.FindComponent<RectTransform>(gameObject, "Settine");
        Settingpanel = MTUtils.FindComponent<Button>(gameObject, "Settingpanel");
        Settingpanel.onClick.AddListener(OnClickCloseSetting);
        MTUtils.FindComponent<Button>(gameObject, "btn_left").onClick.AddListener(OnClickLeft);
        MTUtils.FindComponent<Button>(gameObject, "btn_right").onClick.AddListener(OnClickRight);
        InitSetting();
    }

    protected override void SuperOnStart()
    {
        //Name
        OnNameChanged(GameArchives.PlayerName);
        //Color
        bool isUnclock;
        // An offset of 0 reapplies the current model, while the left and right buttons pass -1 and
        // 1. The returned templates set the swatches and isUnclock sets the buttons.
        UpdateColorBtn(sPlayerActor.ChangeModel(0, out isUnclock));
        SetButton(isUnclock);
        sPlayerActor.ChangeColor(GameArchives.PlayerColor);
        BtnColor(GameArchives.PlayerColor);
        //SignIn
        int Year = DateTime.Now.Year;
        int Day = DateTime.Now.DayOfYear;
        // While GA-FirstPlayGame is 0, no sign-in, probation or gift popup is shown at all.
        if (PlayerPrefs.GetInt("GA-FirstPlayGame", 0) != 0)
        {
            // Day of year and year are checked separately. A sign-in on day 365 of last year fails
            // the day test on day 3, then passes the year test.
            if (GameArchives.isOpen_Signin && Day > PlayerPrefs.GetInt("GA-SignInDate", 0))
            {
                if (GameArchives.isOpen_Signin)
                {
                    OnClickSignIn();
                }
            }
            else if (GameArchives.isOpen_Signin && Year > PlayerPrefs.GetInt("GA-SignInYear", 0))
            {
                if (GameArchives.isOpen_Signin)
                {
                    OnClickSignIn();
                }
            }
            else
            {
                // A 30% roll, with no pending unlocks and more than two online games, shows the
                // probation panel; otherwise any pending unlocks are shown as gifts.
                if (UnityEngine.Random.Range(0, 100) < 30 && GameArchives.Lis_UnclockData.Count == 0 && GameArchives.OnLineGameTimes>2)
                {
                    PanelManager.Create<ProbationPanel>("UI/Prefabs/ProbationPanel", GameObject.Find("Canvas"), (ProbationPanel panel) =>
                    {
                        panel.sPlayerActor = this.sPlayerActor;
                    }, PanelManager.CloseType.None, 0.9f, Ease.OutBack);
                }
                else
                {
                    UpdateUnclockData();
                }
            }
        }
    }

    void InitSetting()
    {
        //音效
        mSp_music = MTUtils.FindComponent<Image>(gameObject, "btn_music");
        mSp_sound = MTUtils.FindComponent<Image>(gameObject, "btn_sound");
        mSp_vibrate = MTUtils.FindComponent<Image>(gameObject, "btn_vibrate");
        mSp_sound = MTUtils.FindComponent<Image>(gameObject, "btn_sound");
        mSp_sound.GetComponent<Button>().onClick.AddListener(OnClickSound);
        // Each toggle's sprite is picked from its MTUtils flag here and again after every click,
        // so image and flag stay paired.
        mSp_sound.sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, (MTUtils.IsOpenSoundEffect ? "Btn_sound_off" : "Btn_sound_on"));
        mSp_music = MTUtils.FindComponent<Image>(gameObject, "btn_music");
        mSp_music.GetComponent<Button>().onClick.AddListener(OnClickMusic);
        mSp_music.sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, (MTUtils.IsOpenMusicEffect ? "Btn_music_off" : "Btn_music_on"));
        mSp_vibrate = MTUtils.FindComponent<Image>(gameObject, "btn_vibrate");
        mSp_vibrate.GetComponent<Button>().onClick.AddListener(OnClickVibrate);
        mSp_vibrate.sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, (MTUtils.IsOpenVibrateEffect ? "Btn_vibrate_off" : "Btn_vibrate_on"));

    }

    private void OnClickCloseSetting()
    {
        // Flips each object on its own, so the two stay in step only if they start in the same
        // state.
        Settingpanel.gameObject.SetActive(!Settingpanel.gameObject.activeSelf);
        Settine.gameObject.SetActive(!Settine.gameObject.activeSelf);
    }

    void OnClickSound()
    {
        MTUtils.IsOpenSoundEffect = !MTUtils.IsOpenSoundEffect;
        mSp_sound.sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, (MTUtils.IsOpenSoundEffect ? "Btn_sound_off" : "Btn_sound_on"));
    }
    void OnClickMusic()
    {
        MTUtils.IsOpenMusicEffect = !MTUtils.IsOpenMusicEffect;
        mSp_music.sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, (MTUtils.IsOpenMusicEffect ? "Btn_music_off" : "Btn_music_on"));
    }
    void OnClickVibrate()
    {
        MTUtils.IsOpenVibrateEffect = !MTUtils.IsOpenVibrateEffect;
        mSp_vibrate.sprite = UGUIAtlas.GetSprite(UGUIAtlas.AtlasType.Game, (MTUtils.IsOpenVibrateEffect ? "Btn_vibrate_off" : "Btn_vibrate_on"));
    }

    void OnUnclockColor(string name)
    {
        // Unity's overloaded equality treats a destroyed component as null, so a GiftPanel
        // callback that arrives after this panel is gone does nothing.
        if (this == null)
        {
            return;
        }
        // Only keys recorded by UpdateUnclockData can reveal a button; any other key is ignored.
        if (Dic_ColorButton.ContainsKey(name) && Dic_ColorButton[name].gameObject)
        {
            Dic_ColorButton[name].gameObject.SetActive(true);
        }
    }

    void OnUnclockCharacter(string bodyname)
    {
        if (this == null)
        {
            return;
        }
        bool isUnclock;
        // Switches the model by name and refreshes the swatches and buttons, as the arrow buttons
        // do.
        UpdateColorBtn(sPlayerActor.ChangeModel(bodyname, out isUnclock, true));
        SetButton(isUnclock);
        OnClickSelectColor(GameArchives.PlayerColor);
        // Spawns a pooled effect at the player and hands it back to the pool after 5 seconds.
        ParticleSystem sParticleSystem = Singleton<PoolManager>.Instance.CreatePool("generate/generate", PoolType.Effect, null).GetComponent<ParticleSystem>();
        sParticleSystem.Play();
        sParticleSystem.transform.position = sPlayerActor.transform.position;
        Singleton<PoolManager>.Instance.RecyclePool(5f, sParticleSystem.gameObject, false);
    }

    void OnClickAds()
    {
        btn_ads.gameObject.SetActive(false);
    }

    void OnNameChanged(string arg0)
    {
        GameArchives.PlayerName = arg0;
        if (sPlayerActor)
        {
            sPlayerActor._name = arg0;
        }
        // The placeholder mirrors the name; a null name shows as empty.
        MTUtils.FindComponent<Text>(input_name.gameObject, "Placeholder").text = arg0 ?? "";
    }

    void OnClickStart()
    {
        // Restores normal time before starting, in case time was paused or scaled.
        Time.timeScale = 1;
        Event_OnClickStart?.Invoke();
    }

    void OnClickLeft()
    {
        Time.timeScale = 1;
        bool isUnclock;
        UpdateColorBtn(sPlayerActor.ChangeModel(-1, out isUnclock));
        SetButton(isUnclock);
        OnClickSelectColor(GameArchives.PlayerColor);
        ParticleSystem sParticleSystem = Singleton<PoolManager>.Instance.CreatePool("generate/generate", PoolType.Effect, null).GetComponent<ParticleSystem>();
        sParticleSystem.Play();
        sParticleSystem.transform.position = sPlayerActor.transform.position;
        Singleton<PoolManager>.Instance.RecyclePool(5f, sParticleSystem.gameObject, false);
    }

    void OnClickRight()
    {
        Time.timeScale = 1;
        bool isUnclock;
        UpdateColorBtn(sPlayerActor.ChangeModel(1, out isUnclock));
        SetButton(isUnclock);
        OnClickSelectColor(GameArchives.PlayerColor);
        ParticleSystem sParticleSystem = Singleton<PoolManager>.Instance.CreatePool("generate/generate", PoolType.Effect, null).GetComponent<ParticleSystem>();
        sParticleSystem.Play();
        sParticleSystem.transform.position = sPlayerActor.transform.position;
        Singleton<PoolManager>.Instance.RecyclePool(5f, sParticleSystem.gameObject, false);
    }

    void OnClickSelectColor(int v)
    {
        sPlayerActor.ChangeColor(v);
        BtnColor(v);
    }

    void BtnColor(int v)
    {
        // Shows the selection mark only on swatch v; a v outside 0 to 7 clears every mark.
        for (int i = 0; i < mLis_ColorImage.Count; i++)
        {
            Image sp_select = MTUtils.FindComponent<Image>(mLis_ColorImage[i].gameObject, "sp_select");
            if (v == i)
            {
                sp_select.gameObject.SetActive(true);
            }
            else
            {
                sp_select.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The first colorTemplates.Count swatches are tinted and shown if their template is default or
    /// its key is unlocked; the rest are hidden. For example, 5 templates hide color_5 to color_7.
    /// </summary>
    void UpdateColorBtn(List<ColorTemplate> colorTemplates)
    {
        for (int i = 0; i < mLis_ColorImage.Count; i++)
        {
            if (i < colorTemplates.Count)
            {
                if (mLis_ColorImage[i])
                {
                    mLis_ColorImage[i].gameObject.SetActive(true);
                    // Converts the template's hex color string to a Unity color.
                    mLis_ColorImage[i].color = UGUITools.colorHx16toRGB(colorTemplates[i].Color);
                    //platform color unclock
                    if (colorTemplates[i].Default)
                    {
                        mLis_ColorImage[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        if (GameArchives.IsUnclockObj(colorTemplates[i].key))
                        {
                            mLis_ColorImage[i].gameObject.SetActive(true);
                        }
                        else
                        {
                            mLis_ColorImage[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                if (mLis_ColorImage[i])
                    mLis_ColorImage[i].gameObject.SetActive(false);
            }
        }
    }

    void OnClickRanking()
    {
        // Authenticated users see the leaderboard; otherwise authentication runs with
        // GameArchives.GameCenterLoadScores as its callback.
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Social.localUser.Authenticate(GameArchives.GameCenterLoadScores);
        }
    }

    void OnClickShop()
    {
        // The home screen is hidden while the shop is open; the shop's close callback shows it
        // again.
        this.gameObject.SetActive(false);
        PanelManager.Create<ShopPanel>("UI/Prefabs/ShopPanel", GameObject.Find("Canvas"), (ShopPanel panel) =>
        {
            panel.sPlayerActor = this.sPlayerActor;
            panel.ED_OnClickClose = OnShopPanelClickClose;
        }, PanelManager.CloseType.None, 0.9f, Ease.OutBack);
    }

    void OnClickSignIn()
    {
        // Settings are closed first so they don't stay open behind the sign-in panel.
        Settingpanel.gameObject.SetActive(false);
        Settine.gameObject.SetActive(false);
        PanelManager.Create<SignInPanel>("UI/Prefabs/SignInPanel", GameObject.Find("Canvas"), (SignInPanel panel) =>
        {
            panel.ED_OnClickClose = OnSignInPanelClickClose;
            panel.Target = sGoldPanel.lb_goldcount.transform;
        }, PanelManager.CloseType.None, 0.9f, Ease.OutBack);
    }

    void OnShopPanelClickClose()
    {
        this.gameObject.SetActive(true);
    }

    void OnSignInPanelClickClose()
    {
        // Pending unlocks earned during sign-in are shown once the sign-in panel closes.
        UpdateUnclockData();
    }

    void SetButton(bool isUnclock)
    {
        // When unlocked, only Start shows; when locked, the lock indicator and the Unlock button
        // show instead.
        IsUnclock.gameObject.SetActive(!isUnclock);
        btn_start.gameObject.SetActive(isUnclock);
        btn_unclock.gameObject.SetActive(!isUnclock);
    }

    void UpdateUnclockData()
    {
        if (GameArchives.Lis_UnclockData.Count > 0)
        {
            // Each color unlock hides its button now and records it, so OnUnclockColor can reveal
            // it when the gift animation reaches that entry.
            for (int i = 0; i < GameArchives.Lis_UnclockData.Count; i++)
            {
                if (GameArchives.Lis_UnclockData[i].UnclockType == 1)
                {
                    ColorTemplate sColorTemplate = ColorTemplate.Tem(new object[] { GameArchives.Lis_UnclockData[i].UnclockKey });
                    GameObject UnclockButton = MTUtils.FindComponent<Image>(gameObject, sColorTemplate.ButtonName).gameObject;
                    UnclockButton.SetActive(false);
                    Dic_ColorButton.Add(GameArchives.Lis_UnclockData[i].UnclockKey, UnclockButton);
                }
            }
            PanelManager.Create<GiftPanel>("UI/Prefabs/GiftPanel", GameObject.Find("Canvas"), (GiftPanel panel) =>
            {
                // GiftPanel gets its own copy, because the archive list is cleared straight after
                // this call.
                panel.Lis_UnclockData = new List<GameArchives.UnclockData>(GameArchives.Lis_UnclockData);
                panel.OnUnclockColor = OnUnclockColor;
                panel.OnUnclockCharacter = OnUnclockCharacter;
            }, PanelManager.CloseType.FadeIn, 0.9f, Ease.OutBack);
            GameArchives.Lis_UnclockData.Clear();
        }
    }
}
