/*
 * Uses the player's Health events to time ads. Damage holds interval ads for ten seconds, and each
 * death sends a "Death" analytics event and advances a loss counter kept in PlayerPrefs. Start
 * subscribes at once if the player's Health exists; otherwise a coroutine checks again every
 * second. The instance is a lazily created singleton, and duplicates deactivate themselves in
 * Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

// реклама в игре, основанная на событиях

public class AdsControl : MonoBehaviour
{
	[Header("Использовать рекламу с условием по последнему урону")] [SerializeField]
	private bool useLastDamageAds = true;

	[SerializeField] private bool freeModeOnly = true;

	[SerializeField]
	[Header("Использовать рекламу 'Каждый K проигрыш (но, если уровень длится дольше N секунд - показ по окончанию, независимо от этой схемы)'")]
	private bool everyNLose = true;

	[SerializeField] private int requiredKLoseCount = 2;
	[SerializeField] private float secondsN = 180;
	private int countPauses;
	private int countUpgrades;

	/// <summary>
	/// Stored under the "countWinLose" key, so the count carries over between levels and sessions;
	/// a missing key reads as 0.
	/// </summary>
	private int CountWinLose
	{
		get { return PlayerPrefs.GetInt("countWinLose"); }
		set { PlayerPrefs.SetInt("countWinLose", value); }
	}
	
	#region Singleton

	private static AdsControl _instance;
	public static AdsControl Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<AdsControl>();
				if (_instance == null)
				{
					GameObject go = new GameObject("AdsControl");
					_instance = go.AddComponent<AdsControl>();
				}
			}
			return _instance;
		}
	}

	#endregion

	private float startUnscaledTime;
	public static float lastFreeModeAds;

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		else if (_instance != this)
		{
			gameObject.SetActive(false);
		}

		// The field is static, so it is shared by all instances and set again by every Awake,
		// duplicates included.
		lastFreeModeAds = Time.realtimeSinceStartup;
	}

	private Health playerHealth;
	private void Start()
	{
		startUnscaledTime = Time.unscaledTime;
		
		if (Player.Instance)
		{
			playerHealth = Player.Instance.GetAbility<Health>();
		}
		if (playerHealth)
		{
			playerHealth.Death += OnPlayerDeath;
			playerHealth.Damaged += PlayerDamaged;
		}
		else
		{
			StartCoroutine(SignToPlayerHealth());
		}
	}

	private IEnumerator SignToPlayerHealth()
	{
		while (true)
		{
			if (Player.Instance)
			{
				playerHealth = Player.Instance.GetAbility<Health>();
				if (playerHealth)
				{
					playerHealth.Death += OnPlayerDeath;
					playerHealth.Damaged += PlayerDamaged;
				}

				// Stops as soon as the player exists, even if it has no Health; in that case
				// nothing is subscribed.
				break;
			}
			
			yield return new WaitForSeconds(1f);
		}
	}

	private void PlayerDamaged(UnityEngine.Object source, Health health, string message)
	{
		// если есть последний урон, то не показывать
		if (useLastDamageAds && IntervalAds.Instance)
		{
			IntervalAds.Instance.HoldIntervalAdsForSeconds(10);
		}
	}

	private void OnPlayerDeath(Health health, string source)
	{
		MonoSingleton<AnalyticsPack.Analytics>.Instance.events.SendEventByName("Death", source, string.Empty);
		
		if (everyNLose)
		{
			CountWinLose = CountWinLose + 1;
			// Resets if the level ran longer than secondsN unscaled seconds or the next count
			// would pass requiredKLoseCount. With the default of 2, the first death leaves 1; the
			// second raises it to 2, finds 3 > 2 and resets it to 0.
			if (Time.unscaledTime - startUnscaledTime > secondsN || CountWinLose + 1 > requiredKLoseCount)
			{
				CountWinLose = 0;
			}
		}
	}
}
