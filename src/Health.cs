/*
 * Health stat that turns damage into death and back. ApplyDamage lowers Value, raises Damaged and,
 * at zero or below, calls Die, which raises Death, plays sound and animation, adds itself as a
 * deactivator on each of the animal's abilities, disables the character controller and freezes or
 * removes the rigidbody. A dying player calls GameManager.Lose; other animals go to DestroyManager
 * and are broken if they carry Breakeable. Resurrect undoes the animator, deactivator, rigidbody
 * and collider changes and refills to maxValue.
 */
using System;
using UnityEngine;
using BralaRel;

[Prefix("Здоровье")]
[UsesAnimation("death")]
[UsesAnimation("", "die")]
[UsesAnimation("", "death")]
public class Health : StatAbility
{
    [Header("Health")]
    public AudioClip attackedSound;
    public AudioClip deathSound;
    public event Action<Health, string> Death;
    public event Action<UnityEngine.Object, Health, string> Damaged;
    public bool triggerColliderOnDeath = true;
    GetAllysAbility getAllysAbility;
    /// <summary>
    /// Set from realtimeSinceStartup, so it ignores time scale.
    /// </summary>
    public float lastDamage;

    public override void AbilityStart()
    {
        base.AbilityStart();
        getAllysAbility = GetAbility<GetAllysAbility>();
    }

    /// <summary>
    /// The deactivators are removed before Value is set because the Value setter ignores writes
    /// while the ability is inactive.
    /// </summary>
    public void Resurrect()
    {
        foreach (Animator a in animal.animators)
        {
            a.SetBool("dead", false);
            a.SetTrigger("die");
        }
        foreach (Ability ability in animal.abilities)
        {
            ability.RemoveDeactivator(this);
        }
        Rigidbody body = animal.GetComponent<Rigidbody>();
        // Expects a Rigidbody on the animal; positions are free again and rotations stay frozen.
        body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationY;
        body.isKinematic = false;
        Collider col = animal.GetComponent<Collider>();
        if (col)
        {
            col.isTrigger = false;
        }
        if (animal.cc != null)
            animal.cc.enabled = true;
        Value = maxValue;
    }


    public bool ApplyDamage(UnityEngine.Object source, String message, float damage, bool isAttack = false, bool playSound = true)
    {
		// An animal already at zero is not damaged again, so Die runs once and later hits return
		// false.
		if(Value == 0)
			return false;
		
        // The setter clamps at 0: 30 health hit for 50 lands on 0, calls Die and returns true.
        Value -= damage;
        if (Damaged != null) {
            Damaged(source, this, message);
        }
        lastDamage = Time.realtimeSinceStartup;
        if (Value <= 0) {
            Die(message);
            return true;
        }
        else if (playSound) {
            if (isAttack && attackedSound != null)
                SoundManager.PlaySound(attackedSound, 1, false, animal.animalTransform);
        }
        return false;
    }

    private void Die(string source)
    {
        if (Death != null)
        {
            Death(this, source);
        }
        if (deathSound != null)
            SoundManager.PlaySound(deathSound, 1, false, animal.animalTransform);
        foreach (Animator a in animal.animators)
        {
            a.SetBool("dead", true);
            a.SetTrigger("die");
        }
        foreach (Ability ability in animal.abilities)
        {
            ability.AddDeactivator(this);
        }


        if (animal.cc != null)
        {
            animal.cc.enabled = false;
            if (!playerAbility)
            {
                // Bots get a capsule collider with the disabled controller's height, center and
                // radius.
                CapsuleCollider cc = animal.gameObject.AddComponent<CapsuleCollider>();
                cc.height = animal.cc.height;
                cc.center = animal.cc.center;
                cc.radius = animal.cc.radius;
            }
        }
        Rigidbody body = animal.GetComponent<Rigidbody>();
        if (body)
        {
            body.isKinematic = true;
        }
        if (triggerColliderOnDeath)
        {
            // Unity's Destroy is deferred to the end of the frame, so body is still non-null below
            // and its constraints are still set.
            if (!playerAbility)
                Destroy(body);
            if (body != null)
            {
                body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
            }
        }
        else
        {
            // Every axis is frozen except Y position.
            if (body != null)
                body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationZ;
        }
        if (playerAbility) {
            GameManager.Instance.Lose();
        }
        else {
            DestroyManager.Destroy(animal.gameObject, 120, true);
            Breakeable breakeable = animal.GetComponent<Breakeable>();
            if (breakeable != null)
            {
                breakeable.Break(Vector3.zero, Mathf.Infinity);
            }
        }
    }
}
