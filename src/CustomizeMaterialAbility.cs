/*
 * CustomizeMaterialAbility is a customization option that swaps every mesh and skinned mesh
 * material set under a root for one chosen skin. AbilityAwake gathers the renderers, falling back
 * to the whole animal when no root is set, and reports the skin count as the number of choices.
 * Set applies the skin picked by selected.
 */
using System.Linq;
using UnityEngine;

[Prefix("Замена скина", null, PrefixAttribute.PrefixType.Show)]
public class CustomizeMaterialAbility : CustomizeAbillity
{
    [System.Serializable]
    public class Skin
    {
        public Material[] materials;
    }

    public Skin[] skins;
    [HideInInspector] public Renderer[] renderers;
    public Transform RootForFind;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        if (RootForFind)
        {
            // Inactive children are included, and other renderer types such as particle or line
            // renderers are filtered out.
            renderers = RootForFind.GetComponentsInChildren<Renderer>(true).Where(o => o as SkinnedMeshRenderer || o as MeshRenderer).ToArray();
        }
        else
        {
            renderers = animal.GetComponentsInChildren<Renderer>(true).Where(o => o as SkinnedMeshRenderer || o as MeshRenderer).ToArray();
        }

        totalObjects = skins.Length;
    }

    protected override void Set()
    {
        if (renderers == null)
        {
            // Set can run before AbilityAwake, so the renderers are gathered on demand.
            AbilityAwake();
        }

        foreach (Renderer renderer in renderers)
        {
            if (renderer)
            {
                // The whole material array is replaced through sharedMaterials, so no per-renderer
                // material copies are created.
                renderer.sharedMaterials = skins[selected].materials;
            }
        }
    }
}
