using UnityEngine;

[RequireComponent (typeof(Renderer))]
public class RandomTexture : MonoBehaviour {
	public Material[] materials;
	public Material appliedMaterial;
	Renderer renderer;

	// Use this for initialization
	void Awake () {
		// Cached before SetMaterial, which writes through it. Setting material gives this renderer
		// its own material instance.
		renderer = GetComponent<Renderer> ();
		if (materials != null && materials.Length > 0) {
			SetMaterial (materials.RandomItem());
		}

	}
	
	// Update is called once per frame
	void Update () {
		
	}
	public void SetMaterial(Material mat)
	{
		appliedMaterial = mat;
		renderer.material = mat;
	}
}
