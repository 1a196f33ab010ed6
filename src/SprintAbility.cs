/*
 * A passive sprint switched by Enable and Disable. Enabling removes the ability's own deactivator,
 * presses the forward control and gives each move ability the level's speed multiplier; disabling
 * reverses this with a multiplier of 1. While active, each refresh drains endurance by
 * enduranceDecrease per second, and the sprint turns off at zero. For the player, the button is
 * also disabled at an endurance of 5 or less.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Prefix("Спринт", "Sprint", PrefixAttribute.PrefixType.Show)]
[TargetRefresh(refreshType = RefreshMask.Update)]
[RequiredAbility(typeof(Endurance))]
public class SprintAbility : PassiveAbility
{
    public Button button;
	public ControlsButton forwardButton;
    [Header("Sprint")]
    public float enduranceDecrease = 5;
    public float[] perLevelSpeedMultipliers;

    PointerEventData eventData;

    List<BaseMoveAbility> moveAbilities;
    Endurance endurance;

    float startTime;

    public override void AbilityStart()
    {
        moveAbilities = GetAbilities<BaseMoveAbility>();
        endurance = GetAbility<Endurance>();
        base.AbilityStart();
        // Starts switched off; in this class, only Enable lifts this self-deactivator.
        AddDeactivator(this);
    }

    void Update()
    {
        if (playerAbility)
        {
            if (endurance.Value <= 5)
            {
                button.interactable = false;
                Disable();
            }
            else
            {
                button.interactable = true;
            }
        }
    }

    public void Enable()
    {
		if (!active && endurance.Value > 0)
        {
            RemoveDeactivator(this);
			if (forwardButton)
				forwardButton.OnPointerEnter(eventData);
            foreach (var moveAbility in moveAbilities)
            {
                // The multiplier is keyed by this ability, so Disable replaces it with 1 rather
                // than adding another.
                moveAbility.AddMultiplier(this, perLevelSpeedMultipliers[level]);
            }
        }
    }

    public void Disable()
    {
        if (active)
        {
            AddDeactivator(this);
			if (forwardButton)
				forwardButton.OnPointerExit(eventData);
            foreach (var moveAbility in moveAbilities)
            {
                moveAbility.AddMultiplier(this, 1f);
            }
        }
    }

    protected override void UpdateState()
    {
        base.UpdateState();
        if (button != null)
        {
            // The button hides only when something other than this ability deactivates it, so a
            // sprint turned off by Disable keeps its button visible.
            button.gameObject.SetActive(!deactivators.Exists(o => o != this));
        }
    }

    public override void Act()
    {
        base.Act();
        if (active)
        {
            endurance.Value -= enduranceDecrease * refreshTime;
        }

        if (endurance.Value <= 0f)
        {
            Disable();
        }
    }
}
