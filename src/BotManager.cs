/*
 * Keeps bots populated around the player across several configured areas. On Start, each area
 * spawns up to its cap at points that lie within a ring of distances from the player. After that,
 * two coroutines run forever: one refills the areas a few bots at a time each second, and the
 * other checks a slice of each area's bots every second, destroying or hiding those that are too
 * far away. Bots report their own destruction back through RemoveBot, which frees their spawn
 * points again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class BotManager : MonoBehaviour
{
    static BotManager instance;
    public List<BotArea> botAreas;
    public Transform allysPointsContainer;
    YieldInstruction yi = new WaitForSeconds(1);
    [HideInInspector]
    public Transform[] allysPoints;

    Transform player;
    Transform areasContainer;

    /// <summary>
    /// Holds per-area settings and runtime state. Initialize must run before Update, since the
    /// lists, container and squared distances are created there.
    /// </summary>
    [Serializable]
    public class BotArea
    {
        public string name;
        [Header("Удалять ли ботов на расстоянии. Выключает их, если false")]
        public bool destroyBotsOnDistance = true;

        public float minBotSpawnDistance = 100;
        public Transform pointsContainer;
        [HideInInspector]
        public Transform[] points;
        public float maxBotSpawnDistance = 150;

        public int maxActiveBots = 30;
        public int respawnSpeed = 10;
        public Bot[] botsPrefabs;

        internal List<Bot> spawnedBots;
        /// <summary>
        /// Squared distances let the checks compare against sqrMagnitude without taking a square
        /// root; for example, the default 150 becomes 22500.
        /// </summary>
        internal float sqrMaxBotDistance;
        internal float sqrMinBotDistance;
        internal Transform botContainer;
        internal int currentStep = 0;
        /// <summary>
        /// Update checks this many bots per call, starting where the previous call stopped.
        /// </summary>
        internal int botCheckStep = 10;
        internal List<Transform> spawnedTransforms;


        public void Initialize()
        {
            spawnedBots = new List<Bot>();
            spawnedTransforms = new List<Transform>();
            botContainer = new GameObject(name).transform;
            // Uses the static Instance, so the BotManager must already be findable with its
            // areasContainer set, which Start does before it calls Initialize.
            botContainer.SetParent(Instance.areasContainer);
            sqrMaxBotDistance = maxBotSpawnDistance * maxBotSpawnDistance;
            sqrMinBotDistance = minBotSpawnDistance * minBotSpawnDistance;
            points = pointsContainer.Childs();


            List<Transform> tempAllValidPoints = new List<Transform>(points);

            int i = 0;
            // Each point is tried at most once, because it is removed whether or not a bot spawns
            // there. The loop ends after maxActiveBots spawns or when the points run out.
            while (i < maxActiveBots)
            {
                if (tempAllValidPoints.Count <= 0)
                    break;
                int tempIndex = UnityEngine.Random.Range(0, tempAllValidPoints.Count);
                Transform tempPoint = tempAllValidPoints[tempIndex];
                float dist = (Player.Instance.transform.position - tempPoint.position).sqrMagnitude;
                // With destroyBotsOnDistance off, points qualify at any distance; otherwise only
                // points strictly between the min and max distances do.
                if (!destroyBotsOnDistance || (dist > sqrMinBotDistance && dist < sqrMaxBotDistance))
                {
                    Bot tempBot = Instantiate(botsPrefabs.RandomItem(), tempPoint.position, QuaternionExtensions.RandomYRotation(), botContainer);
                    tempBot.spawnArea = this;
                    spawnedBots.Add(tempBot);
                    tempBot.spawnPoint = tempPoint;
                    spawnedTransforms.Add(tempPoint);
                    i++;
                }
                tempAllValidPoints.RemoveAt(tempIndex);
            }
        }
        public void Update()
        {
            // Walks the bot list in windows of botCheckStep. For example, with 25 bots and a step
            // of 10, the calls check 0-9, 10-19 and then 20-24; at that point currentStep is 3,
            // and since 30 > 25 it resets to 0.
            int startIndex = currentStep * botCheckStep;
            for (int i = startIndex; i < startIndex + botCheckStep; i++)
            {
                if (i >= spawnedBots.Count)
                    break;
                CheckBot(spawnedBots[i]);
            }
            currentStep++;
            if (currentStep * botCheckStep > spawnedBots.Count)
                currentStep = 0;
        }
        void CheckBot(Bot bot)
        {
            CheckBot(bot.gameObject);
        }
        void CheckBot(GameObject bot)
        {
            float dist = (Player.Instance.transform.position - bot.transform.position).sqrMagnitude;
            // Beyond the max distance a bot is destroyed or deactivated, depending on the area
            // setting; inside it, a deactivated bot is turned back on. The min distance is not
            // used here.
            if (dist > sqrMaxBotDistance)
            {
                // Destroy takes effect later in the frame, and Bot.OnDestroy then calls RemoveBot,
                // which is how the lists shrink.
                if (destroyBotsOnDistance)
                    Destroy(bot);
                else
                    bot.SetActive(false);
            }
            else
            {
                if (destroyBotsOnDistance == false)
                    bot.SetActive(true);
            }
        }
        public void RemoveBot(Bot bot)
        {
            if (bot != null)
            {
                if (bot.spawnArea != null)
                {
                    if (bot.spawnPoint != null)
                    {
                        spawnedTransforms.Remove(bot.spawnPoint);
                    }
                    if(spawnedBots!=null)
                        spawnedBots.Remove(bot);
                }
            }
        }
    }

    private void Awake()
    {
        // Done in Awake so allysPoints is filled before other components' Start methods run.
        allysPoints = allysPointsContainer.Childs();
    }
    void Start()
    {
        areasContainer = new GameObject("BotAreasContainer").transform;
        // The player transform is cached once here, and the refill coroutine measures its
        // distances from it.
        player = Player.Instance.transform;
        Initialize();
        StartCoroutine(InstantiateBotsCoroutine());
        StartCoroutine(CheckBotAreasCoroutine());
    }
    IEnumerator CheckBotAreasCoroutine()
    {
        while (true)
        {
            foreach (BotArea botArea in botAreas)
            {
                botArea.Update();
            }
            yield return yi;
        }
    }

    void Initialize()
    {
        foreach (BotArea botArea in botAreas)
        {
            botArea.Initialize();
        }
    }

    public static BotManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<BotManager>();
            return instance;
        }
    }

    IEnumerator InstantiateBotsCoroutine()
    {
        foreach (BotArea botArea in botAreas)
        {
            // respawnSpeed caps spawn attempts per area per pass, so an area gains at most that
            // many bots per second.
            for (int i = 0; i < botArea.respawnSpeed; i++)
            {
                if (botArea.spawnedBots.Count >= botArea.maxActiveBots)
                    break;

                List<Transform> tempAllValidPoints = new List<Transform>(botArea.points);
                // Points that already hold a spawned bot are excluded, so the refill does not
                // stack a second bot on them.
                tempAllValidPoints.RemoveAll(o => botArea.spawnedTransforms.Contains(o));
                int y = 0;
                while (y < botArea.maxActiveBots)
                {
                    if (tempAllValidPoints.Count <= 0)
                        break;

                    int tempIndex = UnityEngine.Random.Range(0, tempAllValidPoints.Count);
                    Transform tempPoint = tempAllValidPoints[tempIndex];

                    tempAllValidPoints.RemoveAt(tempIndex);
                    float dist = (player.position - tempPoint.position).sqrMagnitude;
                    if ((!botArea.destroyBotsOnDistance || (dist > botArea.sqrMinBotDistance && dist < botArea.sqrMaxBotDistance)))
                    {
                        Bot tempBot = Instantiate(botArea.botsPrefabs.RandomItem(), tempPoint.position, QuaternionExtensions.RandomYRotation(), botArea.botContainer);
                        tempBot.spawnArea = botArea;
                        botArea.spawnedBots.Add(tempBot);
                        tempBot.spawnPoint = tempPoint;
                        botArea.spawnedTransforms.Add(tempPoint);
                        y++;
                        // One bot per outer iteration. Points that fail the distance test are
                        // dropped, and another random point is tried.
                        break;
                    }

                }
            }
        }
        // Refills again after a second, so bots removed on distance come back on the freed points.
        yield return yi;
        StartCoroutine(InstantiateBotsCoroutine());
    }

    public void RemoveBot(Bot bot)
    {
        if (bot != null)
        {
            if (bot.spawnArea != null)
            {
                bot.spawnArea.RemoveBot(bot);
            }
        }
    }

    public Transform GetTargetPoint(Bot bot)
    {
        Transform result;
        // Falls back to a random point of a random area when the bot has no area or its area has
        // no points.
        if (bot != null && bot.spawnArea != null && bot.spawnArea.points != null && bot.spawnArea.points.Length > 0)
        {
            result = bot.spawnArea.points.RandomItem();
        }
        else
        {
            result = botAreas.RandomItem().points.RandomItem();
        }
        return result;
    }
}
