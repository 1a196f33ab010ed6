/*
 * Picks one model variant and shows only it: either a skin, whose animators then become the
 * animal's animators, or a plain GameObject chosen at random. AbilityAwake sets totalObjects from
 * whichever list is filled, with skins taking priority, and Set applies the current selected
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Prefix("Смена модели",  "Работает с GameObject или Animator", PrefixAttribute.PrefixType.Show)]
public class CustomizeModelAbility : CustomizeAbillity
{
    GrabAbility grabAbility;
    [Serializable]
    public class Skin
    {
        public List<Animator> animators;
    }

    public List<Skin> skins = new List<Skin>();
    public List<GameObject> gameObjects = new List<GameObject>();

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        // Skins win when both lists are filled; with both lists empty totalObjects is left as it
        // was.
        if (skins.Count > 0)
        {
            totalObjects = skins.Count;
        }
        else if (gameObjects.Count > 0)
        {
            totalObjects = gameObjects.Count;
        }
        grabAbility = GetAbility<GrabAbility>();
    }

    protected override void Set()
    {
        if (skins.Count > 0)
        {
            for (int a = 0; a < skins.Count; a++)
            {
                // Each skin is shown or hidden through the GameObject of its first animator only;
                // with selected 1 of three skins, only skins[1] stays active.
                skins[a].animators[0].gameObject.SetActive(a == selected);
            }
            // A new list is built, so later changes to animal.animators leave the skin's own list
            // unchanged.
            animal.animators = new List<Animator>(skins[selected].animators);
        }
        else
        {
            // This branch ignores any earlier selected value and rolls a new index in [0, Count).
            selected = UnityEngine.Random.Range(0, gameObjects.Count);
            for (int a = 0; a < gameObjects.Count; a++)
            {
                gameObjects[a].SetActive(a == selected);
            }
        }
    }
}
