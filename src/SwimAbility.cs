/*
 * Moves an animal underwater and passes movement back when it leaves water. Entering water through
 * the trigger removes the ability's self-deactivation and records the water object. Leaving the
 * last water adds that deactivation; when it is then the only deactivator, movement goes to a
 * fallback move type or gravity comes back on. While active, gravity is off, the listed abilities
 * are deactivated and the animator's moveType is -1. Move eases swim speed, turns and tilts the
 * body by input, and then moves the character controller or sets the rigidbody's velocity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[UsesAnimation("", "", UsesAnimationAttribute.MoveType.All, tag = "swimMove")]
[Prefix("Плаванье под водой", "Swim/Dive", PrefixAttribute.PrefixType.Show)]
public class SwimAbility : BaseMoveAbility, IItemChecker
{
    [Header("Swim")]
    public PlayerTriggerCollider trigger;
    public GameObject diveButton;
    public GameObject controls;
    /// <summary>
    /// Pruned in AbilityStart to abilities this animal actually has.
    /// </summary>
    public List<Ability> abilitiesToDeactivate;

    /// <summary>
    /// Move type resumed after leaving water, chosen in the order walk, wall move, fly, and only
    /// when a ChangeMoveTypeAbility exists.
    /// </summary>
    BaseMoveAbility move;
    int waterLayer;

    [SerializeField]
    List<GameObject> waterObjects;

    FlyAbility fly;
    ChangeMoveTypeAbility changeMoveTypeAbility;

    float currentSwimSpeed;

    public override void AbilityAwake()
    {
        base.AbilityAwake();

        waterObjects = new List<GameObject>();
        waterLayer = LayerMask.NameToLayer("Water");
    }

    public override void AbilityStart()
    {
        abilitiesToDeactivate.RemoveAll(a => !animal.abilities.Contains(a));

        base.AbilityStart();

        trigger.itemCheckers.Add(this);

        changeMoveTypeAbility = GetAbility<ChangeMoveTypeAbility>();

        fly = GetAbility<FlyAbility>();

        if (changeMoveTypeAbility != null)
        {
            move = GetAbility<MoveAbility>();

            if (move == null)
                move = GetAbility<WallMoveAbility>();

            if (move == null)
                move = GetAbility<FlyAbility>();
        }

        var pathFindAbility = GetAbility<PathFindAbility>();
        if (pathFindAbility != null)
            pathFindAbility.SetTagAvailability("water", true);
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        foreach (var a in abilitiesToDeactivate)
        {
            // Null entries are skipped both here and on deactivation.
            if (a != null)
                a.AddDeactivator(this);
        }
        animal.useGravity = false;

        foreach (var animator in animal.animators)
            animator.SetInteger("moveType", -1);

        CheckButtons();
    }

    protected override void Move()
    {
        // The target already includes moveSpeed, and the next velocity multiplies by it again:
        // moveSpeed 2 and z 1 ease toward 2, giving a forward speed of 4.
        currentSwimSpeed = Mathf.Lerp(currentSwimSpeed, moveSpeed * moveDirection.z, Time.deltaTime * 4);

        //передвижение вперед
        var currentForwardVelocity = animal.animalTransform.forward.XZ().normalized * currentSwimSpeed * moveSpeed;
        //передвижение наверх\вниз
        var targetUpVelocity = Vector3.up * moveDirection.y * moveSpeed;
        //суммарное передвижение
        var moveVelocity = (currentForwardVelocity + targetUpVelocity) * speedMultiplier;

        animal.animalTransform.eulerAngles += Vector3.up * moveDirection.x * rotateSpeed * refreshTime;

        var angles = animal.animalTransform.eulerAngles;
        // Maps 0..360 Euler angles to -180..180, so the Lerp below takes the short way.
        if (angles.x > 180)
            angles.x -= 360;
        if (angles.z > 180)
            angles.z -= 360;

        // Pitch and roll targets scale with rotateSpeed itself: y=1 with rotateSpeed 30 eases
        // pitch toward -30.
        angles = Vector3.Lerp(angles, animal.animalTransform.eulerAngles.Y() - Vector3.right * moveDirection.y * rotateSpeed - Vector3.forward * moveDirection.x * rotateSpeed, refreshTime * 4);

        animal.animalTransform.eulerAngles = angles;

        // The rigidbody path sets velocity directly and leaves the integration to physics, while
        // the controller path moves by one step's displacement.
        if (animal.cc != null)
            animal.cc.Move(moveVelocity * refreshTime);
        else
            animal.rb.velocity = moveVelocity;
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        currentSwimSpeed = 0;

        foreach (var a in abilitiesToDeactivate)
        {
            if (a != null)
                a.RemoveDeactivator(this);
        }

        CheckButtons();
    }

    /// <summary>
    /// Player only: swimming hides the dive button and shows the controls; otherwise the controls
    /// hide and the dive button shows while any water is touched.
    /// </summary>
    private void CheckButtons()
    {
        if (playerAbility)
        {
            if (active)
            {
                if (diveButton)
                    diveButton.SetActive(false);

                if (controls)
                    controls.SetActive(true);
            }
            else
            {
                if (controls)
                    controls.SetActive(false);

                if (diveButton)
                    diveButton.SetActive(waterObjects.Count > 0);
            }
        }
    }

    public void CheckItem(GameObject item)
    {
        if (item.layer == waterLayer)
        {
            // Touching water lifts the deactivation added when the animal last left water.
            RemoveDeactivator(this);
            waterObjects.Add(item);
            CheckButtons();
        }
    }

    public void UncheckItem(GameObject item)
    {
        if (item.layer == waterLayer)
        {
            waterObjects.Remove(item);
            if (waterObjects.Count == 0)
            {
                AddDeactivator(this);
                // Hands over only when no other deactivator is present; if other blockers exist,
                // swimming just stays off.
                if (deactivators.Count == 1)
                {
                    if (changeMoveTypeAbility != null)
                        changeMoveTypeAbility.ChangeMoveType(move);
                    else
                        animal.useGravity = true;
                }
            }
            CheckButtons();
        }
    }

    protected override void CastPlayerJoystick()
    {
        var joystick = Player.Instance.Joystick;
        moveDirection = new Vector3(joystick.x, joystick.y, joystick.z);
    }


    protected override void CastBotMovement()
    {
        if (pathFindAbility.active)
            moveDirection = pathFindAbility.moveDirection;

        if ((animal as Bot).mustLookOnTarget && pathFindAbility.TargetReached)
        {
            // Unlike flight, the look rotation is not flattened, so the swimmer can pitch toward a
            // target above or below it.
            var rotation = Quaternion.LookRotation(pathFindAbility.target.position - transform.position, Vector3.up);
            animal.animalTransform.rotation = Quaternion.Lerp(animal.animalTransform.rotation, rotation, refreshTime * rotateSpeed / 90);
        }
    }
}
