/*
 * Plays one round as a returning player to reach the win or lose panel, then checks the ranking
 * rows that panel builds. Rows come either from the game's own rank table, which has Liam first,
 * or from a written leaderboard. Win and lose rows share the WinPanel.RankData type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The win and lose screens' ranking rows, reached through a returning player's round.</summary>
public class EndScreenTests : GameTest
{
    static List<WinPanel.RankData> EndRound(bool win)
    {
        Returning();
        StartGame();
        Run("click btn_start");
        Run("wait 5");
        // The win branch presses m. The lose branch presses q and puts the player on the last
        // listed bomb. The following eight seconds let the end panel appear.
        if (win)
        {
            Run("key m");
        }
        else
        {
            Run("key q");
            Object.FindObjectOfType<PlayerActor>().transform.position = Bomm.Lis_Bomm.Last().transform.position;
        }
        Run("wait 8");
        return win ? Find("WinPanel(Clone)").GetComponent<WinPanel>().lis_RankData : Find("LosePanel(Clone)").GetComponent<LosePanel>().lis_RankData;
    }

    [Theory]
    [InlineData(true, 1000, 20, 1, 7, "Liam 1,Emma 2,Noah 3")]
    [InlineData(true, 5000, 20, 1, 0, "Me 1,Liam 2,Emma 3")]
    [InlineData(true, 2600, 20, 1, 1, "Liam 1,Me 2,Emma 3")]
    [InlineData(true, 0, 19, 12, 18, "Liam 1,Emma 2,Noah 3")]
    [InlineData(false, 1000, 20, 1, 7, "")]
    [InlineData(false, 5000, 20, 1, 0, "")]
    [InlineData(false, 0, 19, 12, 18, "")]
    public void LocalRowsPutThePlayerAtItsRank(bool win, int exp, int count, int firstRank, int playerIndex, string topThree)
    {
        PlayerPrefs.SetString("GA-PlayerName", "Me");
        PlayerPrefs.SetInt("GA-PlayerExp", exp);
        List<WinPanel.RankData> rows = EndRound(win);
        // With no leaderboard there are 20 rows ranked from 1, with the player at its place, for
        // example index 7 at 1000 exp. At 0 exp the cut ends at rank 30, which gives 19 rows from
        // rank 12 with the player last.
        Assert.Equal(Enumerable.Range(firstRank, count), rows.Select(r => r.Ranking));
        Assert.Equal(playerIndex, rows.FindIndex(r => r.IsPlayer));
        Assert.Equal("Me", rows[playerIndex].Name);
        if (win)
        {
            Assert.Equal(topThree, string.Join(",", Enumerable.Range(0, 3).Select(i => Find("ranking_" + i).GetComponent<RankItem>().SetRankData).Select(d => d.Name + " " + d.Ranking)));
        }
    }

    [Theory]
    [InlineData(true, 1495, 6, 10)]
    [InlineData(true, 2795, 1, 2)]
    [InlineData(true, 50, 12, 19)]
    [InlineData(false, 1495, 7, 10)]
    [InlineData(false, 2795, 1, 3)]
    [InlineData(false, 395, 12, 16)]
    [InlineData(true, 2550, 1, 5, 6, 7)]
    [InlineData(true, 50, 1, 16, 16, 17)]
    [InlineData(false, 2550, 1, 5, 6, 7)]
    public void LeaderboardRowsAreResortedRerankedAndCutAroundThePlayer(bool win, int score, int firstRank, int playerIndex, int others = 30, int count = 20)
    {
        // The others score 3000, 2900 and so on down by 100. 1495 sits just under the 16th other's
        // 1500, and the expected rows put the player 16th after a win but 17th after a loss. With
        // only 6 others, 2550 beats just 2500, which leaves 7 rows.
        WriteSocial(new[] { "me,Me," + score }.Concat(Enumerable.Range(0, others).Select(k => "u" + k + ",N" + k + "," + (3000 - 100 * k))).ToArray());
        List<WinPanel.RankData> rows = EndRound(win);
        Assert.Equal(Enumerable.Range(firstRank, count), rows.Select(r => r.Ranking));
        Assert.Equal(playerIndex, rows.FindIndex(r => r.IsPlayer));
        Assert.Equal("Me", rows[playerIndex].Name);
    }

    [Fact]
    public void RankRowShowsPlusNOnlyForAGain()
    {
        PlayerPrefs.SetInt("GA-PlayerExp", 1000);
        EndRound(true);
        Assert.Equal(new[] { "", "+10", "", "", "", "", "" }, Find("Content").GetComponentsInChildren<RankItem>().Select(item => item.transform.Find("tx_add").GetComponent<Text>().text));
    }
}
