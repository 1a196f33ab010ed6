/*
 * Steps SmoothFollow through the target array and wraps back to 0. Index 0 turns wall clip and
 * damping on, index 1 turns them off, and any higher index keeps the previous settings.
 */
using UnityEngine;

public class CamChanger : MonoBehaviour
{
	public Transform[] targets;
	public SmoothFollow smoothFollow;

	public int index;

	protected void Start()
	{
		SetCam();
	}

	public void ChangeCam()
	{
		index++;
		SetCam();
	}

	private void SetCam()
	{
		// For example, with 3 targets ChangeCam moves index 2 to 3, which wraps back to 0.
		if (index >= targets.Length)
			index = 0;

		smoothFollow.target = targets[index];

		switch (index)
		{
			case 0:
				smoothFollow.useWallClip = true;
				smoothFollow.useDamping = true;
				break;
			case 1:
				smoothFollow.useWallClip = false;
				smoothFollow.useDamping = false;
				break;
		}
	}

	protected void Update()
	{
	}
}
