/*
 * Tracks the health of a breakable object; once hits bring health to zero or below, it becomes an
 * unconstrained physics body pushed by that hit and is destroyed 60 seconds later, and hits after
 * that only set its velocity again.
 */
using UnityEngine;
[ExecuteInEditMode]
public class Breakeable : MonoBehaviour
{
    public float mass = 100f;
    public float breakForceMultiplier = 1f;
    public float health = 1f;
    private int meshIndex;
    private Rigidbody rb;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }
    public void Break(Vector3 force, float damage)
    {
        if (health > 0f)
        {
            health -= damage;
            if(health <= 0f)
            {
                if(rb == null)
                {
                    // A Rigidbody is added only when none exists, taking the mass field.
                    rb = gameObject.AddComponent<Rigidbody>();
                    rb.mass = mass;
                }
                rb.constraints = RigidbodyConstraints.None;
                // Velocity is set directly, not added as a force: force (0,0,30), multiplier 1 and
                // mass 100 give a velocity of 0.3 along z.
                rb.velocity = force * breakForceMultiplier / mass;
                Destroy(gameObject, 60f);
            }
        }
        else
        {
            rb.velocity = force * breakForceMultiplier / mass;
        }
    }
}
