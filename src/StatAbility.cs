/*
 * Base for a bounded stat: Value is clamped to 0..maxValue, shown on the player's stat bar and
 * reported through ValueChanged. Each passive Act adds Regeneration times refreshTime. UpdateLevel
 * recomputes maxValue from level, and cloud data resets the base and per-level figures and then
 * calls it.
 */
using System;
using UnityEngine;

[TargetRefresh(refreshType = RefreshMask.All, refreshMin = 0.2f, refreshMax = 5.0f, refreshTime = 2f, preferredRefresh = PassiveAbility.RefreshType.Update)]
abstract public class StatAbility : PassiveAbility
{
    public Action<StatAbility, float> ValueChanged;
    [Header("Stat")]
    public StatBar statBar;
    public float baseStats = 100;
    public float maxValue = 100;
    public float maxValueMultiplier = 1;
    public float perLevelBonus = 0;
    public float baseRegeneration = 0;
    public float Regeneration
    {
        get
        {
            // Base 0.5, bonus 0.1 and level 5 give 1 per unit of refreshTime.
            return baseRegeneration + perLevelRegenerationBonus * level;
        }
    }

    public float perLevelRegenerationBonus = 0;

    [SerializeField]
    private float value;

    public float Value
    {
        get
        {
			return this.value;
		}
        set
        {
			// Writes while inactive are dropped without raising ValueChanged.
			if(!active)
				return;
			
            float lastValue = this.value;
            this.value = Mathf.Clamp(value, 0, maxValue);
            if (playerAbility)
            {
                statBar.fillAmount = this.value / maxValue;
            }
            // ValueChanged gets old minus new, positive for a loss: 100 to 70 passes 30. The
            // clamped amount is used, so damage below 0 is not counted.
            lastValue -= this.value;
            if (ValueChanged != null) {
                ValueChanged(this, lastValue);
            }
        }
    }
    
    public override void AbilityAwake()
    {
        // The field is set directly, skipping the setter's active check, stat bar and event.
        value = maxValue;
        base.AbilityAwake();
    }

    public override void AbilityStart()
    {
        base.AbilityStart();
        Value = maxValue;
    }

    public override void Act()
    {
        base.Act();
        // Regeneration 1 with refreshTime 2 adds 2 per Act, clamped at maxValue.
        Value += Regeneration * refreshTime;
    }
	
	protected override void OnDeactivate()
	{
		base.OnDeactivate();
		if(playerAbility && statBar != null)
		{
			statBar.FillRaw(1);
		}
	}

    public override void UpdateLevel()
    {
        base.UpdateLevel();
        // Base 100, bonus 10, level 2 and multiplier 1.5 give 180. The current Value is not
        // clamped or refilled here; UpdateToMaxValue refills it.
        maxValue = (baseStats + perLevelBonus * level) * maxValueMultiplier;
    }

    public virtual void UpdateToMaxValue() {
        Value = maxValue;
    }

    public override void ApplyCloudData(Animal.CloudAbilitiesData data) {
        baseStats = data.baseLevel;
        perLevelBonus = data.perLevelBonus;
        baseRegeneration = data.regeneration;
        perLevelRegenerationBonus = data.perLevelRegenerationBonus;
        UpdateLevel();
    }

}
