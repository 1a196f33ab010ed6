// Scene 2, game: the canvas with GameManager, UIController and SettingsManager, and one panel per game
// state (Game, Pause, Shop, Win, Lose, Map, Tutorial) with its buttons wired to GameManager's handlers.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BralaRel;
using GameState = BralaRel.GameManager.GameState;

public static partial class Scenes
{
    /// <summary>
    /// The panels start hidden: GameManager.Awake shows Game, or Tutorial on the first game. Its Init
    /// looks for the shop's ShopController under GameManager, so the manager sits on the canvas.
    /// </summary>
    static void BuildHud(Player player)
    {
        // The canvas carries UIController, GameManager and SettingsManager together, so
        // BuildExtras can later find GameManager and reach UIController with GetComponent on the
        // same object.
        var canvas = Build.Canvas("Canvas");
        var root = canvas.transform;
        // UIController wakes first: its Awake swaps in the layout's money counters before GameManager.Awake sets the money.
        var ui = canvas.gameObject.AddComponent<UIController>();
        var gm = canvas.gameObject.AddComponent<GameManager>();
        gm.settings = LoadSettings();
        gm.music = new AudioClip[1];
        // StatePanel appends to this list, so it must exist before the first panel is made;
        // BuildExtras later looks up the Game panel in it by state.
        gm.panels = new List<GameManager.Panel>();
        gm.cameraMain = Camera.main;
        var settings = canvas.gameObject.AddComponent<SettingsManager>();

        // The Game panel's transform is passed on to BuildGameHud, BuildMap and BuildLayouts,
        // which all put their parts under it.
        var game = StatePanel(gm, GameState.Game, root, 0);
        BuildGameHud(gm, ui, player, game.transform);

        var pause = StatePanel(gm, GameState.Pause, root, 1);
        ui.pauseMissionInfo = Build.Text("MissionInfo", pause.transform);
        Build.Button("ButtonResume", pause.transform, () => gm.ButtonPause(false));
        Build.Button("ButtonRestart", pause.transform, gm.ButtonRestart);
        Build.Button("ButtonMainMenu", pause.transform, gm.ButtonMainMenu);
        settings.soundSlider = Build.Slider("SoundSlider", pause.transform);
        settings.musicSlider = Build.Slider("MusicSlider", pause.transform);
        settings.licensesText = Build.Text("Licenses", pause.transform);

        var shop = StatePanel(gm, GameState.Shop, root, 1);
        Build.Button("ButtonCloseShop", shop.transform, () => gm.ButtonShop(false));
        // The no-money panel is created hidden before BuildShop, and BuildAds later puts the
        // rewarded-video button under it.
        gm.noMoneyPanel = Build.Panel("NoMoney", shop.transform, false);
        Build.Text("Message", gm.noMoneyPanel.transform, "Not enough money");
        Build.Button("ButtonCloseNoMoney", gm.noMoneyPanel.transform, () => gm.noMoneyPanel.SetActive(false));
        BuildShop(ui, shop.transform, false);

        var win = StatePanel(gm, GameState.Win, root, 1);
        // Each call makes its own group of three star images (Star1 to Star3), one group with the
        // StarOn sprite and one with StarOff.
        gm.starsEnabled = Stars("StarsOn", win.transform, "StarOn");
        gm.starsDisabled = Stars("StarsOff", win.transform, "StarOff");
        gm.levelReward = Build.Text("LevelReward", win.transform);
        Build.Button("ButtonNextLevel", win.transform, gm.ButtonNextLevel);
        Build.Button("ButtonRestart", win.transform, gm.ButtonRestart);
        Build.Button("ButtonMainMenu", win.transform, gm.ButtonMainMenu);

        var lose = StatePanel(gm, GameState.Lose, root, 1);
        // Only the Lose panel's records get a reward text; the in-game records are built without
        // one.
        ui.losePanel = Records("Records", lose.transform, true);
        ResurrectButton(gm, lose.transform);
        Build.Button("ButtonRestart", lose.transform, gm.ButtonRestart);
        Build.Button("ButtonMainMenu", lose.transform, gm.ButtonMainMenu);

        var map = StatePanel(gm, GameState.Map, root, 1);
        Build.Button("ButtonCloseMap", map.transform, () => gm.ButtonMap(false));
        // BuildMap needs both transforms: it puts ButtonMap on the Game panel and the map view on
        // the Map panel.
        BuildMap(gm, ui, player, game.transform, map.transform);

        var tutorialPanel = StatePanel(gm, GameState.Tutorial, root, 0);
        var tutorial = tutorialPanel.AddComponent<Tutorial>();
        tutorial.panels = new[]
        {
            Page("Page1", tutorialPanel.transform, "Move with the stick, turn to look around"),
            Page("Page2", tutorialPanel.transform, "Eat, drink and sleep to keep your bars up"),
            Page("Page3", tutorialPanel.transform, "Attack animals to hunt them")
        };
        Build.Button("ButtonNext", tutorialPanel.transform, tutorial.NextPanel);
        Build.Button("ButtonSkip", tutorialPanel.transform, gm.ExitTutorial);

        // The loading panel is not added to gm.panels, so no game state shows it through that
        // list.
        gm.loadingPanel = Build.Panel("Loading", root, false);
        Build.Text("LoadingText", gm.loadingPanel.transform, "Loading...");
        // BuildLayouts runs last because it reads the Classic parts set above (moneyCounters,
        // statsLayout, missionInfo, pauseMissionInfo); the Alternative layout copies moneyCounters
        // past its first entry, so [Money, X] becomes [MoneyAlt, X].
        BuildLayouts(ui, player, game.transform, pause.transform);
    }

