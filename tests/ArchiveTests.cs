/*
 * Drives GameArchives directly, with no screens, and checks first-launch defaults, daily login
 * counting, experience levels, unlock strings, fastest-time records, the rename flag and
 * game-centre sign-in. Each test starts from the base class's reset, so the saves are empty and
 * Init has not run unless the test calls it.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>GameArchives: the saved progress that every screen reads.</summary>
public class ArchiveTests : GameTest
{
    [Fact]
    public void FirstLaunchUnlocksTheDefaultsAndCountsOneLoginADay()
    {
        GameArchives.Init();
        Assert.True(GameArchives.IsUnclockObj("Map_00") && GameArchives.IsUnclockObj("Map_01") && GameArchives.IsUnclockObj("Boy") && GameArchives.IsUnclockObj("Color_0_0"));
        Assert.False(GameArchives.IsUnclockObj("Map_02") || GameArchives.IsUnclockObj("Ninja") || GameArchives.IsUnclockObj("Color_0_5"));
        Assert.True(GameArchives.IsUnclockEffect("0"));
        Assert.False(GameArchives.IsUnclockEffect("1"));
        Assert.Equal(0.4f, GameArchives.PlayerMass);
        Assert.Equal(GameArchives.GameCenterName, GameArchives.PlayerName);
        Assert.Equal(1, GameArchives.LoginTimes);

        // Clearing the private isInit flag lets Init run again as it would on a new launch. A
        // relaunch on the same day keeps one login; only a stored last-login date in the past
        // makes the next Init count a second.
        typeof(GameArchives).GetField("isInit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        GameArchives.Init();
        Assert.Equal(1, GameArchives.LoginTimes);
        PlayerPrefs.SetString("GA-LastLoginDate", "2000-1-1");
        typeof(GameArchives).GetField("isInit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        GameArchives.Init();
        Assert.Equal(2, GameArchives.LoginTimes);
    }

    [Fact]
    public void AddExpCrossesSeveralLevelsQueuesTheirGiftsAndReturnsTheCount()
    {
        GameArchives.Init();
        // Starting from zero, 150 exp lands at level 5, so 4 levels are crossed. Their gifts are
        // queued in order: a type 1 entry keyed Color_0_5, then a type 3 entry.
        Assert.Equal(4, GameArchives.AddExp(150));
        Assert.Equal(5, GameArchives.GetExpTemp().Level);
        Assert.Equal(new[] { 1, 3 }, GameArchives.Lis_UnclockData.ConvertAll(d => d.UnclockType));
        Assert.Equal("Color_0_5", GameArchives.Lis_UnclockData[0].UnclockKey);
        Assert.True(GameArchives.IsUnclockObj("Color_3_5") && GameArchives.IsUnclockObj("Ninja"));
        Assert.Equal(0, GameArchives.AddExp(10));
        Assert.Equal(160, PlayerPrefs.GetInt("GA-PlayerExp"));
    }

    [Theory]
    [InlineData(0, 1, 0f)]
    [InlineData(20, 2, 0f)]
    [InlineData(35, 2, 0.5f)]
    [InlineData(3240, 25, 1f)]
    [InlineData(99999, 25, 1f)]
    public void ExpLevelAndProgressAtTheEdges(int exp, int level, float progress)
    {
        // 20 exp is exactly the start of level 2 (progress 0) and 35 is halfway through it; from
        // 3240 up the level stays 25 and progress is capped at 1.
        GameArchives.PlayerExp = exp;
        Assert.Equal(level, GameArchives.GetExpTemp().Level);
        Assert.Equal(progress, GameArchives.GetExpProgress(), 3);
    }

    [Fact]
    public void UnclockObjectivesHandlesEachType()
    {
        // The string holds pairs of type and key: type 2 is a map, type 4 an effect number and
        // type 3 a model. Only the map and the model are queued, and an unknown type or a type
        // with no key adds nothing.
        GameArchives.UnclockObjectives("gift_map", "2,Map_02,4,1,3,Chef");
        GameArchives.UnclockObjectives("x", "9,Nothing");
        GameArchives.UnclockObjectives("x", "3");
        Assert.True(GameArchives.IsUnclockObj("Map_02") && GameArchives.IsUnclockEffect("1") && GameArchives.IsUnclockObj("Chef"));
        Assert.Equal(new[] { "Map_02", "Chef" }, GameArchives.Lis_UnclockData.ConvertAll(d => d.UnclockKey));
    }

    [Fact]
    public void OnlyAFasterFinishIsANewRecord()
    {
        // Zero counts as no record yet, so any first finish is new; the record is saved as a tick
        // count in text.
        GameArchives.PlayerFastestTime = TimeSpan.Zero;
        Assert.True(GameArchives.SetPlayerGameNewTime(TimeSpan.FromSeconds(60)));
        Assert.False(GameArchives.SetPlayerGameNewTime(TimeSpan.FromSeconds(90)));
        Assert.True(GameArchives.SetPlayerGameNewTime(TimeSpan.FromSeconds(30)));
        Assert.Equal(TimeSpan.FromSeconds(30).Ticks.ToString(), PlayerPrefs.GetString("GA-PlayerFastestTime"));
    }

    [Fact]
    public void RenamingSetsTheFlagForGoodButTheFirstNameDoesNot()
    {
        GameArchives.PlayerName = "Ann";
        Assert.False(GameArchives.IsChangeName);
        GameArchives.PlayerName = "Bob";
        Assert.True(GameArchives.IsChangeName);
        Assert.Equal(1, PlayerPrefs.GetInt("GA-IsChangeName"));
    }

    [Fact]
    public void SigningInTakesTheGameCentreNameAndRaisesExperienceToTheLeaderboard()
    {
        // Stepping three frames lets the sign-in finish. The local user's 500 replaces the saved
        // exp and reaches Ninja's level without queueing gifts, and Hugo's 900 puts the player
        // second.
        WriteSocial("g1,Gina,500", "g2,Hugo,900");
        GameArchives.Init();
        Engine.Step(3);
        Assert.True(GameArchives.IsLogingGameCenter);
        Assert.Equal("Gina", GameArchives.PlayerName);
        Assert.Equal(500, GameArchives.PlayerExp);
        Assert.True(GameArchives.IsUnclockObj("Ninja"));
        Assert.Empty(GameArchives.Lis_UnclockData);
        Assert.Equal(2, GameArchives.GameCenterRank);
    }
}
