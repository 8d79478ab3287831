/*
 * Plays rounds of the game through text commands passed to Run (clicks, waits, frame steps,
 * joystick drags and key presses) and checks the scene objects, UI texts and static lists that
 * result. The helpers read the one player and the AIs from Actor.Lis_Actor, and StartRound brings
 * a round to the point where the countdown has finished. Tests that skip Returning play the
 * tutorial round, which has three AIs and three bombs at the setting positions. Tests that call
 * Returning first get four AIs and a single bomb that drops later.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The round's jobs played through the player's commands, and the rules a round rests on.</summary>
public class RoundTests : GameTest
{
    /// <summary>
    /// Single throws unless exactly one PlayerActor is listed, so every use also checks that the
    /// round has a single player.
    /// </summary>
    static PlayerActor Player => Actor.Lis_Actor.OfType<PlayerActor>().Single();

    /// <summary>
    /// Sorting by _uid keeps indexes stable, so AIs[0] names the same actor on every read; each
    /// read builds a fresh array.
    /// </summary>
    static AIActor[] AIs => Actor.Lis_Actor.OfType<AIActor>().OrderBy(actor => actor._uid).ToArray();

    static string TextOf(string path) => Find(path).GetComponent<Text>().text;

    /// <summary>
    /// The five seconds cover the AI spawns (done by about 0.8 s in the first test) and the four
    /// one-second countdown steps. In a round started after Returning, the first bomb still needs
    /// about two more seconds.
    /// </summary>
    static void StartRound()
    {
        StartGame();
        Run("click btn_start");
        Run("wait 5");
    }

    /// <summary>
    /// A bomb sits at TwoBombPos only in the tutorial setup, and Single throws otherwise. Two
    /// frames after the player is moved onto it, the touch has registered and the bomb is held.
    /// </summary>
    static Bomm PickUpMiddleBomb()
    {
        Bomm bomb = Bomm.Lis_Bomm.Single(item => item.transform.position == GameSetting.Instance.TwoBombPos);
        Player.transform.position = bomb.transform.position;
        Run("frames 2");
        return bomb;
    }

    [Fact]
    public void StartingARoundShowsTheJoystickTheAIsOneByOneTheCountdownThenTheRoundData()
    {
        Returning();
        StartGame();
        Run("click btn_start");
        Assert.NotNull(Find("Canvas/HandlePanel(Clone)/rocker"));
        var spawned = new List<int>();
        // Polling every 0.1 s shows the first AI in the fifth sample and one more per sample until
        // there are four.
        for (int i = 0; i < 10; i++)
        {
            Run("wait 0.1");
            spawned.Add(AIs.Length);
        }
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 2, 3, 4, 4, 4 }, spawned);
        Assert.Equal(4, Object.FindObjectsOfType<ParticleSystem>().Count(effect => effect.name == "generate" && effect.isPlaying));
        Assert.Null(Find("HomePanel(Clone)"));
        var countdown = new List<string>();
        // Reading before each one-second wait samples each countdown step once: 3, 2, 1, GO.
        for (int i = 0; i < 4; i++)
        {
            countdown.Add(TextOf("321goPanel(Clone)/tx_time"));
            Run("wait 1");
        }
        Assert.Equal(new[] { "3", "2", "1", "GO" }, countdown);
        Assert.Null(Find("321goPanel(Clone)"));
        Assert.Equal("5", TextOf("GameDataPanel(Clone)/tx_surplus"));
        // Names are compared sorted, so the order in which HUDs are created does not matter.
        Assert.Equal(Actor.Lis_Actor.Select(actor => actor._name).OrderBy(name => name), Object.FindObjectsOfType<HUDPanel>().Select(hud => hud.GetComponentInChildren<Text>().text).OrderBy(name => name));
        Assert.Empty(Bomm.Lis_Bomm);
        Run("wait 2.1");
        Assert.Single(Bomm.Lis_Bomm);
    }

    [Fact]
    public void TheJoystickTurnsThePlayerAndMovesItTheStickWayUntilReleased()
    {
        StartRound();
        Vector3 start = Player.transform.position;
        // After this drag the player faces yaw 270 and has moved 0.8 to 1 unit along +z with no x
        // drift; the following wait checks that it stays put once the stick is let go.
        Run("drag rocker 540,1100 540,1200 540,1200");
        Vector3 moved = Player.transform.position - start;
        Assert.Equal(270f, Player.transform.eulerAngles.y, 1);
        Assert.Equal(0f, moved.x, 3);
        Assert.InRange(moved.z, 0.8f, 1f);
        Run("wait 1");
        Assert.Equal(start + moved, Player.transform.position);
    }

    [Fact]
    public void ATouchedBombIsHeldAndReleasingTheStickThrowsItAlongTheFacing()
    {
        StartRound();
        Bomm bomb = PickUpMiddleBomb();
        Assert.Equal(BommStateType.Hold, bomb.mState);
        // A held bomb rides 1.5 units above the player's position.
        Assert.Equal(Player.transform.position + Vector3.up * 1.5f, bomb.transform.position);
        // A one-point drag presses and releases the stick, and the release is what throws the held
        // bomb.
        Run("drag rocker 540,1100");
        Assert.Equal(BommStateType.Fly, bomb.mState);
        Assert.True(bomb.GetComponent<Rigidbody>().velocity.z > 5f);
        // After 1.5 s the bomb has landed at y 0, 6 to 7.5 units along z, with x still equal to
        // TwoBombPos.x, so it flew straight along the facing.
        Run("wait 1.5");
        Assert.Equal(BommStateType.Idle, bomb.mState);
        Assert.Equal(0f, bomb.transform.position.y);
        Assert.InRange(bomb.transform.position.z, 6f, 7.5f);
        Assert.Equal(GameSetting.Instance.TwoBombPos.x, bomb.transform.position.x, 3);
    }

    [Fact]
    public void ABlastOfThePlayersBombShowsKoKillTipsCrownGoldAndOneSurvivorLess()
    {
        StartRound();
        PickUpMiddleBomb();
        AIActor victim = AIs[0];
        // The same drag is used by every throw-and-hit test here, with targets placed near x = 1
        // to 2.
        Run("drag rocker 700,960");
        Run("wait 0.5");
        Assert.False(victim.gameObject.activeSelf);
        Assert.Equal(Player, victim.ActivatePlayer);
        Assert.Equal("3", TextOf("tx_surplus"));
        Assert.Equal(victim._name, TextOf("KillTips/tx_killname"));
        Assert.Equal("KO", TextOf("sp_ko(Clone)"));
        Assert.True(Player.Crown.gameObject.activeSelf);
        Assert.Equal(10, PopupGold.Lis_PopupGold.Count);
        Assert.NotNull(Player.transform.Find("levelup"));
        // Two seconds on, the kill tip, the KO label and the level-up effect are all gone.
        Run("wait 2");
        Assert.Null(Find("KillTips"));
        Assert.Null(Find("sp_ko(Clone)"));
        Assert.Null(Player.transform.Find("levelup"));
    }

    [Fact]
    public void TheTutorialPlacesThreeBombsSwitchesTipsOnTheFirstPickupAndRespawnsThePlayer()
    {
        StartRound();
        Assert.Equal(new[] { GameSetting.Instance.OneBombPos, GameSetting.Instance.TwoBombPos, GameSetting.Instance.ThreeBombPos }, Bomm.Lis_Bomm.Select(bomb => bomb.transform.position));
        // The tutorial round has three AIs, each flagged for guidance.
        Assert.Equal(new[] { true, true, true }, AIs.Select(ai => ai._isGuidance));
        Assert.NotNull(Find("Map_00/obj_tips"));
        Assert.Null(Find("Map_00/obj_tips1"));
        // The reference is kept to prove later that the player object is reused rather than
        // replaced.
        PlayerActor player = Player;
        PickUpMiddleBomb();
        Assert.Null(Find("Map_00/obj_tips"));
        Assert.NotNull(Find("Map_00/obj_tips1"));
        // After 5.5 s the same PlayerActor stands at Birth_0, three bombs are back and no lose
        // panel is shown, so the tutorial respawns the player instead of ending the round.
        Run("wait 5.5");
        Assert.Same(player, Player);
        Assert.Equal(GameObject.Find("Birth_0").transform.position, player.transform.position);
        Assert.Equal(3, Bomm.Lis_Bomm.Count);
        Assert.Null(Find("LosePanel(Clone)"));
        Assert.Contains(Object.FindObjectsOfType<HUDPanel>(), hud => hud.isPlayer);
    }

    [Fact]
    public void WinningShowsKillsScoreExpAndLevelThenTheDoubleRewardAndContinueToANewHome()
    {
        StartRound();
        PickUpMiddleBomb();
        AIActor[] ais = AIs;
        for (int i = 0; i < 3; i++)
        {
            // (i - 1) gives -1, 0 and 1, so the three tutorial AIs stand at z -0.8, 0 and 0.8 on x
            // = 2, all within one blast, and their deaths win the round.
            ais[i].transform.position = new Vector3(2f, 0f, (i - 1) * 0.8f);
        }
        Run("drag rocker 700,960");
        Run("wait 4");
        Assert.Equal("3", TextOf("WinPanel(Clone)/tx_Kills"));
        Assert.Equal("12", TextOf("WinPanel(Clone)/tx_BestTime"));
        Assert.Equal("12/20", TextOf("WinPanel(Clone)/tx_exp"));
        // The slider value matches the exp text, 12 / 20 = 0.6.
        Assert.Equal(0.6f, Find("WinPanel(Clone)/slider_level").GetComponent<UGUISlider>().Value, 3);
        Assert.Equal("level_1", Find("WinPanel(Clone)/levelicon").GetComponent<Image>().sprite.name);
        // The reward button leaves 200 gold and then disables itself, so it cannot pay twice.
        Run("click btn_Noad");
        Assert.Equal(200, GameArchives.GoldCount);
        Assert.False(Find("btn_Noad").GetComponent<Button>().interactable);
        // Continue shows LoadingScene for about a second before the home panel returns, and the
        // first finished round sets GA-FirstPlayGame to 1.
        Run("click btn_Continue");
        Assert.True(LoadingScene.Loading);
        Assert.NotNull(Find("LoadingScene/Image"));
        Run("wait 1");
        Assert.False(LoadingScene.Loading);
        Assert.Null(Find("LoadingScene"));
        Assert.Null(Find("WinPanel(Clone)"));
        Assert.NotNull(Find("Canvas/HomePanel(Clone)/btn_start"));
        Assert.Equal(1, PlayerPrefs.GetInt("GA-FirstPlayGame"));
    }

    [Fact]
    public void LosingShowsTheKillersNameTheRankAndContinuesToANewHome()
    {
        Returning();
        StartRound();
        Run("wait 2");
        AIActor killer = AIs[0];
        Bomm bomb = Bomm.Lis_Bomm.Single();
        // The killer is placed on the dropped bomb so it picks it up, with the player 3 units away
        // along x.
        killer.transform.position = bomb.transform.position;
        Player.transform.position = bomb.transform.position + new Vector3(3f, 0f, 0f);
        foreach (AIActor other in AIs.Skip(1))
        {
            // Spreading the other AIs out at x -20, each _uid * 10 along z, keeps them out of the
            // throw.
            other.transform.position = new Vector3(-20f, 0f, other._uid * 10f);
        }
        Run("wait 2");
        Assert.Equal(killer._name, TextOf("LosePanel(Clone)/tx_killname"));
        // Dying first of the five actors ranks the player fifth.
        Assert.Equal("5", TextOf("LosePanel(Clone)/tx_ranking"));
        Run("click btn_Continue");
        Run("wait 1");
        Assert.Null(Find("LosePanel(Clone)"));
        Assert.NotNull(Find("Canvas/HomePanel(Clone)/btn_start"));
    }

    [Fact]
    public void TheDebugKeysRunTheirRoundActions()
    {
        StartRound();
        Run("key c");
        Assert.Equal(100, GameArchives.GoldCount);
        Run("wait 1.6");
        Assert.Equal("6", TextOf("tx_score"));
        Run("key x");
        // The tutorial's three AIs become four after x.
        Assert.Equal(4, AIs.Length);
        Run("key q");
        Assert.Equal(15, Bomm.Lis_Bomm.Count);
        Run("key d");
        Assert.Equal(5, PopupGold.Lis_PopupGold.Count);
        Run("key t");
        Assert.NotNull(Find("Canvas/LevelPanel(Clone)"));
        Run("key a");
        Assert.Equal(25, GameArchives.GetExpTemp().Level);
        Run("key W");
        // The file name is built from Time.time when the assert runs, so it matches only while no
        // game time has passed since the key press.
        Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, Time.time + ".png")));
        Run("key m");
        Assert.Equal("1", TextOf("tx_surplus"));
        Run("wait 3");
        Assert.NotNull(Find("WinPanel(Clone)"));
        Run("key l");
        Run("wait 1");
        Assert.NotNull(Find("Canvas/HomePanel(Clone)"));
        Assert.Null(Find("WinPanel(Clone)"));
    }

    [Fact]
    public void ABlastKillsOnlyActorsWithinReachAndCreditsTheThrowerWithTheCrown()
    {
        StartRound();
        PickUpMiddleBomb();
        AIActor[] ais = AIs;
        // z 1.9 and 2.1 straddle the blast reach, so ais[1] dies and ais[2] survives.
        ais[1].transform.position = new Vector3(1f, 0f, 1.9f);
        ais[2].transform.position = new Vector3(1f, 0f, 2.1f);
        Run("drag rocker 700,960");
        Run("wait 0.5");
        Assert.Equal(new[] { false, false, true }, ais.Select(ai => ai.gameObject.activeSelf));
        Assert.Equal(new Actor[] { Player, Player, null }, ais.Select(ai => ai.ActivatePlayer));
        Assert.True(Player.Crown.gameObject.activeSelf);
        Assert.False(ais[2].Crown.gameObject.activeSelf);
        // Five seconds near the OneBombPos bomb leave ais[2] inactive, yet ActivatePlayer stays
        // null, so that death credits no thrower.
        ais[2].transform.position = GameSetting.Instance.OneBombPos;
        Run("wait 5");
        Assert.False(ais[2].gameObject.activeSelf);
        Assert.Null(ais[2].ActivatePlayer);
    }

    [Fact]
    public void OnlyAFreeBombWithinReachIsPickedUpAndAThrownBombScoresOnTheActorItReaches()
    {
        StartRound();
        // Standing 1.05 units off in x is outside pickup reach.
        Player.transform.position = GameSetting.Instance.TwoBombPos + new Vector3(-1.05f, 0f, 0f);
        Run("frames 2");
        Assert.Null(Player.mHoldBomm);
        Bomm bomb = PickUpMiddleBomb();
        // An AI standing on the player's spot cannot take a bomb that is already held.
        AIs[0].transform.position = Player.transform.position;
        Run("frames 2");
        Assert.Null(AIs[0].mHoldBomm);
        Assert.Same(bomb, Player.mHoldBomm);
        AIs[0].transform.position = new Vector3(2f, 0f, 0f);
        Run("drag rocker 700,960");
        Run("wait 0.5");
        Assert.Equal(BommStateType.Explode, bomb.mState);
        Assert.False(bomb.gameObject.activeSelf);
        Assert.Equal("2", TextOf("tx_score"));
    }

    [Fact]
    public void AnAIHoldingABombTurnsToThePlayerAtTheHighSettingAndToTheNearerActorAtTheLow()
    {
        Returning();
        StartRound();
        Run("wait 1.5");
        AIActor[] ais = AIs;
        // At the high setting the AI turns to the player; at the low one it turns to ais[2], which
        // is 4.5 away against the player's 8.
        var cases = new[]
        {
            (ai: ais[0], grade: GameSetting.Instance.GradeDifficulty_high, target: (Actor)Player),
            (ai: ais[1], grade: GameSetting.Instance.GradeDifficulty_low, target: ais[2]),
        };
        foreach (var c in cases)
        {
            Run("wait 0.5");
            Bomm bomb = Bomm.Lis_Bomm.First(item => item.mState == BommStateType.Idle);
            Vector3 at = bomb.transform.position;
            foreach (Actor actor in Actor.Lis_Actor)
            {
                // Every actor is first moved 10 units off along -x, so only the three placed below
                // stay near the bomb.
                actor.transform.position = at + new Vector3(-10f, 0f, 0f);
            }
            c.ai.GradeDifficulty = c.grade;
            c.ai.transform.position = at;
            ais[2].transform.position = at + new Vector3(0f, 0f, 4.5f);
            Player.transform.position = at + new Vector3(8f, 0f, 0f);
            Run("frames 1");
            Assert.Same(bomb, c.ai.mHoldBomm);
            Vector3 dir = c.target.transform.position - c.ai.transform.position;
            // transform.right serves as the facing, and a dot product above 0.99 means within
            // about 8 degrees of the target on the ground plane.
            Assert.True(Vector3.Dot(c.ai.transform.right, new Vector3(dir.x, 0f, dir.z).normalized) > 0.99f);
        }
    }

    [Fact]
    public void MapsFollowTheStoredUnlocksMap01OnceThenTheLastRoadUnlock()
    {
        Returning();
        // Each of the first four games picks Map_01, after which GA-TwoPlayGame is 1.
        for (int i = 0; i < 4; i++)
        {
            StartGame();
            Assert.Equal("Map_01", GameArchives.t_play_map_name);
        }
        Assert.Equal(1, PlayerPrefs.GetInt("GA-TwoPlayGame"));
        Assert.False(GameArchives.IsUnclockObj("Map_02") || GameArchives.IsUnclockEffect("2"));
        // Setting the UnClockEffect-2 pref directly is enough for IsUnclockEffect.
        PlayerPrefs.SetInt("UnClockEffect-2", 1);
        Assert.True(GameArchives.IsUnclockEffect("2"));
        // After this gift unlock, Map_02 counts as unlocked and the next game plays it.
        GameArchives.UnclockObjectives("gift", "2,Map_01,2,Map_02,3,Ninja");
        Assert.True(GameArchives.IsUnclockObj("Map_02"));
        StartGame();
        Assert.Equal("Map_02", GameArchives.t_play_map_name);
    }

    [Fact]
    public void ASignedInRoundLoadsTheLeaderboardWithTheLocalPlayersRowsMarked()
    {
        Returning();
        // Rows are id, name and score; the leaderboard lists them by score descending (900, 500,
        // 100) and twice over, and only Gina's rows are marked as the player's.
        WriteSocial("g1,Gina,500", "g2,Hugo,900", "g3,Ivy,100");
        StartGame();
        Run("frames 3");
        Run("click btn_start");
        // The frame steps before and after start give the round time to fill mLis_RankDatas.
        Run("frames 10");
        Assert.Equal(new[] { "Hugo", "Gina", "Ivy", "Hugo", "Gina", "Ivy" }, GameArchives.mLis_RankDatas.Select(row => row.Name));
        Assert.Equal(new[] { false, true, false, false, true, false }, GameArchives.mLis_RankDatas.Select(row => row.IsPlayer));
    }
}
