/*
 * Checks framework pieces beneath the screens: joystick following, scene loading, canvas sizing,
 * data tables, the object pool, component lookup, tweens and the 2D sound player. Some tests reach
 * these through player commands after StartGame, and others call the classes with no scene loaded.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Rules of the game's framework and screen classes that hold whatever runs on top of them.</summary>
public class FrameworkTests : GameTest
{
    static Vector2 Anchored(string path) => Find(path).GetComponent<RectTransform>().anchoredPosition;

    static string[] PlayingClips() => GameObject.Find("SampleSound2D").GetComponents<AudioSource>().Where(source => source.isPlaying).Select(source => source.clip.name).ToArray();

    [Fact]
    public void TheJoystickBaseIsPulledAfterTheKnobToKeepMaxDistance()
    {
        StartGame();
        Run("click btn_start");
        // After the first drag the base is still at zero. The second drag takes the knob more than
        // 150 from the press, and the base then sits 50 behind the knob along the drag direction.
        Run("drag rocker 560,960");
        Assert.Equal(Vector2.zero, Anchored("p_rocker"));
        Vector2 pressed = Anchored("rocker");
        Run("drag rocker 740,1160");
        Vector2 knob = Anchored("rocker");
        Assert.Equal(knob - (knob - pressed).normalized * 50f, Anchored("p_rocker"));
        Assert.True((knob - pressed).magnitude > 150f);
    }

    [Fact]
    public void ASecondGotoSceneWhileLoadingIsIgnored()
    {
        StartGame();
        // The second request arrives while the first is still loading, so only one fade exists and
        // the target stays GameScene. A second later loading has ended and the home panel is up.
        LoadingScene.GotoScene("GameScene");
        LoadingScene.GotoScene("LoadingBlankScene");
        Run("frames 1");
        Assert.Single(Object.FindObjectsOfType<LoadingSceneFade>());
        Assert.Equal("GameScene", LoadingScene.NextScene);
        Run("wait 1");
        Assert.False(LoadingScene.Loading);
        Assert.Empty(Object.FindObjectsOfType<LoadingSceneFade>());
        Assert.NotNull(Find("Canvas/HomePanel(Clone)"));
    }

    [Fact]
    public void TheCanvasIsSizedToShowAtLeast768By1280OfTheScreensShape()
    {
        StartGame();
        // On 1080 by 1920 the width binds: 768 × 1920 / 1080 gives 1365 tall. On 1536 by 2048 the
        // height binds: 1280 × 1536 / 2048 gives 960 wide. The finally block puts the screen size
        // back even when an assertion fails.
        Assert.Equal(new Vector2(768, 1365), Find("Canvas").GetComponent<RectTransform>().sizeDelta);
        Screen.width = 1536;
        Screen.height = 2048;
        try
        {
            StartGame();
            Assert.Equal(new Vector2(960, 1280), Find("Canvas").GetComponent<RectTransform>().sizeDelta);
        }
        finally
        {
            Screen.width = 1080;
            Screen.height = 1920;
        }
    }

    [Fact]
    public void TablesListEveryRowInFileOrderAsANewListAndFindRowsByTheirKeysAsText()
    {
        List<RankTemplate> rows = RankTemplate.Lis();
        Assert.Equal(30, rows.Count);
        Assert.Equal(("1001", "Liam", 3000), (rows[0].key, rows[0].PlayerName, rows[0].Exp));
        // Clearing the returned list leaves the table whole, so Lis hands out a fresh list on each
        // call. Tem, by number or by text, returns the very row object found in that list.
        rows.Clear();
        Assert.Equal(30, RankTemplate.Lis().Count);
        Assert.Same(RankTemplate.Lis()[1], RankTemplate.Tem(1002));
        Assert.Same(RankTemplate.Tem("1002"), RankTemplate.Tem(1002));
        Assert.Same(ColorTemplate.Lis()[1], ColorTemplate.Tem("Color_0_1", "Boy", "color_1"));
        Assert.Null(ColorTemplate.Tem("Color_0_1", "Girl"));
        Assert.Null(RankTemplate.Tem(999));
    }

    [Fact]
    public void ThePoolGivesARecycledObjectBackActiveAndMakesANewOneWhenNoneIsLeft()
    {
        GameObject bomb = PoolManager.Instance.CreatePool("Bomb_0", PoolType.Bomm);
        // Recycling deactivates the object. The next request reuses it, and a further one builds a
        // new object because the pool is empty.
        PoolManager.Instance.RecycleObj(bomb);
        Assert.False(bomb.activeSelf);
        Assert.Same(bomb, PoolManager.Instance.CreatePool("Bomb_0", PoolType.Bomm));
        Assert.True(bomb.activeSelf);
        Assert.NotSame(bomb, PoolManager.Instance.CreatePool("Bomb_0", PoolType.Bomm));
    }

    [Fact]
    public void FindComponentSearchesEveryDescendantAlsoInactiveOnes()
    {
        // The prefab is searched as loaded, not instantiated. Inactive Rect_HUDUI is still found,
        // and a name asked for with the wrong component type gives null.
        GameObject panel = Resources.Load<GameObject>("UI/Prefabs/HandlePanel");
        Assert.Equal("sp_hud", MTUtils.FindComponent<Image>(panel, "sp_hud").name);
        Assert.False(MTUtils.FindGameObjectByName(panel, "Rect_HUDUI").activeSelf);
        Assert.Null(MTUtils.FindComponent<Text>(panel, "sp_hud"));
        Assert.Null(MTUtils.FindComponent<Image>(panel, "missing"));
    }

    [Fact]
    public void TweenAddReachesItsTargetThenCallsBackOnce()
    {
        UGUISlider slider = new GameObject("slider", typeof(Image), typeof(UGUISlider)).GetComponent<UGUISlider>();
        slider.Value = 0f;
        int calls = 0;
        slider.TweenAdd(0.8f, () => calls++);
        // Partway through, the value is between 0.3 and 0.5; by 0.75 s it is exactly 0.8 and the
        // callback has run once.
        Run("wait 0.25");
        Assert.InRange(slider.Value, 0.3f, 0.5f);
        Assert.Equal(0, calls);
        Run("wait 0.5");
        Assert.Equal(0.8f, slider.Value);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void EffectsPlayOnlyWithSoundOnTheBackgroundOnlyWithMusicOnAndANewBackgroundReplacesTheOld()
    {
        MTUtils.IsOpenSoundEffect = false;
        MTUtils.IsOpenMusicEffect = false;
        SampleSound2D.PlayEffect("go");
        SampleSound2D.PlayBackground("BGM_Map_00");
        Assert.Empty(PlayingClips());
        // Turning music on starts the background that was requested while music was off, but not
        // the earlier effect. With sound on too, a new background replaces the old one, and
        // turning music off stops only the background.
        MTUtils.IsOpenMusicEffect = true;
        SampleSound2D.PlayEffect("go");
        Assert.Equal(new[] { "BGM_Map_00" }, PlayingClips());
        MTUtils.IsOpenSoundEffect = true;
        SampleSound2D.PlayEffect("go");
        SampleSound2D.PlayBackground("BGM_Map_01");
        Assert.Equal(new[] { "BGM_Map_01", "go" }, PlayingClips());
        MTUtils.IsOpenMusicEffect = false;
        Assert.Equal(new[] { "go" }, PlayingClips());
    }
}
