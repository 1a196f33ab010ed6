using UnityEngine;
using Xunit;

public class FightTests
{
    // J18: a bite at nobody only costs endurance; the hunt lunges at a rabbit, the poison eats a deer's health over
    // time for venom, the super attack fells the boars all round and cools down, bites kill the wolf (the kill pays)
    // and break the crate, blood splashes; DestroyManager takes the corpses away after two minutes.
    [Fact]
    public void BiteHuntPoisonSuperAttackBreakAndCorpsesGo()
    {
        var runner = Wild.Start();
        Assert.Contains("Endurance 96/100", runner.Execute("tap ButtonAttack"));
        runner.Execute("wait 0.3");
        Assert.DoesNotContain("EnemyHealth", runner.Show());
        Assert.DoesNotContain("blood", Wild.Line(runner, "props:"));

        // The rabbit runs at the player; the hunt button shows at the next look round.
        var prey = Wild.Bot("Rabbit");
        Wild.Face(prey, 3.5f);
        runner.Execute("wait 1");
        runner.Execute("tap ButtonHunt");
        runner.Execute("wait 1");
        Assert.Equal(0f, Wild.Health(prey));

        var poisoned = System.Array.Find(Object.FindObjectsOfType<Bot>(), b => b.name == "Deer(Clone)" && Wild.Health(b) > 0f);
        Wild.Face(poisoned);
        runner.Execute("tap ButtonPoison");
        Assert.Contains("Venom 85/100", Wild.Line(runner, "stats:"));
        runner.Execute("wait 2");
        Assert.InRange(Wild.Health(poisoned), 18f, 21f);

        var boars = System.Array.FindAll(Object.FindObjectsOfType<Bot>(), b => b.name == "Boar(Clone)");
        var player = Player.Instance.transform;
        boars[0].transform.position = player.position + player.right * 2f;
        boars[1].transform.position = player.position - player.right * 2f;
        runner.Execute("wait 0.1");
        runner.Execute("tap ButtonSuperAttack");
        Assert.Equal(0f, Wild.Health(boars[0]) + Wild.Health(boars[1]));
        Assert.Equal("no active button named 'ButtonSuperAttack'", runner.Execute("tap ButtonSuperAttack"));
        Assert.Contains("[ButtonSuperAttack (off)]", runner.Show());

        var wolf = Wild.Bot("Wolf");
        int money = BralaRel.GameManager.Instance.scores;
        for (int i = 0; i < 4; i++)
        {
            Wild.Face(wolf);
            runner.Execute("tap ButtonAttack");
            runner.Execute("wait 0.3");
        }
        Assert.Contains("Wolf Enemie 0/40", Wild.Line(runner, "bots:"));
        Assert.Equal(money + 25, BralaRel.GameManager.Instance.scores);
        Assert.Contains("blood", Wild.Line(runner, "props:"));

        // After a sleep at home a bite still takes 10 hp off the crate, and a hurt player splashes once.
        player.position = Object.FindObjectOfType<Home>().transform.position - new Vector3(0f, 0f, 3f);
        player.rotation = Quaternion.identity;
        runner.Execute("wait 0.2");
        runner.Execute("tap ButtonSleep");
        runner.Execute("wait 3");
        Assert.Contains("timeScale: 0", runner.Show());
        runner.Execute("wait 9");
        Player.Instance.GetAbility<Health>().ApplyDamage(null, "test", 5f);
        runner.Execute("wait 0.1");
        Assert.EndsWith("blood 1", Wild.Line(runner, "props:"));
        player.position = new Vector3(0f, 0f, -3.9f);
        player.rotation = Quaternion.LookRotation(new Vector3(0f, 0f, -1f), Vector3.up);
        runner.Execute("wait 0.1");
        runner.Execute("tap ButtonAttack");
        runner.Execute("wait 0.3");
        Assert.Contains("Crate 10hp", Wild.Line(runner, "props:"));
        runner.Execute("tap ButtonAttack");
        runner.Execute("wait 0.3");
        Assert.Contains("Crate broken", Wild.Line(runner, "props:"));

        // Away from the other wolf (it would kill the player, and a lost game stops the clock).
        player.position = wolf.transform.position + new Vector3(0f, 0f, -30f);
        runner.Execute("wait 130");
        Assert.True(wolf == null);
    }

    // J20: with nothing in reach there is nothing to grab; a killed deer is food (PredatorAbility), carried off
    // (the carried food turns into a bag unless let go of first), dropped on the ground and eaten there.
    [Fact]
    public void CorpseIsCarriedAsABagAndEaten()
    {
        var runner = Wild.Start();
        Assert.Equal("no active button named 'ButtonGrab'", runner.Execute("tap ButtonGrab"));

        var deer = Wild.Bot("Deer");
        for (int i = 0; i < 3; i++)
        {
            Wild.Face(deer);
            runner.Execute("tap ButtonAttack");
            runner.Execute("wait 0.3");
        }
        Assert.Contains("Deer Enemie 0/30", Wild.Line(runner, "bots:"));
        Assert.Contains("[ButtonEat]", runner.Show());
        Assert.Contains("mouth: Deer", runner.Execute("tap ButtonGrab"));
        // Let go of before the bag is made: no bag comes instead.
        runner.Execute("wait 1");
        Assert.Contains("mouth: -", runner.Execute("tap ButtonGrab"));
        runner.Execute("wait 3");
        Assert.Contains("mouth: -", runner.Show());
        Assert.True(GameObject.Find("FoodBag(Clone)") == null);
        Assert.Contains("mouth: Deer", runner.Execute("tap ButtonGrab"));
        runner.Execute("wait 3.5");
        Assert.Contains("mouth: FoodBag", runner.Show());

        Assert.Contains("mouth: -", runner.Execute("tap ButtonGrab"));
        var bag = GameObject.Find("FoodBag(Clone)").transform;
        Assert.True(bag.parent == null && bag.position.y < 0.1f);
        int money = BralaRel.GameManager.Instance.scores;
        runner.Execute("tap ButtonEat");
        runner.Execute("wait 2");
        Assert.Equal(money + 25, BralaRel.GameManager.Instance.scores);
        Assert.DoesNotContain("[ButtonEat]", runner.Show());
    }
}
