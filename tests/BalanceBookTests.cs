// The balance book (J29): the loading scene writes the shipped book to files, the game takes its numbers from them.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BalanceBookTests
{
    static string SheetFile(string sheet)
    {
        return Path.Combine(Application.persistentDataPath, "BalanceBook", "balance", sheet + ".json");
    }

    /// <summary>Changes one cell of a written sheet, as an edited book would have it.</summary>
    internal static void SetCell(string sheet, string row, string field, float value)
    {
        var rows = JsonNode.Parse(File.ReadAllText(SheetFile(sheet))).AsArray();
        rows.First(r => (string)r["name"] == row)[field] = value;
        File.WriteAllText(SheetFile(sheet), rows.ToJsonString());
    }

    /// <summary>Reads the book back from its files (as WorldInit does) and enters the game past the tutorial.</summary>
    internal static void ReloadBookAndPlay()
    {
        bool found = false;
        BalanceBookLoader.Instance.ReadBookFromFile("balance", ok => found = ok);
        Assert.True(found);
        PlayerPrefs.SetInt("tutorialShown", 1);
        SceneManager.LoadScene("game");
        Engine.Run(0.2f);
    }

    static float MoveSpeed { get { return Player.Instance.GetAbility<MoveAbility>().moveSpeed; } }

    static float MeatSatiety { get { return CloudHelper.Instance.foodPrefabs.Find(f => f.name == "Meat").satietyRestore; } }

    /// <summary>The move speeds of the live wolves (clones of the prefab "Wolf", read from the sheet "WolfAbilities").</summary>
    static float[] WolfSpeeds { get { return Object.FindObjectsOfType<Bot>().Where(b => b.name == "Wolf(Clone)").Select(b => b.GetAbility<MoveAbility>().moveSpeed).ToArray(); } }

    // J29: the book's numbers are the game's (the player's move speed and attack, the meat's satiety, the wolves' speed),
    // and a changed book changes them.
    [Fact]
    public void BookNumbersReachTheGameAndFollowItsChanges()
    {
        TestGame.Start();
        ReloadBookAndPlay();
        Assert.Equal(4f, MoveSpeed);
        Assert.Equal(new[] { 10f, 12f, 14f, 16f, 18f, 20f }, Player.Instance.GetAbility<AttackAbility>().perLevelDamage);
        Assert.Equal(30f, MeatSatiety);
        Assert.NotEmpty(WolfSpeeds);
        Assert.All(WolfSpeeds, speed => Assert.Equal(3.5f, speed));

        SetCell("PlayerAbilities", "Move", "baseLevel", 6f);
        SetCell("PlayerAbilities", "Attack", "perLevelBonus", 5f);
        SetCell("Food", "Meat", "satiety", 45f);
        SetCell("WolfAbilities", "Move", "baseLevel", 5f);
        SetCell("DeerAbilities", "Health", "baseLevel", 33f);
        ReloadBookAndPlay();
        Assert.Equal(6f, MoveSpeed);
        Assert.Equal(new[] { 10f, 15f, 20f, 25f, 30f, 35f }, Player.Instance.GetAbility<AttackAbility>().perLevelDamage);
        Assert.Equal(45f, MeatSatiety);
        Assert.NotEmpty(WolfSpeeds);
        Assert.All(WolfSpeeds, speed => Assert.Equal(5f, speed));
        Assert.Contains("Deer Enemie 33/33", ScreenText.Describe());
        Assert.All(Object.FindObjectsOfType<Food>().Where(f => f.name.StartsWith("Meat")), f => Assert.Equal(45f, f.satietyRestore));
    }

    // A sheet the book lacks is no error: the player keeps the scene's numbers (and says so), the food its prefab values.
    [Fact]
    public void MissingSheetsLeaveTheScenesNumbers()
    {
        TestGame.Start();
        File.Delete(SheetFile("PlayerAbilities"));
        File.Delete(SheetFile("Food"));
        var logs = new List<string>();
        Application.LogCallback log = (text, stack, type) => logs.Add(text);
        Application.logMessageReceived += log;
        try
        {
            ReloadBookAndPlay();
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        Assert.Contains("Ошибка загрузки абилок из облака", logs);
        Assert.Equal(5f, MoveSpeed);
        Assert.Equal(25f, MeatSatiety);
        Assert.Contains("spawned: Food 4/6", ScreenText.Describe());
    }
}
