/*
 * Collects the mesh and skinned-mesh renderers under RootForFind, or under this object if no root
 * is set, inactive ones included. Set then gives all of them the material array of one randomly
 * chosen skin.
 */
using System;
using System.Linq;
using UnityEngine;

public class CustomizeMaterial : MonoBehaviour
{
	public CustomizeSkin[] skins;

	private int selected = -1;

	[HideInInspector] public Renderer[] renderers;

	public Transform RootForFind;

	private int totalObjects;

	public void Awake()
	{
		Check();
		Set();
	}

	private void Check()
	{
		if (RootForFind)
		{
			renderers = RootForFind.GetComponentsInChildren<Renderer>(true)
				.Where(o => o as SkinnedMeshRenderer || o as MeshRenderer).ToArray();
		}
		else
		{
			renderers = GetComponentsInChildren<Renderer>(true)
				.Where(o => o as SkinnedMeshRenderer || o as MeshRenderer).ToArray();
		}

		totalObjects = skins.Length;
	}

	/// <summary>
	/// Can be called again to pick a new skin. Renderers are collected again only if the array is
	/// still null.
	/// </summary>
	public void Set()
	{
		if (renderers == null)
		{
			Check();
		}

		// The int overload excludes the maximum, so 3 skins give 0, 1 or 2.
		selected = UnityEngine.Random.Range(0, totalObjects);

		foreach (var item in renderers)
		{
			if (item)
			{
				// sharedMaterials assigns the skin's materials directly and creates no
				// per-renderer copies.
				item.sharedMaterials = skins[selected].materials;
			}
		}
	}
}

[Serializable]
public class CustomizeSkin
{
	public Material[] materials;
}
