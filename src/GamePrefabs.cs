/*
 * Scene-wide spawner and prefab lookup reached through a lazily found singleton. On Awake each
 * GameItem with spawn set instantiates random prefabs from its list at the child points of its
 * points container, under a container object parented to this one. A coroutine started in Start
 * then calls CheckSpawned on those items every half second; each call checks one spawned entry
 * and, with keepCount, replaces a destroyed item at a free point. Free points live in
 * usefulPoints, which each spawn removes from and each loss returns to. Find and FindAll search
 * every item's prefab list in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BralaRel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GamePrefabs : MonoBehaviour
{
    [Serializable]
    public class GameItem
    {
        public string name;
        public bool spawn = true;
        [Prefix("Тэг для спауна", "Выставляется при спауне объекта. Не изменяет тэг, если строка пуста.", PrefixAttribute.PrefixType.Show)]
        public string tag;
        public List<UnityEngine.Object> items;
        [Prefix("Контейнер точек")]
        public Transform pointsContainer;
        [HideInInspector]
        public Transform container;
        [HideInInspector]
        public Transform[] points;
        [Prefix("Количество элементов для спауна")]
        public int spawnCount = 0;
        [Prefix("Спаун сразу по всем точкам")]
        public bool spawnAll = true;
        [Prefix("Случайный поворот по Y")]
        public bool randomYRotation = true;
        [Prefix("Поддерживать количество")]
        public bool keepCount = false;

        private int checkIndex = 0;

        public class Spawned
        {
            public GameObject go;
            public Transform point;

            public Spawned(GameObject _go, Transform _point)
            {
                go = _go;
                point = _point;
            }
        }

        private List<Spawned> spawned;
        private List<Transform> usefulPoints;

        public void Spawn()
        {
            // Points are re-read from the container on every Spawn call.
            points = pointsContainer.Childs();


            // The container, free-point list and spawned list are made only on the first Spawn, so
            // a later Spawn does not reset usefulPoints to every point.
            if (container == null)
            {
                container = new GameObject(name).transform;
                container.parent = Instance.transform;

                usefulPoints = new List<Transform>(points);
                spawned = new List<Spawned>();
            }
            if (spawnAll)
            {
                for (int i = 0; i < points.Length; ++i)
                {
                    SpawnItem(points[i]);
                }
            }
            else
            {
                // Each pick removes its point from usefulPoints, so one point is not picked twice
                // in this loop.
                for (int i = 0; i < spawnCount; ++i)
                {
                    SpawnItem(usefulPoints.RandomItem());
                }
            }
        }

        void SpawnItem(Transform point)
        {
            // With randomYRotation the point's own rotation is ignored.
            Quaternion q = !randomYRotation ? point.rotation : QuaternionExtensions.RandomYRotation();
            GameObject go = Instantiate(items.RandomItem(), point.position, q) as GameObject;
            go.transform.parent = container;
            // An empty tag leaves the prefab's own tag.
            if (!string.Equals(tag, string.Empty))
            {
                go.tag = tag;
            }
            Spawned s = new Spawned(go, point);
            spawned.Add(s);

            // With spawnAll a point may already be gone from the list; Remove then does nothing.
            usefulPoints.Remove(point);
        }
		
		/// <summary>
		/// Objects made here are not added to spawned, so CheckSpawned never refills them.
		/// </summary>
		public TSpawned CreateNewWithParent<TSpawned>(Transform parent)
			where TSpawned : MonoBehaviour
        {
			Quaternion q = !randomYRotation ? Quaternion.identity : QuaternionExtensions.RandomYRotation();
			GameObject go = Instantiate(items.RandomItem(), parent) as GameObject;
			TSpawned spawned = go.GetComponent<TSpawned>();
			go.transform.localRotation = q;
			go.transform.localPosition = Vector3.zero;
			if (!string.Equals(tag, string.Empty))
			{
				go.tag = tag;
			}
			return spawned;
		}
		
		public TSpawned CreateNewWithParent<TSpawned>(Transform parent, Vector3 localPosition)
			where TSpawned : MonoBehaviour
		{
			TSpawned cached = CreateNewWithParent<TSpawned>(parent);
			// The base overload sets local position to zero, so the result ends exactly at
			// localPosition.
			cached.transform.localPosition += localPosition;
			return cached;
        }

        /// <summary>
        /// One entry is checked per call; past the end the index wraps to 0 and that call checks
        /// nothing, so with three entries a full pass takes four calls.
        /// </summary>
        public void CheckSpawned()
        {
            if (checkIndex >= spawned.Count || checkIndex < 0)
            {
                checkIndex = 0;
                return;
            }

			// A destroyed item compares equal to null under Unity's rules. Its point is freed only
			// after the refill, so the refill reuses the point that was just lost only when no
			// other point is free.
			if (spawned[checkIndex].go == null)
			{
			    bool full = usefulPoints.Count == 0;
			    if (keepCount && !full)
			    {
			        SpawnItem(usefulPoints.RandomItem());
			    }
				usefulPoints.Add(spawned[checkIndex].point);
				if (keepCount && full)
					SpawnItem(spawned[checkIndex].point);
				spawned.RemoveAt(checkIndex);
				// The decrement cancels the increment below, so the entry that moved into this
				// index is checked on the next call.
				checkIndex--;
			}
			checkIndex++;
        }
    }

    private static GamePrefabs instance;

    public static GamePrefabs Instance
    {
        get
        {
            // Unity's null test also catches a destroyed instance, so a destroyed singleton is
            // searched for again.
            if (instance == null)
            {
                instance = FindObjectOfType<GamePrefabs>();
            }
            return instance;
        }
    }

    [SerializeField] private GamePrefabsSO prefabs;

    public static GamePrefabsSO Prefabs
    {
        get { return Instance.prefabs; }
    }

    public List<GameItem> items;

    /// <summary>
    /// One instruction object is reused by every loop of the coroutine.
    /// </summary>
    YieldInstruction yi = new WaitForSeconds(0.5f);

    private void Awake()
    {
        foreach (GameItem item in items)
        {
            if (item.spawn)
            {
                item.Spawn();
            }
        }
    }

    private void Start()
    {
        // carPoints is filled only when the active scene is named "game".
        if (SceneManager.GetActiveScene().name.Equals("game"))
        {
            if (prefabs.carPointsContainer != null)
            {
                prefabs.carPoints = prefabs.carPointsContainer.Childs();
            }
        }

        StartCoroutine(CheckPrefabs());
    }

    IEnumerator CheckPrefabs()
    {
        while (true)
        {
            foreach (GameItem item in items)
            {
                if (item.spawn)
                {
                    item.CheckSpawned();
                }
            }
            yield return yi;
        }
    }

    public T Find<T>(Predicate<UnityEngine.Object> match) where T : UnityEngine.Object
    {
        foreach (GameItem item in items)
        {
            // Returns the first match from the first item in list order; a match that is not a T
            // makes the cast throw.
            T res = (T) item.items.Find(match);
            // Unity's bool conversion is false for null and destroyed objects.
            if (res)
            {
                return res;
            }
        }
        return null;
    }

    public List<UnityEngine.Object> FindAll(Predicate<UnityEngine.Object> match)
    {
        List<UnityEngine.Object> objects = new List<UnityEngine.Object>();
        foreach (GameItem item in items)
        {
            // Results keep item order, then each item's list order.
            List<UnityEngine.Object> results = item.items.FindAll(match);
            objects.AddRange(results);
        }
        return objects;
    }
}
