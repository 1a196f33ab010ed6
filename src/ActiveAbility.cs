/*
 * ActiveAbility keeps an ability on only while it has at least one activator and no deactivators.
 * It also mirrors that state on the player's UI button and its cooldown child. Callers register
 * the objects that want the ability on through AddActivator and RemoveActivator. Each change
 * re-runs UpdateState, whose CheckState and ChangeState overrides here decide and apply the state.
 * Update drops activators that Unity has destroyed, so a destroyed source stops holding the
 * ability on.
 */
using System.Collections.Generic;
using System.Linq;
using GameCore;
using UnityEngine;
using UnityEngine.UI;

public abstract class ActiveAbility : Ability
{
	[ColorBackground(ColorBackground.ColorType.DebugOnly)]
	[SerializeField]
	[Header("Active")]
	protected List<Object> activators;

	[ColorBackground(ColorBackground.ColorType.GUI)]
	[Tooltip("Кнопка на канвасе. Только для игрока.")]
	public Button button;

	[ColorBackground(ColorBackground.ColorType.GUI)]
	public Sprite buttonSprite;

	[ColorBackground(ColorBackground.ColorType.GUI)]
	protected btnCd buttonCoolDown;

	public AudioClip[] actionSounds;

	[ColorBackground(ColorBackground.ColorType.GUI)]
	public bool disableButtonOnDeactivate = true;

	[ColorBackground(ColorBackground.ColorType.GUI)]
	public bool changeInteractableValue = true;

	public override void AbilityAwake()
	{
		base.AbilityAwake();
		// The list is rebuilt here rather than kept from serialization, so each instance starts
		// with no activators.
		activators = new List<Object>();
	}

	public override void AbilityStart()
	{
		base.AbilityStart();
		if (playerAbility && button != null)
		{
			// The lookup includes inactive children because the cooldown object is hidden and
			// shown by ChangeState.
			buttonCoolDown = button.GetComponentInChildren<btnCd>(includeInactive: true);
		}
	}

	protected virtual void Update()
	{
		for (int i = 0; i < activators.Count; i++)
		{
			// A destroyed UnityEngine.Object compares equal to null, so this catches activators
			// destroyed since the last frame. Stepping i back keeps the element that slid into
			// slot i from being skipped.
			if (activators[i] == null)
			{
				activators.RemoveAt(i);
				UpdateState();
				i--;
			}
		}
	}

	public override void Act()
	{
		base.Act();
		if (actionSounds.Length != 0)
		{
			SoundManager.PlaySound(actionSounds.RandomItem(), 1f, false, animal.animalTransform);
		}
	}

	protected override void OnActivate()
	{
		base.OnActivate();
		// Only the current player's animal touches the button.
		if (animal == Player.Instance && button != null)
		{
			if (changeInteractableValue)
			{
				button.interactable = true;
			}
			if (disableButtonOnDeactivate)
			{
				button.gameObject.SetActive(value: true);
			}
		}
	}

	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		if (animal != Player.Instance)
		{
			return;
		}
		// A missing button is logged here; OnActivate skips it.
		if (button != null)
		{
			if (changeInteractableValue)
			{
				button.interactable = false;
			}
			if (disableButtonOnDeactivate)
			{
				button.gameObject.SetActive(value: false);
			}
		}
		else
		{
			Debug.Log("Button missing! " + base.name);
		}
	}

	protected override void CheckState()
	{
		// Any single deactivator wins: with two activators and one deactivator, active is false.
		active = deactivators.Count == 0 && activators.Count > 0;
	}

	protected override void ChangeState()
	{
		if (disableAbilityItself)
		{
			// The GameObject is switched before base.ChangeState runs.
			base.gameObject.SetActive(active);
		}
		base.ChangeState();
		if (buttonCoolDown != null && changeInteractableValue)
		{
			// The cooldown display is visible only while the ability is active.
			buttonCoolDown.gameObject.SetActive(active);
		}
	}

	public void AddActivator(Object activator)
	{
		// Duplicates are ignored, so adding the same activator twice needs only one removal.
		if (!activators.Contains(activator))
		{
			activators.Add(activator);
			UpdateState();
		}
	}

	public bool RemoveActivator(Object activator)
	{
		bool result = false;
		// Remove takes out one occurrence per call, so the loop clears every copy. UpdateState
		// runs even when nothing matched.
		while (activators.Remove(activator))
		{
			result = true;
		}
		UpdateState();
		return result;
	}

	public virtual void ClearActivators()
	{
		activators.Clear();
		UpdateState();
	}
}
