/*
 * Checks that progress and volume are saved in PlayerPrefs and shown on the title scene, and that
 * the title's buttons and the dropdown sample behave as expected. SceneTest gives each test its
 * own PlayerPrefs file, so no key exists when a test starts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests : SceneTest
{
    [Fact]
    public void ClearedStageIsSavedShownOnTheTitleAndReset()
    {
        Start("Story2");
        // Simply reaching Story2 records a progress of 1 under the key "SCORE".
        Assert.Equal(1, PlayerPrefs.GetInt("SCORE"));

        Start("Title");
        Assert.Equal("現在の進行度: 1", Get<Text>("Progress").text);
        Assert.True(Shown("Stage1"));
        Assert.False(Shown("Stage2"));

        // Reset deletes the key, so the reloaded title shows the no-data message and hides the
        // stage buttons.
        Run("press Reset");
        Assert.False(PlayerPrefs.HasKey("SCORE"));
        Start("Title");
        Assert.Equal("進行データが存在しません", Get<Text>("Progress").text);
        Assert.False(Shown("Stage1"));
    }

    [Fact]
    public void ProgressIsNeverLowered()
    {
        // Story2 would record 1, but the saved value of 2 is kept because progress never goes
        // down.
        ProgressManager.SaveProgress(2);
        Start("Story2");
        Assert.Equal(2, ProgressManager.GetProgress());
    }

    [Fact]
    public void VolumeStartsAtOneIsSavedAndRestored()
    {
        Start("Title");
        // With no "BGMVolume" saved, the music starts at full volume.
        Assert.Equal(1f, Get<AudioSource>("BGM").volume);

        Run("set Volume 0.3");
        Assert.Equal(0.3f, Get<AudioSource>("BGM").volume);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("BGMVolume"));

        Start("Title");
        Assert.Equal(0.3f, Get<AudioSource>("BGM").volume);
        Assert.Equal(0.3f, Get<Slider>("Volume").value);
    }

    [Fact]
    public void SceneButtonLoadsItsSceneAndAnEmptyNameOnlyLogsAnError()
    {
        Start("Title");
        Run("press Start");
        Assert.Equal("Story", Player.SceneName);

        // A SceneChange with no scene name logs an error on the next frame and leaves Story
        // loaded.
        new GameObject("NoName").AddComponent<SceneChange>().LoadScene();
        Run("wait 0.1");
        Assert.Contains("[Error] シーン名が設定されていません！", Log.ToString());
        Assert.Equal("Story", Player.SceneName);
    }

    [Fact]
    public void QuitButtonEndsThePlayer()
    {
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Start("Title");
        Run("press Quit");
        // The handler is removed before the assert so this static event does not keep it for later
        // tests.
        Application.quitting -= onQuit;

        Assert.True(quit);
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrTheErrorWithoutAChoice()
    {
        Start("DropdownSample");
        Run("press Button");
        Assert.Equal("Error: Please make a selection", Text("Text"));

        // The output lists the Dropdown value first and the placeholder dropdown's value second,
        // giving "1 - 2".
        Run("set PlaceholderDropdown 2", "set Dropdown 1", "press Button");
        Assert.Equal("Selected values:\n1 - 2", Text("Text"));
    }
}
