/*
 * A spawned animal that remembers the area and point it came from, adds a map marker for itself on
 * start and deregisters from the bot manager when destroyed. The marker kind depends on which
 * ability the bot carries, checked in a fixed order: ally, then grabbed, then boss. Each branch
 * uses the legend controller when one exists and otherwise spawns a coloured marker prefab.
 */
using UnityEngine;
using BralaRel;

public class Bot : Animal
{
    /// <summary>
    /// Set by BotManager when it spawns the bot. It stays null for bots placed any other way, and
    /// then BotManager.RemoveBot does nothing for them.
    /// </summary>
    internal BotManager.BotArea spawnArea;
    internal Transform spawnPoint;
    [HideInInspector]
    public BotType botType;
    private PathFindAbility pathFindAbility;
    public bool mustLookOnTarget = false;
    private Health health;
    public enum BotType
    {
        Custom,
        Peaceful,
        Passive,
        Agressive,
        Boss
    }

    protected override void Start()
    {
        base.Start();

        pathFindAbility = GetAbility<PathFindAbility>();

        CreateMark();
        health = GetAbility<Health>();
    }
    void CreateMark()
    {
        // The first matching ability wins, so an ally bot that also has a boss ability gets only
        // the ally-branch marker.
        if (GetAbility<AllyAbility>())
        {
            ChildAbility c = GetAbility<ChildAbility>();
            // A child with a known parent counts as a boss alias. It gets the Boss legend type, or
            // green instead of yellow on the fallback marker.
            bool bossAlias = c != null && c.parent != null;

            if (MapLegendController.Instance)
            {
                MapLegendController.Instance.CreateMapMark(bossAlias ? LegendPointType.Boss : LegendPointType.Ally, transform);
            }
            else
            {
                Color tempColor = !bossAlias ? Color.yellow : Color.green;
                GameObject tempMark = GamePrefabs.Prefabs.mapMark;
                // XZ receives the map camera's height, or 30 when no map controller exists.
                mapMark = Instantiate(tempMark, transform.position.XZ(!MapController.Instance ? 30 : MapController.Instance.cameraHeight), tempMark.transform.rotation);
                mapMark.transform.SetParent(GameManager.Instance.mapMarksContainer);
                mapMark.GetComponentInChildren<Renderer>().material.color = tempColor;
            }
        }
        else if (GetAbility<GrabbedAbility>())
        {
            if (MapLegendController.Instance)
            {
                MapLegendController.Instance.CreateMapMark(LegendPointType.Ally, transform);
            }
            else
            {
                GameObject tempMark = GamePrefabs.Prefabs.mapMark;
                mapMark = Instantiate(tempMark, transform.position.XZ(!MapController.Instance ? 30 : MapController.Instance.cameraHeight), tempMark.transform.rotation);
                mapMark.transform.SetParent(GameManager.Instance.mapMarksContainer);
                mapMark.GetComponentInChildren<Renderer>().material.color = Color.yellow;
            }
        }
        else if (GetAbility<BossAbility>())
        {
            if (MapLegendController.Instance)
            {
                MapLegendController.Instance.CreateMapMark(LegendPointType.Boss, transform);
            }
            else
            {
                GameObject tempMark = GamePrefabs.Prefabs.mapMark;
                mapMark = Instantiate(tempMark, transform.position.XZ(!MapController.Instance ? 30 : MapController.Instance.cameraHeight), tempMark.transform.rotation);
                mapMark.transform.parent = GameManager.Instance.mapMarksContainer;
                mapMark.GetComponentInChildren<Renderer>().material.color = Color.red;
            }
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Skipped when no BotManager can be found, so bots in a scene without a manager are
        // destroyed without error.
        if (BotManager.Instance != null)
            BotManager.Instance.RemoveBot(this);
    }
}
