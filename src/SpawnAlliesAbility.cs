/*
 * Spawns ally bots in two steps. When the SpawnAllies bar is full and the pack has room, the
 * ability becomes usable. Act empties the bar and drops an AlliesSpawner at the animal. Standing
 * in that spawner's trigger fills its progress, and at 1 it creates spawnCount allies bound to
 * this animal, sets their health and damage from the ally ability levels, and destroys the
 * spawner. Leaving the trigger resets its progress.
 */
using UnityEngine;
using UnityEngine.UI;

[Prefix("Спаун союзников", "Только для AngryAnimals", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(AllyAttackAbility), typeof(AllyHealthAbility), typeof(SizeOfPackAbility), typeof(SpawnAllies))]
public class SpawnAlliesAbility : ActiveAbility
{
    public AlliesSpawner spawnerPrefab;
	public Bot allyPrefab;

	SpawnAllies spawnStat;
	AllyAttackAbility allyAttackAbility;
	AllyHealthAbility allyHealthAbility;
	SizeOfPackAbility sizeOfPackAbility;

	public override void AbilityStart()
    {
        base.AbilityStart();
        spawnStat = GetAbility<SpawnAllies>();
        animal.collisionCheckers.Add(this);

        allyAttackAbility = GetAbility<AllyAttackAbility>();
        allyHealthAbility = GetAbility<AllyHealthAbility>();
        sizeOfPackAbility = GetAbility<SizeOfPackAbility>();
    }

	/// <summary>
	/// Checked every frame, so the activator follows the bar and the pack count as they change.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// Activation requires a full bar and fewer than MaxAllies spawned.
		if (spawnStat.Value == spawnStat.maxValue && sizeOfPackAbility.spawned < sizeOfPackAbility.MaxAllies)
		{
			AddActivator(this);
		}
		else
		{
			RemoveActivator(this);
		}
	}

	public override void Act()
    {
        base.Act();

        spawnStat.Value = 0f;

		var spawner = Instantiate(spawnerPrefab, animal.animalTransform.position, animal.animalTransform.rotation);
        spawner.spawnCount = 1;
		spawner.parentAnimal = this.animal;

        UIController.Instance.ResetProgressBar(buttonSprite);
    }

    #region IAnimalEnterTrigger

    public override void AnimalOnTriggerStay(Collider col)
    {
        var spawner = col.GetComponent<AlliesSpawner>();
		// Only this animal's own spawners count, and progress stops once the pack is full.
		if (spawner != null && spawner.parentAnimal == this.animal && sizeOfPackAbility.spawned < sizeOfPackAbility.MaxAllies)
        {
            // Grows by 0.1 per second, so about ten seconds of standing fills it.
            spawner.currentProgress += Time.deltaTime * 0.1f;
            UIController.Instance.ShowProgress(buttonSprite, spawner.currentProgress, 3f);
            if (spawner.currentProgress >= 1f)
            {
                spawner.currentProgress = 0f;

                for (int ix = 0; ix < spawner.spawnCount; ix++)
                {
					var newObj = Instantiate(allyPrefab, spawner.transform.position, Quaternion.identity);
                    
					var allyAbility = newObj.GetAbility<AllyAbility>();
                    allyAbility.SetAlly(animal);
					sizeOfPackAbility.spawned++;

					// Example: base 100, bonus 20 and level 2 give a max health of 140. Damage is
					// worked out the same way.
					allyAbility.GetAbility<Health>().maxValue = allyHealthAbility.baseHealth + allyHealthAbility.perLevelBonus * allyHealthAbility.level;
					allyAbility.GetAbility<AttackAbility>().damage = allyAttackAbility.baseAttack + allyAttackAbility.perLevelBonus * allyAttackAbility.level;
                }
                
                Destroy(spawner.gameObject);
            }
        }
    }

    public override void AnimalOnTriggerExit(Collider col)
    {
        var spawner = col.GetComponent<AlliesSpawner>();
		if (spawner != null && spawner.parentAnimal == this.animal)
        {
            spawner.currentProgress = 0f;
            UIController.Instance.ShowProgress(buttonSprite, spawner.currentProgress, 3f);
        }
    }
    #endregion
}
