/*
 * Schedules delayed destruction of Unity objects through one component that is found or created on
 * demand. Each request becomes an ObjectToDestroy entry in a shared list. A coroutine for that
 * entry waits out the delay, or drops the GameObject onto a ground point found by a sphere cast,
 * and then removes the entry. A GameObject is then untagged, loses any child Food component, and
 * sinks two units before it is destroyed. Other objects are destroyed at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyManager : MonoBehaviour
{
	[Serializable]
	public class ObjectToDestroy
	{
		[SerializeField]
		public float timer;

		public UnityEngine.Object target;

		public Coroutine coroutine;

		public bool fallOnGround;

		public Vector3 fallStartPos;

		public Vector3 fallYPos;

		/// <summary>
		/// Records a fall only for a GameObject. The sphere cast starts 0.5 above the object, has
		/// radius 0.25 and reaches 5 units down. If it misses, or hits within 0.025 of the origin,
		/// fallYPos stays zero, and DestroyCoroutine then just waits instead of falling.
		/// </summary>
		public ObjectToDestroy(UnityEngine.Object target, float delay, bool fallOnGround)
		{
			this.target = target;
			timer = delay;
			this.fallOnGround = fallOnGround;
			if (!fallOnGround)
			{
				return;
			}
			GameObject gameObject = target as GameObject;
			if (gameObject)
			{
				fallStartPos = gameObject.transform.position;
				Ray ray = new Ray(fallStartPos + Vector3.up * 0.5f, Vector3.down);
				RaycastHit hitInfo;
				if (Physics.SphereCast(ray, 0.25f, out hitInfo, 5f, GamePrefabs.Prefabs.onDeathFallLayerMask, QueryTriggerInteraction.Ignore))
				{
					if (Vector3.Distance(hitInfo.point, Vector3.zero) > 0.025f)
					{
						fallYPos = hitInfo.point;
					}
					else
					{
						fallOnGround = false;
					}
				}
				else
				{
					fallOnGround = false;
				}
			}
			else
			{
				fallOnGround = false;
			}
		}
	}

	private static DestroyManager instance;

	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	[SerializeField]
	private List<ObjectToDestroy> objects;

	/// <summary>
	/// Resolves the manager in three steps: the cached instance, then any DestroyManager in the
	/// scene, then a new GameObject carrying one.
	/// </summary>
	private static DestroyManager Instance
	{
		get
		{
			if (instance)
			{
				return instance;
			}
			instance = UnityEngine.Object.FindObjectOfType<DestroyManager>();
			if (!instance)
			{
				instance = new GameObject("DestroyManager", typeof(DestroyManager)).GetComponent<DestroyManager>();
			}
			return instance;
		}
	}

	private void Awake()
	{
		if (objects == null)
		{
			objects = new List<ObjectToDestroy>();
		}
	}

	public static void Destroy(UnityEngine.Object target, float delay = 0f, bool fallOnGround = false)
	{
		Instance.DestroyNotStatic(target, delay, fallOnGround);
	}

	public static void Cancel(UnityEngine.Object target)
	{
		Instance.CancelNotStatic(target);
	}

	public static void RefreshTimer(UnityEngine.Object target)
	{
		Instance.RefreshTimerNotStatic(target);
	}

	private void RefreshTimerNotStatic(UnityEngine.Object target)
	{
		// Restarts the full delay from zero and turns off the fall, so the object only waits.
		ObjectToDestroy objectToDestroy = objects.Find((ObjectToDestroy o) => o.target == target);
		if (objectToDestroy != null)
		{
			objectToDestroy.fallOnGround = false;
			if (objectToDestroy.coroutine != null)
			{
				StopCoroutine(objectToDestroy.coroutine);
			}
			objectToDestroy.coroutine = StartCoroutine(DestroyCoroutine(objectToDestroy));
		}
	}

	private void CancelNotStatic(UnityEngine.Object target)
	{
		ObjectToDestroy objectToDestroy = objects.Find((ObjectToDestroy o) => o.target == target);
		if (objectToDestroy != null)
		{
			StopCoroutine(objectToDestroy.coroutine);
			objects.Remove(objectToDestroy);
		}
	}

	private void DestroyNotStatic(UnityEngine.Object target, float delay, bool fallOnGround)
	{
		// A repeat request for a listed target keeps its recorded fall positions, takes the new
		// delay and flag, and restarts its coroutine.
		ObjectToDestroy objectToDestroy = objects.Find((ObjectToDestroy o) => o.target == target);
		if (objectToDestroy == null)
		{
			objectToDestroy = new ObjectToDestroy(target, delay, fallOnGround);
			objects.Add(objectToDestroy);
		}
		else
		{
			objectToDestroy.timer = delay;
			objectToDestroy.fallOnGround = fallOnGround;
		}
		if (objectToDestroy.coroutine != null)
		{
			StopCoroutine(objectToDestroy.coroutine);
		}
		objectToDestroy.coroutine = StartCoroutine(DestroyCoroutine(objectToDestroy));
	}

	private IEnumerator DestroyCoroutine(ObjectToDestroy target)
	{
		float fallDistance = Vector3.Distance(target.fallStartPos, target.fallYPos);
		if (fallDistance > 0f && target.fallYPos != Vector3.zero && target.fallOnGround && target.timer != 0f)
		{
			Transform t = (target.target as GameObject).transform;
			float elapsedTime = 0f;
			while (elapsedTime < target.timer)
			{
				elapsedTime += Time.deltaTime;
				// Progress is g·t²/d and Lerp clamps it at 1. With g = 9.81 and d = 2, t = 0.3
				// gives 0.44, and the ground is reached near t = 0.45 s. The object then stays
				// there until the timer ends.
				float fallProgress = -Physics.gravity.y * elapsedTime * elapsedTime / fallDistance;
				Vector3 position = Vector3.Lerp(target.fallStartPos, target.fallYPos, fallProgress);
				if (t)
				{
					t.position = position;
				}
				yield return 0;
			}
		}
		else
		{
			yield return new WaitForSeconds(target.timer);
		}
		// The entry is removed first, so later Find calls no longer match this target.
		objects.Remove(target);
		GameObject targetObject = target.target as GameObject;
		target.coroutine = null;
		if (targetObject)
		{
			targetObject.tag = "Untagged";
			Food food = targetObject.GetComponentInChildren<Food>();
			if (food)
			{
				// Inside this class, Destroy resolves to the static DestroyManager.Destroy, so the
				// Food component is queued as its own entry with no delay.
				Destroy(food);
			}
			StartCoroutine(GoToGround(target));
		}
		else
		{
			UnityEngine.Object.Destroy(target.target);
		}
	}

	private IEnumerator GoToGround(ObjectToDestroy target)
	{
		Transform targetTransform = (target.target as GameObject).transform;
		foreach (Collider collider in targetTransform.GetComponentsInChildren<Collider>())
		{
			// Trigger colliders let the object sink through the ground without physics pushing
			// back.
			collider.isTrigger = true;
		}
		float depth = 0f;
		while (depth > -2f)
		{
			// At 0.3 units per second, the two-unit descent takes about 6.7 seconds.
			float step = Time.deltaTime * 0.3f;
			if (targetTransform)
			{
				targetTransform.position += Vector3.down * step;
			}
			else
			{
				// If the transform is already gone, the loop ends after this frame.
				depth = -2f;
			}
			depth -= step;
			yield return 0;
		}
		UnityEngine.Object.Destroy(target.target);
	}
}
