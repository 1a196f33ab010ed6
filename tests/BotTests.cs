using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The game scene with its bots, and placing the player by one (a walk the commands would take longer over).</summary>
public static class Wild
{
    public static Runner Start() { return TestGame.InGame(); }

    public static Bot Bot(string kind)
    {
        return Object.FindObjectsOfType<Bot>().First(b => b.name == kind + "(Clone)");
    }

    /// <summary>The player stands in the bot's way (to where it walks), facing it, so that the bot comes into its mouth's trigger.</summary>
    public static void Face(Bot bot, float distance = 1.1f)
    {
        var player = Player.Instance.transform;
        var target = bot.GetAbility<PathFindAbility>().target;
        var way = target != null ? (target.position - bot.transform.position).normalized : Vector3.zero;
        if (way == Vector3.zero) way = bot.transform.forward;
        player.position = bot.transform.position + way * distance;
        player.rotation = Quaternion.LookRotation(-way, Vector3.up);
        Engine.Run(0.1f);
    }

    public static string Line(Runner runner, string start)
    {
        return runner.Show().Split('\n').FirstOrDefault(l => l.StartsWith(start)) ?? "";
    }

    public static float Health(Animal animal)
    {
        return animal.GetAbility<global::Health>().Value;
    }
}

public class BotTests
{
    // J26: every kind spawns in its area with its map mark; a hurt deer runs, a hit boar turns angry, the wolf
    // chases the player (anew after letting go), the boss goes back to its lair (lured too far from it too), the car
    // runs into the player and breaks, far bots go and come back in reach.
    [Fact]
    public void BotsSpawnChaseFleeReturnDriveAndGo()
    {
        var runner = Wild.Start();
        string bots = Wild.Line(runner, "bots:");
        foreach (var kind in new[] { "Deer Enemie 30/30", "Boar Neutral 50/50", "Wolf Enemie 40/40", "Female Ally 60/60", "Boss Enemie 200/200", "Car Neutral 100/100" })
            Assert.Contains(kind, bots);
        Assert.Equal(bots.Split(';').Length, bots.Split(" mark").Length - 1);

        var deer = Wild.Bot("Deer");
        Wild.Face(deer);
        runner.Execute("tap ButtonAttack");
        runner.Execute("wait 3");
        Assert.Equal(20f, Wild.Health(deer));
        Assert.True(Vector3.Distance(deer.transform.position, Player.Instance.transform.position) > 3f);

        var boar = Wild.Bot("Boar");
        Wild.Face(boar);
        runner.Execute("tap ButtonAttack");
        runner.Execute("wait 2");
        Assert.Contains(" angry mark", Wild.Line(runner, "bots:").Split(';').First(b => b.Contains("Boar Neutral 40/50")));

        var wolf = Wild.Bot("Wolf");
        Player.Instance.transform.position = wolf.transform.position + new Vector3(8f, 0f, 0f);
        runner.Execute("wait 6");
        Assert.True(Vector3.Distance(wolf.transform.position, Player.Instance.transform.position) < 4f);
        Assert.Contains("Wolf Enemie 40/40 (", Wild.Line(runner, "bots:"));
        Assert.Contains(" angry", Wild.Line(runner, "bots:").Split(';').First(b => b.Contains("Wolf")));
        Assert.True(Wild.Health(Player.Instance) < 100f);

        // The fight drifts past the let-go radius with the player in the wolf's mouth: the wolf lets go, and once
        // angry again it comes for the player, not biting where the player was.
        var drift = new Vector3(0f, 0f, -25f);
        wolf.transform.position += drift;
        Player.Instance.transform.position += drift;
        runner.Execute("wait 2.5");
        Assert.False(wolf.GetAbility<AgressiveAbility>().activated);
        Player.Instance.transform.position = wolf.transform.position + new Vector3(8f, 0f, 0f);
        runner.Execute("wait 6");
        Assert.True(Vector3.Distance(wolf.transform.position, Player.Instance.transform.position) < 4f);

        var boss = Wild.Bot("Boss");
        boss.transform.position = new Vector3(0f, 0f, 30f);
        runner.Execute("wait 6");
        Assert.True(boss.transform.position.z > 40f);
        // Lured past its let-go radius (15 m from the lair), the angry boss gives up and goes back.
        boss.transform.position = new Vector3(0f, 0f, 44f);
        Player.Instance.transform.position = new Vector3(0f, 0f, 35f);
        runner.Execute("wait 2.5");
        Player.Instance.transform.position = new Vector3(0f, 0f, 27f);
        runner.Execute("wait 8");
        Assert.True(boss.transform.position.z > 40f);

        // In the way of the car once it drives (it waits at each point it reaches).
        var car = Wild.Bot("Car");
        for (int i = 0; i < 10 && car.rb.velocity.magnitude < 5f; i++) runner.Execute("wait 0.5");
        float health = Wild.Health(Player.Instance);
        Player.Instance.transform.position = car.transform.position + car.rb.velocity.normalized * 5f;
        runner.Execute("wait 3");
        Assert.InRange(Wild.Health(Player.Instance), health - 50f, health - 45f);
        Assert.Contains("Car Neutral 0/100", Wild.Line(runner, "bots:"));

        // Out of reach: the wild ones are removed, the boss only hidden.
        Player.Instance.transform.position = new Vector3(95f, 0f, -95f);
        runner.Execute("wait 2");
        Assert.DoesNotContain("Deer", Wild.Line(runner, "bots:"));
        Assert.True(deer == null && boss != null && !boss.gameObject.activeSelf);

        // Back in reach: the removed ones spawn again.
        Player.Instance.transform.position = Vector3.zero;
        runner.Execute("wait 2");
        Assert.Contains("Deer Enemie 30/30", Wild.Line(runner, "bots:"));
    }

