/*
 * Loads GameScene and plays the home screen through text commands: naming, colour and character
 * choice, settings, the level map, ranking sign-in, the shop, daily sign-in, the gift queue, the
 * trial offer and localized labels. State is set in PlayerPrefs or GameArchives before StartGame.
 * Results are read back from the screen dump, saved values and debug lines. Returning marks
 * today's sign-in as claimed, so that panel does not open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The home screen's jobs and the rules they rest on, played through the player's commands.</summary>
public class HomeTests : GameTest
{
    static string Label(string path) { return Find(path).GetComponent<Text>().text; }

    static bool Playing(string clip) { return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip); }

    static Transform Model(string name) { return UnityEngine.Object.FindObjectOfType<PlayerActor>().transform.Find(name + "(Clone)"); }

    [Fact]
    public void StartShowsNameSwatchesLevelAndGold()
    {
        Returning();
        PlayerPrefs.SetString("GA-PlayerName", "Ann");
        PlayerPrefs.SetInt("GA-PlayerExp", 150);
        PlayerPrefs.SetInt("GA-GoldCount", 340);
        StartGame();
        Run("frames 1");
        string screen = Show();
        // 150 exp is level 5 with 10 of that level's 60 gained. Six of the eight swatch slots are
        // present, and the marker sits on colour 0.
        Assert.Contains("Placeholder \"Ann\"", screen);
        Assert.Contains("levelicon [level_5]", screen);
        Assert.Contains("tx_exp \"10/60\"", screen);
        Assert.Contains("lb_goldcount \"340\"", screen);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, Enumerable.Range(0, 8).Where(i => Find("color_" + i) != null));
        Assert.NotNull(Find("color_0/sp_select"));
    }

    [Fact]
    public void TypedNameIsStoredShownAndGivenToTheActor()
    {
        StartGame();
        // Typing raises the field's change event; the name is then stored, copied to the
        // placeholder and given to the actor.
        Run("type input_name Zed");
        Assert.Equal("Zed", PlayerPrefs.GetString("GA-PlayerName"));
        Assert.Equal("Zed", Label("input_name/Placeholder"));
        Assert.Equal("Zed", UnityEngine.Object.FindObjectOfType<PlayerActor>()._name);
    }

    [Fact]
    public void PickedColourMovesTheMarkerAndIsStored()
    {
        StartGame();
        Run("click color_3");
        Assert.NotNull(Find("color_3/sp_select"));
        Assert.Null(Find("color_0/sp_select"));
        Assert.Equal(3, PlayerPrefs.GetInt("GA-PlayerColor"));
    }

    [Fact]
    public void BrowsingCharactersChangesTheModelAndLocksTheStart()
    {
        StartGame();
        // Going right from the default Boy gives Girl. Going left twice wraps past the start to
        // Chef, model 5, which is locked, so the start button gives way to the unlock button and
        // the lock mark.
        Run("click btn_right");
        Assert.NotNull(Model("Girl"));
        Assert.Null(Model("Boy"));
        Assert.NotNull(Find("btn_start"));
        Run("click btn_left");
        Run("click btn_left");
        Assert.NotNull(Model("Chef"));
        Assert.Null(Find("btn_start"));
        Assert.NotNull(Find("btn_unclock"));
        Assert.NotNull(Find("IsUnclock"));
        Assert.Equal(5, PlayerPrefs.GetInt("GA-PlayerModel"));
    }

    [Fact]
    public void SettingsToggleSoundMusicAndVibrate()
    {
        StartGame();
        Run("click btn_setting");
        Assert.True(Playing("homePage_BGM"));
        // Each toggle turns its setting off from the default on. The music toggle also stops the
        // home music, and tapping the panel backdrop closes the settings.
        Run("click btn_sound");
        Run("click btn_music");
        Run("click btn_vibrate");
        string screen = Show();
        Assert.Contains("btn_sound [Btn_sound_on]", screen);
        Assert.Contains("btn_music [Btn_music_on]", screen);
        Assert.Contains("btn_vibrate [Btn_vibrate_on]", screen);
        Assert.False(MTUtils.IsOpenSoundEffect || MTUtils.IsOpenMusicEffect || MTUtils.IsOpenVibrateEffect);
        Assert.False(Playing("homePage_BGM"));
        Run("click Settingpanel");
        Assert.Null(Find("Settine"));
        Assert.Null(Find("Settingpanel"));
    }

    [Fact]
    public void LevelMapOpensAtTheCurrentLevelAndContinues()
    {
        PlayerPrefs.SetInt("GA-PlayerExp", 150);
        StartGame();
        Run("click sp_level");
        // The screen dump lists one object per line, so the last icon before sp_self belongs to
        // the level item holding the marker: level 5 for 150 exp.
        string[] lines = Show().Split('\n').Select(l => l.Trim()).ToArray();
        Assert.Equal(25, lines.Count(l => l == "Item_Level(Clone)"));
        Assert.Equal("icon [level_5]", lines.Take(Array.IndexOf(lines, "sp_self")).Last(l => l.StartsWith("icon")));
        Run("click btn_Continue");
        Run("wait 0.5");
        Assert.Null(Find("LevelPanel(Clone)"));
    }

    [Fact]
    public void RankingTapSignsInWhenItCanThenShowsTheLeaderboard()
    {
        StartGame();
        // With no social file the tap logs two failures and stays signed out. Once the file
        // exists, a tap signs in, and a tap while signed in logs the board by score, highest
        // first.
        Run("click btn_ranking");
        Run("frames 1");
        Assert.Equal(2, Debug.Lines.Count(l => l == "Failed to authenticate"));
        Assert.False(Social.localUser.authenticated);
        WriteSocial("g1,Gina,500", "g2,Hugo,900");
        Run("click btn_ranking");
        Run("frames 1");
        Assert.True(GameArchives.IsLogingGameCenter);
        Run("click btn_ranking");
        Assert.Contains("Leaderboard: Hugo 900, Gina 500", Debug.Lines);
    }

    [Fact]
    public void ShopHidesHomeUntilClosed()
    {
        StartGame();
        Run("click btn_shop");
        Assert.Null(Find("HomePanel(Clone)"));
        Run("click btn_close");
        Run("wait 0.5");
        Assert.NotNull(Find("HomePanel(Clone)"));
        Assert.Null(Find("ShopPanel(Clone)"));
    }

    [Fact]
    public void SignInOpensOnALaterDayPaysAndThenShowsTheGift()
    {
        PlayerPrefs.SetInt("GA-FirstPlayGame", 1);
        // A claim dated yesterday makes the sign-in panel open. Claiming pays 100 gold and stores
        // today's date and year; the gift from the 60 exp appears afterwards, and its swatch shows
        // only once the gift panel is gone.
        PlayerPrefs.SetInt("GA-SignInDate", DateTime.Now.DayOfYear - 1);
        PlayerPrefs.SetInt("GA-SignInYear", DateTime.Now.Year);
        StartGame();
        GameArchives.AddExp(60);
        Run("click btn_claim");
        Assert.Equal(100, GameArchives.GoldCount);
        Assert.Equal(DateTime.Now.DayOfYear, PlayerPrefs.GetInt("GA-SignInDate"));
        Assert.Equal(DateTime.Now.Year, PlayerPrefs.GetInt("GA-SignInYear"));
        Run("wait 0.7");
        Assert.NotNull(Find("GiftPanel(Clone)"));
        Assert.Null(Find("color_5"));
        Run("wait 1");
        Assert.NotNull(Find("color_5"));
        Assert.Null(Find("GiftPanel(Clone)"));
    }

    [Fact]
    public void TrialOfferGivesTheModelAfterTheRewardedAd()
    {
        Returning();
        // With three online games counted and seed 2, the offer shown is Pirate. Watching the ad
        // lends it as the trial model and closes the panel.
        GameArchives.OnLineGameTimes = 3;
        UnityEngine.Random.InitState(2);
        StartGame();
        Assert.Contains("Icon [icon_Pirate]", Show());
        Run("click Btn_Ads");
        Run("wait 0.7");
        Assert.True(GameArchives.IsProbationPlayer);
        Assert.Equal("Pirate", GameArchives.PlayerProbationModelKey);
        Assert.NotNull(Model("Pirate"));
        Assert.Null(Find("ProbationPanel(Clone)"));
    }

    [Theory]
    [InlineData(60, 0f)]
    [InlineData(800, -1950f)]
    [InlineData(3300, -4300f)]
    public void LevelMapScrollsTheCurrentLevelIntoViewClampedAtTheEnds(int exp, float contentX)
    {
        // 60 exp leaves the map at its start, 0, and 800 exp scrolls it to -1950. 3300, past the
        // last level, stops at the end, -4300.
        PlayerPrefs.SetInt("GA-PlayerExp", exp);
        StartGame();
        Run("click sp_level");
        Run("wait 1");
        Assert.Equal(contentX, ((RectTransform)Find("Content").transform).anchoredPosition.x, 1);
    }

    [Fact]
    public void ButtonDraggedOffGivesNoClickSoundOrHaptic()
    {
        StartGame();
        // Dragging off the button before release gives only the press haptic, Light, with no click
        // sound, Medium haptic or shop. A real click gives all three.
        Run("drag btn_shop 1000,100");
        Assert.Contains("Haptic: Light", Debug.Lines);
        Assert.DoesNotContain("Haptic: Medium", Debug.Lines);
        Assert.False(Playing("click"));
        Assert.Null(Find("ShopPanel(Clone)"));
        Run("click btn_shop");
        Assert.Contains("Haptic: Medium", Debug.Lines);
        Assert.True(Playing("click"));
        Assert.NotNull(Find("ShopPanel(Clone)"));
    }

    [Fact]
    public void GiftPanelDropsTheFrontEntryOnEachUnlockBeforeShowingTheNext()
    {
        Returning();
        GameArchives.Init();
        GameArchives.AddExp(300);
        StartGame();
        var seen = new List<string>();
        // Each change of queue count or icon is recorded, for up to 300 frames. The count drops
        // while the old icon still shows, so each entry leaves the queue when it is unlocked,
        // before the next one is shown.
        for (int i = 0; i < 300 && Find("GiftPanel(Clone)") != null; i++)
        {
            Run("frames 1");
            GiftPanel panel = Find("GiftPanel(Clone)")?.GetComponent<GiftPanel>();
            string state = panel == null ? "gone" : panel.Lis_UnclockData.Count + " " + Find("GiftIcon").GetComponent<Image>().sprite.name;
            if (seen.LastOrDefault() != state)
            {
                seen.Add(state);
            }
        }
        Assert.Equal(new[] { "3 gift_color", "2 gift_color", "2 icon_Ninja", "1 icon_Ninja", "1 gift_map", "0 gift_map", "gone" }, seen);
    }

    [Fact]
    public void TrialOfferPicksTheOnlyLockedItemAndToastsWhenNoAdIsReady()
    {
        // Every model and effect except effect 3 is stored as unlocked, so the offer is effect 3.
        foreach (string key in new[] { "UnClock-Ninja", "UnClock-Pirate", "UnClock-Chef", "UnClockEffect-1", "UnClockEffect-2" })
        {
            PlayerPrefs.SetInt(key, 1);
        }
        Returning();
        GameArchives.OnLineGameTimes = 3;
        UnityEngine.Random.InitState(2);
        StartGame();
        Assert.Contains("Icon [icon_effect_3]", Show());
        // With no rewarded ad ready, the tap shows a toast and grants nothing, and the offer stays
        // open.
        GameApplication.Instance.RewardedAdAvailable = false;
        Run("click Btn_Ads");
        Assert.Equal("未加载网络", Label("tx_tips"));
        Run("wait 0.7");
        Assert.False(GameArchives.IsProbationBomb || GameArchives.IsProbationPlayer);
        Assert.NotNull(Find("ProbationPanel(Clone)"));
        // Once effect 3 is unlocked too, the panel does not open on the next start.
        PlayerPrefs.SetInt("UnClockEffect-3", 1);
        UnityEngine.Random.InitState(6);
        StartGame();
        Run("frames 1");
        Assert.Null(Find("ProbationPanel(Clone)"));
    }

    [Fact]
    public void WithSignInSwitchedOffALaterStartShowsThePendingUnlocks()
    {
        PlayerPrefs.SetInt("GA-FirstPlayGame", 1);
        // With sign-in switched off, the unlocks from the 60 exp show in the gift panel at start.
        GameArchives.isOpen_Signin = false;
        GameArchives.Init();
        GameArchives.AddExp(60);
        StartGame();
        Assert.Null(Find("SignInPanel(Clone)"));
        Assert.NotNull(Find("GiftPanel(Clone)"));
    }

    [Fact]
    public void AtLabelsTakeTheirTextsAlsoWhenShownLater()
    {
        StartGame();
        // Children named @ plus a number get their text by that number, including inside the
        // settings panel opened after start.
        Assert.Equal("START", Label("btn_start/@1001"));
        Run("click btn_setting");
        Assert.Equal("SETTINGS", Label("Settine/@1005"));
        Assert.Equal("VIBRATE", Label("btn_vibrate/@1008"));
    }

    [Fact]
    public void ColourSwatchShowsOnlyOnceItsUnlockIsStored()
    {
        // Only the stored unlock key counts: color_6 shows while color_5 and color_7 stay hidden.
        PlayerPrefs.SetInt("UnClock-Color_0_6", 1);
        StartGame();
        Assert.NotNull(Find("color_6"));
        Assert.Null(Find("color_5"));
        Assert.Null(Find("color_7"));
    }
}
