/*
 * Sends named animation requests either to an Animator or, when no child has one, to the legacy
 * Animation component through the CharacterAction list set in the inspector. Awake takes the first
 * Animator or Animation found among the children and records its GameObject as target. SetBool and
 * SetTrigger forward to the Animator when it exists. Otherwise ApplyAction finds the action by
 * name, fires its events and hands it to PlayAnimation, which either cross-fades the clip at once
 * or queues it.
 */
using UnityEngine;

public class AnimationsHelper : MonoBehaviour
{
    // set in inspector
    public CharacterAction[] actions;

    // set automatically
    public Animator animator;
    public Animation animation;
    public GameObject target;
    public CharacterAction currentAction;

    void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        animation = GetComponentInChildren<Animation>();

        if (animator != null)
        {
            target = animator.gameObject;
        }
        else if (animation != null)
        {
            target = animation.gameObject;
        }
    }
    void Update()
    {
        if (animator == null)
        {
            // Legacy mode only: once the tracked clip stops playing, currentAction moves to the
            // action whose animation name matches the Animation's default clip.
            if (!animation.IsPlaying(currentAction.animationName))
            {
                foreach (CharacterAction action in actions)
                {
                    if (action.animationName == animation.clip.name)
                    {
                        currentAction = action;
                        break;
                    }
                }

            }
        }
    }

    public void SetBool(string _name, bool value)
    {
        if (animator != null)
        {
            animator.SetBool(_name, value);
        }
        else
        {
            ApplyAction(_name);
        }
    }

    public void SetTrigger(string _name)
    {
        if (animator != null)
        {
            animator.SetTrigger(_name);
        }
        else
        {
            ApplyAction(_name);
        }
    }

    private void ApplyAction(string _name)
    {
        for (var i = 0; i < actions.Length; i++)
        {
            // Only the first action with a matching name is applied, and a name with no match does
            // nothing.
            if (actions[i].name == _name)
            {
                actions[i].Act();
                if (PlayAnimation(actions[i]))
                {
                    currentAction = actions[i];
                }
                break;
            }
        }
    }

    private bool PlayAnimation(CharacterAction action)
    {
        foreach (CharacterAction.AnimationEvent e in action.events)
        {
            if (e.go == null)
            {
                e.go = animation.gameObject;
            }
        }
        // An interrupting action replaces the playing clip unless the current action is marked
        // mustEnd. Otherwise the clip is queued and currentAction stays unchanged.
        if (action.interrupt && currentAction.mustEnd == false)
        {
            animation[action.animationName].speed = action.speed;
            animation.CrossFade(action.animationName, action.blendTime);
            return true;
        }
        else
        {
            animation.CrossFadeQueued(action.animationName, action.blendTime);
            return false;
        }
    }
}
