/*
 * Swings a door by angle degrees when colliders enter its trigger, and back when the tracked
 * colliders have left. SetState records the wanted state and starts a swing only if none is
 * running. A finished swing compares that state with its own direction and starts the opposite
 * swing if they differ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class Door : MonoBehaviour
{
	private bool opened = false;
	
	/// <summary>
	/// True while a swing runs. SetState calls made during a swing only update opened.
	/// </summary>
	private bool moved;

	private Coroutine doorCoroutine;
	
	public Transform doorTransform;
	
	public Vector3 rotateDoorVector = new Vector3(0,1,0);
	public float speed = 2;
	public float angle = 90;

	private YieldInstruction yi = new WaitForFixedUpdate();

	public void Awake()
	{
		if (!doorTransform && this.transform.childCount > 0)
		{
			doorTransform = transform.GetChild(0).transform;
		}
	}

	public void SetState(bool open)
	{
		opened = open;
		
		if (!moved)
		{
			if (doorCoroutine != null)
				StopCoroutine(doorCoroutine);

			doorCoroutine = StartCoroutine(MoveDoor(open));
		}
	}

	private IEnumerator MoveDoor(bool isOpened)
	{
		moved = true;

		float curAngle = angle;
		float addAngle;
		while (true)
		{
			if (curAngle <= 0)
			{
				moved = false;
				// A state recorded during the swing starts the swing back.
				if (opened != isOpened)
					SetState(opened);
				yield break;
			}

			yield return yi;

			// The door turns speed degrees per second of physics time. With angle 90, speed 2 and
			// a fixed step of 0.02, each step adds 0.04 degrees, and the full swing takes 2250
			// steps (45 seconds).
			addAngle = Time.fixedDeltaTime * speed; 
			curAngle -= addAngle;
			
			// The sign flips the axis when closing, so the closing swing reverses the opening one.
			doorTransform.Rotate(rotateDoorVector * addAngle * (!isOpened ? -1 : 1));
		}
	}

	List<Collider> collsList = new List<Collider>();

	private void OnTriggerEnter(Collider coll)
	{
		// Colliders entering or leaving mid-swing are tracked; the swing back starts when the swing ends.
		if (!opened && !collsList.Contains(coll))
		{
			collsList.Add(coll);
			SetState(true);
		}
	}

	private void OnTriggerExit(Collider coll)
	{
		if (opened && collsList.Contains(coll))
		{
			collsList.Remove(coll);
			if (collsList.Count == 0)
			{
				SetState(false);
			}
		}
	}
}
