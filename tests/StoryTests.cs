/*
 * Plays the Story and Story2 scenes with clicks, keys and waits, and checks the page text, the
 * speaker names, the visible characters, the sound effects and the scene that loads next. It
 * covers typing and skipping, auto mode and its timing, the dark pause in Story2, the bobbing next
 * icon, and a story component with no data.
 */
using UnityEngine;
using Xunit;

public class StoryTests : SceneTest
{
    [Fact]
    public void StoryTypesSkipsAdvancesRunsAutoAndLoadsTheNextScene()
    {
        Start("Story");
        Assert.Equal("こ", Text("MainText")); // 一文字ずつ表示
        Assert.True(Shown("Hero"));

        // Space finishes the typing at once, and the next icon appears once the whole line is
        // shown.
        Run("space", "wait 0.06");
        Assert.Equal("ここが始まりの村か。", Text("MainText"));
        Assert.True(Shown("NextIcon"));

        // A click moves to the next page, which switches the speaker, swaps the visible character
        // and plays the door sound.
        Run("click");
        Assert.Equal("村娘", Text("NameText"));
        Assert.False(Shown("Hero"));
        Assert.True(Shown("Heroine"));
        Assert.Contains("PlayOneShot door", Log.ToString());

        // After "a" turns auto mode on, four seconds are not yet enough to leave this page.
        Run("a", "wait 4");
        Assert.True(Shown("AutoMode"));
        Assert.Equal("村娘", Text("NameText"));
        Run("click", "wait 0.5"); // 待ち時間中に手で進めても次のページは飛ばされない
        Assert.Equal("勇者", Text("NameText"));
        Assert.Equal("Story", Player.SceneName);
        Run("wait 4");
        Assert.Equal("MiniGame", Player.SceneName);
    }

    [Fact]
    public void Story2PausesInTheDarkStopsSeAndAutoIgnoresClicks()
    {
        Start("Story2");
        Run("wait 0.5", "click", "click"); // 暗転中のクリックではページは進まない
        Assert.True(Shown("Hero")); // キャラクターとSEはすぐ切り替わる
        Assert.Contains("Stop fanfare", Log.ToString());
        // At 2.9 seconds the text is still hidden; at 3.5 seconds the next line has appeared.
        Run("wait 2.4");
        Assert.False(Shown("MainText"));
        Run("wait 0.6");
        Assert.Equal("まだまだこれから。", Text("MainText"));

        // The click made during auto mode does not shorten the wait: the Hero is still shown at
        // 8.5 seconds and the Heroine appears by 9.5.
        Run("a", "click", "wait 8.5");
        Assert.True(Shown("AutoMode"));
        Assert.True(Shown("Hero"));
        Run("wait 1");
        Assert.True(Shown("Heroine"));
        Run("wait 12"); // 最後のページを表示し終えてから9秒
        Assert.Equal("Title", Player.SceneName);
    }

    [Fact]
    public void NextIconBobsAroundItsStartPosition()
    {
        Start("Story");
        Run("wait 0.5");
        // Samples taken 0.4 seconds apart must differ, yet both stay within the band from -3.5 to
        // -2.5.
        float first = Find("NextIcon").transform.position.y;
        Run("wait 0.4");
        float second = Find("NextIcon").transform.position.y;

        Assert.NotEqual(first, second);
        Assert.InRange(first, -3.5f, -2.5f);
        Assert.InRange(second, -3.5f, -2.5f);
    }

    [Fact]
    public void EmptyStoryOnlyLogsAnError()
    {
        Start("GameOver");
        // Adds a StoryManager2 with no story data to a running scene; its clicks only log an error
        // and the scene does not change.
        new GameObject("EmptyStory").AddComponent<StoryManager2>();
        Run("click", "click");

        Assert.Contains("[Error] StoryData が設定されていないか、ページが空です。", Log.ToString());
        Assert.Equal("GameOver", Player.SceneName);
    }
}
