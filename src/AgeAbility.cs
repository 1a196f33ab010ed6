/*
 * Defines ages as assets, plus an ability that switches an animal between them. Set(Age) rescales
 * the animal and moves the deactivator hold from the old age's listed abilities to the new age's.
 * It then sets attack, movement and health multipliers. Next it either paints the renderers with
 * the age's unique material while holding off the other customize abilities, or releases those
 * abilities so they reapply their own choice. Grow steps to the next age in the list, wrapping to
 * the first, and raises Grew after Set has raised AgeChanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

[CreateAssetMenu(fileName = "Age", menuName = "Create new age", order = 1000)]
public class Age : ScriptableObject
{
    [SerializeField]
    List<string> abilitiesTypesToDeactivate;
    List<string> abilitiesTypesToActivate;
    [SerializeField]
    Material uniqueMaterial;
    [SerializeField]
    float scale = 1;

    /// <summary>
    /// AgeAbility.ApplyStatsMultiplier applies this value as-is to damage, movement and max health.
    /// A value of 1 leaves them unchanged.
    /// </summary>
    [SerializeField]
    [Header("Множитель статов настраивается для каждого проекта отдельно! См. код")]
    float statsMultiplier = 1;

    public float Scale
    {
        get => scale;
    }

    /// <summary>
    /// Returns a copy, so callers can change it without touching the asset.
    /// </summary>
    public List<string> AbilitiesTypesToDeactivate
    {
        get => new List<string>(abilitiesTypesToDeactivate);
    }

    public List<string> AbilitiesTypesToActivate
    {
        get => new List<string>(abilitiesTypesToDeactivate);
    }

    public float StatsMultiplier
    {
        get => statsMultiplier;
    }

    public Material UniqueMaterial
    {
        get => uniqueMaterial;
    }
}

[Prefix("Рост", "Grow", PrefixAttribute.PrefixType.Show)]
public class AgeAbility : CustomizeAbillity
{
    /// <summary>
    /// AgeChanged fires on every Set. Grew fires only from Grow, after AgeChanged.
    /// </summary>
    public Action<AgeAbility> Grew;
    public Action<AgeAbility> AgeChanged;

    public List<Age> ages;
    public Age currentAge;

    /// <summary>
    /// Spawned on the first Grow that finds the prefab. While the spawned object exists, later
    /// grows spawn no more.
    /// </summary>
    GameObject growUpParticles;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        // The age list sets how many choices CustomizeAbillity picks from, so ages must be filled
        // before AbilityAwake.
        totalObjects = ages.Count;
    }

    public void Set(Age age)
    {
        // Becomes -1 if the age is not in the list.
        selected = ages.IndexOf(age);

        animal.animalTransform.localScale = Vector3.one * age.Scale;

        // Collects the abilities the new age holds off. Names that match no ability on this animal
        // are skipped.
        List<Ability> abilitiesToDeactivate = new List<Ability>();
        foreach (var item in age.AbilitiesTypesToDeactivate)
        {
            Type type = Type.GetType(item);
            Ability ability = animal.GetAbility(type);
            if (ability != null)
            {
                abilitiesToDeactivate.Add(ability);
            }
        }

        List<ActiveAbility> abilitiesToActivate = new List<ActiveAbility>();
        foreach (var item in age.AbilitiesTypesToActivate)
        {
            Type type = Type.GetType(item);
            ActiveAbility ability = animal.GetAbility(type) as ActiveAbility;
            if (ability != null)
            {
                abilitiesToActivate.Add(ability);
            }
        }


        // Releases only the abilities the old age held and the new one does not. Example: old
        // holds A and B, new holds B and C; A is released, B stays held without toggling, and C is
        // added below.
        if (currentAge != null)
        {
            List<Ability> abilitiesToRelease = new List<Ability>();
            foreach (var item in currentAge.AbilitiesTypesToDeactivate)
            {
                Type type = Type.GetType(item);
                Ability ability = animal.GetAbility(type);
                if (ability != null)
                {
                    abilitiesToRelease.Add(ability);
                }
            }

            foreach (var item in abilitiesToDeactivate)
            {
                abilitiesToRelease.Remove(item);
            }

            foreach (var item in abilitiesToRelease)
            {
                item.RemoveDeactivator(this);
            }
        }


        // AddDeactivator ignores duplicates, so abilities kept from the old age are not changed.
        foreach (var item in abilitiesToDeactivate)
        {
            item.AddDeactivator(this);
        }

        ApplyStatsMultiplier(age.StatsMultiplier);

        // A unique material overrides the look. Every other customize ability is held off so it
        // cannot repaint. The material goes onto the renderers of the customize-material
        // abilities, or, if there are none, onto every mesh and skinned mesh renderer under the
        // animal.
        if (age.UniqueMaterial != null)
        {
            var customizeAbilities = GetAbilities<CustomizeAbillity>();
            foreach (var item in customizeAbilities)
            {
                if (item != this)
                {
                    item.AddDeactivator(this);
                }
            }

            var cmAbs = GetAbilities<CustomizeMaterialAbility>();

            int totalRenderersCounter = 0;
            if(cmAbs.Count > 0)
            foreach (var item in cmAbs)
            {
                totalRenderersCounter += item.renderers.Length; 
                foreach (var renderer in item.renderers)
                {

                    renderer.sharedMaterial = age.UniqueMaterial;
                }
            }

            // Falls back when there is no customize-material ability or they list zero renderers
            // in total.
            if(cmAbs.Count == 0 || totalRenderersCounter == 0) {
                var renderers = animal.GetComponentsInChildren<Renderer>().Where(o => o as MeshRenderer || o as SkinnedMeshRenderer);
				foreach (var renderer in renderers)
				{
				    renderer.sharedMaterial = age.UniqueMaterial;
				}
            }
            
        }
        else
        {
            // Without a unique material, the other customize abilities are released and SetCustom
            // reapplies their own choice. SetCustom does nothing while an ability is still held
            // off by another source.
            var customizeAbilities = GetAbilities<CustomizeAbillity>();
            foreach (var item in customizeAbilities)
            {
                if (item != this)
                {
                    item.RemoveDeactivator(this);
                    item.SetCustom();
                }
            }
        }

        currentAge = age;

        AgeChanged?.Invoke(this);
    }

    /// <summary>
    /// Applies the age at index selected, which must lie within the list.
    /// </summary>
    protected override void Set()
    {
        var age = ages[selected];
        Set(age);
    }

    public void Grow()
    {
        // Cycles through the ages: with three ages, selected goes from 2 to 3, which wraps to 0.
        selected++;


        if (selected >= totalObjects)
        {
            selected = 0;
        }

        Set();

        // Only the player's growth counts towards missions.
        if (playerAbility)
        {
            Mission.Progress(TaskType.GrowUp, 1);
        }

        if (growUpParticles == null && GamePrefabs.Prefabs.childGrowUpParticles != null)
        {
            growUpParticles = Instantiate(GamePrefabs.Prefabs.childGrowUpParticles, animal.animalTransform.position, GamePrefabs.Prefabs.childGrowUpParticles.transform.rotation);
        }

        Grew?.Invoke(this);
    }

    /// <summary>
    /// Damage and health multipliers are assigned, not multiplied, so only the current age's value
    /// applies. Move abilities get the value through AddMultiplier with this ability as source, but
    /// only once they are initialized.
    /// </summary>
    protected void ApplyStatsMultiplier(float multiplier)
    {
        AttackAbility attack = this.GetAbility<AttackAbility>();
        if (attack != null)
        {
            attack.damageMultiplier = multiplier;
        }

        List<BaseMoveAbility> baseMoveAbilities = this.GetAbilities<BaseMoveAbility>();
        foreach (var item in baseMoveAbilities)
        {
            if (item.initialized)
            {
                item.AddMultiplier(this, multiplier);
            }
        }

        Health health = this.GetAbility<Health>();
        if (health != null)
        {
            health.maxValueMultiplier = multiplier;
            health.UpdateLevel();
        }
    }
}
