/*
 * Carries Food in the mouth transform: CheckItem collects food small enough for this animal, and
 * Act alternates between grabbing the last collected food and dropping the carried one onto ground
 * found below. With a FoodBag prefab set and a non-bag food, MakeBag fades the screen and swaps
 * the food for a new bag in the mouth. While carrying, each ability in abilitiesToDeactivate gets
 * this ability as a deactivator, and the player's button sprite swaps between grab and release.
 * EatAbility's StartEating and AddFood events keep the activators in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeathenEngineering.Tools;
using UnityEngine.UI;
using UnityEngine.AI;

[Prefix("Перенос",  "Grab. Использует даммик 'рот', осторожно!", PrefixAttribute.PrefixType.Show)]
public class GrabAbility : ActiveAbility, IItemChecker
{
    /// <summary>
    /// Raised with the food being picked up or dropped.
    /// </summary>
    public Action<Food> Grab;
    public Action<Food> Release;
    public Action DegrabToTarget;

    [Header("Grab")]
    public PlayerTriggerCollider triggerCollider;
    public LayerMask releaseRaycastMask;

    [ColorBackground(ColorBackground.ColorType.ModelDependent)]
    public Transform mouth;
    public Image buttonImage;
    public Sprite grabSprite;
    public Sprite releaseSprite;
    public List<Ability> abilitiesToDeactivate;

    /// <summary>
    /// Null when nothing is carried; Act uses it to choose between grabbing and releasing.
    /// </summary>
    public Food foodInMouth;
    Rigidbody foodRigidbody;

    public GameObject FoodBag;

    public EatAbility eatAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();
        if (triggerCollider)
        {
            triggerCollider.itemCheckers.Add(this);
        }
        eatAbility = animal.GetAbility<EatAbility>();
        if (eatAbility)
        {
            // Food that starts being eaten stops being a grab candidate, and food accepted by
            // EatAbility is added even though it skipped this class's size check.
            eatAbility.StartEating += CheckFoodStartEating;
            eatAbility.AddFood += AddFood;
        }
    }

    void CheckFoodStartEating(Food food)
    {
        if (food)
        {
            RemoveActivator(food);
        }
    }
    void AddFood(Food food)
    {
        if (food && !activators.Contains(food.gameObject))
        {
            AddActivator(food);
        }
    }

    public override void Act()
    {
        base.Act();
        if (foodInMouth == null)
        {
            // Grabs the most recently added candidate.
            foodInMouth = activators.LastItem() as Food;
            DestroyManager.Cancel(foodInMouth.gameObject);
            if (Grab != null)
                Grab(foodInMouth);

            foreach (var item in abilitiesToDeactivate)
            {
                item.AddDeactivator(this);
            }
            // A non-bag food is swapped for a bag after a 3-second wait; a bag, or any food when
            // no prefab is set, is attached at once.
            if (!foodInMouth.isBag && FoodBag)
            {
                StartCoroutine(MakeBag());
            }
            else
            {

                if (foodInMouth.grabPosition != null)
                {
                    foodInMouth.transform.Set(mouth, foodInMouth.grabPosition);
                }
                else
                {
                    foodInMouth.transform.Set(mouth);
                }
                // The carried food's colliders become triggers, so they no longer collide
                // physically with the carrier.
                foodInMouth.SetTrigger(true);


                if (playerAbility)
                {
                    buttonImage.sprite = releaseSprite;
                }

                // Runs 0.1 s later and acts only if foodInMouth was cleared in the meantime, then
                // adopts whatever Food sits under the mouth.
                StartCoroutine(CheckFoodCoroutine());
            }
        }
        else
        {
            if (playerAbility)
            {
                buttonImage.sprite = grabSprite;
            }


            RaycastHit hit;
            Ray ray = new Ray(mouth.position, Vector3.down);
            // Drops onto the first releaseRaycastMask hit within 10 units below the mouth; with no
            // hit, the food is released where it is.
            if (Physics.Raycast(ray, out hit, 10, releaseRaycastMask))
            {

                foodInMouth.transform.position = hit.point;
                foodInMouth.transform.eulerAngles = foodInMouth.transform.eulerAngles.Y();

            }
            var root = false;
            if (Release != null)
                Release(foodInMouth);

            foodInMouth.SetTrigger(false);
            foodInMouth.transform.parent = null;
            if (root)
            {
                UncheckItem(foodInMouth.gameObject);
            }
            // Lifted on every release, matching the deactivators added in the grab branch.
            foreach (var item in abilitiesToDeactivate)
            {
                item.RemoveDeactivator(this);
            }
            foodInMouth = null;
        }
    }

    private IEnumerator CheckFoodCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        if (foodInMouth == null)
        {
            foodInMouth = mouth.GetComponentInChildren<Food>();
            if (foodInMouth)
            {
                foreach (var item in abilitiesToDeactivate)
                {
                    item.AddDeactivator(this);
                }
                if (foodInMouth.grabPosition != null)
                {
                    foodInMouth.transform.Set(mouth, foodInMouth.grabPosition, false, false);
                }
                else
                {
                    foodInMouth.transform.Set(mouth);
                }

                if (playerAbility)
                {
                    buttonImage.sprite = releaseSprite;
                    // Only for the player is EatAbility offered the carried food directly.
                    if (eatAbility)
                        eatAbility.CheckItem(foodInMouth.gameObject);
                }
                // Registers the adopted food as a candidate and follows its destruction, like
                // CheckItem does.
                AddActivator(foodInMouth);
                foodInMouth.Destroyed += OnDestroyFood;
            }
        }
    }

    private IEnumerator MakeBag()
    {
        // The carrier is held kinematic during the 3-second swap, and its velocity is zeroed when
        // it is released.
        if (animal.rb)
        {
            animal.rb.isKinematic = true;
        }
        UIController.Instance.FadeTo(Color.black, 1);
        UIController.Instance.ShowProgressBar(grabSprite, 0, 1, 2.5f);

        yield return new WaitForSeconds(3);
        UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1);
        if (animal.rb)
        {
            animal.rb.isKinematic = false;
            animal.rb.velocity = Vector3.zero;
        }

        var food = foodInMouth;
        if (food)
        {
            GameObject foodObject = food.gameObject;
            // Only the Food component is destroyed immediately; its GameObject goes to
            // DestroyManager with delay 0.
            Destroy(food);
            DestroyManager.Destroy(foodObject, 0, false);
        }
        else
        {
            // Let go of (or gone) during the wait: there is nothing to swap for a bag.
            yield break;
        }

        // The bag spawns at the animal and is marked isBag, so grabbing it later attaches it
        // directly; it then snaps to the mouth's local origin.
        Food bag = Instantiate(FoodBag, animal.transform.position, Quaternion.identity).GetComponent<Food>();
        bag.isBag = true;
        foodInMouth = bag;
        foodInMouth.transform.parent = mouth;

        foodInMouth.transform.localPosition = Vector3.zero;
        foodInMouth.transform.localRotation = Quaternion.identity;
        foodRigidbody = foodInMouth.GetComponentInChildren<Rigidbody>();
        // A kinematic Rigidbody is ensured, so physics does not drive the bag while it follows the
        // mouth.
        if (foodRigidbody == null)
            foodRigidbody = foodInMouth.gameObject.AddComponent<Rigidbody>();
        foodRigidbody.isKinematic = true;
        foodInMouth.SetTrigger(true);

        if (playerAbility && buttonImage)
        {
            buttonImage.sprite = releaseSprite;
        }
    }

    void OnDestroyFood(Food food)
    {
        UncheckItem(food.gameObject);
    }

    public void CheckItem(GameObject item)
    {
        var food = Food.Check(item);
        if (food != null)
        {
            var animal = item.GetComponent<Animal>();
            if (animal != null)
            {
                var health = animal.GetAbility<Health>();
                // Same refusal rule as in EatAbility: a living, same-side or carried Animal is not
                // a candidate.
                if (health != null && health.Value > 0 || animal.side == this.animal.side || animal.GetAbility<GrabbedAbility>())
                {
                    return;
                }
            }
            // The size limit scales with the animal's z scale: animal size 2 at scale 1.5 accepts
            // food up to size 3.
            if (food.size <= this.animal.size * this.animal.animalTransform.localScale.z)
            {
                AddActivator(food);
                food.Destroyed += OnDestroyFood;
            }
        }
    }
    public void UncheckItem(GameObject item)
    {
        var food = item.GetComponent<Food>();
        if (food != null)
        {
            // Only a food that was actually in the activators is unsubscribed and can clear
            // foodInMouth.
            if (RemoveActivator(food))
            {
                food.Destroyed -= OnDestroyFood;

                if (food == foodInMouth)
                {
                    foodInMouth = null;
                }

                if (playerAbility && buttonImage && foodInMouth == null)
                {
                    buttonImage.sprite = grabSprite;
                }
            }
        }

        // Runs for any item, even a non-food one, whenever nothing is carried, so deactivators are
        // lifted after a drop or a destruction.
        if (foodInMouth == null)
        {
            foreach (var ability in abilitiesToDeactivate)
            {
                ability.RemoveDeactivator(this);
            }
        }
    }
}
