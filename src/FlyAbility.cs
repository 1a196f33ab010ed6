/*
 * Runs flight movement for an animal and defines two passive abilities whose per-level values set
 * its forward speed and turn rate. Activation turns gravity off and registers the ability with a
 * trigger collider, so ground and water contacts reach CheckItem and UncheckItem; it also places
 * each listed ability under its own deactivation. Each Move step eases forward speed toward the
 * input and adds vertical input. Unless the animal may enter water, it keeps the body above any
 * water surface that a downward raycast finds, then banks the body by input and moves it through
 * the character controller or the rigidbody. The collected ground contacts decide whether the land
 * or fly button shows, and UpdateLevel copies the passive values into rotateSpeed and moveSpeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

[Prefix("Полет", null, PrefixAttribute.PrefixType.Show)]
[UsesAnimation("", "", UsesAnimationAttribute.MoveType.All, tag = "flyMove")]
public class FlyAbility : BaseMoveAbility, IItemChecker
{
    /// <summary>
    /// Raised at the end of UpdateLevel, after rotateSpeed and moveSpeed have taken the passive
    /// abilities' values.
    /// </summary>
    public Action flyUpdateLevelEvent;


    [Header("Возможность залетать в воду с переключением на плавание/передвижение")]
    public bool fallOnWater;
    [Range(0, 1)]
    [Header("Минимальное передвижение вперед (0 если может зависать в воздухе)")]
    public float minFlySpeed;

    [Header("Fly")]
    public float rotateAngles = 30;
    /// <summary>
    /// Least height that CheckWaterCollision keeps between the animal and a water surface it hits.
    /// </summary>
    public float waterGap = 0.5f;
    public PlayerTriggerCollider trigger;
    public GameObject flyButton;
    public GameObject landButton;
    public GameObject controls;
    /// <summary>
    /// Pruned in AbilityStart to abilities this animal actually has, so the add and remove of
    /// deactivators only touch its own abilities.
    /// </summary>
    public List<Ability> abilitiesToDeactivate;

    FlightSpeedAbility passiveFlySpeedAbility;
    FlightVectorAbility passiveManeuverAbility;

    int groundLayer;

    [SerializeField]
    List<GameObject> grounds;

    /// <summary>
    /// Eased toward forward input in Move and reset to 0 on deactivation, so each new flight
    /// accelerates from rest.
    /// </summary>
    float currentFlySpeed;
    /// <summary>
    /// Move type handed over on entering water, chosen in the order swim, walk, wall move; when it
    /// is null, the water check in Move is skipped.
    /// </summary>
    BaseMoveAbility onEnterWaterMove;
    ChangeMoveTypeAbility changeMoveType;
    int waterLayer;

    public override void AbilityAwake()
    {
        base.AbilityAwake();
        grounds = new List<GameObject>();

        passiveFlySpeedAbility = GetAbility<FlightSpeedAbility>();
        passiveManeuverAbility = GetAbility<FlightVectorAbility>();

        if (passiveFlySpeedAbility)
            SubscribeForLevelUpdate(passiveFlySpeedAbility);

        if (passiveManeuverAbility)
            SubscribeForLevelUpdate(passiveManeuverAbility);
    }

    public override void AbilityStart()
    {
        abilitiesToDeactivate.RemoveAll(a => !animal.abilities.Contains(a));

        changeMoveType = GetAbility<ChangeMoveTypeAbility>();

        base.AbilityStart();

        GetOnEnterWaterMove();

        groundLayer = LayerMask.NameToLayer("Ground");
        waterLayer = LayerMask.NameToLayer("Water");

        var pathFindAbility = GetAbility<PathFindAbility>();
        // Lets path finding route bots across water-tagged areas, which flight can cross.
        if (pathFindAbility != null)
            pathFindAbility.SetTagAvailability("water", true);
    }

    void GetOnEnterWaterMove()
    {
        onEnterWaterMove = GetAbility<SwimAbility>();
        if (onEnterWaterMove == null)
            onEnterWaterMove = GetAbility<MoveAbility>();
        if (onEnterWaterMove == null)
            onEnterWaterMove = GetAbility<WallMoveAbility>();
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        if (trigger != null)
            trigger.itemCheckers.Add(this);

        animal.useGravity = false;

        foreach (var a in abilitiesToDeactivate)
            a.AddDeactivator(this);

        // Value 1 selects the flying animation set; the swim ability uses -1.
        animal.animators.ForEach((animator) => animator.SetInteger("moveType", 1));

        // Passing a zero vector returns just the lift needed to place the animal waterGap above
        // any water below, so activating at or under the surface moves it up.
        animal.animalTransform.position += CheckWaterCollision(Vector3.zero);

        CheckLandButtons();
    }

    protected override void Move()
    {
        if (minFlySpeed != 0)
            moveDirection.z = Mathf.Clamp(moveDirection.z, minFlySpeed, float.PositiveInfinity);

        // Smoothing factor refreshTime*4: with refreshTime 0.05 the speed closes 20% of the gap
        // per step, going 0, 0.2, 0.36 toward an input of 1.
        currentFlySpeed = Mathf.Lerp(currentFlySpeed, moveDirection.z, refreshTime * 4);

        var direction = animal.animalTransform.forward.XZ();

        // Uses only the horizontal facing, so pitching the body never tilts the forward velocity.
        var currentForwardVelocity = direction.normalized * currentFlySpeed * moveSpeed;
        var targetUpVelocity = Vector3.up * moveDirection.y * moveSpeed;

        if (onEnterWaterMove != null && !fallOnWater)
            targetUpVelocity = CheckWaterCollision(targetUpVelocity);

        var moveVelocity = (currentForwardVelocity + targetUpVelocity) * speedMultiplier;

        // Yaw changes by input x times rotateSpeed degrees per second.
        animal.animalTransform.eulerAngles += Vector3.up * moveDirection.x * rotateSpeed * refreshTime;

        // Euler angles come back in 0..360; mapping 350 to -10 keeps the Lerp below from sweeping
        // the long way round toward a small negative target.
        var angles = animal.animalTransform.eulerAngles;
        if (angles.x > 180)
            angles.x -= 360;
        if (angles.z > 180)
            angles.z -= 360;

        // The target keeps the current yaw, pitches by -y*rotateAngles and rolls by
        // -x*rotateAngles; with y=1 and rotateAngles 30 the pitch eases toward -30.
        angles = Vector3.Lerp(angles, animal.animalTransform.eulerAngles.Y() - Vector3.right * moveDirection.y * rotateAngles - Vector3.forward * moveDirection.x * rotateAngles, refreshTime * 4);

        animal.animalTransform.eulerAngles = angles;

        if (animal.cc != null)
            animal.cc.Move(moveVelocity * refreshTime);
        else
            animal.rb.MovePosition(animal.animalTransform.position + moveVelocity * refreshTime);
    }

    /// <summary>
    /// Raycasts down from 2 units above the animal, over one step of travel plus 4 units, against
    /// every layer bit except bit 2 and including triggers, and raises up.y to at least the height
    /// needed to stay waterGap above each water hit.
    /// </summary>
    Vector3 CheckWaterCollision(Vector3 up)
    {
        var ray = new Ray(animal.animalTransform.position + Vector3.up * 2, Vector3.down);
        var raycastHits = Physics.RaycastAll(ray, (moveSpeed * speedMultiplier + 1) * refreshTime + 4, -5, QueryTriggerInteraction.Collide);

        var waterRaycatsHits = raycastHits.Where(o => o.collider.gameObject.layer == waterLayer);

        foreach (var waterCollider in waterRaycatsHits)
        {
            // Surface at 10, animal at 10.2, waterGap 0.5 gives a floor of 0.3, so a downward
            // value of -1 becomes 0.3.
            up.y = Mathf.Clamp(up.y, waterCollider.point.y - animal.animalTransform.position.y + waterGap,
                float.PositiveInfinity);
        }

        return up;
    }

    protected override void UpdateAnimator()
    {
        foreach (var animator in animal.animators)
        {
            // While turning hard (|x| > 0.3), the stored moveForward carries an extra 0.3; it is
            // taken off before easing toward z*speedMultiplier and added back after.
            var forward = Mathf.Lerp(animator.GetFloat("moveForward") - (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0), moveDirection.z * speedMultiplier, Time.deltaTime * 12);
            animator.SetFloat("moveForward", forward + (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0));

            animator.SetFloat("rotate", moveDirection.x);
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        if (trigger != null)
            trigger.itemCheckers.Remove(this);

        currentFlySpeed = 0;

        foreach (var a in abilitiesToDeactivate)
            a.RemoveDeactivator(this);

        CheckLandButtons();
    }

    protected override void UpdateState()
    {
        base.UpdateState();

        CheckLandButtons();
    }

    /// <summary>
    /// Player only. While flying, the fly button is hidden and the land button shows only with a
    /// ground contact. When not flying, both buttons hide if any deactivator matches the predicate:
    /// any deactivator at all when changeMoveType is null, otherwise any deactivator other than
    /// changeMoveType. If changeMoveType is the only deactivator, the fly button shows.
    /// </summary>
    void CheckLandButtons()
    {
        if (playerAbility)
        {
            if (controls)
                controls.SetActive(active);

            if (active)
            {
                if (grounds.Count > 0)
                {
                    if (landButton)
                        landButton.SetActive(true);

                    if (flyButton)
                        flyButton.SetActive(false);
                }
                else
                {
                    if (landButton)
                        landButton.SetActive(false);

                    if (flyButton)
                        flyButton.SetActive(false);
                }
            }
            else if (deactivators.Find(o => o == this || changeMoveType == null || o != changeMoveType) != null)
            {
                if (flyButton)
                    flyButton.SetActive(false);

                if (landButton)
                    landButton.SetActive(false);
            }
            else
            {
                if (flyButton)
                    flyButton.SetActive(true);

                if (landButton)
                    landButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Water with fallOnWater set switches at once to onEnterWaterMove through changeMoveType.
    /// </summary>
    public void CheckItem(GameObject item)
    {
        if (item.layer == groundLayer)
        {
            grounds.Add(item);
            CheckLandButtons();
        }
        else if (item.layer == waterLayer && fallOnWater)
        {
            changeMoveType.ChangeMoveType(onEnterWaterMove);
        }
    }

    public void UncheckItem(GameObject item)
    {
        if (item.layer == groundLayer)
        {
            grounds.Remove(item);
            CheckLandButtons();
        }
    }

    protected override void CastPlayerJoystick()
    {
        var joystick = Player.Instance.Joystick;
        moveDirection = new Vector3(joystick.x, joystick.y, joystick.z);
    }

    protected override void CastBotMovement()
    {
        // Path direction is copied only while path finding is active; otherwise the previous
        // moveDirection stays.
        if (pathFindAbility.active)
            moveDirection = pathFindAbility.moveDirection;

        if ((animal as Bot).mustLookOnTarget && pathFindAbility.TargetReached)
        {
            // Turns toward the target in the horizontal plane only; with rotateSpeed 90 the Lerp
            // factor equals refreshTime.
            var rotation = Quaternion.LookRotation((pathFindAbility.target.position - transform.position).XZ(), Vector3.up);
            animal.animalTransform.rotation = Quaternion.Lerp(animal.animalTransform.rotation, rotation, refreshTime * rotateSpeed / 90);
        }
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();

        if (passiveManeuverAbility != null)
            rotateSpeed = passiveManeuverAbility.currentVector;

        if (passiveFlySpeedAbility != null)
            moveSpeed = passiveFlySpeedAbility.currentSpeed;

        if (flyUpdateLevelEvent != null)
            flyUpdateLevelEvent();
    }
}

[Prefix("Скорость полета", null, PrefixAttribute.PrefixType.Show)]
public class FlightSpeedAbility : Ability
{
    /// <summary>
    /// Indexed by level in UpdateLevel, so the array needs an entry for every level the ability
    /// reaches.
    /// </summary>
    public float[] perLevelStats;
    public float currentSpeed = 0.2f;

    public override void UpdateLevel()
    {
        currentSpeed = perLevelStats[level];

        base.UpdateLevel();
    }
}

[Prefix("Маневренность полета", null, PrefixAttribute.PrefixType.Show)]
public class FlightVectorAbility : Ability
{
    public float[] perLevelStats;
    public float currentVector = 45;

    public override void UpdateLevel()
    {
        currentVector = perLevelStats[level];

        base.UpdateLevel();
    }
}