    // J22: fly up and land near the ground (the land button shows only there), surf the lake and dive (the dive
    // button shows only in water), swim out back to walking, crawl up the wall, fall off and walk again, and walk
    // again from a flight begun in a long jump.
    [Fact]
    public void FlySwimCrawlAndWalk()
    {
        var runner = Wild.Start();
        var player = Player.Instance.transform;
        Assert.Equal("no active button named 'ButtonDive'", runner.Execute("tap ButtonDive"));
        Assert.Contains("move: Fly", runner.Execute("tap ButtonFly"));
        runner.Execute("axis Vertical 1");
        runner.Execute("wait 2");
        Assert.True(player.position.y > 10f);
        Assert.Equal("no active button named 'ButtonLand'", runner.Execute("tap ButtonLand"));
        runner.Execute("axis Vertical -1");
        runner.Execute("wait 3");
        runner.Execute("axis Vertical 0");
        Assert.Contains("move: Move", runner.Execute("tap ButtonLand"));
        runner.Execute("wait 1");
        Assert.True(player.position.y < 0.01f);

        player.position = new Vector3(-12f, 0f, -14f);
        runner.Execute("wait 1");
        Assert.InRange(player.position.y, 0.05f, 0.35f);
        Assert.Contains("move: Swim", runner.Execute("tap ButtonDive"));
        player.position = new Vector3(-12f, 0.5f, -20f);
        runner.Execute("wait 1");
        Assert.Contains("move: Move", Wild.Line(runner, "move:"));

        // Up the wall: the fall-off button shows on steep ground and levels the body again.
        player.position = new Vector3(0f, 0f, -12.3f);
        player.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, -1f), Vector3.up);
        Assert.Equal("no active button named 'ButtonFallOff'", runner.Execute("tap ButtonFallOff"));
        Assert.Contains("move: WallMove", runner.Execute("tap ButtonCrawl"));
        runner.Execute("axis Vertical 1");
        runner.Execute("wait 2");
        runner.Execute("axis Vertical 0");
        Assert.True(player.position.y > 2f && player.eulerAngles.x > 260f);
        runner.Execute("tap ButtonFallOff");
        Assert.True(player.eulerAngles.x < 1f);
        runner.Execute("wait 1");
        Assert.True(player.position.y < 0.01f);
        Assert.Contains("move: Move", runner.Execute("tap ButtonWalk"));

        // Flying off in a long jump (which holds Move off), then back to walking: the flight ends at once.
        runner.Execute("tap ButtonLongJump");
        Assert.Contains("move: Fly", runner.Execute("tap ButtonFly"));
        Assert.Contains("move: Move", runner.Execute("tap ButtonWalk"));
        Assert.DoesNotContain(" Fly,", Wild.Line(runner, "abilities:"));
    }

    // J23: no one to recruit out of reach; a female of the player's side joins (the prefs keep the pack), a second
    // is refused while the pack is full, the ally follows and fights an angry wolf, and it is back after a reload.
    [Fact]
    public void PackRecruitsFollowsDefendsAndComesBack()
    {
        var runner = Wild.Start();
        Assert.Equal("no active button named 'ButtonGetAllies'", runner.Execute("tap ButtonGetAllies"));
        var females = System.Array.FindAll(Object.FindObjectsOfType<Bot>(), b => b.name == "Female(Clone)");
        Wild.Face(females[0]);
        Assert.Contains("allies: 1", runner.Execute("tap ButtonGetAllies"));
        Assert.Equal(1, PlayerPrefs.GetInt("alliesCount"));
        Assert.Equal("Female", PlayerPrefs.GetString("ally_0_name"));
        Wild.Face(females[1]);
        runner.Execute("tap ButtonGetAllies");
        Assert.Equal(1, Wild.Line(runner, "bots:").Split(" ally").Length - 1);

        var player = Player.Instance.transform;
        player.position += new Vector3(12f, 0f, 0f);
        runner.Execute("wait 6");
        Assert.True(Vector3.Distance(females[0].transform.position, player.position) < 3f);

        var wolf = Wild.Bot("Wolf");
        player.position = wolf.transform.position + new Vector3(6f, 0f, 0f);
        females[0].transform.position = player.position + new Vector3(0f, 0f, 1.5f);   // beside the player: behind it, the player's body holds it off the wolf
        runner.Execute("wait 8");
        Assert.True(Wild.Health(wolf) < 40f);

        SceneManager.LoadScene("game");
        runner.Execute("wait 0.5");
        Assert.Contains("allies: 1", runner.Show());
        Assert.Contains("Female Ally 60/60 (", Wild.Line(runner, "bots:").Split(';')[0]);
        Assert.EndsWith(" ally mark", Wild.Line(runner, "bots:").Split(';')[0]);

        // A wolf killed while angry is no threat: past its body the ally keeps to the player.
        var ally = System.Array.Find(Object.FindObjectsOfType<AllyAbility>(), a => a.isAlly);
        wolf = Wild.Bot("Wolf");
        player = Player.Instance.transform;
        player.position = wolf.transform.position + new Vector3(8f, 0f, 0f);
        runner.Execute("wait 2");
        for (int i = 0; i < 4; i++)
        {
            Wild.Face(wolf);
            runner.Execute("tap ButtonAttack");
            runner.Execute("wait 0.3");
        }
        Assert.Contains("Wolf Enemie 0/40", Wild.Line(runner, "bots:"));
        player.position = new Vector3(8f, 0f, 0f);
        wolf.transform.position = new Vector3(14f, 0f, 0f);
        runner.Execute("wait 15");
        Assert.True(Vector3.Distance(ally.transform.position, player.position) < 3f);
    }

    // J23 variants: in the AngryAnimal game the full allies bar hatches an ally where the player stands (the records
    // count it), up to the pack's size (one, in this book), and a dead one leaves room; while the player is a child
    // (the ages variant) a ghost ally follows it, gone once it grows.
    [Fact]
    public void AlliesHatchFromTheBarAndAGhostFollowsTheChild()
    {
        var runner = TestGame.Start();
        BalanceBookTests.SetCell("PlayerAbilities", "SizeOfPack", "baseLevel", 1f);
        BalanceBookTests.ReloadBookAndPlay();
        BralaRel.GameManager.Instance.settings.isAngryAnimal = true;
        Assert.Equal("no active button named 'ButtonSpawnAllies'", runner.Execute("tap ButtonSpawnAllies"));
        runner.Execute("wait 20");
        Assert.Contains("AlliesBar 100/100", runner.Execute("wait 0.1") + Wild.Line(runner, "stats:"));
        runner.Execute("tap ButtonSpawnAllies");
        // A second spawner, laid before the first hatches.
        var player = Player.Instance.transform;
        player.position = new Vector3(6f, 0f, 0f);
        runner.Execute("wait 20");
        runner.Execute("tap ButtonSpawnAllies");
        player.position = Vector3.zero;
        runner.Execute("wait 4");
        Assert.Contains("Female Ally 60/60 (0, 0, 0) ally", Wild.Line(runner, "bots:"));
        Assert.Equal(1, RecordsCounter.Instance.allies);
        player.position = new Vector3(6f, 0f, 0f);
        runner.Execute("wait 16");
        Assert.Equal(1, Wild.Line(runner, "bots:").Split(" ally").Length - 1);
        Assert.Equal("no active button named 'ButtonSpawnAllies'", runner.Execute("tap ButtonSpawnAllies"));
        var ally = System.Array.Find(Object.FindObjectsOfType<AllyAbility>(), a => a.isAlly);
        ally.GetAbility<Health>().ApplyDamage(null, "bitten", 100f);
        Assert.Equal(0, Player.Instance.GetAbility<SizeOfPackAbility>().spawned);

        Scenes.Ages = true;
        try
        {
            SceneManager.LoadScene("game");
            runner.Execute("wait 0.5");
            Assert.Contains(" ally GhostAge mark", Wild.Line(runner, "bots:"));
            Player.Instance.GetAbility<AgeAbility>().Grow();
            runner.Execute("wait 0.5");
            Assert.DoesNotContain("GhostAge", Wild.Line(runner, "bots:"));
        }
        finally
        {
            Scenes.Ages = false;
        }
    }

    // J24: with no mate there is no child at home; with a female in the pack, at home the pair lays an egg that
    // hatches a cub (the female is gone), the cub keeps near home, three feeds of carried food grow it (saved),
    // and the grown child is back after a reload.
    [Fact]
    public void EggHatchesACubThatIsFedGrownAndRestored()
    {
        var runner = Wild.Start();
        var home = Object.FindObjectOfType<Home>().transform;
        var player = Player.Instance.transform;
        System.Action atHome = () =>
        {
            player.position = home.position + new Vector3(0f, 0f, -2.5f);
            player.rotation = Quaternion.identity;
            runner.Execute("wait 0.2");
        };
        atHome();
        Assert.Equal("no active button named 'ButtonMakeChild'", runner.Execute("tap ButtonMakeChild"));
        Wild.Face(Wild.Bot("Female"));
        runner.Execute("tap ButtonGetAllies");
        atHome();
        runner.Execute("tap ButtonMakeChild");
        runner.Execute("wait 7");
        Assert.Contains("eggs 1", Wild.Line(runner, "props:"));
        runner.Execute("wait 12");
        Assert.Contains("allies: 0  children: 1  grown: 0", runner.Show());
        Assert.Equal(1, PlayerPrefs.GetInt("childsCount"));
        var cub = Wild.Bot("Cub");
        Assert.Contains(" child CubAge", Wild.Line(runner, "bots:"));
        Assert.True(Vector3.Distance(cub.transform.position, home.position) < 2f);

        for (int i = 0; i < 3; i++)
        {
            var food = System.Array.Find(Object.FindObjectsOfType<Food>(), f => f.GetComponent<Animal>() == null && f.name != "FoodBag(Clone)");
            player.position = food.transform.position - new Vector3(0f, 0f, 1.1f);
            player.rotation = Quaternion.identity;
            runner.Execute("wait 0.2");
            runner.Execute("tap ButtonGrab");
            runner.Execute("wait 3.5");
            Wild.Face(cub);
            runner.Execute("tap ButtonFeedChild");
        }
        Assert.Contains("children: 0  grown: 1", runner.Show());
        Assert.Contains("Cub Ally 60/60", Wild.Line(runner, "bots:"));
        Assert.Contains(" GrownAge", Wild.Line(runner, "bots:"));
        Assert.Equal(1, PlayerPrefs.GetInt("grownChildsCount"));
        Assert.Equal(0, PlayerPrefs.GetInt("childsCount"));

        // The brood grown, a new mate at home gives a new cub.
        Wild.Face(Wild.Bot("Female"));
        runner.Execute("tap ButtonGetAllies");
        atHome();
        runner.Execute("tap ButtonMakeChild");
        runner.Execute("wait 19");
        Assert.Contains("allies: 0  children: 1  grown: 1", runner.Show());

        SceneManager.LoadScene("game");
        runner.Execute("wait 0.5");
        Assert.Contains("grown: 1", runner.Show());
        Assert.StartsWith("bots: Cub Ally 60/60", Wild.Line(runner, "bots:"));
        Assert.Contains(" GrownAge", Wild.Line(runner, "bots:").Split(';')[0]);
    }

    // J24: a child not yet grown at the end of a run is back in the next, its parent's ally (grown up: killed, it is
    // no child that starved).
    [Fact]
    public void AnUngrownChildIsBackOnTheNextRun()
    {
        var runner = TestGame.InGame("childsCount", 1);
        Assert.StartsWith("bots: Cub Ally 60/60", Wild.Line(runner, "bots:"));
        Assert.Contains("allies: 1", runner.Show());
        Wild.Bot("Cub").GetAbility<Health>().ApplyDamage(null, "bitten", 100f);
        Assert.Contains("allies: 0", runner.Show());
        Assert.DoesNotContain("你所有的孩子都饿死了！", runner.Show());
    }

    // J24: at home with a mate already used for breeding and a new one, the new one breeds; the used one stays in
    // the pack and its save.
    [Fact]
    public void AUsedMateStaysInThePack()
    {
        var runner = TestGame.Start();
        PlayerPrefs.SetInt("tutorialShown", 1);
        PlayerPrefs.SetInt("alliesCount", 2);
        for (int i = 0; i < 2; i++)
        {
            PlayerPrefs.SetString("ally_" + i + "_name", "Female");
            PlayerPrefs.SetInt("ally_" + i + "_canMakeChild", i);
        }
        SceneManager.LoadScene("game");
        runner.Execute("wait 0.2");
        var player = Player.Instance.transform;
        player.position = Object.FindObjectOfType<Home>().transform.position + new Vector3(0f, 0f, -2.5f);
        player.rotation = Quaternion.identity;
        runner.Execute("wait 0.2");
        runner.Execute("tap ButtonMakeChild");
        runner.Execute("wait 19");
        Assert.Contains("allies: 1  children: 1", runner.Show());
        Assert.Equal(1, PlayerPrefs.GetInt("alliesCount"));
        Assert.Equal(0, PlayerPrefs.GetInt("ally_0_canMakeChild"));
    }
}
