using System.Linq;
using BralaRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameFlowTests
{
    /// <summary>Boots to the menu, sets the prefs the menu would have set, loads the game scene.</summary>
    static Runner StartGame(System.Action prefs = null)
    {
        var runner = TestGame.Start();
        prefs?.Invoke();
        SceneManager.LoadScene(2);
        Engine.Run(0.2f);
        return runner;
    }

    // J6: the world is spawned, the tutorial pages through on the first game only, the HUD shows money and stat bars.
    [Fact]
    public void GameStartsWithWorldTutorialAndHud()
    {
        var runner = StartGame();
        Assert.Single(Object.FindObjectsOfType<Home>());
        Assert.NotNull(GameObject.Find("Terrain(Clone)"));
        string show = runner.Show();
        Assert.Contains("state: Tutorial", show);
        Assert.Contains("timeScale: 0", show);
        Assert.Contains("Tutorial: Text \"Move with the stick", show);

        runner.Execute("tap ButtonNext");
        Assert.Contains("Text \"Eat, drink and sleep", runner.Show());
        runner.Execute("tap ButtonNext");
        runner.Execute("tap ButtonNext");
        runner.Execute("wait 3");
        show = runner.Show();
        Assert.Contains("state: Game", show);
        Assert.Contains("timeScale: 1", show);
        Assert.Contains("Game: Money \"0\"  Health 100%  Satiety 9", show);
        Assert.Contains("Water 9", show);
        Assert.Contains("Endurance 100%  Sleepiness 9", show);
        Assert.Contains("spawned: Food 4/6", show);

        // An eaten item is replaced on a free point.
        var food = Object.FindObjectsOfType<Food>();
        Object.Destroy(food[0].gameObject);
        runner.Execute("wait 3");
        Assert.True(food[0] == null);
        Assert.Contains("spawned: Food 4/6", runner.Show());

        SceneManager.LoadScene("game");
        Engine.Run(0.2f);
        Assert.Contains("state: Game", runner.Show());
    }

    // J7: pause and resume, a tap on a button that is not on screen, restart resets the mission's progress, main menu.
    [Fact]
    public void PauseRestartAndMainMenu()
    {
        var runner = StartGame(() =>
        {
            PlayerPrefs.SetInt("tutorialShown", 1);
            PlayerPrefs.SetInt("MissionsMode", 1);
            PlayerPrefs.SetInt("currentLevel", 1);
        });
        Mission.Progress(TaskType.Eat, 1);
        Assert.Equal(1, PlayerPrefs.GetInt("Mission_Mission1_taskProgress"));

        runner.Execute("tap ButtonPause");
        string paused = runner.Show();
        Assert.Contains("state: Pause  money: 0  timeScale: 0", paused);
        Assert.Contains("Pause: MissionInfo", paused);
        Assert.StartsWith("no active button named 'ButtonNextLevel'", runner.Execute("tap ButtonNextLevel"));
        Assert.Equal(paused, runner.Show());
        runner.Execute("tap ButtonResume");
        Assert.Contains("state: Game  money: 0  timeScale: 1", runner.Show());

        var player = Player.Instance;
        runner.Execute("tap ButtonPause");
        runner.Execute("tap ButtonRestart");
        Assert.Equal(0, PlayerPrefs.GetInt("Mission_Mission1_taskProgress"));
        Assert.True(player == null && Player.Instance != null);
        Assert.Contains("state: Game  money: 0  timeScale: 1", runner.Show());
        // Only the new manager hears the game's hooks: the win-level hook completes one task.
        GameEvents.OnWinLevel();
        Assert.Contains("state: Game", runner.Show());
        Assert.Equal(1, PlayerPrefs.GetInt("Mission_Mission1_currentTask"));

        runner.Execute("tap ButtonPause");
        runner.Execute("tap ButtonMainMenu");
        Assert.StartsWith("scene: menu", runner.Show());
        Assert.Contains("timeScale: 1", runner.Show());
    }

    // J7: after a win, next level loads the following level, and stays on the last one.
    [Fact]
    public void NextLevelStopsAtLevelMax()
    {
        var runner = StartGame(() =>
        {
            PlayerPrefs.SetInt("tutorialShown", 1);
            PlayerPrefs.SetInt("currentLevel", Scenes.LevelCount - 1);
            PlayerPrefs.SetInt("levelCurrent", Scenes.LevelCount - 1);
        });
        Assert.Equal(Scenes.LevelCount, PlayerPrefs.GetInt("levelMax"));
        GameManager.Instance.Win();
        Assert.Contains("Win: Star1<StarOn>", runner.Show());
        runner.Execute("tap ButtonNextLevel");
        Assert.Equal(Scenes.LevelCount, PlayerPrefs.GetInt("currentLevel"));
        Assert.Equal("Mission" + Scenes.LevelCount, MissionManager.Instance.currentMission.name);

        // The stars of the level that Next Level started are saved under its number.
        GameManager.Instance.Win();
        Assert.True(PlayerPrefs.GetInt("levelStars" + Scenes.LevelCount) > 0);
        runner.Execute("tap ButtonNextLevel");
        Assert.Equal(Scenes.LevelCount, PlayerPrefs.GetInt("currentLevel"));
        Assert.Contains("state: Game", runner.Show());
    }
}
