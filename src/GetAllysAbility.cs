/*
 * Manages the player's group of allies. Same-side allies that enter a trigger become candidates,
 * and Act recruits one at random while the group is under its level-based cap. The group is saved
 * to PlayerPrefs whenever it changes and rebuilt from there on start. Deaths are watched through
 * Health.Death so that dead allies are dropped and the save is updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BralaRel;

[Prefix("Группа", "Group")]
public class GetAllysAbility : ActiveAbility, IItemChecker
{
    public PlayerTriggerCollider triggerCollider;
    public List<AllyAbility> allies;
    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    [SerializeField]
    List<AllyAbility> inTriggerAllies;
    public int alliesPerLevel = 1;
    MakeChildAbility makeChildAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();

        inTriggerAllies = new List<AllyAbility>();
        allies = new List<AllyAbility>();

        triggerCollider.itemCheckers.Add(this);
        makeChildAbility = this.GetAbility<MakeChildAbility>();

        LoadAllies();
    }

    void LoadAllies()
    {
        // A missing key reads as 0, so a fresh save loads no allies.
        int alliesCount = PlayerPrefs.GetInt("alliesCount");
        for (int i = 0; i < alliesCount; i++)
        {
            LoadAlly(i);
        }
    }
    void LoadAlly(int i)
    {
        // Keys are indexed by position in the allies list, matching how SaveAllies writes them.
        string name = PlayerPrefs.GetString("ally_" + i + "_name");
        Animal tempAnimal = InstantiateAlly(name);

        AllyAbility allyAbility = tempAnimal.GetAbility<AllyAbility>();
        bool canMakeChild = PlayerPrefs.GetInt("ally_" + i + "_canMakeChild") != 0;
        // The saved flag is the inverse of iFuckedWithYou: a saved 1 means false.
        allyAbility.iFuckedWithYou = !canMakeChild;

        LoadCustomizes(i, tempAnimal);
        allyAbility.SetAlly(animal);


        #region addAlly

        allies.Add(allyAbility);
        Health health = allyAbility.GetAbility<Health>();
        if (health != null)
            health.Death += OnAllyDies;
        #endregion
    }
    Animal InstantiateAlly(string allyName)
    {
        // Prefab names are matched exactly, and SaveAlly strips the (Clone) suffix so saved names
        // match. An unknown name falls back to a random ally prefab.
        Animal animalToInstantiate = GamePrefabs.Prefabs.allies.FirstOrDefault(b => b.name.Equals(allyName));
        if(animalToInstantiate==null)
            animalToInstantiate = GamePrefabs.Prefabs.allies.RandomItem();

        // Spawned near this animal's position via RandomizeXZ(4, 6), with the same rotation.
        Animal tempAnimal = Instantiate(animalToInstantiate,
            animal.animalTransform.position.RandomizeXZ(4, 6),
            animal.animalTransform.rotation);

        return tempAnimal;
    }
    static void LoadCustomizes(int i, Animal tempAnimal)
    {
        List<CustomizeAbillity> customizes = tempAnimal.GetAbilities<CustomizeAbillity>();
        foreach (CustomizeAbillity customize in customizes)
        {
            // A missing key sets selected to -1.
            customize.selected = PlayerPrefs.GetInt("ally_" + i + "_customize_" + customize.name, -1);
        }
    }
    public void SaveAllies()
    {
        // Rewrites the entries from 0 to Count-1. Keys beyond the new count stay in PlayerPrefs
        // but are not read, because alliesCount bounds the load.
        PlayerPrefs.SetInt("alliesCount", allies.Count);
        for (int i = 0; i < allies.Count; i++)
        {
            SaveAlly(i);
        }
    }
    void SaveAlly(int i)
    {
        PlayerPrefs.SetString("ally_" + i + "_name", allies[i].animal.name.Replace("(Clone)",string.Empty));
        PlayerPrefs.SetInt("ally_" + i + "_canMakeChild", allies[i].iFuckedWithYou ? 0 : 1);
        SaveCustomizes(i);
    }
    void SaveCustomizes(int i)
    {
        List<CustomizeAbillity> customizes = allies[i].GetAbilities<CustomizeAbillity>();
        foreach (CustomizeAbillity customize in customizes)
        {
            PlayerPrefs.SetInt("ally_" + i + "_customize_" + customize.name, customize.selected);
        }
    }
    public override void Act()
    {
        base.Act();

        // The cap is level*alliesPerLevel+1. For example, level 2 with one ally per level allows 3
        // allies, and a fourth is refused with a message.
        if (allies.Count >= level*alliesPerLevel+1)
        {
            GameManager.Instance.ShowInfo("在商店里提升你的团队能力以获得更多的动物！");
            return;
        }

        // Only AllyAbility activators are candidates, and one of them is picked at random.
        var candidate = activators.FindAll(o => o as AllyAbility != null).RandomItem();
        if(candidate)
            AddAlly(candidate as AllyAbility);
    }

    public void AddAlly(AllyAbility ally)
    {
        // Allies that already follow are ignored, so repeated calls do not add them twice or
        // subscribe twice.
        if (!ally.isAlly)
        {
            ally.SetAlly(animal);
            Health allyHealth = ally.GetAbility<Health>();
            if(allyHealth!=null)
                allyHealth.Death += OnAllyDies;
            RemoveActivator(ally);
            allies.Add(ally);
            GameManager.Instance.ShowInfo("你们组里有一只新动物");

            #region Event check
            // A child with a parent advances one mission task; any other ally advances the other.
            if (ally.GetAbility<ChildAbility>() != null && ally.GetAbility<ChildAbility>().parent != null)
                Mission.Progress(TaskType.GetChildToAGroup, 1);
            else
                Mission.Progress(TaskType.FindFemale, 1);
            #endregion

            SaveAllies();
        }
    }
    void OnAllyDies(Health allyHealth,string source)
    {
        AllyAbility ally = allyHealth.GetAbility<AllyAbility>();
        if (ally)
        {
            allies.Remove(ally);
            SaveAllies();
        }
    }

    #region Item checker
    public void CheckItem(GameObject item)
    {
        Animal animal = item.GetComponent<Animal>();
        if (animal!=null && animal.side == this.animal.side)
        {
            AllyAbility ally = animal.GetAbility<AllyAbility>();
            bool nonFollower = ally != null && ally.active && !ally.isAlly;

            Health health = animal.GetAbility<Health>();
            bool alive = health == null || health.Value > 0;

            if (nonFollower)
                if (alive)
                    AddActivator(ally);
        }
    }
    public void UncheckItem(GameObject item)
    {
        // Removes both the object itself and its AllyAbility, since CheckItem registers the ally
        // component rather than the object.
        RemoveActivator(item);
        Animal animal = item.GetComponent<Animal>();
        if (animal != null)
        {
            AllyAbility ally = animal.GetAbility<AllyAbility>();
            RemoveActivator(ally);
        }
    }
    #endregion

}
