/*
 * Base for abilities that pick one of totalObjects variants by the index in selected and apply it
 * through Set whenever the ability becomes active or the choice changes.
 */
using UnityEngine;

public abstract class CustomizeAbillity : Ability
{
    public int totalObjects;

    [Header("Customize")]
    public int selected = -1;

    public override void AbilityStart()
    {
   		// Non-player animals with no preset choice get a random one before the first state change
   		// applies it. The integer Random.Range excludes its upper bound, giving 0 to
   		// totalObjects-1.
   		if (selected < 0 && !playerAbility)
		{
			selected = Random.Range(0, totalObjects);
		}

        base.AbilityStart();
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        SetCustom();
    }

    public void SetCustom(int set)
    {
        selected = set;

        SetCustom();
    }

    /// <summary>
    /// Does nothing while inactive. An index that is too high wraps to 0 (selected 5 with 5
    /// variants becomes 0), and a negative one is randomised.
    /// </summary>
    public void SetCustom()
    {
        if (active)
        {
            if (selected >= totalObjects)
            {
                selected = 0;
            }
            else if (selected < 0)
            {
                selected = Random.Range(0, totalObjects);
            }

            Set();
        }
    }

    protected virtual void Set()
    {

    }
}
