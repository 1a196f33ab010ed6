/*
 * Moves an animal over ground. Move turns moveDirection into velocity along the facing.
 * moveDirection comes from the joystick for the player and from path finding for bots. Backward
 * speed is reduced, and the velocity is applied through a CharacterController or a Rigidbody,
 * while the x input yaws the body. FixedUpdate pitches the facing toward the slope under the
 * animal when rotateToGround is set, and UpdateAnimator leans the model sideways. Contacts with
 * other animals are gathered by AnimalOnCollisionStay and cleared once per Move.
 */
using System.Collections.Generic;
using UnityEngine;

[Prefix("Классическое перемещение", "Move", PrefixAttribute.PrefixType.Show)]
[UsesAnimation("", "", UsesAnimationAttribute.MoveType.All, tag = "surfaceMove")]
public class MoveAbility : BaseMoveAbility
{
	[Header("Move")]
	public bool rotateToGround;

	public LayerMask layerMask;

	public bool rotateZ;

	public float zRotateAngle = 30f;

	public float zRotateOffset = 2f;

	public float maxMoveBackSpeed = 0.3f;

	public float maxUpCoefficient = 0.6f;

	internal Vector3 totalVelocity;

	internal Vector3 trimmedVelocity;

	internal List<ContactPoint> animalsContacts;

	private Vector3 vecUp = Vector3.up;

	private Vector3 vecDown = Vector3.down;

    protected virtual void FixedUpdate()
	{
		if (rotateToGround)
		{
			RaycastHit hitInfo;
			// The ray starts 0.2 units above the animal so a surface right at its feet is still
			// hit.
			Ray ray = new Ray(animal.animalTransform.position + vecUp * 0.2f, vecDown);
			if (Physics.Raycast(ray, out hitInfo, 10f, layerMask, QueryTriggerInteraction.Ignore))
			{
				// Crossing right with the ground normal gives a forward direction lying along the
				// slope; the Lerp factor deltaTime*8 eases toward it, e.g. 0.16 at 50 frames per
				// second.
				Vector3 slopeForward = Vector3.Lerp(animal.animalTransform.forward, Vector3.Cross(animal.animalTransform.right, hitInfo.normal).normalized, Time.deltaTime * 8f);
				// Capping y at maxUpCoefficient limits how steeply the nose points up, and LookAt
				// with world up keeps roll at zero.
				slopeForward.y = Mathf.Min(slopeForward.y, maxUpCoefficient);
				animal.animalTransform.LookAt(animal.animalTransform.position + slopeForward, vecUp);
				return;
			}
			ray.direction = vecDown;
			if (Physics.Raycast(ray, out hitInfo, 10f, layerMask, QueryTriggerInteraction.Ignore))
			{
				Vector3.Lerp(animal.animalTransform.up, hitInfo.normal, Time.deltaTime * 8f);
				Vector3 slopeForward = Vector3.Lerp(animal.animalTransform.forward, Vector3.Cross(animal.animalTransform.right, hitInfo.normal), Time.deltaTime * 8f);
				slopeForward.y = Mathf.Min(slopeForward.y, maxUpCoefficient);
				animal.animalTransform.LookAt(animal.animalTransform.position + slopeForward, vecUp);
			}
		}
	}

	protected override void CastPlayerJoystick()
	{
		var joystick = Player.Instance.Joystick;
		moveDirection = new Vector3(joystick.x, 0f, joystick.y);
	}

	protected override void CastBotMovement()
	{
		if (pathFindAbility.active)
		{
			moveDirection = pathFindAbility.moveDirection.XZ();
		}
		// Once a reached target exists and the bot must look at it, the body turns toward it with
		// Lerp factor refreshTime*rotateSpeed/90.
		if (((Bot)animal).mustLookOnTarget && pathFindAbility.TargetReached && pathFindAbility.target != null)
		{
            Quaternion toRotation = Quaternion.LookRotation((pathFindAbility.target.position - transform.position).XZ(), vecUp);
            animal.animalTransform.rotation = Quaternion.Lerp(animal.animalTransform.rotation, toRotation, refreshTime * rotateSpeed / 90f);
		}
	}

	protected override void UpdateAnimator()
	{
		base.UpdateAnimator();
		// Starts from the animator's current moveForward, lowered by 0.3 during a hard turn (|x|
		// above 0.3), and eases toward z*speedMultiplier; the value only feeds RotateModel.
		float forward = Mathf.Lerp(animal.animators[0].GetFloat("moveForward") - (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0f), moveDirection.z * speedMultiplier, Time.deltaTime * 12f);
		RotateModel(forward);
	}

