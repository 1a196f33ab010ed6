using System;
using System.IO;
using BralaRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    // J2: the start button opens the level list; an open level stores its number and loads the game.
    [Fact]
    public void StartAndPickALevel()
    {
        var runner = TestGame.Start();
        string levels = runner.Execute("tap btnStart");
        Assert.Contains("[btnLevel1]  Number \"1\"  NoStar1<StarOff>", levels);
        Assert.DoesNotContain("[btnStart]", levels);
        runner.Execute("tap btnLevel1");
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.Equal(1, PlayerPrefs.GetInt("levelCurrent"));
        Assert.Equal(1, PlayerPrefs.GetInt("currentLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("MissionsMode"));
    }

    // A locked level's button is off and loads nothing; stars on level 1 unlock level 2 at the next menu load.
    [Fact]
    public void LockedLevelOpensWhenThePreviousOneHasStars()
    {
        var runner = TestGame.Start();
        runner.Execute("tap btnStart");
        Assert.Equal("no active button named 'btnLevel2'", runner.Execute("tap btnLevel2"));
        Assert.Equal("menu", SceneManager.GetActiveScene().name);

        PlayerPrefs.SetInt("levelStars1", 2);
        SceneManager.LoadScene("menu");
        runner.Execute("wait 0.1");
        string levels = runner.Execute("tap btnStart");
        Assert.Contains("[btnLevel1]  Number \"1\"  Star1<StarOn>  Star2<StarOn>  NoStar3<StarOff>  [btnLevel2]", levels);
        runner.Execute("tap btnLevel2");
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.Equal(2, PlayerPrefs.GetInt("levelCurrent"));
    }

    // J3: Next walks Menu, Shop, SelectMode (the ad where the code asks one), Prev walks back; a mode starts the game.
    [Fact]
    public void ModeAndPanels()
    {
        var runner = TestGame.Start();
        PlayerPrefs.SetString("PHONE", "XIAOMI");
        Assert.Contains("Shop: Money \"0\"", runner.Execute("tap ButtonNextPanel"));
        string ads = Console(() => Assert.Contains("state: SelectMode", runner.Execute("tap ButtonNextPanel")));
        Assert.Contains("showKds(\"interstitial\", 13)", ads);
        ads = Console(() => Assert.Contains("state: Shop", runner.Execute("tap ButtonPrevPanel")));
        Assert.Contains("showKds(\"interstitial\", 12)", ads);
        runner.Execute("tap ButtonNextPanel");
        runner.Execute("tap ButtonFreePlay");
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.Equal(0, PlayerPrefs.GetInt("MissionsMode"));
    }

    // MenuManager's own mode buttons in the level list.
    [Fact]
    public void FreeModeFromTheLevelList()
    {
        var runner = TestGame.Start();
        runner.Execute("tap btnStart");
        runner.Execute("tap FreeMode");
        Assert.Equal("game", SceneManager.GetActiveScene().name);
        Assert.Equal(0, PlayerPrefs.GetInt("MissionsMode"));
    }

    // J4: the sound button mutes through the shared sound slider and restores the saved level; the
    // options show the licence text, set the control type and save both volumes.
    [Fact]
    public void SoundAndSettings()
    {
        var runner = TestGame.Start();
        runner.Execute("tap btnSoundOnOff");                  // sound starts on: this tap mutes, the next one turns it on
        Assert.Equal(0, PlayerPrefs.GetInt("soundOnOff"));
        runner.Execute("tap btnSoundOnOff");
        Assert.Equal(1, PlayerPrefs.GetInt("soundOnOff"));
        runner.Execute("tap btnOptions");
        Assert.Contains("LicensesText \"Music: placeholder tracks, free licence.\"", runner.Show());
        var sound = Find<Slider>("SoundSlider");
        runner.Execute("slide SoundSlider 0.6");
        Assert.Contains("sound: 0.6  music: 0.4", runner.Execute("slide MusicSlider 0.4"));
        runner.Execute("tap SetControlType1");
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("sound"));
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("musicVolume"));
        Assert.Equal(0.4f, SoundManager.globalMusicVolume);
        Assert.Equal(1, PlayerPrefs.GetInt("controlType"));

        runner.Execute("tap btnCloseOptions");
        Assert.Contains("SoundIcon<SoundOff>", runner.Execute("tap btnSoundOnOff"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("soundVolume"));
        Assert.Equal(0f, SoundManager.globalSoundsVolume);
        Assert.False(Camera.main.GetComponent<AudioListener>().enabled);
        Assert.Contains("SoundIcon<SoundOn>", runner.Execute("tap btnSoundOnOff"));
        Assert.Equal(0.6f, sound.value);
    }

    // J5: the top panel is removed, the score counter and today's reward show, the loading text
    // animates, and quit ends the program.
    [Fact]
    public void MenuExtras()
    {
        var runner = TestGame.Start();
        runner.Execute("wait 0.1");
        string screen = runner.Show();
        Assert.DoesNotContain("PanelTop", screen);
        Assert.Contains("TextScores \"0\"", screen);
        Assert.Contains("TodayReward<RewardDay1>", screen);
        GameManager.Instance.AddMoney(250);
        Assert.Contains("TextScores \"250\"", runner.Execute("wait 0.1"));

        GameManager.Instance.loadingPanel.SetActive(true);  // as while the ads load or a mode is picked
        Assert.Contains("LoadingText \"Loading.\"", runner.Execute("wait 1.1"));
        Assert.Contains("LoadingText \"Loading..\"", runner.Execute("wait 1"));

        runner.Execute("tap btnQuit");
        Assert.True(runner.Quit);
    }

    static T Find<T>(string name) where T : Component
    {
        foreach (var c in UnityEngine.Object.FindObjectsOfType<T>()) if (c.name == name) return c;
        return null;
    }

    /// <summary>What the action writes to the console (the Android calls of the ad requests).</summary>
    static string Console(Action action)
    {
        var old = System.Console.Out;
        var text = new StringWriter();
        System.Console.SetOut(text);
        try { action(); }
        finally { System.Console.SetOut(old); }
        return text.ToString();
    }
}
