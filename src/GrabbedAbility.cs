/*
 * Handles being carried: SetGrabbed switches the grabbed animation flag, gravity, the main
 * collider, a kinematic rigidbody and deactivation of the listed abilities together.
 * DegrabToTarget ends the animal instead: it plays a clip, disables its Food, physics, collider,
 * path finding and the animal itself, hides the animators after 2 real-time seconds and passes the
 * animal to DestroyManager with a delay of 2.
 */
using System.Collections;
using System.Collections.Generic;
using HeathenEngineering.Tools;
using UnityEngine;

public class GrabbedAbility : ActiveAbility
{
    public List<Ability> abilitiesToDeactivate;
    [Header("Player components:")]
    public Rigidbody animalRigidbody;
    public Collider mainCollider;
    [Header("Audio for degrabbed:")]
    public AudioClip clip;

    public override void AbilityStart()
    {
        base.AbilityStart();
        // Any values set in the inspector for these two fields are overwritten here.
        animalRigidbody = animal.rb;
        mainCollider = animal.GetComponent<Collider>();
    }

    public void SetGrabbed(bool isGrabbed)
    {
        animal.animators.ForEach(animator => animator.SetBool("grabbed", isGrabbed));

        animal.useGravity = !isGrabbed;

        if (mainCollider)
            mainCollider.enabled = !isGrabbed;

        if (animalRigidbody)
        {
            // Velocity is zeroed before switching kinematic in either direction, so the animal
            // keeps no speed when picked up or when let go.
            animalRigidbody.velocity = Vector3.zero;
            animalRigidbody.isKinematic = isGrabbed;
        }

        if (isGrabbed)
        {
            foreach (var item in abilitiesToDeactivate)
            {
                item.AddDeactivator(this);
            }
        }
        else
        {
            foreach (var item in abilitiesToDeactivate)
            {
                item.RemoveDeactivator(this);
            }
        }
    }

    public void DegrabToTarget()
    {
        if (clip)
        {
            SoundManager.PlaySound(clip, 1, false, animal.animalTransform);
        }
        var f = animal.GetComponent<Food>();
        if (f)
        {
            f.enabled = false;
        }
        if (animal.rb)
        {
            animal.rb.isKinematic = true;
        }

        var c = animal.GetComponent<Collider>();
        if (c)
        {
            c.enabled = false;
        }


        foreach (var item in abilitiesToDeactivate)
        {
            item.AddDeactivator(this);
        }
        animal.tag = "Untagged";
        animal.GetAbility<PathFindAbility>().enabled = false;
        StartCoroutine(DeactivateAnimators(2));

        active = false;
        animal.enabled = false;
        DestroyManager.Destroy(animal.gameObject, 2);
    }

    IEnumerator DeactivateAnimators(float sec)
    {
        // Uses a real-time wait, so the delay does not depend on Time.timeScale.
        yield return new WaitForSecondsRealtime(sec);
        animal.animators.ForEach(animator =>
        {
            animator.gameObject.SetActive(false);
        });
    }
}
