/*
 * Makes enemy animals that die near this predator edible. CheckItem, fed by the trigger,
 * subscribes to each enemy's death, or handles an enemy that is already dead at once.
 * OnOtherAnimalDies then attaches Food to the body. If the body is still inside the eat trigger,
 * it also passes the body to EatAbility.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Prefix("Хищник", "Predator", PrefixAttribute.PrefixType.Show)]
[RequiredAbility(typeof(EatAbility))]
public class PredatorAbility : Ability, IItemChecker
{
    public PlayerTriggerCollider triggerCollider;
	public bool playerCanMoveAnimals;

    EatAbility eatAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();
        eatAbility = animal.GetAbility<EatAbility>();
        triggerCollider.itemCheckers.Add(this);
    }

    #region IItemChecker

    public void CheckItem(GameObject item)
    {
        // Searches the children, including inactive ones, and skips disabled animals and those on
        // this animal's side.
        var animal = item.GetComponentInChildren<Animal>(true);
        if (animal != null && animal.enabled && animal.side != this.animal.side)
        {
            var health = animal.GetAbility<Health>();
            if (health != null)
            {
            	if (animal.GetAbility<CarAbility>() != null) return;
				if (health.Value == 0)
				{
					OnOtherAnimalDies(health, null);
					eatAbility.CheckItem(item);
				}
				else
				{
					// Off, then on, so an animal reported more than once keeps a single handler.
					health.Death -= OnOtherAnimalDies;
					health.Death += OnOtherAnimalDies;
				}
            }
        }
    }

    public void UncheckItem(GameObject item)
    {
    }
    #endregion

    void OnOtherAnimalDies(Health health, string source)
    {
        var go = health.animal.gameObject;
        // Food is added only once per body, sized from the dead animal with fixed restore amounts.
        if (go.GetComponent<Food>() == null)
        {
            var food = go.AddComponent<Food>();
            food.size = health.animal.size;
            food.healthRestore = 15;
            food.satietyRestore = 20;
        }

        if (eatAbility.trigger.collidedObjects.Contains(go))
        {
            eatAbility.CheckItem(go);
        }
    }
}