	protected override void Move()
	{
		if (moveDirection.z < 0f)
		{
			// Example: full backward input z = -1 becomes -0.3 with the default maxMoveBackSpeed.
			moveDirection.z *= maxMoveBackSpeed;
		}
		// Only oversized input is normalised, so partial analog input keeps its lower speed; (1,
		// 0, 1) with magnitude 1.414 becomes (0.707, 0, 0.707).
		if (moveDirection.magnitude > 1f)
		{
			moveDirection.Normalize();
		}
		// Speed comes only from z; x only turns the body further down.
		totalVelocity = animal.animalTransform.forward.XZ().normalized * moveDirection.z * moveSpeed * speedMultiplier;
		// Takes this step's contacts with other animals (the list is cleared for the next step).
		trimmedVelocity = CheckContactedAnimals();
		if (animal.cc != null)
		{
			// A CharacterController takes a displacement, velocity times refreshTime; the
			// Rigidbody branch keeps the current vertical velocity so falling continues.
			animal.cc.Move(totalVelocity * refreshTime);
		}
		else
		{
			animal.rb.velocity = totalVelocity + animal.rb.velocity.Y();
		}
		// Example: x 0.5, rotateSpeed 90 and refreshTime 0.02 add 0.9 degrees of yaw.
		animal.animalTransform.eulerAngles += vecUp * moveDirection.x * rotateSpeed * refreshTime;
	}

	/// <summary>
	/// Projects the velocity onto each contact's inverted normal in turn, stopping once its squared
	/// magnitude drops below 0.1; with no contacts totalVelocity is returned unchanged.
	/// </summary>
	private Vector3 CheckContactedAnimals()
	{
		Vector3 velocity = totalVelocity;
		foreach (ContactPoint contact in animalsContacts)
		{
			if (!(velocity.sqrMagnitude >= 0.1f))
			{
				break;
			}
			velocity = Vector3.Project(velocity, -contact.normal);
		}
		animalsContacts.Clear();
		return velocity;
	}

	private void RotateModel(float forward)
	{
		if (animal.animators[0] != null && forward > 0f && rotateZ)
		{
			Transform model = animal.animators[0].transform;
			// Example: zRotateAngle 30, forward 1 and x 0.5 give a target lean of -15 degrees.
			float targetZ = -zRotateAngle * forward * moveDirection.x;
			Vector3 eulerAngles = model.eulerAngles;
			// Unity reports -15 as 345, so the target is shifted by 360 to lerp toward it without
			// swinging the long way round.
			if (eulerAngles.z > 180f)
			{
				targetZ += 360f;
			}
			model.eulerAngles = Vector3.Lerp(model.eulerAngles, model.eulerAngles.XY(targetZ), Time.deltaTime * 4f);
			var z = model.eulerAngles.z;
			if (z > 180f)
			{
				z -= 360f;
			}
			// The angle is brought into -180..180 and scaled by zRotateOffset/zRotateAngle; -15
			// with the defaults becomes a -1 shift of the model's local position.
			z *= zRotateOffset / zRotateAngle;
			model.localPosition = model.localPosition.YZ(z);
		}
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		animal.useGravity = true;
		Animator[] animators = animal.animators.ToArray();
		foreach (Animator animator in animators)
		{
			if (animator != null)
			{
				animator.SetInteger("moveType", 0);
			}
		}
		animal.animalTransform.eulerAngles = animal.animalTransform.eulerAngles.Y();
		// Registers for AnimalOnCollisionStay; OnDeactivate removes it again before anything else.
		animal.collisionCheckers.Add(this);
	}

	protected override void OnDeactivate()
	{
		animal.collisionCheckers.Remove(this);
		base.OnDeactivate();
		Animator[] animators = animal.animators.ToArray();
		foreach (Animator animator in animators)
		{
			if (animator != null)
			{
				Transform model = animator.transform;
				model.localRotation = Quaternion.identity;
				model.localPosition = Vector3.zero;
			}
		}
	}

	public override void ApplyCloudData(Animal.CloudAbilitiesData data)
	{
		// The cloud baseLevel is used directly as moveSpeed.
		moveSpeed = data.baseLevel;
	}

	public override void AbilityAwake()
	{
		animalsContacts = new List<ContactPoint>();
		type = RefreshType.FixedUpdate;
		base.AbilityAwake();
	}

	public override void AnimalOnCollisionStay(Collision col)
	{
		Animal otherAnimal = col.collider.GetComponent<Animal>();
		if (otherAnimal != null)
		{
			// Keeps only the first contact point of each collision with another animal, every stay
			// callback, until Move clears the list.
			animalsContacts.Add(col.contacts[0]);
		}
	}
}
