/*
 * Drives the MiniGame scene with the same key, wait and click commands a player would use, then
 * reads the scene's objects by name to check the gauge, time-outs, HP, audio and pause menu. The
 * gauge test uses five elements in order: Stone, Box, Jar, then two more, ending in a load of
 * Story2. The engine state is static, so each test depends on the exact order of its Run calls.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MiniGameTests : SceneTest
{
    /// <summary>
    /// Eleven presses of "e" with no wait between them are what the tests rely on to reach a full
    /// gauge of 100.
    /// </summary>
    private static void FillGauge()
    {
        for (int i = 0; i < 11; i++)
        {
            Run("e");
        }
    }

    [Fact]
    public void GaugeFillsWithEDrainsToZeroClearsAndLeadsToTheNextScene()
    {
        Start("MiniGame");
        var gauge = Get<Slider>("Gauge");
        Assert.True(Shown("Stone"));
        // Removes the Box element's dialogue so the test can check that an element without
        // conversation goes straight on to the next one.
        Get<MiniGame>("MiniGame").miniGameData.elements[1].dialogues.Clear(); // 会話のない要素

        // One press followed by one second leaves about 5; two more seconds drain it to exactly 0,
        // so draining stops at zero.
        Run("e", "wait 1");
        Assert.InRange(gauge.value, 4.9f, 5.1f);
        Run("wait 2");
        Assert.Equal(0f, gauge.value);

        FillGauge();
        Assert.Equal(100f, gauge.value);
        // A full gauge hides the gauge and starts the element's dialogue, which shows a speaker
        // name.
        Assert.False(Shown("Gauge"));
        Assert.Equal("村娘", Text("NameText"));

        Run("wait 1", "space", "wait 1", "space");
        Assert.False(Shown("Stone"));
        Assert.True(Shown("Box"));
        FillGauge();
        Assert.True(Shown("Jar")); // 会話がなければすぐ次の要素へ
        // Elements 2 to 4 each close with one wait and one space; finishing the last one loads
        // Story2.
        for (int element = 2; element < 5; element++)
        {
            FillGauge();
            Run("wait 1", "space");
        }
        Assert.Equal("Story2", Player.SceneName);
    }

    [Fact]
    public void EachTimeOutFlashesDamageLowersHpAndTheFourthEndsTheGame()
    {
        Start("MiniGame");
        var tracker = Get<FailureTracker>("FailureTracker");
        var mask = Get<RectMask2D>("HP");

        // Just over ten seconds with no input counts as one time-out.
        Run("wait 10.1");
        Assert.Equal(1, tracker.GetFailureCount());
        Assert.True(Shown("Damage"));
        Assert.Contains("PlayOneShot damage", Log.ToString());
        Run("wait 1");
        // The HP mask's right padding is 350 after one failure and 200 after four, which is 50
        // less for each failure between these two points.
        Assert.Equal(350f, mask.padding.w);

        Run("space", "wait 1", "space");
        for (int failure = 2; failure <= 4; failure++)
        {
            Run("wait 10.1", "wait 1", "space");
        }
        Assert.Equal(4, tracker.GetFailureCount());
        Assert.False(Shown("Barrel")); // 4回失敗したら次の要素は始まらない
        Assert.True(Shown("Fade"));
        Assert.Equal(200f, mask.padding.w);
        Assert.Contains("PlayOneShot gameover", Log.ToString());

        // The game-over fade takes up to 1.5 seconds before GameOver loads.
        Run("wait 1.5");
        Assert.Equal("GameOver", Player.SceneName);
    }

    [Fact]
    public void EscPausesTimeAndInputUntilPressedAgain()
    {
        Start("MiniGame");
        Run("e", "esc");
        Assert.True(Menu.isPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Shown("MenuPanel"));
        string timer = Text("Timer");
        float gauge = Get<Slider>("Gauge").value;

        // While paused, two seconds and an "e" press change neither the timer text nor the gauge.
        Run("wait 2", "e");
        Assert.Equal(timer, Text("Timer"));
        Assert.Equal(gauge, Get<Slider>("Gauge").value);

        Run("esc", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("MenuPanel"));
        Assert.NotEqual(timer, Text("Timer"));

        Run("esc");
        Start("Story"); // 一時停止のまま次のシーンへ
        Assert.False(Menu.isPaused);
        Assert.Equal(1f, Time.timeScale);
        // The space pressed during this pause must not skip the typing, so after 0.1 seconds the
        // first line is still incomplete.
        Run("esc", "space", "esc", "wait 0.1");
        Assert.NotEqual("ここが始まりの村か。", Text("MainText"));
    }
}
