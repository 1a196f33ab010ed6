/*
 * Breeds a player animal with one of its allies at a Home. The Home is found through a trigger,
 * and it is accepted only while an eligible ally exists; it then becomes the activator. Act picks
 * a random eligible ally as mate and runs a coroutine. The coroutine freezes both animals, plays
 * particles and a fade, and then either spawns eggs that hatch after a timer or spawns the
 * children at once. Afterwards it removes the mate from the allies, saves them and destroys the
 * mate. Each child comes from a random ally prefab that has a ChildAbility; it is aged, linked to
 * home and parents, and kept as a deactivator of this ability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequiredAbility(typeof(GetAllysAbility), typeof(ParentAbility))]
[Prefix("Размножение", "Здесь же настраивается, яйцекладущее ли животное", PrefixAttribute.PrefixType.Show)]
public class MakeChildAbility : ActiveAbility, IItemChecker
{
    /// <summary>
    /// Raised once for each child created.
    /// </summary>
    public Action<ChildAbility> ChildBorn;

    /// <summary>
    /// Seconds between laying the eggs and hatching them.
    /// </summary>
    public float eggGrowTimer = 60f;
    /// <summary>
    /// Number of eggs laid, or of children spawned directly, per birth.
    /// </summary>
    public int childsPerBirth = 1;

    public Age targetAge;
    public PlayerTriggerCollider triggerCollider;
    public Action Done;
    public bool useEggs;
    public Sprite eggSprite;
    /// <summary>
    /// Eggs laid but not yet hatched; the hatch loop empties the list.
    /// </summary>
    public List<GameObject> eggs;

    GetAllysAbility getAllysAbility;
    BaseMoveAbility moveAbility;
    ParentAbility parentAbility;
    /// <summary>
    /// Last Home accepted by CheckItem; leaving the trigger does not clear it, and Act needs it to
    /// be set.
    /// </summary>
    Home home;

    public override void AbilityStart()
    {
        base.AbilityStart();
        triggerCollider.itemCheckers.Add(this);

        getAllysAbility = GetAbility<GetAllysAbility>();
        // Move ability frozen during birth, tried in the order walk, fly, swim.
        moveAbility = GetAbility<MoveAbility>();

        if (!moveAbility)
            moveAbility = GetAbility<FlyAbility>();
        if (!moveAbility)
            moveAbility = GetAbility<SwimAbility>();

        parentAbility = GetAbility<ParentAbility>();
    }

    public override void Act()
    {
        base.Act();

        // Works on a copy so the shared allies list is left intact.
        var allies = new List<AllyAbility>(getAllysAbility.allies);
        // Drops, from a copy of the pack, allies already used for breeding and allies that are
        // still active children, so only the others can be picked as the mate.
        allies.RemoveAll((AllyAbility o) => o.iFuckedWithYou || o.GetAbility<ChildAbility>() != null && o.GetAbility<ChildAbility>().active);

        var female = allies.RandomItem();

        // Without a mate or a home, activators are cleared and the ability ends without breeding.
        if (female != null && home != null)
            StartCoroutine(MakeChildCoroutine(female));
        else
            ClearActivators();
    }

    public void CheckItem(GameObject item)
    {
        var targetHome = item.GetComponent<Home>();

        // Applies the same eligibility test as Act, so a Home is accepted only when Act can find a
        // mate.
        if (targetHome != null && getAllysAbility.allies.Count > 0)
        {
            if (getAllysAbility.allies.Exists((AllyAbility b) => !b.iFuckedWithYou && (b.GetAbility<ChildAbility>() == null || !b.GetAbility<ChildAbility>().active)))
            {
                home = targetHome;
                Mission.Progress(TaskType.MoveFemaleToHome, 1);
                AddActivator(item);
            }
        }
    }

    /// <summary>
    /// Resets the saved ally, child and grown-child counters to 0.
    /// </summary>
    public void Restart()
    {
        PlayerPrefs.SetInt("alliesCount", 0);
        PlayerPrefs.SetInt("childsCount", 0);
        PlayerPrefs.SetInt("grownChildsCount", 0);
    }

    public void UncheckItem(GameObject item)
    {
        RemoveActivator(item);
    }

    IEnumerator MakeChildCoroutine(AllyAbility female)
    {
        // The self-deactivator keeps the ability from starting again while the sequence runs.
        AddDeactivator(this);

        // The mate is moved to the home's spawn point, and the animal turns toward it at its own
        // height.
        female.animal.animalTransform.position = home.spawnObjectsTarget.position;
        animal.animalTransform.LookAt(female.transform.position.XZ(animal.animalTransform.position));
        moveAbility.AddDeactivator(this);

        //female
        BaseMoveAbility femaleMove = female.GetAbility<MoveAbility>();
        if (!femaleMove)
        {
            femaleMove = female.GetAbility<FlyAbility>();
            if (!femaleMove)
                femaleMove = female.GetAbility<SwimAbility>();
        }
        if (femaleMove)
            femaleMove.AddDeactivator(this);
        female.AddDeactivator(this);

        //particles
        Instantiate(GamePrefabs.Prefabs.makeChildParticles, female.animal.animalTransform.position, GamePrefabs.Prefabs.makeChildParticles.transform.rotation);
        // Waits 2 seconds, checking once per frame.
        var end = Time.time + 2;
        while (end > Time.time)
            yield return 0;

        UIController.Instance.SetControlButtons(false);
        UIController.Instance.FadeTo(Color.black, 1);
        yield return new WaitForSeconds(4);

        UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1);
        UIController.Instance.SetControlButtons(true);

        if (useEggs)
        {
            for (int i = 0; i < childsPerBirth; i++)
                SpawnEgg();

            // The animal can move while the eggs grow and is frozen again just before they hatch.
            if (moveAbility)
                moveAbility.RemoveDeactivator(this);

            var startTime = Time.time;
            var progress = 0f;

            while (startTime + eggGrowTimer > Time.time)
            {
                // Fraction of the timer elapsed; with a 60-second timer and 15 seconds gone it
                // shows 0.25.
                progress = (Time.time - startTime) / eggGrowTimer;
                UIController.Instance.ShowProgress(eggSprite, progress);
                yield return 0;
            }

            if (moveAbility)
                moveAbility.AddDeactivator(this);

            UIController.Instance.SetControlButtons(false);
            UIController.Instance.FadeTo(Color.black, 1);
            yield return new WaitForSeconds(1);


            // Each egg becomes a child at its own position and is then destroyed and dropped from
            // the front of the list.
            while (eggs.Count > 0)
            {
                MakeChild(female, eggs[0].transform.position);
                GameObject.Destroy(eggs[0]);
                eggs.RemoveAt(0);
            }

            UIController.Instance.FadeTo(new Color(0, 0, 0, 0), 1);
            UIController.Instance.SetControlButtons(true);
        }
        else
        {
            for (int i = 0; i < childsPerBirth; i++)
                MakeChild(female, animal.animalTransform.position.RandomizeXZ(0.5f) + new Vector3(0, UnityEngine.Random.Range(0.1f, 0.3f), 0));
        }

        //female
        if (female != null)
        {
            // The mate is removed from the allies and they are saved before its object is
            // destroyed.
            getAllysAbility.allies.Remove(female);
            getAllysAbility.SaveAllies();
            GameObject.Destroy(female.animal.gameObject);
        }

        //другие
        if (Done != null)
            Done();
        if (moveAbility)
            moveAbility.RemoveDeactivator(this);

        // Clears every activator, then lifts the self-deactivator so breeding can be triggered
        // again.
        while (activators.Count > 0)
            RemoveActivator(activators[0]);
        RemoveDeactivator(this);

        Mission.Progress(TaskType.MakeAChild, 1);
    }

    void SpawnEgg()
    {
        GameObject egg = Instantiate(GamePrefabs.Prefabs.egg);
        // Eggs land within 1 unit of the home's spawn point, or of the animal when there is no
        // home, raised 0.1 above it.
        egg.transform.position = (home
            ? home.spawnObjectsTarget.position.RandomizeXZ(1)
            : animal.animalTransform.position.RandomizeXZ(1)) + 0.1f * Vector3.up;

        egg.transform.rotation = Quaternion.identity;
        eggs.Add(egg);
    }

    ChildAbility MakeChild(AllyAbility female, Vector3 targetPosition)
    {
        // Only ally prefabs with a ChildAbility somewhere in their hierarchy can be born.
        var childWithChildAbility = GamePrefabs.Prefabs.allies.Where(b => b.GetComponentInChildren<ChildAbility>() != null).ToArray();

        var child = Instantiate(childWithChildAbility.RandomItem(), targetPosition, Quaternion.identity);

        var childAbility = child.GetAbility<ChildAbility>();
        var ageAbility = child.GetAbility<AgeAbility>();

        ageAbility.Set(targetAge);
        childAbility.home = home;
        if (female != null)
            childAbility.parentFemale = female.animal;
        childAbility.parent = parentAbility;

        // Each living child keeps this ability deactivated, which blocks breeding until the
        // children grow up or die.
        AddDeactivator(childAbility);

        if (ChildBorn != null)
            ChildBorn(childAbility);

        return childAbility;
    }
}
