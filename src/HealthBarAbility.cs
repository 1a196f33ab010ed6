/*
 * In AngryAnimal mode, spawns a health bar canvas under the animal and on every update turns it to
 * match the main camera while easing its fill toward current health over maximum. In other modes
 * the ability deactivates itself at start.
 */
using UnityEngine;
using UnityEngine.UI;
using BralaRel;
[RequiredAbility(typeof(Health))]
[Prefix("Бар здоровья", "Health bar. Вообще, только для AngryAnimal.")]
[TargetRefresh(refreshType = RefreshMask.Update)]
public class HealthBarAbility : PassiveAbility
{
    private Canvas healthBarCanvas;
    private Image barFill;
    private Health health;
    public override void AbilityStart()
    {
        if (GameManager.Instance.IsAngryAnimal)
        {
            health = GetAbility<Health>();
            healthBarCanvas = Instantiate(GamePrefabs.Prefabs.canvasHealthBar, transform.position, transform.rotation, transform);
            healthBarCanvas.worldCamera = Camera.main;
            // The fill Image is looked up under the canvas's first child's first child, so the
            // prefab has to keep that hierarchy.
            barFill = healthBarCanvas.transform.GetChild(0).GetChild(0).GetComponentInChildren<Image>();
        }
        else
        {
            AddDeactivator(this);
        }
        
        base.AbilityStart();
    }

    public override void Act()
    {
        healthBarCanvas.transform.LookAt(transform.position + (healthBarCanvas.worldCamera.transform.rotation * Vector3.forward),
            healthBarCanvas.worldCamera.transform.rotation * Vector3.up);

        // The Lerp factor is refreshTime × 4, clamped at 1: at refreshTime 0.1, with health 50 of
        // 100 and fill 1, the fill becomes 0.8.
        barFill.fillAmount = Mathf.Lerp(barFill.fillAmount, health.Value / health.maxValue, refreshTime * 4);
    }
}
