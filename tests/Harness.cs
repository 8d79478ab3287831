using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test starts on a fresh engine, an empty save folder and the game's static state as a new
/// launch has it, with the scenes registered as the player registers them; it fails if a game
/// callback threw.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string mSaveDir = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Debug.Output = null;
        Engine.Reset();
        Application.persistentDataPath = mSaveDir;
        Application.streamingAssetsPath = Path.Combine(mSaveDir, "StreamingAssets");
        Application.systemLanguage = SystemLanguage.English;
        RemoteSettings.Values.Clear();
        foreach (string field in new[] { "isInit", "sPlayerName" })
        {
            FieldInfo f = typeof(GameArchives).GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
            f.SetValue(null, f.FieldType == typeof(bool) ? (object)false : "");
        }
        GameArchives.IsChangeName = false;
        GameArchives.Lis_UnclockData.Clear();
        GameArchives.mLis_RankDatas.Clear();
        GameArchives.gc_highscores = null;
        GameArchives.GameCenterID = "";
        GameArchives.OnLineGameTimes = 0;
        GameArchives.isOpen_Signin = true;
        PopupGold.Lis_PopupGold.Clear();
        LoadingScene.Loading = false;
        UnityEngine.Random.InitState(7);
        Scenes.Register();
    }

    /// <summary>Saves of a player past the tutorial who has claimed today's sign-in.</summary>
    protected static void Returning()
    {
        PlayerPrefs.SetInt("GA-FirstPlayGame", 1);
        PlayerPrefs.SetInt("GA-SignInDate", DateTime.Now.DayOfYear);
        PlayerPrefs.SetInt("GA-SignInYear", DateTime.Now.Year);
    }

    public void Dispose()
    {
        Exception[] thrown = Engine.Exceptions.ToArray();
        Engine.Reset();
        if (Directory.Exists(mSaveDir))
        {
            Directory.Delete(mSaveDir, true);
        }
        Assert.Empty(thrown);
    }

    /// <summary>Loads GameScene as the player does and runs its first frame.</summary>
    protected static void StartGame()
    {
        SceneManager.LoadScene("GameScene");
        Engine.Step(1);
    }

    /// <summary>Runs a player command (click, drag, type, key, frames, wait).</summary>
    protected static void Run(string command) { Assert.True(Program.Run(command, TextWriter.Null)); }

    protected static string Show()
    {
        var text = new StringWriter();
        Program.Show(text);
        return text.ToString();
    }

    protected static GameObject Find(string path) { return Program.Find(path); }

    /// <summary>Signs the player in to the game-centre stand-in: the local user, then the others.</summary>
    protected void WriteSocial(params string[] users)
    {
        Directory.CreateDirectory(mSaveDir);
        File.WriteAllLines(Path.Combine(mSaveDir, "social.txt"), users);
    }
}
