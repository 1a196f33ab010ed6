/*
 * Keeps a parent's children across sessions in PlayerPrefs: childsCount stores how many young
 * children exist, and the grownChild_i keys store the positions of grown ones. At start it
 * respawns both sets, listens for births through MakeChildAbility and tracks each child's death.
 * GrowChilds ages up every young child, moves it to grownChilds and saves. StartGrowUp turns young
 * children into allies of the parent. A child is removed as a deactivator of MakeChildAbility when
 * it dies or grows.
 */
using BralaRel;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequiredAbility(typeof(MakeChildAbility), typeof(GetAllysAbility))]
[Prefix("Родитель")]
public class ParentAbility : Ability
{
    public Age growUpAge;

    /// <summary>
    /// Young children, registered by OnChildBorn.
    /// </summary>
    public List<ChildAbility> childs;

    /// <summary>
    /// Grown children, each with the position recorded when it grew; saved by index.
    /// </summary>
    public List<GrownChild> grownChilds;

    private MakeChildAbility makeChildAbility;

    private GetAllysAbility getAllysAbility;

    public override void AbilityStart()
    {
        base.AbilityStart();
        makeChildAbility = GetAbility<MakeChildAbility>();
        getAllysAbility = GetAbility<GetAllysAbility>();

        childs = new List<ChildAbility>();
        grownChilds = new List<GrownChild>();

        LoadChilds();
        LoadGrownsChilds();

        makeChildAbility.ChildBorn += OnChildBorn;
    }

    private void LoadChilds()
    {
        // With childsCount 3, three children are spawned, OnChildBorn rewrites the count as 1, 2
        // and 3, and StartGrowUp then makes them allies and empties childs.
        var childsCount = PlayerPrefs.GetInt("childsCount");
        for(int i = 0; i < childsCount; i++)
        {
            var newChild = SpawnChild();
            newChild.animal.animalTransform.position = newChild.animal.animalTransform.position.RandomizeXZ(1);
            OnChildBorn(newChild);
        }
        foreach (var child in childs)
        {
            // ForceStart runs the child's start logic right away for loaded children.
            child.ForceStart();
        }
        if(childs.Count > 0)
        {
            StartGrowUp();
        }
    }

    public void LoadGrownsChilds()
    {
        var grownChildsCount = PlayerPrefs.GetInt("grownChildsCount");
        for(int i = 0; i < grownChildsCount; i++)
        {
            // Keys run from grownChild_0 up to the count minus one, matching SaveGrownChilds; each
            // string is parsed with Vector3FromString.
            var key = "grownChild_" + i;
            var child = PlayerPrefs.GetString(key);
            var childPosition = child.Vector3FromString();
            var childAbility = SpawnChild();
            childAbility.ForceStart();
            childAbility.animal.animalTransform.position = childPosition;
            var grownChild = new GrownChild(childAbility, childPosition);
            grownChilds.Add(grownChild);
        }
    }

    public void OnChildBorn(ChildAbility child)
    {
        childs.Add(child);
        PlayerPrefs.SetInt("childsCount", childs.Count);
        var age = child.GetAbility<AgeAbility>();
        var health = child.GetAbility<Health>();
        // The Death subscription lets OnChildDies drop the child and update the saved count.
        health.Death += OnChildDies;
    }

    public void OnChildDies(Health health, string source)
    {
        var child = health.GetAbility<ChildAbility>();
        // Only a child not yet grown (one in childs) can be the last of them to go.
        bool wasChild = childs.Contains(child);
        // A dead animal without a ChildAbility changes nothing here.
        if (child)
        {
            makeChildAbility.RemoveDeactivator(child);
            childs.Remove(child);
            PlayerPrefs.SetInt("childsCount", childs.Count);
        }
        // When the last young child dies, a message is shown and MakeChildAbility's own
        // deactivator is removed.
        if(wasChild && childs.Count == 0)
        {
            GameManager.Instance.ShowInfo("你所有的孩子都饿死了！");
            makeChildAbility.RemoveDeactivator(makeChildAbility);
        }
    }

