using BralaRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MapTests
{
    static Runner StartGame() { return TestGame.InGame("MissionsMode", 1, "currentLevel", 1, "scores", 500); }

    // J10: the map freezes the game and shows the marks (the lair's fixed one too); a second open is not on
    // screen; pinch zooms and drag pans the map camera, which stays within the ground's corners; closing resumes.
    [Fact]
    public void MapOpensZoomsPansWithinBoundsAndCloses()
    {
        var runner = StartGame();
        runner.Execute("tap ButtonMap");
        string show = runner.Show();
        Assert.Contains("state: Map  money: 500  timeScale: 0", show);
        Assert.Contains("Map: [ButtonCloseMap]  Icon<MarkPlayer>  Label \" - You\"  Icon<MarkHome>", show);
        Assert.Contains("map: camera (0, 0) size 40  marks: MarkPlayer (0, 0), MarkBoss (0, 55), MarkHome (", show);
        Assert.Contains("MarkAlly (", show);
        Assert.Contains("MarkBoss (", show);
        Assert.StartsWith("no active button named 'ButtonMap'", runner.Execute("tap ButtonMap"));

        Assert.Contains("map: camera (0, 0) size 20", runner.Execute("pinch 40"));
        Assert.Contains("map: camera (-80, 0) size 20", runner.Execute("drag 300 0"));
        Assert.Contains("map: camera (0, 0) size 100", runner.Execute("pinch -1000"));

        runner.Execute("tap ButtonCloseMap");
        Assert.Contains("state: Game  money: 500  timeScale: 1", runner.Show());
        Assert.DoesNotContain("map:", runner.Show());
    }

    // J30: the Alternative layout brings its own money counter, stat bars and mission texts, and its legend; its
    // shop comes up whole.
    [Fact]
    public void AlternativeLayoutBringsItsHudAndLegend()
    {
        Scenes.Layout = InterfaceTypes.Alternative;
        try
        {
            var runner = StartGame();
            string show = runner.Show();
            Assert.Contains("HealthAlt 100%", show);
            Assert.Contains("MoneyAlt \"500\"  MissionInfoAlt \"吃 3 次 0/3\"", show);
            Assert.DoesNotContain("Money \"", show);
            Assert.DoesNotContain("MissionInfo \"", show);
            Assert.True(GameManager.Instance.isAlternativeUI);

            runner.Execute("tap ButtonPause");
            Assert.Contains("MissionInfoAlt \"吃 3 次 0/3\"", runner.Show());
            runner.Execute("tap ButtonResume");
            Assert.Contains("Name \"Brown\"  State \"Selected\"", runner.Execute("tap ButtonShop"));
            runner.Execute("tap ButtonCloseShop");
            runner.Execute("tap ButtonMap");
            Assert.Contains("Icon<PinPlayer>  Label \" - Player\"  Icon<PinHome>  Label \" - Den\"", runner.Show());
            Assert.Contains("marks: PinPlayer (0, 0)", runner.Show());
        }
        finally
        {
            Scenes.Layout = InterfaceTypes.Classic;
        }
    }
}
