/*
 * One-shot scene bootstrap that removes itself after Awake. It loads a local balance file when the
 * game starts from a scene other than index 0 and the balance is not fetched. It instantiates each
 * non-null prefab and each persistent prefab once per run, then spawns one random prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using GameCore;
using BralaRel;

public class WorldInit : MonoBehaviour
{
	/// <summary>
	/// Static, so it survives scene loads. It records the prefab assets, not the spawned copies,
	/// already spawned as DontDestroyOnLoad, so later WorldInit instances skip them.
	/// </summary>
	public static List<GameObject> instantiatedObjects;

	public GameObject[] prefabs;
	public GameObject[] dontDestroyOnLoadPrefabs;
	public GameObject[] randomSpawn;

	void Awake ()
	{
		if (SceneManager.GetActiveScene().buildIndex != 0 && !BalanceBookState.isCurrentFetched)
		{
			Debug.Log("Запуск не с первой сцены. Загружается локальный файл баланса " + GameManager.balanceSheetId);
			// The completion callback is empty, so the result of the read is not checked here.
			BalanceBookLoader.Instance.ReadBookFromFile(GameManager.balanceSheetId, (bool check) => { });
		}
		if (instantiatedObjects == null) {
			instantiatedObjects = new List<GameObject> ();
		}
        for (int i = 0; i < prefabs.Length; i++)
        {
			if (prefabs[i] != null)
            {
                Instantiate(prefabs[i]);
            }
        }

		for (int i = 0; i < dontDestroyOnLoadPrefabs.Length; i++) {
			if (!instantiatedObjects.Contains (dontDestroyOnLoadPrefabs[i])) {
				GameObject spawned = Instantiate (dontDestroyOnLoadPrefabs [i]);
				DontDestroyOnLoad (spawned);
				// The prefab itself is recorded, so the same prefab listed in another scene's
				// WorldInit is not spawned a second time.
				instantiatedObjects.Add (dontDestroyOnLoadPrefabs [i]);
			}
		}

		if (randomSpawn != null && randomSpawn.Length > 0) {
			GameObject randomPrefab = randomSpawn.RandomItem ();
			if (randomPrefab != null) {
				Instantiate (randomPrefab);
			}
		}

		// Only this component is destroyed; the GameObject and everything spawned here remain.
		Destroy (this);
    }

    bool Contains(int[] array, int number)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == number)
            {
                return true;
            }
        }
        return false;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
