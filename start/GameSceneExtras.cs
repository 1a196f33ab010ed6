// Scene 2, game: the extras. The camera's swipe area, views and RotateCamAbility; a door with a sign
// that faces the camera; the hidden cheat panel; the ad hooks with the cross-promo banner; the
// performance checker. Also the build's flags of the settings class, read with the settings file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using BralaRel;
using UnityEngine;
using UnityEngine.UI;
using Flags = GameSettingsFlags;
using GameState = BralaRel.GameManager.GameState;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    /// <summary>
    /// The flags of the settings class from the settings file: cheat panel, ads, cross-promo and its
    /// items, whose shipped files become file URLs beside the program. A changed cross-promo flag is
    /// announced to the banners.
    /// </summary>
    static void LoadFlags(JsonElement root)
    {
        Flags.cheats = root.GetProperty("cheats").GetBoolean();
        Flags.Ads = root.GetProperty("ads").GetBoolean();
        var items = new List<Dictionary<string, string>>();
        foreach (var item in root.GetProperty("crosspromoItems").EnumerateArray())
            items.Add(new Dictionary<string, string> { { "url", FileUrl(item.GetProperty("url").GetString()) }, { "icon", FileUrl(item.GetProperty("icon").GetString()) } });
        Flags.crosspromoJson = JsonSerializer.Serialize(items, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        bool crosspromo = root.GetProperty("crosspromo").GetBoolean();
        if (crosspromo == Flags.Crosspromo) return;
        Flags.Crosspromo = crosspromo;
        Flags.OnResetCrosspromo?.Invoke(crosspromo);
    }

    static string FileUrl(string relative)
    {
        return new Uri(Path.Combine(AppContext.BaseDirectory, relative)).AbsoluteUri;
    }

    static void BuildExtras(Player player)
    {
        var gm = Object.FindObjectOfType<GameManager>();
        var game = gm.panels.Find(p => p.state == GameState.Game).gameObjects[0].transform;
        BuildCamera(player, game);
        BuildDoor(new Vector3(0f, 0f, 14f));
        CheatTaps(gm, gm.GetComponent<UIController>(), game);
        BuildAds(gm, game);
        Build.Node("PerfomanceChecker").AddComponent<PerfomanceChecker>();
    }

    /// <summary>
    /// A drag on the swipe area (ControlsPanel) turns the rig's CamRigX/CamRigY through RotateCamAbility;
    /// CamChanger switches the camera between the view behind (damped, kept out of the ground) and the head.
    /// </summary>
    static void BuildCamera(Player player, Transform game)
    {
        Build.Panel("SwipeArea", game).AddComponent<ControlsPanel>().multiplier = 180f;   // a drag over the screen's height: half a turn
        var rotate = Ability<RotateCamAbility>(player.gameObject, "RotateCam");
        rotate.camRigX = player.transform.Find("CameraRig/CamRigX");
        rotate.camRigY = rotate.camRigX.Find("CamRigY");

        var follow = Camera.main.GetComponent<SmoothFollow>();
        follow.wallClipMask = 1 << LayerMask.NameToLayer("Ground");
        var head = Build.Node("HeadView", rotate.camRigY).transform;
        head.localPosition = new Vector3(0f, 0f, 0.6f);
        var changer = Build.Add<CamChanger>("CamChanger");
        changer.smoothFollow = follow;
        changer.targets = new[] { rotate.camRigY.Find("CameraTarget"), head };
        Build.Button("ButtonChangeCam", game, changer.ChangeCam);
    }

    /// <summary>A door across the way north: its trigger spans the doorway, the leaf turns 90° in 0.9 s; a sign above faces the camera.</summary>
    static void BuildDoor(Vector3 position)
    {
        var door = Build.Add<Door>("Door");
        door.transform.position = position;
        var area = door.gameObject.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.size = new Vector3(3f, 2.5f, 6f);
        area.center = new Vector3(0f, 1.25f, 0f);
        door.doorTransform = Build.Node("Leaf", door.transform).transform;
        door.speed = 100f;
        Build.Add<Billboard>("Sign", door.transform).transform.localPosition = new Vector3(0f, 3f, 0f);
    }

    /// <summary>
    /// Ten taps switching between CheatsLeft and CheatsRight show the cheats' button. Each stat bar (of
    /// both layouts) has a disabled Button that Cheats switches on (after a scene load) to refill the stat.
    /// </summary>
    static void CheatTaps(GameManager gm, UIController ui, Transform game)
    {
        Build.Button("CheatsLeft", game, () => gm.TapEnableCheats(true));
        Build.Button("CheatsRight", game, () => gm.TapEnableCheats(false));
        foreach (var layout in ui.interfacesList)
            foreach (var bar in layout.statsLayout.GetComponentsInChildren<StatBar>(true))
                bar.gameObject.AddComponent<Button>().enabled = false;
    }

    /// <summary>
    /// The cheat panel: a canvas that Cheats hides at once and keeps across scenes. Its button opens the
    /// panel (the game pauses) with the cheats and the log console. Built first in the scene, so that it
    /// wakes first and hears the scene's logs (the first makes its log list, which opening the panel reads).
    /// </summary>
    static void BuildCheats()
    {
        var cheats = Build.Canvas("Cheats").gameObject.AddComponent<Cheats>();
        var root = cheats.transform;
        cheats.enableCheatsPanelButton = Build.Button("CheatsButton", root, () => cheats.OpenPanel(true)).GetComponent<Image>();
        cheats.cheatsPanel = Build.Panel("CheatsPanel", root, false);
        var panel = cheats.cheatsPanel.transform;
        Build.Button("AddMoney", panel, () => cheats.AddMoney(1000));
        Build.Button("CompleteTask", panel, cheats.CompleteTask);
        Build.Button("Totem", panel, cheats.Totem);
        Build.Button("ClearPrefs", panel, cheats.ClearPlayerPrefs);
        Build.Button("CloseCheats", panel, () => cheats.OpenPanel(false));

        var console = Build.Panel("Console", panel);
        cheats.collectLogs = true;
        cheats.logPanels = new[] { console };
        cheats.logText = Build.Text("Log", console.transform);
        cheats.showErrors = cheats.showAssert = cheats.showWarnings = cheats.showLogs = cheats.showExceptions = true;
        // A scene's toggles: each button switches one type of message on or off.
        Build.Button("ToggleErrors", console.transform, () => cheats.ChangeErrorValue(!cheats.showErrors));
        Build.Button("ToggleAsserts", console.transform, () => cheats.ChangeAssertsValue(!cheats.showAssert));
        Build.Button("ToggleWarnings", console.transform, () => cheats.ChangeWarningsValue(!cheats.showWarnings));
        Build.Button("ToggleLogs", console.transform, () => cheats.ChangeLogsValue(!cheats.showLogs));
        Build.Button("ToggleExceptions", console.transform, () => cheats.ChangeExceptionsValue(!cheats.showExceptions));
    }

    /// <summary>
    /// The ad hooks: AdsControl counts deaths and holds the interval ads after damage; JoystickAds
    /// releases the hold buttons and the stick when an ad starts or ends; AdsActivator switches on the
    /// cross-promo banner and the rewarded-video offer of the no-money panel.
    /// </summary>
    static void BuildAds(GameManager gm, Transform game)
    {
        var promo = Build.Panel("Crosspromo", game, false);
        var banner = promo.AddComponent<CrosspromoButton>();
        banner.mainImage = Build.Image("Icon", promo.transform);
        banner.flashFx = Build.Image("Flash", promo.transform);
        banner.text = Build.Text("Text", promo.transform, "More games").gameObject;
        promo.AddComponent<Button>().onClick.AddListener(banner.ShowCrosspromo);
        var video = Build.Button("ButtonRewardVideo", gm.noMoneyPanel.transform, () => gm._FlurryEvent("Tap Reward NoMoney Shop"));
        video.gameObject.SetActive(false);

        var ads = Build.Node("Ads");
        ads.AddComponent<IntervalAds>();
        ads.AddComponent<AdsControl>();
        ads.AddComponent<JoystickAds>().buttons = game.GetComponentsInChildren<ControlsButton>(true);
        ads.AddComponent<AdsActivator>().ads = new[] { promo, video.gameObject };
    }
}
