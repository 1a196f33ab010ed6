/*
 * Inspector entry for one upgradable ability: OnValidate stores the ability's full type name,
 * Awake rebinds ability to the first matching player ability and sizes the bar to the price count,
 * and Upgrade passes index to whatever subscribed to UpgradeEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameCore;

public class UpgradableAbility : MonoBehaviour
{
    public string abilityTypeName;
    public Ability ability;
    public GameObject buyButton;
    public int[] levelsPrices;
    public Bar bar;
    public Text priceText;
    public Text nameText;
    [HideInInspector]
    public int index;
    [SerializeField]
    private Image icon;

    public Action<int> UpgradeEvent;

    /// <summary>
    /// Looks up an Image at the child path Icon/Image the first time and caches it; returns null
    /// when none exists.
    /// </summary>
    public Image Icon
    {
        get
        {
            if (icon == null)
            {
                Transform iconTransform = transform.Find("Icon/Image");
                if (iconTransform) icon = iconTransform.GetComponent<Image>();
            }
            return icon;
        }
    }

    void OnValidate()
    {
        if (ability != null)
            abilityTypeName = ability.GetType().FullName;
    }

    /// <summary>
    /// AbilitiesShop calls this again after replacing levelsPrices, so the bar total follows the
    /// new count.
    /// </summary>
    public void Awake()
    {
        foreach (var _ability in Player.Instance.abilities)
        {
            if (_ability == null) continue;
            string typeName = _ability.GetType().FullName;
            if (string.Equals(typeName, abilityTypeName))
            {
                ability = _ability;
                break;
            }
        }
        bar.total = levelsPrices.Length;
        bar.Initialize();
    }

    public void Upgrade()
    {
        if (UpgradeEvent != null) UpgradeEvent.Invoke(index);
    }
}
