/*
 * Base for movement abilities: each Act takes direction from the joystick for the player or from
 * bot logic otherwise, moves through the subclass's Move, then blends the animators' moveForward
 * and rotate values. Speed factors from several sources are kept per source and multiplied into
 * speedMultiplier. Update separately measures speed from position change to start, pause or resume
 * a looping move sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[TargetRefresh(refreshType = RefreshMask.FixedUpdate)]
abstract public class BaseMoveAbility : PassiveAbility
{
    public float moveSpeed = 1;
    public float rotateSpeed = 90;
    public AudioClip moveSound;
    Audio moveSoundAudio;

    [Header("Base Move")]
    public Vector3 moveDirection;
    public float speedMultiplier { get; private set; }
    float velocity;
    Vector3 lastPosition;
    protected PathFindAbility pathFindAbility;
    protected Dictionary<UnityEngine.Object, float> multipliersDictionary;
    /// <summary>
    /// This field hides the inherited transform and is copied from it in AbilityAwake.
    /// </summary>
    Transform transform;

    public override void AbilityAwake()
    {
        transform = base.transform;
        base.AbilityAwake();
        multipliersDictionary = new Dictionary<UnityEngine.Object, float>();
        speedMultiplier = 1;
        if(!playerAbility)
        {
            pathFindAbility = GetAbility<PathFindAbility>();
        }
    }

    /// <summary>
    /// A source already present has its factor replaced, not stacked.
    /// </summary>
    public void AddMultiplier(UnityEngine.Object source, float multiplier)
    {
        if (multipliersDictionary.ContainsKey(source))
        {
            multipliersDictionary[source] = multiplier;
        }
        else
        {
            multipliersDictionary.Add(source, multiplier);
        }
        // The product is rebuilt from all sources each time, e.g. 0.5 and 0.8 give 0.4; with no
        // sources it stays 1.
        speedMultiplier = 1;
        foreach (KeyValuePair<UnityEngine.Object, float> kvp in multipliersDictionary)
        {
            speedMultiplier *= kvp.Value;
        }
    }

    public override void Act()
    {
        base.Act();
        if (playerAbility)
            CastPlayerJoystick();
        else
            CastBotMovement();
        
        Move();

        UpdateAnimator();
    }

    abstract protected void CastPlayerJoystick();
    abstract protected void CastBotMovement();
    

    abstract protected void Move();


    protected virtual void UpdateAnimator() {
        foreach(Animator animator in animal.animators)  {
            // The 0.3 offset is taken off before lerping toward moveDirection.z and put back
            // after, so hard turning with abs(x) above 0.3 lifts moveForward by 0.3; the test uses
            // this frame's x on both sides.
            float v = Mathf.Lerp(animator.GetFloat("moveForward") - (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0), moveDirection.z, Time.deltaTime * 12);
            animator.SetFloat("moveForward",  v + (Mathf.Abs(moveDirection.x) > 0.3f ? 0.3f : 0));
            animator.SetFloat("rotate", moveDirection.x);
        }
    }

    protected virtual void Update () {
		if(moveSound) {
			// Distance is divided by refreshTime rather than frame time, so the figure is only a
			// rough speed.
			velocity = Vector3.Distance(lastPosition, animal.animalTransform.position) / refreshTime;
			// Speeds between 0.05 and 0.1 change nothing, which keeps the sound from flickering
			// around one threshold.
			if(velocity > 0.1f) {
				// A new looping sound is started when none exists or its audio source is gone.
				if(moveSoundAudio == null || moveSoundAudio.audioSource == null) {
					int soundIndex = SoundManager.PlaySound (moveSound, 1, true, animal.animalTransform);
					moveSoundAudio = SoundManager.GetSoundAudio(soundIndex);
				}
				if(moveSoundAudio.paused)
					moveSoundAudio.Resume();
			}
			else if(velocity < 0.05f && moveSoundAudio != null && moveSoundAudio.audioSource != null) {
				moveSoundAudio.Pause();
			}
		}

        lastPosition = animal.animalTransform.position;
	}
}
