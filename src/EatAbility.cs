/*
 * Eats Food objects that enter the trigger: CheckItem filters them into activators, Act picks the
 * first one not being carried as currentFood, and Update bites it every frame, turning the
 * progress gained into health, satiety and venom. Food.Eat calls back Ate when progress reaches 1,
 * and the food's Destroyed event or UncheckItem clears currentFood. The public Action fields let
 * other abilities follow each step; GrabAbility subscribes to StartEating and AddFood.
 */
using System;
using UnityEngine;

[RequiredAbility(typeof(Satiety), typeof(Health))]
[Prefix("Способность есть", null, PrefixAttribute.PrefixType.Show)]
[UsesAnimation("eat")]
public class EatAbility : ActiveAbility, IItemChecker
{
    /// <summary>
    /// Each is invoked with the food involved: StartEating from Act, EndEating when currentFood
    /// leaves, AteFood from Ate, AddFood when a food is accepted.
    /// </summary>
    public Action<Food> StartEating, EndEating, AteFood, AddFood;

    public PlayerTriggerCollider trigger;
    /// <summary>
    /// Progress per second passed to Food.Eat; food is finished at progress 1, so at 3.5 a fresh
    /// food takes about 0.29 s.
    /// </summary>
    public float eatTime = 3.5f;
    public int specialFoodReward = 200;
    protected Health health;
    protected Satiety satiety;
    protected Venom venom;
    public Food currentFood;
    
    public override void AbilityStart()
    {
        base.AbilityStart();
        health = GetAbility<Health>();
        satiety = GetAbility<Satiety>();
        // Venom may be absent; Update checks each stat for null before using it.
        venom = GetAbility<Venom>();
        trigger.itemCheckers.Add(this);
    }

    public override void Act()
    {
        if (activators.Count > 0)
        {
            if (currentFood == null)
            {
                // Foods with a GrabbedAbility in their children are skipped; if every candidate
                // is, currentFood stays null and Act returns below.
                foreach (Food item in activators)
                {
                    if (!item.GetComponentInChildren<GrabbedAbility>())
                    {
                        currentFood = item;
                        break;
                    }
                }
            }
            if (currentFood == null)
            {
                return;
            }
            DestroyManager.RefreshTimer(currentFood.gameObject);
            if (StartEating != null)
                StartEating(currentFood);

            UIController.Instance.ResetProgressBar(buttonSprite, currentFood.progress);


            if (actionSounds.Length > 0)
            {
                SoundManager.PlaySound(actionSounds.RandomItem(), 1, false, animal.animalTransform);
            }
        }
    }

    protected override void Update()
    {
        base.Update();
        if (activators.Count > 0 && currentFood != null)
        {
            animal.animators.ForEach(animator =>
            {
                animator.SetBool("eating", true);
            });
            // Eat returns the clamped progress gained this frame, so the restores scale with it:
            // 0.1 of progress with healthRestore 15 gives 1.5 health.
            var eff = currentFood.Eat(this, (eatTime) * Time.deltaTime);
            // A finished infinite food resets to 0 and returns a negative amount, which this check
            // skips.
            if (eff > 0)
            {
                UIController.Instance.ShowProgress(buttonSprite, currentFood.progress, 1, false);

                if (health != null)
                    health.Value += eff * currentFood.healthRestore;

                if (satiety != null)
                {
                    satiety.Value += eff * currentFood.satietyRestore;
                }

                if (venom != null)
                {
                    venom.Value += eff * currentFood.healthRestore;
                }
            }
        }
        else
        {
            animal.animators.ForEach(animator =>
            {
                animator.SetBool("eating", false);
            });
        }
    }

    /// <summary>
    /// Called by Food.Eat when progress reaches 1, before the food is destroyed or reset.
    /// </summary>
    public void Ate(Food food)
    {
        animal.animators.ForEach(animator =>
        {
            animator.SetBool("eating", false);
        });
        if (AteFood != null)
            AteFood(food);
    }

    void OnDestroyFood(Food food)
    {
        // A food destroyed while in range leaves the activators through the same path as one
        // leaving the trigger.
        UncheckItem(food.gameObject);
    }

    public void CheckItem(GameObject item)
    {
        var food = Food.Check(item);
        if (food != null)
        {
            // A food that is itself an Animal is refused while it still has health above 0, is on
            // this animal's side, or is being carried.
            var animal = item.GetComponent<Animal>();
            if (animal != null)
            {
                var health = animal.GetAbility<Health>();
                if (health != null && health.Value > 0
                    || this.animal.side == animal.side
                    || animal.GetAbility<GrabbedAbility>())
                {
                    return;
                }
            }
            AddActivator(food);
            if (AddFood != null)
                AddFood(food);
            // UncheckItem undoes this subscription only when RemoveActivator reports the food was
            // present.
            food.Destroyed += OnDestroyFood;
        }
    }

    public void UncheckItem(GameObject item)
    {
        // Only the object itself is searched here, unlike Food.Check, which also searches parents.
        var food = item.GetComponent<Food>();
        if (food != null)
        {
            if (RemoveActivator(food))
            {
                food.Destroyed -= OnDestroyFood;
                // When the current food leaves or is destroyed, the meal ends and the next Act can
                // pick another food.
                if (food == currentFood)
                {
                    if (EndEating != null)
                        EndEating(currentFood);
                    currentFood = null;
                }
            }
        }
    }
}
