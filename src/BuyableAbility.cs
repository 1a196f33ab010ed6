/*
 * Inspector entry for a one-time purchasable ability: OnValidate records the assigned ability's
 * full type name, and Awake rebinds ability to the first player ability of exactly that type.
 */
using UnityEngine;
using UnityEngine.UI;
using GameCore;

public class BuyableAbility : MonoBehaviour {
    public string abilityTypeName;
    public Ability ability;
    public GameObject buyButton;
    public Text priceText;
    public int price;
    /// <summary>
    /// Set by AbilitiesShop from PlayerPrefs for the selected skin.
    /// </summary>
    public bool bought;

    void OnValidate()
    {
        if (ability != null) abilityTypeName = ability.GetType().FullName;
    }

    public void Awake()
    {
        foreach (var _ability in Player.Instance.abilities)
        {
            string typeName = _ability.GetType().FullName;
            if (string.Equals(typeName, abilityTypeName))
            {
                ability = _ability;
                // With no match, ability keeps its previous value.
                break;
            }
        }
    }
}
