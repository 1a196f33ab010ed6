/*
 * Makes an animal follow and defend a leader animal. SetAlly takes it out of bot management,
 * switches off its peaceful behaviour, points path finding at the leader and registers it for
 * trigger callbacks; DeleteAlly undoes most of that. While allied, Act keeps the path target on
 * the leader and runs the attack whenever the trigger has reported living, activated aggressive
 * animals and the leader is within maxPlayerDistance. With no such enemies, Act scans a sphere for
 * enemies to chase. On death the animal leaves the leader's GetAllysAbility list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[TargetRefresh(refreshType = RefreshMask.Timer, refreshMin = 0.2f,refreshMax = 5f, refreshTime = 2f)]
[Prefix("Союзник", "Ally", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(PeacefulAbility), typeof(PathFindAbility), typeof(AttackAbility))]
public class AllyAbility : PassiveAbility, IItemChecker
{
	/// <summary>
	/// Raised at the end of SetAlly, after side, target and trigger registration are already set.
	/// </summary>
	public Action<AllyAbility> BecameAlly;

	public PlayerTriggerCollider triggerCollider;

	public bool isAlly;

	public bool iFuckedWithYou;

	public float maxPlayerDistance = 30f;

	public float allyDefenseRadius;

	public LayerMask allyDefenseMask;

	private PathFindAbility pathFindAbility;

	private PeacefulAbility peacefulAbility;

	private AttackAbility attackAbility;

	private Health health;

	private Animal ally;

	/// <summary>
	/// Filled only by CheckItem, with activated aggressive abilities whose Health is above zero; an
	/// animal reported twice is added twice, and UncheckItem removes one copy.
	/// </summary>
	private List<AgressiveAbility> enemies;

	/// <summary>
	/// The Death subscription here needs Health to exist on the animal, since it is dereferenced
	/// directly.
	/// </summary>
	public override void AbilityAwake()
	{
		base.AbilityAwake();
		// Инициализация коллекций
		enemies = new List<AgressiveAbility>();

		// Начало кэширования способностей
		pathFindAbility = this.GetAbility<PathFindAbility>();
		peacefulAbility = this.GetAbility<PeacefulAbility>();
		attackAbility = this.GetAbility<AttackAbility>();
		health = this.GetAbility<Health>();

		// Подключение событий
		health.Death += OnDeath;
	}

	private void OnDeath(Health health, string source)
	{
		// Uses the same leader-and-mode condition as the statistics counted in SetAlly.
		if (ally == Player.Instance && BralaRel.GameManager.Instance.IsAngryAnimal)
		{
			var size = ally.GetAbility<SizeOfPackAbility>();
			if (size != null)
			{
				size.spawned--;
			}
		}
		// For an animal never made an ally, ally is null and the subscription from AbilityAwake
		// stays.
		if (ally != null)
		{
			// health here is the event's argument, which shadows the field.
			health.Death -= OnDeath;
			ally.GetAbility<GetAllysAbility>().allies.Remove(this);
		}
	}

	public override void Act()
	{
		base.Act();
		if (isAlly)
		{
			if (pathFindAbility.target == null)
			{
				pathFindAbility.SetTarget(this, ally.transform);
			}
			if (enemies.Count > 0)
			{
				float distance = Vector3.Distance(ally.transform.position, transform.position);
				// Example: with maxPlayerDistance 30 and the leader 35 units away, all enemies are
				// dropped, so the next tick goes to the scanning branch instead of attacking.
				if (distance > maxPlayerDistance)
				{
					enemies.Clear();
				}
				else {

					// Убираем из списка уже умерших врагов
					enemies.RemoveAll(o => o.GetAbility<Health>().Value <= 0);

					if (enemies.Count > 0)
					{
						// The attack is driven directly from here, and only while at least one
						// living enemy remains.
						attackAbility.Act();
					}
				}
			}
			else
			{
				Animal targetAnimal = pathFindAbility.target.GetComponent<Animal>();
				Health targetHealth = targetAnimal != null ? targetAnimal.GetAbility<Health>() : null;
				// A rescan happens only while following the leader or when the target animal's
				// health is exactly zero; a living chased animal stays the target.
				if (pathFindAbility.target == ally.transform || (targetAnimal != null && targetHealth.Value == 0f))
				{
					bool leaderInRange = false;
					// The sweep runs upward from the animal's position by one radius. Each living
					// activated aggressive hit becomes the target, so the last such hit in the
					// result order wins.
					foreach (RaycastHit raycastHit in Physics.SphereCastAll(animal.animalTransform.position, allyDefenseRadius, Vector3.up, allyDefenseRadius, allyDefenseMask))
					{
						Animal hitAnimal = raycastHit.collider.GetComponent<Animal>();
						if (hitAnimal != null)
						{
							AgressiveAbility hitAgressive = hitAnimal.GetAbility<AgressiveAbility>();
							Health hitHealth = hitAnimal.GetAbility<Health>();
							if (hitAgressive != null && hitAgressive.activated && hitHealth != null && hitHealth.Value > 0f)
							{
								pathFindAbility.SetTarget(this, hitAnimal.transform);
							}
							else if (hitAnimal == ally)
							{
								leaderInRange = true;
							}
						}
					}
					// Any enemy target chosen above is replaced by the leader unless the leader
					// itself was among the hits.
					if (!leaderInRange)
					{
						pathFindAbility.SetTarget(this, ally.transform);
					}
				}
			}
		}
	}

	/// <summary>
	/// Called through triggerCollider once SetAlly registers this ability; reaching the current
	/// path target marks it reached.
	/// </summary>
	public void CheckItem(GameObject item)
	{
		if (pathFindAbility.target == item.transform)
		{
			pathFindAbility.targetReached = true;
		}
		Animal itemAnimal = item.GetComponent<Animal>();
		if (itemAnimal != null)
		{
			AgressiveAbility ability = itemAnimal.GetAbility<AgressiveAbility>();
			var health = itemAnimal.GetAbility<Health>();
			if (ability != null && ability.activated && health != null && health.Value > 0)
			{
				enemies.Add(ability);
			}
		}
	}

	/// <summary>
	/// Reverses CheckItem: clears targetReached for the current target and drops one copy of the
	/// animal's aggressive ability from enemies.
	/// </summary>
	public void UncheckItem(GameObject item)
	{
		if (pathFindAbility.target == item.transform)
		{
			pathFindAbility.targetReached = false;
		}
		Animal itemAnimal = item.GetComponent<Animal>();
		if (itemAnimal != null)
		{
			AgressiveAbility ability = itemAnimal.GetAbility<AgressiveAbility>();
			if (ability != null)
			{
				enemies.Remove(ability);
			}
		}
	}

	/// <summary>
	/// this.animal is the owning animal; the parameter animal is the new leader.
	/// </summary>
	public void SetAlly(Animal animal)
	{
		// Теперь я не бот
		BotManager.Instance.RemoveBot(this.animal as Bot);
		// Остановка всех активностей
		if (pathFindAbility != null)
		{
			pathFindAbility.SetTagAvailability("home", true);
		}
		if (peacefulAbility != null)
		{
			peacefulAbility.AddDeactivator(this);
		}
		// Выставление важных параметров и событий
		isAlly = true;
		ally = animal;
		this.animal.side = Animal.Side.Ally;
		pathFindAbility.SetTarget(this, ally.transform);
		// From here on CheckItem and UncheckItem start tracking enemies.
		triggerCollider.itemCheckers.Add(this);
		// Для статистики
		if (ally == Player.Instance && BralaRel.GameManager.Instance.IsAngryAnimal)
		{
			RecordsCounter.Instance.allies++;
			RecordsCounter.Instance.spawnedAnimals++;
		}
		if (BecameAlly != null)
		{
			BecameAlly(this);
		}
		// Death is subscribed once: AbilityAwake's subscription is dropped first, since OnDeath and
		// DeleteAlly each remove only one subscription.
		health.Death -= OnDeath;
		health.Death += OnDeath;
	}

	/// <summary>
	/// Needs a current leader, since ally is dereferenced; it does not re-register the bot or reset
	/// the path target.
	/// </summary>
	public void DeleteAlly(Animal.Side newSide)
	{
		// Выключение всех активностей
		if (peacefulAbility != null)
		{
			peacefulAbility.RemoveDeactivator(this);
		}
		triggerCollider.itemCheckers.Remove(this);
		ally.GetAbility<GetAllysAbility>().allies.Remove(this);
		// Выставление важных параметров и событий
		isAlly = false;
		ally = null;
		animal.side = newSide;
		health.Death -= OnDeath;
	}
}
