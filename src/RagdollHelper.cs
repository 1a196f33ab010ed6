/*
 * Serializable wrapper that collects a hierarchy's joints, rigidbodies and colliders. The
 * constructor freezes every rigidbody: kinematic, all constraints set, no gravity. The TurnOn
 * overloads release the bodies and push them away from an explosion point.
 */
using UnityEngine;

[System.Serializable]
public class RagdollHelper {
	public GameObject rootObject;
	public CharacterJoint[] joints;
    public Rigidbody[] rbs;
    public Collider[] colliders;
    public RagdollHelper(GameObject _rootObject)
    {
        rootObject = _rootObject;
        joints = rootObject.GetComponentsInChildren<CharacterJoint>();
        rbs = rootObject.GetComponentsInChildren<Rigidbody>();
        colliders = rootObject.GetComponentsInChildren<Collider>();
        foreach(Rigidbody rb in rbs)
        {
            rb.isKinematic = true;
            rb.constraints = RigidbodyConstraints.FreezeAll;
            rb.useGravity = false;
        }
    }

	public void TurnOn()
    {
        // Uses zero force at the root's position, so the bodies are released and simply fall under
        // gravity.
        TurnOn(0);

    }

    public void TurnOn(Vector3 explosionPosition, float explosionForce)
    {
        foreach (Rigidbody rb in rbs)
        {
            rb.constraints = RigidbodyConstraints.None;
            rb.isKinematic = false;
            rb.useGravity = true;
            // Velocity is zeroed before any force is added, so each body starts the push from
            // rest.
            rb.velocity = Vector3.zero;
        }

        foreach (Rigidbody rb in rbs)
        {
            // The radius is fixed at 100. AddExplosionForce weakens with distance from the point,
            // so nearer bodies are pushed harder.
            rb.AddExplosionForce(explosionForce, explosionPosition, 100);
        }
    }

    public void TurnOn(float explosionForce)
    {
        TurnOn(rootObject.transform.position, explosionForce);
    }
}
