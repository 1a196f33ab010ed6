/*
 * On Start, merges the cloud "GameRewards" rows into the rewards list and subscribes to the
 * player's kill, child, eat and degrab events. Each event grants a named reward. Kills and meals
 * also advance missions, and in angry-animal mode kills add to RecordsCounter. Start needs
 * Player.Instance to exist already.
 */
using System;
using System.Collections.Generic;
using BralaRel;
using HutongGames.PlayMaker;
using UnityEngine;

public class GameRewardsController : MonoBehaviour
{
	#region Singleton

	private static GameRewardsController instance;

	public static GameRewardsController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<GameRewardsController>();
			}

			return instance;
		}
	}

	#endregion

	[Header("Награды за действия. Подгружаются из облака.")]
	public List<Reward> rewards;

	[Serializable]
	public class Reward
	{
		public string name;
		public int value;

		public Reward(string _name, int _value)
		{
			this.name = _name;
			this.value = _value;
		}

	}

	private void Start()
	{
		LoadGameRewards();

		SetListeners();
	}

	public void LoadGameRewards()
	{
		var data = CloudSheets.ReadSheet<BaseCloudData>(GameManager.balanceSheetId, "GameRewards");
		if (data != null)
			foreach (var e in data)
			{
				// Rows update an existing reward with the same name or are appended as new
				// rewards. For example, a row "eatFood", 5 sets the value of an existing eatFood
				// to 5.
				var newReward = rewards.Find(o => o.name.Equals(e.name));

				if (newReward != null)
				{
					newReward.value = e.value;
				}
				else
				{
					rewards.Add(new Reward(e.name, e.value));
				}
			}
	}

	/// <summary>
	/// Adds a fixed 25 money for every reward name; the name is only written to the log.
	/// </summary>
	public void GetReward(string rewardName)
	{
		Debug.Log("====>Game reward: " + rewardName);

		GameManager.Instance.AddMoney(25);
	}

	private void SetListeners()
	{
		var attackAbility = Player.Instance.GetAbility<AttackAbility>();
		if (attackAbility != null)
		{
			// Attack, super attack and hunt kills all go to the same OnKill handler.
			attackAbility.Kill += OnKill;
		}
		var superAttackAbility = Player.Instance.GetAbility<SuperAttackAbility>();
		if (superAttackAbility != null)
		{
			superAttackAbility.Kill += OnKill;
		}
		var makeChildAbility = Player.Instance.GetAbility<MakeChildAbility>();
		if (makeChildAbility != null)
		{
			makeChildAbility.Done += OnMakeChild;
		}
		var eatAbility = Player.Instance.GetAbility<EatAbility>();
		if (eatAbility != null)
		{
			eatAbility.AteFood += OnAteFood;
		}

		var grabAbility = Player.Instance.GetAbility<GrabAbility>();
		if (grabAbility != null)
		{
			grabAbility.DegrabToTarget += DegrabObject;
		}
		
		var huntAbility = Player.Instance.GetAbility<HuntAbility>();

		if (huntAbility != null)
		{
			huntAbility.Kill += OnKill;
		}

	}

	private void DegrabObject()
	{
		GetReward("degrabKitten");
	}

	private void OnMakeChild()
	{
		GetReward("makeChild");
	}

	private void OnAteFood(Food food)
	{
		// Eating grants a reward and advances the Eat mission only outside angry-animal mode.
		if (!GameManager.Instance.IsAngryAnimal)
		{
			if (food.isSpecial)
			{
				GetReward("eatSpecialFood");
			}
			else
			{
				GetReward("eatFood");
			}
			Mission.Progress(TaskType.Eat, 1);
		}
	}

	private void OnKill(Animal attackedAnimal)
	{
		if (attackedAnimal == null)
		{
			Debug.Log("Killed animal is null!");
			return;
		}

		if (GameManager.Instance.IsAngryAnimal)
		{
			// Counts every non-null kill in angry-animal mode, whatever kind of animal it was.
			RecordsCounter.Instance.killedAnimals++;
		}

		bool isAgressive = attackedAnimal.GetAbility<AgressiveAbility>() != null;
		bool isNeutral = attackedAnimal.GetAbility<NeutralAbility>() != null;

		// An animal that has both the aggressive and the neutral ability takes the peaceful
		// branch.
		if (isAgressive && !isNeutral)
		{
			if (attackedAnimal.GetAbility<BossAbility>() != null)
			{
				// A boss counts toward both the KillPredator and the KillBoss missions.
				GetReward("killBoss");
				Mission.Progress(TaskType.KillPredator, 1);
				Mission.Progress(TaskType.KillBoss, 1);

				if (GameManager.Instance.IsAngryAnimal)
				{
					// In angry-animal mode, killedReward grows by 10 for a boss, 1.5 for another
					// predator and 1 for a peaceful animal.
					RecordsCounter.Instance.killedReward += 10;
				}
			}
			else
			{
				GetReward("killAgressiveAnimal");
				Mission.Progress(TaskType.KillPredator, 1);
				if (GameManager.Instance.IsAngryAnimal)
				{
					RecordsCounter.Instance.killedReward += 1.5f;
				}
			}

		}
		else
		{
			GetReward("killPeacefulAnimal");
			Mission.Progress(TaskType.KillPeacefulAnimal, 1);

			if (GameManager.Instance.IsAngryAnimal)
			{
				RecordsCounter.Instance.killedReward += 1;
			}
		}


	}


}
