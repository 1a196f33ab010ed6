/*
 * Lets an animal run over walls and ceilings with gravity switched off. Each Move call pushes the
 * animal along its forward axis and probes for a surface: first a sphere cast ahead, then one
 * below, then a fan of rays tilting backward. The animal is turned so its up follows the hit
 * normal. With no surface found, FallOff starts a coroutine that turns gravity on until a contact
 * reported through AnimalOnCollisionStay reattaches it.
 */
using System.Collections;
using UnityEngine;

[UsesAnimation("", "", tag = "surfaceMove")]
[Prefix("'Тараканье' передвижение", "Работает только с капсульным коллайдером")]
public class WallMoveAbility : BaseMoveAbility
{
    public float enduranceDecrease = 1f;
    public float fallOffButtonShowAngle = 45f;

    public LayerMask raycastMask;
    public GameObject buttonFall;

    private bool falling; // отрывается ли от стены
    private Coroutine fallCoroutine;
    private CapsuleCollider capsule;
    private Endurance endurance;
    private Vector3 totalVelocity;
    private float raycastLength;
    private Transform selfTransform;

    public override void AbilityStart()
    {
        base.AbilityStart();
        selfTransform = transform;
        endurance = GetAbility<Endurance>();

        capsule = animal.GetComponent<CapsuleCollider>();
        if (capsule != null)
        {
            // Puts this probe transform at the capsule's front end along local forward, at center
            // + (height/2 - radius). A height of 2 and radius of 0.5 place it 0.5 ahead of the
            // center.
            selfTransform.localPosition = capsule.center + (((capsule.height / 2) - capsule.radius) * Vector3.forward);
        }
        else
        {
            AddDeactivator(animal);
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        foreach (var item in animal.animators)
        {
            if (item != null)
            {
                item.SetInteger("moveType", 0);
            }
        }
        
        // Gravity stays off while the animal is attached; the pull toward the surface comes from
        // Move.
        animal.useGravity = false;
        animal.collisionCheckers.Add(this);
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        animal.collisionCheckers.Remove(this);
    }

    protected override void Move()
    {
        totalVelocity = animal.animalTransform.forward * moveDirection.z * moveSpeed * speedMultiplier;
        
        // The probe slides with input: z = 1 puts it at the front end, z = -1 at the rear, and 0
        // at the center.
        selfTransform.localPosition = capsule.center + (((capsule.height / 2) - capsule.radius) * moveDirection.z * Vector3.forward);
        if (!falling)
        {
            if (endurance != null)
            {
                endurance.Value -= enduranceDecrease * refreshTime;
            }

            // The probe reaches the capsule radius plus one step of travel, for example 0.5 + 4 ×
            // 1 × 0.05 = 0.7.
            raycastLength = capsule.radius + moveSpeed * speedMultiplier * refreshTime;
            var raycastDirection = selfTransform.forward * ((moveDirection.z >= 0) ? 1 : -1);

            var rayFront = new Ray(selfTransform.position, raycastDirection);
            if (Physics.SphereCast(rayFront, capsule.radius * 0.8f, out var hitFront, raycastLength, raycastMask, QueryTriggerInteraction.Ignore))
            {
                // A surface ahead wins. The turn rate is radius / distance, so a wall at 0.25 with
                // radius 0.5 gives a rate of 2, and nearer walls turn faster.
                LerpRotate(hitFront.normal, capsule.radius / hitFront.distance);
            }
            else
            {
                var rayDown = new Ray(selfTransform.position, transform.up * -1);
                if (Physics.SphereCast(rayDown, capsule.radius * 0.8f, out var hitInFront, raycastLength, raycastMask, QueryTriggerInteraction.Ignore))
                {
                    // With a surface only below, the rate is twice its distance.
                    LerpRotate(hitInFront.normal, hitInFront.distance * 2);
                }
                else
                {
                    // Nothing ahead or below means an edge, so SideRaycasts looks for the surface
                    // continuing around it.
                    SideRaycasts((moveDirection.z >= 0) ? 1 : -1);
                }
            }

            animal.animalTransform.Rotate(Vector3.up * moveDirection.x * rotateSpeed * refreshTime);

            // Subtracting one unit of local up presses the animal into whatever surface it stands
            // on.
            totalVelocity -= animal.animalTransform.up;

            // CharacterController.Move takes a displacement, so velocity is multiplied by
            // refreshTime; a Rigidbody gets the velocity directly.
            if (animal.cc != null)
            {
                animal.cc.Move(totalVelocity * refreshTime);
            }
            else
            {
                animal.rb.velocity = totalVelocity;
            }
        }
    }

    // пускаем лучи снизу, чтобы пробежать по водопаду надо побежать вперед, то есть повернутся направо или налево вниз
    void SideRaycasts(float direction)
    {
        // The ray starts straight down and sweeps toward straight back, opposite the move
        // direction. Each failed try shrinks the downward share by 0.2 and lengthens the ray,
        // until there is a hit or the share drops below zero.
        RaycastHit hit = new RaycastHit();
        var ray = new Ray(selfTransform.position, selfTransform.up * -1);
        var normalDirectionPercent = 1f;
        while (!Physics.Raycast(ray, out hit, raycastLength, raycastMask, QueryTriggerInteraction.Ignore))
        {
            if (normalDirectionPercent < 0)
            {
                break;
            }
            // For example, at a share of 0.4 the direction is 0.4 down plus 0.6 back, and Ray
            // normalizes it.
            ray.direction = (selfTransform.up * -normalDirectionPercent) + (selfTransform.forward * (-direction * (1 - normalDirectionPercent)));
            normalDirectionPercent -= 0.2f;
            raycastLength += moveSpeed * speedMultiplier * refreshTime;
        }

        if (hit.collider != null)
        {
            // The turn rate is the hit distance plus the angle between ray and normal in radians.
            LerpRotate(hit.normal, hit.distance + Vector3.Angle(ray.direction, hit.normal) * Mathf.Deg2Rad);
        }
        else
        {
            FallOff();
        }
    }

    void LerpRotate(Vector3 normal, float speed)
    {
        // The Lerp factor becomes deltaTime × speed × speedMultiplier × moveSpeed, which
        // Vector3.Lerp clamps to 1.
        speed *= speedMultiplier * moveSpeed;

        var tLocalUp = Vector3.Lerp(animal.animalTransform.up, normal, Time.deltaTime * speed);
        // right × normal is perpendicular to both, which gives a forward direction lying along the
        // surface.
        var tLocalLookForward = Vector3.Lerp(
            selfTransform.forward,
            Vector3.Cross(selfTransform.right, normal), Time.deltaTime * speed);
        animal.animalTransform.LookAt(animal.animalTransform.position + tLocalLookForward, tLocalUp);

        // если отклонение больше определенного количества градусов, кнопочка для отлипания появляется
        if (buttonFall != null)
        {
            // The angle is measured from world up. A vertical wall is 90°, above the default 45,
            // so the detach button shows; level ground at 0° hides it.
            var angle = Vector3.Angle(normal, Vector3.up);
            if (angle > fallOffButtonShowAngle)
            {
                buttonFall.SetActive(true);
            }
            else
            {
                buttonFall.SetActive(false);
            }
        }
    }

    public void FallOff()
    {
        if (!falling)
        {
            fallCoroutine = StartCoroutine(FallCoroutine());
        }
    }

    // проверка на столкновения
    public override void AnimalOnCollisionStay(Collision col)
    {
        // Any sustained contact ends a fall: falling is cleared, the coroutine is stopped and
        // gravity is turned off again.
        falling = false;
        if (fallCoroutine != null)
        {
            StopCoroutine(fallCoroutine);
        }
        animal.useGravity = false;
    }

    // процесс отлипания
    IEnumerator FallCoroutine()
    {
        if (buttonFall != null)
        {
            buttonFall.SetActive(false);
        }
        falling = true;
        // Translate defaults to local space, so this steps 0.1 along the animal's up, away from
        // the surface.
        animal.animalTransform.Translate(Vector3.up * 0.1f);
        animal.animalTransform.eulerAngles = animal.animalTransform.eulerAngles.Y();
        animal.useGravity = true;
        // Runs each frame until AnimalOnCollisionStay clears falling, which also stops this
        // coroutine.
        while (falling)
        {
            animal.animalTransform.eulerAngles = animal.animalTransform.eulerAngles.YZ();
            yield return null;
        }

        animal.useGravity = false;
    }

    protected override void CastPlayerJoystick()
    {
        Vector3 movementDirection = Player.Instance.Joystick;
        moveDirection = new Vector3(movementDirection.x, 0, movementDirection.y);
    }

    protected override void CastBotMovement()
    {
        // Without active pathfinding, the bot keeps its previous moveDirection.
        if (pathFindAbility.active)
        {
            moveDirection = pathFindAbility.moveDirection.XZ();
        }

        if ((animal as Bot).mustLookOnTarget && pathFindAbility.TargetReached)
        {
            // Once at the target and required to face it, the bot turns a fraction of refreshTime
            // × rotateSpeed / 90 per call, for example 0.1 at 0.1 s and a rotate speed of 90.
            var tRotation = Quaternion.LookRotation(pathFindAbility.target.position - transform.position, Vector3.up);
            animal.animalTransform.rotation = Quaternion.Lerp(animal.animalTransform.rotation,
                tRotation,
                refreshTime * rotateSpeed / 90);
        }
    }
}
