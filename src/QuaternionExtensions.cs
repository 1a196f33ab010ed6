using UnityEngine;

public static class QuaternionExtensions
{
	/// <summary>
	/// Returns a rotation about the Y axis only, by a random angle from 0 to 360.
	/// </summary>
	public static Quaternion RandomYRotation()
	{
		return Quaternion.Euler(0, UnityEngine.Random.value * 360, 0);
	}
}
