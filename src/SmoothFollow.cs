/*
 * Moves and turns this object toward target on every physics step. With damping on, it lerps
 * position and rotation; with damping off, it snaps to the target. Wall clip sphere-casts from
 * wallClipStartPos toward the target and, on a hit, places the aim point in front of the obstacle.
 */
using System.Collections.Generic;
using UnityEngine;


public class SmoothFollow : MonoBehaviour
{
    [SerializeField]
	public Transform target;
	
	[SerializeField]
	public float positionDamping;
	
	[SerializeField]
	public float rotationDamping;
	
	[Header("WallClip")]
	public bool useWallClip;
	
	public LayerMask wallClipMask;
	
	public Transform wallClipStartPos;
	
	public Renderer[] transparentRenderers;
	
	public AnimationCurve transparencyByDistanceCurve;
	
	public List<Material> materials;

	private Transform transform;

	public bool useDamping = true;

	public float sphereCastRadius = 0.3f;
	

	private void Awake()
    {
        transform = base.transform;
		
		if (target)
			transform.Set(target, false, false);
	}

	private void FixedUpdate()
	{
		if (!target)
		{
			UnityEngine.Debug.LogError("There is no target!");
            return;
		}

		var targetPos = target.position;
		if (useWallClip)
			targetPos = WallClipPosition();

		if (useDamping)
		{
			// In FixedUpdate, deltaTime equals the fixed step. For example, 0.02 × 5 = 0.1 covers
			// a tenth of the remaining gap each step. Lerp clamps factors above 1, which snaps to
			// the target.
			targetPos = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * positionDamping);

			transform.position = targetPos;

			// With the wall clip on, rotation is blended by how far along the start-to-target line
			// the camera sits: 0 at the start, 1 at the target.
			var wallClipRot = target.rotation;
			if (useWallClip)
			{
				var wallClipDistanceNormalized = (transform.position - wallClipStartPos.position).magnitude /
				                                 (wallClipStartPos.position - target.position).magnitude;
				// Quaternion.Lerp clamps the ratio, so a camera past the target distance takes the
				// target's rotation.
				wallClipRot = Quaternion.Lerp(wallClipStartPos.rotation, target.rotation, wallClipDistanceNormalized);
			}

			transform.rotation = Quaternion.Lerp(transform.rotation, wallClipRot, Time.deltaTime * rotationDamping);
		}
		else
		{
			transform.Set(target, false, false);
		}
	}

	private Vector3 WallClipPosition()
	{
		RaycastHit hit;
		var dir = (target.position - wallClipStartPos.position);
		
		// The ray starts one radius behind the start point, and the cast length adds that radius
		// back. This way the sphere still detects walls right at the start point and covers the
		// full span to the target.
		var ray = new Ray(wallClipStartPos.position - dir.normalized * sphereCastRadius, dir);
		
		
		if (Physics.SphereCast(ray, sphereCastRadius, out hit, dir.magnitude + sphereCastRadius, wallClipMask, QueryTriggerInteraction.Ignore))
		{
			// Backs off six radii from the hit. For example, radius 0.3 and a hit at 2.0 give 0.2
			// past the start. A hit nearer than 1.8 gives a negative distance, which puts the
			// point behind the start, on the side away from the target.
			var diff = hit.distance - sphereCastRadius * 6;
			return wallClipStartPos.position + dir.normalized * diff;
		}

		return target.position;
	}
}
