using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AdvertisingPack;
using BralaRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Object = UnityEngine.Object;

public class ExtrasTests
{
    /// <summary>The game scene on level 1, tutorial seen.</summary>
    static Runner StartGame() { return TestGame.InGame("MissionsMode", 1, "currentLevel", 1); }

    static void Taps(Runner runner, params string[] sides)
    {
        for (int i = 0; i < 10; i++) runner.Execute("tap " + sides[i % sides.Length]);
    }

    // J27: the camera follows the player, a drag turns it, CamChanger switches to the head view, the sign faces the camera.
    [Fact]
    public void CameraFollowsTurnsAndSwitchesViews()
    {
        var runner = StartGame();
        var cam = Camera.main.transform;
        float z = cam.position.z;
        runner.Execute("axis Vertical 1");
        runner.Execute("wait 1");
        runner.Execute("axis Vertical 0");
        Assert.True(cam.position.z > z + 2f);

        runner.Execute("drag 200 0");
        runner.Execute("wait 1");
        Assert.True(cam.forward.x > 0.5f);
        Assert.Contains("camera: " + cam.position + " looking " + cam.forward, runner.Show());

        runner.Execute("tap ButtonChangeCam");
        Assert.True(Vector3.Distance(cam.position, GameObject.Find("HeadView").transform.position) < 0.01f);
        var sign = Object.FindObjectOfType<Billboard>().transform;
        Assert.True(Vector3.Angle(sign.forward, cam.position - sign.position) < 1f);
    }

    // J28: the door opens when the player's trigger comes in and closes once it has left, also when it left mid-swing.
    [Fact]
    public void DoorOpensForTheAnimalAndClosesAfter()
    {
        var runner = StartGame();
        Assert.Contains("door: Door 0°", runner.Show());
        runner.Execute("axis Vertical 1");
        runner.Execute("wait 3");
        Assert.Contains("door: Door 90°", runner.Show());
        runner.Execute("wait 3");
        runner.Execute("axis Vertical 0");
        Assert.True(Player.Instance.transform.position.z > 20f);
        Assert.Contains("door: Door 0°", runner.Show());

        // Out again before the leaf has turned all the way: it closes once it has.
        Player.Instance.transform.position = new Vector3(0f, 0f, 14f);
        runner.Execute("wait 0.3");
        Player.Instance.transform.position = new Vector3(0f, 0f, 24f);
        runner.Execute("wait 3");
        Assert.Contains("door: Door 0°", runner.Show());
    }

    // J31: taps on one side do nothing, ten alternating ones show the cheats; money, task, log filter,
    // stat refill after a scene load, Totem after death, clear prefs.
    [Fact]
    public void CheatPanelOpensAfterTenAlternatingTaps()
    {
        var runner = StartGame();
        Taps(runner, "CheatsRight");
        Assert.DoesNotContain("CheatsButton", runner.Show());
        Taps(runner, "CheatsLeft", "CheatsRight");
        runner.Execute("tap CheatsButton");
        Assert.Contains("timeScale: 0", runner.Show());
        runner.Execute("tap AddMoney");
        Assert.Equal(1000, PlayerPrefs.GetInt("scores"));
        runner.Execute("tap CompleteTask");
        Assert.Equal(1, PlayerPrefs.GetInt("Mission_Mission1_currentTask"));
        Debug.LogWarning("extras warning");
        Debug.Log("extras log");
        Assert.Contains("Log \"LOG: extras log WARNING: extras warning", runner.Show());
        runner.Execute("tap ToggleLogs");
        Assert.Contains("WARNING: extras warning", runner.Show());
        Assert.DoesNotContain("LOG: extras log", runner.Show());
        runner.Execute("tap CloseCheats");

        runner.Execute("tap ButtonPause");
        runner.Execute("tap ButtonRestart");
        var satiety = Player.Instance.GetAbility<Satiety>();
        satiety.Value = 40f;
        runner.Execute("tap Satiety");
        Assert.True(satiety.Value > 99f);

        Player.Instance.GetAbility<Health>().ApplyDamage(null, "test", 1000f);
        runner.Execute("tap CheatsButton");
        runner.Execute("tap Totem");
        Assert.Contains("state: Game", runner.Show());
        Assert.Equal(100f, Player.Instance.GetAbility<Health>().Value);
        Assert.DoesNotContain("CheatsButton", runner.Show());

        Taps(runner, "CheatsLeft", "CheatsRight");
        runner.Execute("tap CheatsButton");
        runner.Execute("tap ClearPrefs");
        Assert.StartsWith("scene: menu", runner.Show());
        Assert.False(PlayerPrefs.HasKey("Mission_Mission1_currentTask"));
        Assert.Equal(0, PlayerPrefs.GetInt("scores"));
    }