    /// <summary>
    /// The in-game HUD: money, a stat bar per stat ability of the player, the progress bars, the enemy's
    /// health, mission text, the ability buttons, the pause and shop buttons, fades and records.
    /// </summary>
    static void BuildGameHud(GameManager gm, UIController ui, Player player, Transform game)
    {
        // The HUD's counter comes first in the list, and Elements uses only the first counter as
        // the part a layout switches.
        ui.moneyCounters = new[] { Build.Text("Money", game, "0") };
        ui.statsLayout = Build.Panel("Stats", game).AddComponent<VerticalLayoutGroup>();
        // The true argument also includes inactive stat abilities, so each one gets a bar named
        // after it.
        foreach (var stat in player.GetComponentsInChildren<StatAbility>(true))
            stat.statBar = Build.StatBar(stat.name, ui.statsLayout.transform);

        ui.inGameProgressBarsContainer = Build.Panel("ProgressBars", game).AddComponent<VerticalLayoutGroup>();
        // UIController clones the template's wrapper for each progress bar it shows.
        ui.templateProgressBar = Build.StatBar("ProgressBar", Build.Panel("ProgressBarTemplate", game, false).transform);
        ui.enemyHealthBar = Build.StatBar("EnemyHealth", game);
        ui.enemyHealthBar.disableParentObject = false;
        ui.missionInfo = Build.Text("MissionInfo", game);
        gm.infoText = Build.Text("Info", game);

        Build.Button("ButtonPause", game, () => gm.ButtonPause(true));
        ui.shopButton = Build.Button("ButtonShop", game, () => gm.ButtonShop(true)).gameObject;
        // The shop button starts hidden.
        ui.shopButton.SetActive(false);

        var controls = Build.Panel("Controls", game);
        ui.ControlButtons = controls;
        foreach (var ability in player.GetComponentsInChildren<ActiveAbility>(true))
        {
            var act = ability;
            // Each active ability, inactive ones included, gets a button named "Button" plus its
            // own name, and the button calls that ability's Act.
            ability.button = Build.Button("Button" + ability.name, controls.transform, () => act.Act());
        }
        AbilityControls(player, controls.transform);

        ui.ingamePanel = Records("Records", game, false);
        ui.damageFader = Build.Image("DamageFader", game);
        // Both faders start fully transparent (alpha 0): the damage fader is white and the fade
        // screen is black.
        ui.damageFader.color = new Color(1f, 1f, 1f, 0f);
        ui.fadeScreen = Build.Image("FadeScreen", game);
        ui.fadeScreen.color = new Color(0f, 0f, 0f, 0f);
    }

    /// <summary>A hidden panel under the canvas that GameManager shows in that state.</summary>
    static GameObject StatePanel(GameManager gm, GameState state, Transform canvas, int music)
    {
        var panel = Build.Panel(state.ToString(), canvas, false);
        // Each panel entry uses the state's name and holds a single GameObject; the music argument
        // becomes targetMusicIndex, which is 0 for Game and Tutorial and 1 for the rest.
        gm.panels.Add(new GameManager.Panel { name = state.ToString(), state = state, gameObjects = new[] { panel }, targetMusicIndex = music });
        return panel;
    }

    static GameObject[] Stars(string name, Transform parent, string sprite)
    {
        var group = Build.Panel(name, parent).transform;
        var stars = new GameObject[3];
        for (int i = 0; i < 3; i++) stars[i] = Build.Image("Star" + (i + 1), group, Build.Sprite(sprite)).gameObject;
        return stars;
    }

    static RecordsPanel Records(string name, Transform parent, bool withReward)
    {
        var records = Build.Panel(name, parent).AddComponent<RecordsPanel>();
        records.distanceText = Build.Text("Distance", records.transform);
        records.killedText = Build.Text("Killed", records.transform);
        records.spawnedText = Build.Text("Allies", records.transform);
        // With withReward false, rewardText stays unassigned.
        if (withReward) records.rewardText = Build.Text("Reward", records.transform);
        return records;
    }

    static GameObject Page(string name, Transform parent, string text)
    {
        // Pages start hidden, and their order in tutorial.panels is the order in which NextPanel
        // moves through them.
        var page = Build.Panel(name, parent, false);
        Build.Text("Text", page.transform, text);
        return page;
    }
}
