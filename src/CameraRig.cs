/*
 * Detaches the camera rig from its parent and leaves an empty "rigReplacer" object under that
 * parent, so the placeholder follows the parent's motion. Each LateUpdate copies the placeholder's
 * position. It then either copies its rotation (hardRig) or eases the pitch back toward the rig's
 * starting pitch. Scale follows the player's current age through the AgeChanged event.
 */
using UnityEngine;

public class CameraRig : MonoBehaviour
{
	public bool hardRig = false;
	private Transform rigReplacer;

	private Vector3 originRotation;

	private AgeAbility ageAbility;

	private Transform transform;


	private void Awake()
	{
		transform = base.transform;
		rigReplacer = new GameObject("rigReplacer").transform;
		rigReplacer.Set(transform, false, false);
		rigReplacer.SetParent(transform.parent);
		
		originRotation = transform.eulerAngles;
		// From here on, the rig takes its position only from the placeholder, never from the old
		// parent.
		transform.SetParent(null);
	}

	protected void Start()
	{
		ageAbility = Player.Instance.GetAbility<AgeAbility>();

		if (ageAbility != null)
		{
			ageAbility.AgeChanged += ChangeScale;

			ChangeScale(ageAbility);
		}
	}

	/// <summary>
	/// On the first enable ageAbility is still null, so Unity's own Start subscribes. On later
	/// enables, Start is called again to subscribe once more after OnDisable removed the handler.
	/// </summary>
	protected void OnEnable()
	{
		if (ageAbility != null)
		{
			Start();
		}
	}

	protected void OnDisable()
	{
		if (ageAbility != null)
		{
			ageAbility.AgeChanged -= ChangeScale;
		}
	}

	private void ChangeScale(AgeAbility ageAbility)
	{
		var age = ageAbility.currentAge;

		if (age != null)
		{
			ChangeScale(age.Scale);
		}
	}

	private void ChangeScale(float scale)
	{
		transform.localScale = scale * Vector3.one;
	}

	private void LateUpdate()
	{
		transform.position = rigReplacer.position;
		if (hardRig)
		{
			transform.rotation = rigReplacer.rotation;
		}
		else
		{
			// Moves the pitch a small part of the way each frame, 0.5 × deltaTime of the gap
			// (about 0.008 at 60 fps).
			float x = Mathf.Lerp(rigReplacer.eulerAngles.x, originRotation.x, 0.5f * Time.deltaTime);

			// дополнительная взорка, если стало расположено от земли за пределы -180/180 гр.
			if (rigReplacer.eulerAngles.x < 180 && originRotation.x > 180)
			{
				x = Mathf.Lerp(rigReplacer.eulerAngles.x + 360, originRotation.x, 0.5f * Time.deltaTime);
			}

			var rot = Quaternion.Euler(rigReplacer.eulerAngles.Y(x, 0));
			transform.rotation = rot;
		}
	}
}