    // J32: the shipped icons load through WWW from the program's folder and the banner cycles them.
    [Fact]
    public void CrosspromoLoadsShippedIconsAndCycles()
    {
        var runner = StartGame();
        var ids = CrosspromoLoader.ItemsID;
        Assert.Equal(2, ids.Count);
        Assert.Equal(new[] { 1, 2 }, ids.Select(id => CrosspromoLoader.GetSprite(id).texture.width).OrderBy(w => w));
        // The banner changes its icon every 5 s; its place in the list is shared by all banners, so it
        // may start on either icon.
        var shown = new System.Collections.Generic.HashSet<string>();
        for (int i = 0; i < 3; i++, runner.Execute("wait 5"))
            shown.UnionWith(ids.Where(id => runner.Show().Contains("[Crosspromo]  Icon<" + id + ">")));
        Assert.Equal(2, shown.Count);
    }

    // J33: the ad requests reach the Android bridge and pay nothing; AdsControl holds interval ads after
    // damage and counts deaths.
    [Fact]
    public void AdRequestsReachTheBridge()
    {
        var console = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(console);
        try
        {
            var runner = StartGame();
            PlayerPrefs.SetString("PHONE", "XIAOMI");
            PlayerPrefs.SetString("GAMETYPE", "AD");
            runner.Execute("tap ButtonPause");
            runner.Execute("tap ButtonResume");
            runner.Execute("tap ButtonShop");
            runner.Execute("tap TabUpgrades");
            GameManager.Instance.noMoneyPanel.SetActive(true);
            runner.Execute("tap ButtonRewardVideo");
            runner.Execute("tap ButtonCloseNoMoney");
            runner.Execute("tap ButtonCloseShop");
            Assert.Equal(0, GameManager.Instance.scores);
            runner.Execute("tap ButtonMap");
            runner.Execute("tap ButtonCloseMap");
            Player.Instance.GetAbility<SuperAttackAbility>().Act();

            var health = Player.Instance.GetAbility<Health>();
            health.ApplyDamage(null, "bite", 10f);
            health.ApplyDamage(null, "bite", 1000f);
            Assert.Equal(1, PlayerPrefs.GetInt("countWinLose"));
            GameManager.Instance.Resurrect();
            health.ApplyDamage(null, "bite", 1000f);
            Assert.Equal(0, PlayerPrefs.GetInt("countWinLose"));
            runner.Execute("tap ButtonRestart");

            runner.Execute("tap ButtonPause");
            runner.Execute("tap ButtonMainMenu");
            runner.Execute("tap ButtonNextPanel");
            runner.Execute("tap ButtonPrevPanel");

            string printed = console.ToString();
            foreach (var request in new[] { "\"interstitial\", 5", "\"video\", 4, \"CanvasMenu,VideoReward,adid\"", "\"interstitial\", 6", "\"interstitial\", 8", "\"interstitial\", 7", "\"interstitial\", 14", "\"interstitial\", 9", "\"interstitial\", 12" })
                Assert.Contains("[android] com.kdivs.KdTool.showKds(" + request + ")", printed);
            Assert.Contains("[android] com.selrobex.KdTool.showKds(\"interstitial\", 11)", printed);
            Assert.Contains("[ads] interval ads held for 10 s", printed);
        }
        finally
        {
            Console.SetOut(stdout);
        }
    }

    // J33: a minute into play an interstitial shows and JoystickAds lets go of the held controls; damage holds
    // it off for 10 s.
    [Fact]
    public void IntervalInterstitialLetsGoOfTheControls()
    {
        var runner = StartGame();
        runner.Execute("hold ButtonForward");
        runner.Execute("axis Horizontal 1");
        runner.Execute("wait 55");
        Player.Instance.GetAbility<Health>().ApplyDamage(null, "bite", 1f);
        runner.Execute("wait 9");
        Assert.Equal(1f, CrossPlatformInputManager.GetAxis("Horizontal"));
        runner.Execute("wait 2");
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Horizontal"));
        Assert.False(GameObject.Find("ButtonForward").GetComponent<ControlsButton>().active);
    }

    // A handler that throws (a task completed past the won level's last) is logged, as Unity's event system
    // does, and the game goes on.
    [Fact]
    public void AThrowingHandlerIsLoggedAndTheGameGoesOn()
    {
        var runner = StartGame();
        Taps(runner, "CheatsLeft", "CheatsRight");
        runner.Execute("tap CheatsButton");
        for (int i = 0; i < 3; i++) runner.Execute("tap CompleteTask");
        Assert.Contains("Log \"EXCEPTION: ArgumentOutOfRangeException", runner.Show());
        Assert.Contains("state: Game", runner.Execute("tap ButtonRestart"));
    }

    // J34: on a device slower than 29 frames a second, the first 10-second window raises the grade, saves
    // it and lengthens the physics step.
    [Fact]
    public void PerformanceGradeRisesOnASlowDevice()
    {
        Environment.SetEnvironmentVariable("GAME_FPS", "20");
        try
        {
            var runner = StartGame();
            runner.Execute("wait 14");
            Assert.Equal(1, PlayerPrefs.GetInt("PerfomanceGrade"));
            Assert.Equal(0.03f, Time.fixedDeltaTime);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_FPS", null);
            Engine.Reset();
        }
    }
}
