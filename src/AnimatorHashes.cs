/*
 * Computes the Animator parameter hashes once, in the static constructor, so callers pass ints
 * instead of hashing strings on each use.
 */
using UnityEngine;

public static class AnimatorHashes
{
	public static int moveForward, eating, moveType, rotate;
	public static int attack, specialAttack, howl, jump, die;

	/// <summary>
	/// Runs before any of these fields is first read, so callers never see an unset hash.
	/// </summary>
	static AnimatorHashes()
	{
		attack        = Animator.StringToHash("attack");
		specialAttack = Animator.StringToHash("specialAttack");
		howl          = Animator.StringToHash("howl");
		jump          = Animator.StringToHash("jump");
		die           = Animator.StringToHash("die");
		moveForward   = Animator.StringToHash("moveForward");
		eating        = Animator.StringToHash("eating");
		moveType      = Animator.StringToHash("moveType");
		rotate        = Animator.StringToHash("rotate");
	}
}
