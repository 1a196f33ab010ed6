/*
 * Runs a jump the animal flies through: the ability holds itself off until Act launches it along
 * angle at a set speed. Each fixed-rate Act after that adds gravity to the jump vector and moves
 * the animal by CharacterController or Rigidbody, paying endurance on every tick. The jump ends
 * when the ability adds its own deactivator again, which happens on a hit, after maxJumpTime, or
 * when endurance runs short. While active, every move ability is held off, the animators run the
 * fly state and the ability receives the animal's collision callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

[TargetRefresh(refreshType = RefreshMask.FixedUpdate)]
[Prefix("Затяжной прыжок", "Long Jump")]
[UsesAnimation("jump", "", UsesAnimationAttribute.MoveType.All)]
public class LongJumpAbility : PassiveAbility
{
    public float maxJumpTime = 3f;
    public float collisionStayCoolDown = 1.5f;
    public Button jumpButton;
    private Vector3 jumpVector;
    public MoveAbility moveAbility;
    public System.Collections.Generic.List<MoveAbility> moveAbilities;
    private Endurance endurance;
    private FlightSpeedAbility speed;
    private FatigueAbility fatique;
    private FlightVectorAbility vector;
    public float angle = 45f;
    public float jumpKoef = 0.1f;
    private Vector3 direction;
    public float enduranceCost = 20f;
    private float jumpedTime;
    private btnCd buttonCd;

    public override void AbilityAwake()
    {
        if (jumpButton)
        {
            buttonCd = jumpButton.GetComponentInChildren<btnCd>(true);
        }
        disableAbilityItself = false;
        base.AbilityAwake();
    }

    public override void AbilityStart()
    {
        base.AbilityStart();
        // Starts held off by itself; RemoveDeactivator(this) in Act is what starts a jump.
        AddDeactivator(this);
        moveAbilities = GetAbilities<MoveAbility>();
        // Picks the first move ability that is already active; when there is no
        // FlightSpeedAbility, the jump speed still comes from moveAbilities[0].
        foreach (var ability in moveAbilities)
        {
            if (ability.active)
            {
                moveAbility = ability;
                break;
            }
        }
        endurance = GetAbility<Endurance>();
        speed = GetAbility<FlightSpeedAbility>();
        fatique = GetAbility<FatigueAbility>();
        vector = GetAbility<FlightVectorAbility>();
    }

    private void FixedUpdate()
    {
        if (playerAbility && jumpButton)
        {
            // For the player only: the button is usable while endurance covers enduranceCost (always
            // without Endurance).
            var canJump = endurance == null || endurance.Value >= enduranceCost;
            jumpButton.interactable = canJump;
            if (buttonCd)
            {
                buttonCd.enabled = canJump;
            }
        }
    }

    protected override void OnActivate()
    {
        // The start time feeds both the maxJumpTime limit and the collisionStayCoolDown check.
        jumpedTime = Time.time;
        base.OnActivate();
        foreach (var ability in moveAbilities)
        {
            ability.AddDeactivator(this);
        }
        foreach (var anim in animal.animators)
        {
            anim.SetBool("fly", true);
            anim.SetTrigger("jump");
        }
        if (!animal.collisionCheckers.Contains(this))
        {
            animal.collisionCheckers.Add(this);
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        foreach (var ability in moveAbilities)
        {
            ability.RemoveDeactivator(this);
        }
        // If something else also holds the ability off, its own deactivator goes back as well, so
        // removing that other one does not restart the jump without a new launch.
        if (deactivators.Exists(o => o != this))
        {
            AddDeactivator(this);
        }
        animal.collisionCheckers.Remove(this);
        foreach (var anim in animal.animators)
        {
            anim.SetBool("fly", false);
            anim.transform.localRotation = Quaternion.identity;
        }
    }

    protected override void UpdateState()
    {
        base.UpdateState();
    }

    public override void Act()
    {
        // While inactive, a launch needs endurance of at least currentFatigue × refreshTime, or
        // enduranceCost without a FatigueAbility. The amount taken is currentFatigue ×
        // refreshTime, or 10 × refreshTime.
        if (active)
        {
            JumpAct();
        }
        else if (endurance == null || endurance.Value >= (fatique ? fatique.currentFatigue * refreshTime : enduranceCost))
        {
            if (endurance)
            {
                endurance.Value -= (fatique ? fatique.currentFatigue : 10f) * refreshTime;
            }
            if (vector)
            {
                angle = vector.currentVector;
            }
            // The angle is in degrees, measured up from forward in the local YZ plane: 45 gives
            // (0, 0.707, 0.707), and a speed of 10 gives a jumpVector of (0, 7.07, 7.07), turned
            // into world space by the animal's transform.
            direction = new Vector3(0, Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad));
            jumpVector = direction * (speed ? speed.currentSpeed : moveAbilities[0].moveSpeed * jumpKoef);
            if (animal.cc != null)
            {
                // With a CharacterController, collisions and the animal's own gravity are off
                // during the flight; the landing handlers turn them back on.
                animal.cc.detectCollisions = false;
                animal.useGravity = false;
                animal.cc.Move(animal.animalTransform.TransformDirection(jumpVector) * refreshTime);
            }
            else
            {
                animal.rb.velocity = animal.animalTransform.TransformDirection(jumpVector);
            }
            RemoveDeactivator(this);
        }
    }

    public override void AnimalOnCollisionEnter(Collision col)
    {
        // Levels the animal by looking along its forward vector passed through XZ(), which drops
        // the pitch left from the flight.
        animal.animalTransform.LookAt(animal.animalTransform.forward.XZ() + animal.animalTransform.position);
        animal.useGravity = true;
        if (animal.cc != null)
        {
            animal.cc.detectCollisions = true;
        }
        AddDeactivator(this);
    }

    public override void AnimalOnControllerColliderHit(ControllerColliderHit hit)
    {
        // Hits on other CharacterControllers do not end the jump.
        if (hit.gameObject.GetComponent<CharacterController>() == null)
        {
            animal.animalTransform.LookAt(animal.animalTransform.forward.XZ() + animal.animalTransform.position);
            animal.useGravity = true;
            if (animal.cc != null)
            {
                animal.cc.detectCollisions = true;
            }
            AddDeactivator(this);
        }
    }

    public override void AnimalOnCollisionStay(Collision col)
    {
        // Contacts that last are ignored until collisionStayCoolDown seconds after the jump began,
        // so touching the ground at take-off does not end it at once.
        if(jumpedTime + collisionStayCoolDown <= Time.time)
        {
            AnimalOnCollisionEnter(col);
        }
    }

    private void JumpAct()
    {
        // When endurance falls short, the jump ends.
        if (endurance == null || endurance.Value >= (fatique ? fatique.currentFatigue * refreshTime : enduranceCost))
        {
            if (endurance != null)
            {
                endurance.Value -= (fatique ? fatique.currentFatigue : 10f) * refreshTime;
            }
            // Gravity builds up each tick: with refreshTime 0.02 and gravity (0,-9.81,0), vertical
            // speed drops by 0.196 per tick, so 7.07 reaches zero after about 36 ticks.
            jumpVector += refreshTime * Physics.gravity;
            if (animal.cc != null)
            {
                animal.cc.Move(animal.animalTransform.TransformDirection(jumpVector) * refreshTime);
            }
            else
            {
                animal.rb.velocity = animal.animalTransform.TransformDirection(jumpVector);
            }
            // The jump also ends once maxJumpTime seconds have passed since OnActivate.
            if (jumpedTime + maxJumpTime < Time.time)
            {
                AddDeactivator(this);
            }
        }
        else
        {
            AddDeactivator(this);
        }
    }
}
