// Scene 2, game: the HUD layouts (InterfaceChanger with Classic and Alternative, each with its money counter,
// stat bars and mission texts; UIController's interfacesList) and the map: a camera high above the ground that
// MapController centres, zooms and pans within the ground's corners, a legend per layout (MapLegendController)
// and the marks it places for the player, homes, allies and the boss.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BralaRel;

public static partial class Scenes
{
    /// <summary>The layout the scene's InterfaceChanger is set to: "interfaceType" in start/settings.json (tests may set it).</summary>
    public static InterfaceTypes Layout = ReadLayout();

    static InterfaceTypes ReadLayout()
    {
        return SettingsFile().TryGetProperty("interfaceType", out var type) ? System.Enum.Parse<InterfaceTypes>(type.GetString()) : InterfaceTypes.Classic;
    }

    /// <summary>InterfaceChanger wakes before the canvas and the legend, which ask it for the layout; BuildLayouts fills it.</summary>
    static void BuildInterfaceChanger()
    {
        Build.Add<InterfaceChanger>("InterfaceChanger").interfaceType = Layout;
    }

    /// <summary>
    /// Classic is the HUD that BuildGameHud made; Alternative has its own money counter, a row of stat
    /// bars and mission texts. The chosen layout's parts are switched on and the stats point at its bars.
    /// The shop's money counter (after the HUD's in UIController's list) counts in both, switched by neither.
    /// </summary>
    static void BuildLayouts(UIController ui, Player player, Transform game, Transform pause)
    {
        var stats = player.GetComponentsInChildren<StatAbility>(true);
        var classic = new UIController.InterfaceComponents { interfaceType = InterfaceTypes.Classic, moneyCounters = ui.moneyCounters, statsLayout = ui.statsLayout, missionInfo = ui.missionInfo, pauseMissionInfo = ui.pauseMissionInfo };
        var row = Build.Panel("StatsAlt", game).AddComponent<HorizontalLayoutGroup>();
        var alternative = new UIController.InterfaceComponents
        {
            interfaceType = InterfaceTypes.Alternative, moneyCounters = ui.moneyCounters.Skip(1).Prepend(Build.Text("MoneyAlt", game, "0")).ToArray(), statsLayout = row,
            missionInfo = Build.Text("MissionInfoAlt", game), pauseMissionInfo = Build.Text("MissionInfoAlt", pause)
        };
        ui.interfacesList = new List<UIController.InterfaceComponents> { classic, alternative };
        Object.FindObjectOfType<InterfaceChanger>().interfaces = new[]
        {
            Elements(classic, stats.Select(s => new BarAbility { ability = s, bar = s.statBar })),
            Elements(alternative, stats.Select(s => new BarAbility { ability = s, bar = Build.StatBar(s.name + "Alt", row.transform) }))
        };
    }

    static InterfaceElements Elements(UIController.InterfaceComponents parts, IEnumerable<BarAbility> bars)
    {
        var objects = parts.moneyCounters.Take(1).Select(t => t.gameObject).Concat(new[] { parts.statsLayout.gameObject, parts.missionInfo.gameObject, parts.pauseMissionInfo.gameObject }).ToList();
        return new InterfaceElements { interfaceName = parts.interfaceType, GameElements = objects, StartGameObjects = objects, abilities = bars.ToList() };
    }

    /// <summary>
    /// ButtonMap on the Game panel opens the map (GameManager.ButtonMap). The Map panel shows the map
    /// camera's picture with MapController on it, and the legend of each layout; the camera, the corners
    /// it keeps within (the ground's) and the marks are in the world. The player's default mark is swapped
    /// for the legend's at its Start.
    /// </summary>
    static void BuildMap(GameManager gm, UIController ui, Player player, Transform game, Transform mapPanel)
    {
        Build.Button("ButtonMap", game, () => gm.ButtonMap(true));
        var world = Build.Node("Map");
        var camera = Build.Add<Camera>("MapCamera", world.transform);
        camera.transform.position = new Vector3(0f, 100f, 0f);
        camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        camera.orthographicSize = 40f;
        camera.targetTexture = new RenderTexture(512, 512, 16);

        var view = Build.Panel("MapView", mapPanel);
        view.AddComponent<RawImage>().texture = camera.targetTexture;
        var map = view.AddComponent<MapController>();
        map.mapCamera = camera;
        map.minZoom = 10f;
        map.clampCamLeftBottom = Build.Node("LeftBottom", world.transform).transform;
        map.clampCamLeftBottom.position = new Vector3(-100f, 0f, -100f);
        map.clampCamRightTop = Build.Node("RightTop", world.transform).transform;
        map.clampCamRightTop.position = new Vector3(100f, 0f, 100f);
        ui.mapController = map;

        var legend = world.AddComponent<MapLegendController>();
        legend.mapController = map;
        legend.MapMarksContainer = gm.mapMarksContainer = Build.Node("MapMarks", world.transform).transform;
        legend.LegendPanels = new List<MapLegendController.MapPanel>
        {
            Legend(InterfaceTypes.Classic, mapPanel, "Mark", "You", "Home", "Ally", "Boss"),
            Legend(InterfaceTypes.Alternative, mapPanel, "Pin", "Player", "Den", "Pack", "Boss")
        };
        player.mapMark = Build.Node("MapMark", player.transform);
    }

    /// <summary>A legend panel: a row template (icon and text) that the legend copies per mark type, and the marks' look.</summary>
    static MapLegendController.MapPanel Legend(InterfaceTypes type, Transform mapPanel, string sprites, params string[] descriptions)
    {
        var panel = Build.Panel("Legend" + type, mapPanel);
        var row = Build.Panel("LegendPoint", panel.transform);
        Build.Image("Icon", row.transform);
        Build.Text("Label", row.transform);
        var points = descriptions.Select((text, i) => new MapLegendController.LegendPoint
        {
            pointType = (LegendPointType)i, pointSprite = Build.Sprite(sprites + (LegendPointType)i), pointColor = Color.white, pointDescription = text
        });
        return new MapLegendController.MapPanel
        {
            legendPanel = panel, interfaceType = type, mapMarks = points.ToArray(), templateLegendPoint = row,
            MapMarkTemplate = Prefab("LegendMark", p => p.AddComponent<SpriteRenderer>())
        };
    }
}
