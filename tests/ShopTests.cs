// The shop (J11-J15): tabs and the paid tab, skins, upgrades, ages and money, through the start program's scenes.
using System.Linq;
using BralaRel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests
{
    /// <summary>The game scene past the tutorial, loaded the way the menu loads it.</summary>
    static Runner StartGame() { return TestGame.InGame(); }

    static int Pref(string key) { return PlayerPrefs.GetInt(key); }

    // J11: the game's shop pauses, tabs switch panels, a paid tab asks to be bought (per skin), the tabs fit their bar.
    [Fact]
    public void ShopOpensSwitchesTabsAndSellsThePaidTab()
    {
        var runner = StartGame();
        runner.Execute("tap ButtonShop");
        string shop = runner.Show();
        Assert.Contains("state: Shop  money: 0  timeScale: 0", shop);
        Assert.Contains("[TabModels]  Lock<Lock>  [ButtonPrevSkin]  [ButtonNextSkin]  preview<SkinBrown>  [Skin]  Name \"Brown\"", shop);
        Assert.True(Object.FindObjectOfType<GridLayoutScaler>().layoutGroup.cellSize.x < 100f);

        Assert.Contains("Name \"Health\"  Price \"50\"  [UpgradeHealth]", runner.Execute("tap TabUpgrades"));
        Assert.Contains("TabPrice \"400\"  [ButtonBuyTab]  [ButtonCloseBuyTab]", runner.Execute("tap TabModels"));
        runner.Execute("tap ButtonCloseBuyTab");
        Assert.Contains("[UpgradeHealth]", runner.Show());

        GameManager.Instance.AddMoney(1000);
        runner.Execute("tap TabModels");
        runner.Execute("tap ButtonBuyTab");
        shop = runner.Show();
        Assert.Contains("money: 600", shop);
        Assert.DoesNotContain("Lock<Lock>", shop);
        Assert.DoesNotContain("[ButtonBuyTab]", shop);
        Assert.Equal(1, Pref("paidTabBough_CustomizeModelAbility_skin0"));
        Assert.Contains("Models", runner.Show().Split('\n').First(l => l.StartsWith("abilities:")));
        // Bought for this skin only: another skin has it locked again.
        runner.Execute("tap TabSkins");
        Assert.Contains("Lock<Lock>", runner.Execute("tap Grey"));
        Assert.Equal(0, Pref("paidTabBough_CustomizeModelAbility_skin1"));

        runner.Execute("tap ButtonCloseShop");
        Assert.Contains("state: Game  money: 100  timeScale: 1", runner.Show());
    }

    // J12: a skin is bought at the book's price and selected, the arrows browse the owned ones, a skin too dear
    // opens the no-money panel, the choice is saved and the player wears it in the game; each item has its preview.
    [Fact]
    public void SkinsAreBoughtBrowsedAndKept()
    {
        var runner = TestGame.Start();
        GameManager.Instance.AddMoney(600);
        runner.Execute("tap ButtonOpenShop");
        Assert.Contains("preview<SkinBrown>  [Skin]  Name \"Brown\"  State \"Selected\"", runner.Show());
        Assert.Contains("preview<SkinWhite>  [Skin(Clone)]  Name \"White\"  Price \"1500\"", runner.Show());

        string bought = runner.Execute("tap Grey");
        Assert.Contains("money: 100", bought);
        Assert.Contains("preview<SkinGrey>  [Skin(Clone)]  Name \"Grey\"  State \"Selected\"", bought);
        Assert.Contains("player: (0.00, 0.00, 0.00)  skin SkinGrey", bought);
        Assert.Equal(1, Pref("Customizable_CustomizeMaterialAbility_1_bought"));

        Assert.Contains("NoMoney: NotEnoughMoney", runner.Execute("tap White"));
        Assert.Contains("money: 100", runner.Show());
        Assert.Equal(0, Pref("Customizable_CustomizeMaterialAbility_2_bought"));
        runner.Execute("tap ButtonCloseNoMoney");

        Assert.Contains("skin SkinBrown", runner.Execute("tap ButtonPrevSkin"));
        Assert.Equal(0, Pref("Customizable_CustomizeMaterialAbility_selected"));
        Assert.Contains("skin SkinGrey", runner.Execute("tap ButtonNextSkin"));
        Assert.Equal(1, Pref("Customizable_CustomizeMaterialAbility_selected"));

        PlayerPrefs.SetInt("tutorialShown", 1);
        SceneManager.LoadScene("game");
        Engine.Run(0.2f);
        Assert.Contains("skin SkinGrey", runner.Show());
        Assert.Equal(100, GameManager.Instance.scores);
    }

    // J13: an upgrade costs its level's price from the book, the level and its bar rise, the ability uses it,
    // an upgrade too dear changes nothing, and the level is kept for the skin.
    [Fact]
    public void UpgradesRaiseTheLevelTheAbilityUses()
    {
        var runner = StartGame();
        GameManager.Instance.AddMoney(200);
        runner.Execute("tap ButtonShop");
        runner.Execute("tap TabUpgrades");
        string upgraded = runner.Execute("tap UpgradeHealth");
        Assert.Contains("money: 150", upgraded);
        Assert.Contains("Name \"Health\"  Price \"100\"  [UpgradeHealth]  HealthLevel 1/3", upgraded);
        Assert.Equal(1, Pref("Ability_Health_skin0_level"));
        Assert.Contains("stats: Health 110/110", runner.Show());
        runner.Execute("tap UpgradeAttack");
        Assert.Equal(12f, Player.Instance.GetAbility<AttackAbility>().damage);

        Assert.Contains("Message \"Not enough money\"", runner.Execute("tap UpgradeAttack"));
        Assert.Contains("money: 70", runner.Show());
        Assert.Contains("AttackLevel 1/3", runner.Show());

        SceneManager.LoadScene("game");
        Engine.Run(0.2f);
        Assert.Contains("stats: Health 110/110", runner.Show());
        Assert.Equal(12f, Player.Instance.GetAbility<AttackAbility>().damage);
    }

    // J14 (the ages variant): the next age is bought and grows the player (scale, the child's attack back), the
    // previews move on, the mission, its won stars and the menu's level pick follow the age; an age too dear
    // changes nothing.
    [Fact]
    public void AgesAreBoughtAndGrowThePlayer()
    {
        bool ages = Scenes.Ages;
        Scenes.Ages = true;
        try
        {
            var runner = TestGame.InGame("MissionsMode", 1);
            Assert.Contains("skin SkinBrown scale 0.6", runner.Show());
            Assert.Contains("stats: Health 50/50,", runner.Show());
            Assert.DoesNotContain(", Attack,", runner.Show());
            Assert.Equal("Mission0", MissionManager.Instance.currentMission.name);
            GameManager.Instance.AddMoney(300);
            runner.Execute("tap ButtonShop");
            string child = runner.Execute("tap TabAges");
            Assert.Contains("preview<SkinBrown scale 0.6>  AgeName \"Child\"  preview<SkinBrown scale 0.8>  AgeName \"Teen\"  AgePrice \"300\"  [ButtonBuyAge]", child);

            string teen = runner.Execute("tap ButtonBuyAge");
            // The child's mission task "Grow to teenager" counts and pays 25; the current age's preview is the teen.
            Assert.Contains("money: 25", teen);
            Assert.Contains("preview<SkinBrown scale 0.8>  AgeName \"Teen\"  preview<SkinBrown>  AgeName \"Adult\"  AgePrice \"600\"", teen);
            Assert.Contains("skin SkinBrown scale 0.8", teen);
            Assert.Contains("stats: Health 50/80,", teen);
            Assert.Contains(", Attack,", runner.Show());
            Assert.Equal("Mission1", MissionManager.Instance.currentMission.name);
            Assert.Equal(1, Pref("Customizable_AgeAbility_selected"));
            Assert.Contains("Message \"Not enough money\"", runner.Execute("tap ButtonBuyAge"));
            Assert.Equal(1, Pref("Customizable_AgeAbility_selected"));
            Mission.Progress(TaskType.Eat, 3);
            Mission.Progress(TaskType.KillPeacefulAnimal, 3);
            Mission.Progress(TaskType.GrowUp, 1);
            Assert.Equal(1, Pref("levelStars1"));

            SceneManager.LoadScene("menu");
            Engine.Run(0.2f);
            Assert.Contains("skin SkinBrown scale 0.8", runner.Show());
            runner.Execute("tap btnStart");
            runner.Execute("tap btnLevel1");
            Assert.Equal(1, Pref("currentLevel"));
        }
        finally
        {
            Scenes.Ages = ages;
        }
    }

    // J15: AddMoney and Buy keep the `scores` pref and every counter in step; GetReward pays by the reward type
    // (none until the ad service says which) and closes the no-money panel, the video reward pays 200.
    [Fact]
    public void MoneyStaysInStepEverywhere()
    {
        var runner = StartGame();
        var gm = GameManager.Instance;
        runner.Execute("tap ButtonShop");
        gm.AddMoney(250);
        gm.noMoneyPanel.SetActive(true);   // as a purchase beyond the money opens it
        gm.GetReward();
        Assert.Contains("Message \"Not enough money\"", runner.Show());
        AdRewardManager.Instance.currentRewardType = 1;
        gm.GetReward();
        Assert.DoesNotContain("Message \"Not enough money\"", runner.Show());
        gm.VideoReward();
        Assert.True(gm.Buy(50));
        Assert.Equal(400, Pref("scores"));
        Assert.Contains(UIController.Instance.moneyCounters, counter => counter.transform.parent.name == "Shop");
        Assert.All(UIController.Instance.moneyCounters, counter => Assert.Equal("400", counter.text));
        Assert.Contains("money: 400", runner.Show());
    }
}