    public void GrowChilds()
    {
        // GrowChild removes its child from childs, so always taking index 0 empties the list; a
        // foreach would throw on that change. Mission progress counts one per call, even when
        // childs was empty.
        while(childs.Count > 0)
        {
            GrowChild(childs[0]);
        }
        Mission.Progress(TaskType.GrowAChild, 1);
    }

    private void GrowChild(ChildAbility grownChild)
    {
        var age = grownChild.GetAbility<AgeAbility>();
        age.Set(growUpAge);
        childs.Remove(grownChild);
        makeChildAbility.RemoveDeactivator(grownChild);
        PlayerPrefs.SetInt("childsCount", childs.Count);
        var grown = new GrownChild(grownChild, grownChild.animal.animalTransform.position);
        Instantiate(GamePrefabs.Prefabs.childGrowUpParticles, grownChild.transform.position, GamePrefabs.Prefabs.childGrowUpParticles.transform.rotation);
        grownChilds.Add(grown);
        var allyAbility = grownChild.GetAbility<AllyAbility>();
        if(allyAbility != null)
        {
            // Once a grown child becomes an ally, OnChildBecomeAlly drops it from grownChilds and
            // saves again.
            allyAbility.BecameAlly += OnChildBecomeAlly;
        }
        SaveGrownChilds();
    }
    public void OnChildBecomeAlly(AllyAbility ally)
    {
        grownChilds.RemoveAll(o => o.child.animal == ally.animal);
        SaveGrownChilds();
    }
    private void SaveGrownChilds()
    {
        // Only indices below the new count are written; higher keys left from a larger list
        // remain, but loading stops at the count and never reads them.
        PlayerPrefs.SetInt("grownChildsCount", grownChilds.Count);
        for (int i = 0; i < grownChilds.Count; i++)
        {
            var key = "grownChild_" + i;
            PlayerPrefs.SetString(key, grownChilds[i].position.ToString());
        }
    }
    public void RemoveGrownChild(ChildAbility grownChild)
    {
        var index = grownChilds.FindIndex(o => o.child == grownChild);
        if (index >= 0)
        {
            grownChilds.RemoveAt(index);
        }
        // The count and keys are rewritten even when the child is not found.
        PlayerPrefs.SetInt("grownChildsCount", grownChilds.Count);
        for (int i = 0; i < grownChilds.Count; i++)
        {
            var key = "grownChild_" + i;
            PlayerPrefs.SetString(key, grownChilds[i].position.ToString());
        }
    }

    public void StartGrowUp()
    {
        foreach(var child in childs)
        {
            var ally = child.GetAbility<AllyAbility>();
            if (ally != null)
            {
                // Children already in grownChilds are skipped; the list is cleared afterwards
                // whether or not each child became an ally.
                if(!grownChilds.Exists(o => o.child == child))
                {
                    ally.SetAlly(animal);
                    getAllysAbility.allies.Add(ally);
                }
            }
        }
        childs.Clear();
    }

    public class GrownChild
    {
        public ChildAbility child;
        public Vector3 position;
        public GrownChild(ChildAbility _child, Vector3 _position)
        {
            child = _child;
            position = _position;
        }
    }


    private ChildAbility SpawnChild()
    {
        // Picks a random ally prefab that has a ChildAbility and places it within RandomizeXZ(1)
        // of the parent, 0.1 above; only parent is set, not parentFemale or home.
        var childPrefab = GamePrefabs.Prefabs.allies.Where(b => b.GetComponentInChildren<ChildAbility>() != null).ToArray();
        var childAnimal = Instantiate<Bot>(childPrefab.RandomItem(), animal.animalTransform.position.RandomizeXZ(1) + 0.1f * Vector3.up, Quaternion.identity);
        var childAbility = childAnimal.GetAbility<ChildAbility>();
        childAbility.parent = this;
        return childAbility;
    }
}
