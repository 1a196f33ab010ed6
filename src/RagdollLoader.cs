/*
 * Swaps an animated character for a ragdoll copy. Load instantiates the ragdoll prefab at this
 * object's pose under the same parent, copies every transform's pose and then deactivates the
 * original. ExplosionLoad pushes every ragdoll rigidbody after Load, while PunchLoad moves only
 * the hips.
 */
using UnityEngine;

public class RagdollLoader : MonoBehaviour
{
	public GameObject ragdoll;
	public GameObject newModel;
	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	public Transform Load ()
	{
		newModel = Instantiate (ragdoll, transform.position, transform.rotation);
		newModel.transform.parent = transform.parent;

		Transform[] oldTransforms = GetComponentsInChildren<Transform> ();
		Transform[] newTransforms = newModel.GetComponentsInChildren<Transform> ();
		Transform hips = null;
		// Transforms are matched only by their order in GetComponentsInChildren. The ragdoll must
		// have at least as many transforms as this object, in the same hierarchy order.
		for (int i = 0; i < oldTransforms.Length; i++) {
			newTransforms [i].position = oldTransforms [i].position;
			newTransforms [i].rotation = oldTransforms [i].rotation;
			newTransforms [i].localScale = oldTransforms [i].localScale;
			// The last transform whose name contains Hips or hips is returned, or null if none
			// matches.
			if (newTransforms [i].name.Contains ("Hips") || newTransforms [i].name.Contains ("hips")) {
				hips = newTransforms [i];
			}
		}

		gameObject.SetActive (false);

		return hips;
	}

	public void ExplosionLoad (Vector3 explosionPosition, float explosionForce)
	{	
		Load ();
		Rigidbody[] rbs = newModel.GetComponentsInChildren<Rigidbody> ();
		foreach (Rigidbody rb in rbs) {
			rb.AddExplosionForce (explosionForce, explosionPosition, 100);
		}
	}

	public void PunchLoad (Vector3 explosionPosition, float explosionForce)
	{
		Transform hips = Load ();
		if (hips != null) {
			Rigidbody rb = hips.GetComponent<Rigidbody> ();
			if (rb != null) {
				// Velocity is set directly rather than added as force: the hips move at
				// explosionForce units per second, directly away from the point.
				rb.velocity = (hips.position - explosionPosition).normalized * explosionForce;
			}
		}
	}


}
