// The player's abilities (J16 move, J17 jump and long jump, J19 needs, J21 howl, J25 customization at start) through the
// start program's game scene, and the rules they rest on (forced sleep, hunger and thirst, regeneration).
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class AbilityTests
{
    static Runner StartGame(params string[] savedPrefs)
    {
        var runner = TestGame.Start();
        PlayerPrefs.SetInt("tutorialShown", 1);
        foreach (var key in savedPrefs) PlayerPrefs.SetInt(key, key.EndsWith("_selected") ? 2 : 1);
        SceneManager.LoadScene("game");
        Engine.Run(0.2f);
        return runner;
    }

    static Player P { get { return Player.Instance; } }

    static T Stat<T>() where T : StatAbility { return P.GetAbility<T>(); }

    static string Line(Runner runner, string start)
    {
        return runner.Show().Split('\n').First(l => l.StartsWith(start));
    }

    /// <summary>Puts the player there, facing +z (a walk the commands would take longer over).</summary>
    static void Place(Vector3 position)
    {
        P.transform.position = position;
        P.transform.rotation = Quaternion.identity;
        Engine.Run(0.1f);
    }

    // J16: the stick's axes walk and turn, the forward button walks (on when the back one held with it is let go), sprint runs faster on Endurance, which comes back.
    [Fact]
    public void AxesAndButtonsMoveSprintSpendsEndurance()
    {
        var runner = StartGame();
        runner.Execute("axis Vertical 1");
        runner.Execute("wait 1");
        runner.Execute("axis Vertical 0");
        Assert.InRange(P.transform.position.z, 4f, 5f);
        runner.Execute("axis Horizontal 1");
        runner.Execute("wait 0.65");
        runner.Execute("axis Horizontal 0");
        Assert.InRange(P.transform.eulerAngles.y, 85f, 95f);

        float x = P.transform.position.x;
        runner.Execute("hold ButtonForward");
        runner.Execute("wait 1");
        runner.Execute("release ButtonForward");
        Assert.InRange(P.transform.position.x - x, 4f, 5f);

        // Backwards at maxMoveBackSpeed (0.3) of the forward speed.
        x = P.transform.position.x;
        runner.Execute("hold ButtonBack");
        runner.Execute("wait 1");
        runner.Execute("release ButtonBack");
        Assert.InRange(x - P.transform.position.x, 1f, 1.5f);

        // Both held, back let go: the player walks on forward.
        x = P.transform.position.x;
        runner.Execute("hold ButtonForward");
        runner.Execute("hold ButtonBack");
        runner.Execute("release ButtonBack");
        runner.Execute("wait 1");
        runner.Execute("release ButtonForward");
        Assert.InRange(P.transform.position.x - x, 4f, 5f);

        x = P.transform.position.x;
        runner.Execute("hold ButtonSprint");
        Assert.Contains("Sprint", Line(runner, "abilities:"));
        runner.Execute("wait 1");
        runner.Execute("release ButtonSprint");
        Assert.InRange(P.transform.position.x - x, 7f, 9f);
        float tired = Stat<Endurance>().Value;
        Assert.InRange(tired, 85f, 90f);
        Assert.Contains("Endurance 8", Line(runner, "Game:"));
        Assert.DoesNotContain("Sprint", Line(runner, "abilities:"));

        runner.Execute("wait 1");
        Assert.True(Stat<Endurance>().Value > tired + 5f);
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Vertical"));
    }

    // J17: the long jump flies forward with Move held off, then lands (or comes down when endurance runs out in the
    // air); without the endurance for it, its button is off and the player stays put.
    [Fact]
    public void LongJumpLeavesTheGroundAndLands()
    {
        var runner = StartGame();
        Stat<Endurance>().Value = 10f;
        runner.Execute("wait 0.1");
        Assert.Contains("[ButtonLongJump (off)]", Line(runner, "Game:"));
        Assert.Equal("no active button named 'ButtonLongJump'", runner.Execute("tap ButtonLongJump"));
        runner.Execute("wait 3");

        // Over 3 s in: the jump's time cap counts from this jump, not from the start.
        Assert.True(Time.time > 3f && Stat<Endurance>().Value > 20f);
        runner.Execute("tap ButtonLongJump");
        Assert.True(P.transform.position.y > 0.3f);
        Assert.Matches("abilities: Attack, .*LongJump", Line(runner, "abilities:"));
        runner.Execute("wait 2");
        Assert.InRange(P.transform.position.y, 0f, 0.01f);
        Assert.InRange(P.transform.position.z, 4f, 8f);
        Assert.StartsWith("abilities: Move,", Line(runner, "abilities:"));

        // Endurance gone in the air: the jump ends there and the player comes down.
        runner.Execute("tap ButtonLongJump");
        runner.Execute("wait 0.2");
        Stat<Endurance>().Value = 0f;
        runner.Execute("wait 0.1");
        Assert.StartsWith("abilities: Move,", Line(runner, "abilities:"));
        runner.Execute("wait 1");
        Assert.True(P.transform.position.y < 0.01f);
    }

    // J17 (the rigidbody variant): the jump costs 10 endurance, throws the body up and gravity brings it down.
    [Fact]
    public void JumpThrowsTheRigidbodyPlayerUpAndItFallsBack()
    {
        bool body = Scenes.RigidbodyBody;
        Scenes.RigidbodyBody = true;
        try
        {
            var runner = StartGame();
            Stat<Endurance>().Value = 50f;
            runner.Execute("tap ButtonJump");
            // Less the frame's regeneration.
            Assert.InRange(Stat<Endurance>().Value, 40f, 41f);
            runner.Execute("wait 0.3");
            Assert.InRange(P.transform.position.y, 1f, 2f);
            runner.Execute("wait 1");
            Assert.InRange(P.transform.position.y, 0f, 0.01f);
        }
        finally
        {
            Scenes.RigidbodyBody = body;
        }
    }

    // J19: eating raises satiety and health (a tap with no food in reach does nothing), drinking in the lake
    // raises water, sleeping at home fills sleepiness and health.
    [Fact]
    public void EatDrinkAndSleepAtHome()
    {
        var runner = StartGame();
        Stat<Satiety>().Value = 50f;
        Stat<Health>().Value = 50f;
        Assert.Equal("no active button named 'ButtonEat'", runner.Execute("tap ButtonEat"));
        Assert.Equal(50f, Stat<Satiety>().Value);

        var food = Object.FindObjectsOfType<Food>().OrderBy(f => f.transform.position.magnitude).First();
        Place(food.transform.position - new Vector3(0f, 0f, 1.2f));
        runner.Execute("tap ButtonEat");
        runner.Execute("wait 1");
        Assert.True(food == null);
        Assert.True(Stat<Satiety>().Value > 64f);
        Assert.True(Stat<Health>().Value > 55f);
        Assert.Contains("Satiety 6", Line(runner, "Game:"));

        Stat<WaterStat>().Value = 50f;
        Place(new Vector3(-12f, 0f, -19f));
        runner.Execute("axis Vertical 1");
        runner.Execute("wait 1");
        runner.Execute("axis Vertical 0");
        runner.Execute("tap ButtonDrink");
        Assert.InRange(Stat<WaterStat>().Value, 68f, 70f);

        Stat<Sleepinness>().Value = 40f;
        Place(Object.FindObjectOfType<Home>().transform.position - new Vector3(0f, 0f, 3f));
        runner.Execute("tap ButtonSleep");
        runner.Execute("wait 3");
        Assert.Contains("timeScale: 0", runner.Show());
        runner.Execute("wait 6");
        Assert.Contains("timeScale: 1", runner.Show());
        Assert.True(Stat<Sleepinness>().Value > 99f);
        Assert.Equal(100f, Stat<Health>().Value);
    }

    // J19's forced sleep: when sleepiness runs out the player sleeps where it stands and wakes with the stats
    // running again (sleepiness refilled by the forced amount, health full) and can walk.
    [Fact]
    public void ForcedSleepWakesWithTheStatsRunning()
    {
        var runner = StartGame();
        Stat<Health>().Value = 60f;
        Stat<Sleepinness>().Value = 0.6f;
        runner.Execute("wait 3");
        Assert.Contains("abilities: Sleep", runner.Show());
        runner.Execute("wait 7");
        Assert.InRange(Stat<Sleepinness>().Value, 29f, 31f);
        Assert.Equal(100f, Stat<Health>().Value);
        float satiety = Stat<Satiety>().Value;
        runner.Execute("axis Vertical 1");
        runner.Execute("wait 1");
        runner.Execute("axis Vertical 0");
        Assert.True(Stat<Satiety>().Value < satiety);
        Assert.True(P.transform.position.z > 2f);
    }

    // J19's rules: hunger and thirst hurt at 0 and regeneration stops; fed, health comes back each second.
    [Fact]
    public void HungerAndThirstHurtAtZeroRegenerationHealsWhileFed()
    {
        var runner = StartGame();
        Stat<Health>().Value = 80f;
        Stat<Satiety>().Value = 0f;
        Stat<WaterStat>().Value = 0f;
        runner.Execute("wait 2");
        Assert.InRange(Stat<Health>().Value, 77f, 78f);
        Stat<Satiety>().Value = 50f;
        Stat<WaterStat>().Value = 50f;
        float health = Stat<Health>().Value;
        runner.Execute("wait 3");
        Assert.InRange(Stat<Health>().Value - health, 2f, 4f);
    }

    // J21: the howl refills endurance and holds the player still for 3 s; its button waits out its cooldown.
    [Fact]
    public void HowlRefillsEnduranceAndHoldsStill()
    {
        var runner = StartGame();
        runner.Execute("hold ButtonSprint");
        runner.Execute("wait 1");
        runner.Execute("release ButtonSprint");
        Assert.True(Stat<Endurance>().Value < 90f);

        runner.Execute("axis Vertical 1");
        string howl = runner.Execute("tap ButtonHowl");
        Assert.Contains("Endurance 100", howl);
        Assert.Contains("[ButtonHowl (off)]  Cooldown 9", howl);
        Assert.Equal(100f, Stat<Endurance>().Value);
        runner.Execute("wait 1");
        float z = P.transform.position.z;
        runner.Execute("wait 1.5");
        Assert.InRange(P.transform.position.z - z, -0.01f, 0.01f);
        runner.Execute("wait 1");
        Assert.True(P.transform.position.z > z + 1f);
        runner.Execute("axis Vertical 0");
        Assert.Equal("no active button named 'ButtonHowl'", runner.Execute("tap ButtonHowl"));
    }

    // J25 (the ages variant): the saved skin, the model bought for it and the saved age are on the player when
    // the game starts (and the mission follows the age).
    [Fact]
    public void SavedSkinModelAndAgeAreOnThePlayerAtStart()
    {
        bool ages = Scenes.Ages;
        Scenes.Ages = true;
        try
        {
            var runner = StartGame("Customizable_CustomizeMaterialAbility_selected", "Customizable_CustomizeMaterialAbility_2_bought",
                "paidTabBough_CustomizeModelAbility_skin2", "Customizable_AgeAbility_selected", "Customizable_AgeAbility_2_bought");
            Assert.Contains("skin SkinWhite", Line(runner, "player:"));
            Assert.Matches("abilities: Move, Attack, .*Models, Age", Line(runner, "abilities:"));
            Assert.True(P.transform.Find("ModelAlt").gameObject.activeSelf);
            Assert.Equal(Vector3.one, P.transform.localScale);
            Assert.Equal("Mission2", MissionManager.Instance.currentMission.name);
        }
        finally
        {
            Scenes.Ages = ages;
        }
    }
}
