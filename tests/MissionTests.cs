using System.Linq;
using BralaRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MissionTests
{
    /// <summary>The menu's level 1 (sets currentLevel and levelCurrent, missions mode), past the tutorial.</summary>
    static Runner StartLevel1()
    {
        var runner = TestGame.Start();
        runner.Execute("tap btnStart");
        runner.Execute("tap btnLevel1");
        runner.Execute("tap ButtonSkip");
        return runner;
    }

    /// <summary>The game scene on a level, with the prefs the menu would have set, past the tutorial.</summary>
    static Runner StartLevel(int level) { return TestGame.InGame("MissionsMode", 1, "currentLevel", level, "levelCurrent", level); }

    static Transform Mouth { get { return Player.Instance.GetComponentInChildren<PlayerTriggerCollider>().transform; } }

    /// <summary>Holds the animal at the player's mouth (each frame) while the player bites it to death.</summary>
    static void BiteToDeath(Animal animal, Runner runner)
    {
        System.Action hold = () => animal.transform.position = Mouth.position;
        Engine.FrameEnd += hold;
        for (int i = 0; i < 10 && animal.GetAbility<Health>().Value > 0; i++)
        {
            runner.Execute("tap ButtonAttack");
            runner.Execute("wait 0.5");
        }
        Engine.FrameEnd -= hold;
    }

    // J8: the task shows in the HUD; progress of another type changes nothing; a meal and a kill pay and
    // count; the finished task pays and the next one shows; the last one wins with its reward and stars.
    [Fact]
    public void TasksAdvancePayAndWinTheLevel()
    {
        var runner = StartLevel1();
        Assert.Contains("MissionInfo \"吃 3 次 0/3\"", runner.Show());
        Assert.False(Mission.Progress(TaskType.KillPredator, 1));
        Assert.Contains("MissionInfo \"吃 3 次 0/3\"", runner.Show());

        Object.FindObjectsOfType<Food>().First().transform.position = Mouth.position;
        runner.Execute("wait 0.2");
        runner.Execute("tap ButtonEat");
        runner.Execute("wait 4");
        Assert.Contains("money: 25", runner.Show());
        Assert.Contains(GameRewardsController.Instance.rewards, r => r.name == "eatFood");
        Assert.Contains("MissionInfo \"吃 3 次 1/3\"", runner.Show());
        Assert.Equal(1, PlayerPrefs.GetInt("Mission_Mission1_taskProgress"));

        Mission.Progress(TaskType.Eat, 2);
        Assert.Contains("money: 50", runner.Show());
        Assert.Contains("MissionInfo \"击败 3 个不具攻击性的动物 0/3\"", runner.Show());
        Assert.Equal(1, PlayerPrefs.GetInt("Mission_Mission1_currentTask"));

        var deer = Object.FindObjectsOfType<Animal>().First(a => a.name.StartsWith("Deer"));
        BiteToDeath(deer, runner);
        Assert.Contains("money: 75", runner.Show());
        Assert.Contains("动物 1/3\"", runner.Show());

        Mission.Progress(TaskType.KillPeacefulAnimal, 2);
        string show = runner.Show();
        Assert.Contains("state: Win  money: 200  timeScale: 0", show);
        Assert.Contains("Win: Star1<StarOn>  Star2<StarOff>  Star3<StarOff>", show);
        Assert.Contains("LevelReward \"100\"", show);
        Assert.Equal(1, PlayerPrefs.GetInt("levelStars1"));
        Assert.Equal(200, PlayerPrefs.GetInt("scores"));
    }

    // The last level chains on to mission 0, whose task shows at once; its tasks are made up one after
    // another, a type done once asking for more the next time. A saved level past the last starts it too.
    [Fact]
    public void LastMissionChainsToMadeUpTasks()
    {
        var runner = StartLevel(Scenes.LevelCount);
        Assert.Contains("MissionInfo \"击败敌人\"", runner.Show());
        Mission.Progress(TaskType.KillBoss, 1);
        var mission = MissionManager.Instance.currentMission;
        Assert.Equal("Mission0", mission.name);
        Assert.Equal(0, PlayerPrefs.GetInt("currentLevel"));
        var task = mission.tasks[0];
        Assert.Contains("MissionInfo \"" + task.name + "\"", runner.Show());

        Mission.Progress(task.type, task.neededProgress);
        Assert.Equal(2, mission.tasks.Count);
        Assert.Equal(2, PlayerPrefs.GetInt("difficulty" + task.type));
        Assert.Contains("MissionInfo \"" + mission.tasks[1].name, runner.Show());

        PlayerPrefs.SetInt("currentLevel", Scenes.LevelCount + 1);
        SceneManager.LoadScene("game");
        Engine.Run(0.2f);
        Assert.Equal("Mission0", MissionManager.Instance.currentMission.name);
    }

    // Stars: under 200 points 1, from 200 2, from 300 3; the points join the money; the level keeps its best.
    [Fact]
    public void WinStarsFollowTheLevelScoreAndKeepTheBest()
    {
        var runner = StartLevel(2);
        var gm = GameManager.Instance;
        gm.ScoresOnCurrentLevel = 250;
        gm.Win();
        Assert.Contains("state: Win  money: 250", runner.Show());
        Assert.Contains("Win: Star1<StarOn>  Star2<StarOn>  Star3<StarOff>", runner.Show());
        Assert.Equal(2, PlayerPrefs.GetInt("levelStars2"));
        gm.ScoresOnCurrentLevel = 199;
        gm.Win();
        Assert.Contains("Win: Star1<StarOn>  Star2<StarOff>  Star3<StarOff>", runner.Show());
        Assert.Equal(2, PlayerPrefs.GetInt("levelStars2"));
        gm.ScoresOnCurrentLevel = 300;
        gm.Win();
        Assert.Equal(3, PlayerPrefs.GetInt("levelStars2"));
    }

    // J9: death shows the Lose panel; the resurrect button asks for an ad that never pays; the ad's reward
    // (type 2) resurrects once, after which the button stays hidden.
    [Fact]
    public void DeathLosesAndResurrectRestoresHealthOnce()
    {
        var runner = StartLevel1();
        var health = Player.Instance.GetAbility<Health>();
        MopubController.Ads = true;
        try
        {
            health.ApplyDamage(null, "bitten", 1000f);
            Assert.Contains("state: Lose  money: 0  timeScale: 0", runner.Show());
            Assert.Contains("Lose: [ButtonResurrect]  [ButtonRestart]  [ButtonMainMenu]", runner.Show());
            runner.Execute("tap ButtonResurrect");
            Assert.Contains("state: Lose", runner.Show());

            AdRewardManager.Instance.currentRewardType = 2;
            GameManager.Instance.GetReward();
            Assert.Contains("state: Game  money: 0  timeScale: 1", runner.Show());
            Assert.Equal(100f, health.Value);
            Assert.Equal(1, PlayerPrefs.GetInt("useRessurrect"));
            runner.Execute("axis Vertical 1");
            runner.Execute("wait 0.5");
            runner.Execute("axis Vertical 0");
            Assert.True(Player.Instance.transform.position.z > 1f);

            health.ApplyDamage(null, "bitten", 1000f);
            Assert.Contains("Lose: [ButtonRestart]  [ButtonMainMenu]", runner.Show());
            Assert.StartsWith("no active button named 'ButtonResurrect'", runner.Execute("tap ButtonResurrect"));
        }
        finally
        {
            MopubController.Ads = false;
            AdRewardManager.Instance.currentRewardType = -1;
        }
    }

    // J9, AngryAnimal: no missions; the HUD counts meters and kills; the lose screen shows the records
    // and pays them (half a point a meter, one a peaceful kill).
    [Fact]
    public void AngryAnimalLoseShowsAndPaysTheRecords()
    {
        var runner = TestGame.Start();
        PlayerPrefs.SetInt("tutorialShown", 1);
        SceneManager.sceneLoaded += (scene, mode) => GameManager.Instance.settings.isAngryAnimal = true;
        SceneManager.LoadScene("game");
        Engine.Run(0.2f);
        Assert.Contains("Distance \"0 meters\"  Killed \"0 killed\"  Allies \"0 allies\"", runner.Show());
        Assert.DoesNotContain("MissionInfo", runner.Show());

        runner.Execute("axis Vertical 1");
        runner.Execute("wait 2");
        runner.Execute("axis Vertical 0");
        var deer = Object.FindObjectsOfType<Animal>().First(a => a.name.StartsWith("Deer"));
        BiteToDeath(deer, runner);
        var records = RecordsCounter.Instance;
        int meters = (int)records.meters;
        Assert.True(meters >= 6, "walked " + meters);
        Assert.Contains("Distance \"" + meters + " meters\"  Killed \"1 killed\"", runner.Show());

        Player.Instance.GetAbility<Health>().ApplyDamage(null, "bitten", 1000f);
        int reward = meters / 2 + 1;
        Assert.Contains("Lose: Distance \"" + meters + " meters\"  Killed \"1 killed\"  Allies \"0 allies\"  Reward \"" + reward + "\"", runner.Show());
        Assert.Equal(25 + reward, PlayerPrefs.GetInt("scores"));
    }
}
