/*
 * Runs a per-skin ability upgrade panel. Initialize collects the UpgradableAbility and
 * BuyableAbility children, can replace their names and level prices from a cloud sheet named after
 * the game object, and routes each child's upgrade request to Upgrade by child index. Levels and
 * bought flags live in PlayerPrefs under keys built from the ability's runtime type and the
 * selected skin index, so each skin keeps its own progress. OnOpen and Select re-read the selected
 * skin from SkinsShop before reloading prefs. Upgrade charges through GameManager and saves, and
 * Update redraws bars and prices every frame once initialized.
 */
using UnityEngine;
using UnityEngine.UI;
using GameCore;
using BralaRel;
using Object = UnityEngine.Object;

using AnalyticsPack;

public class AbilitiesShop : ShopPanel
{
    [Header("Подгружать значения из облака (лист по имени gameObject'а")]
    [Prefix("Подгружать значения из облака", "Подгружается лист с именем gameObject", PrefixAttribute.PrefixType.Show)]
    public bool useCloudData;
    [Prefix("Учитывать бонус скина", null, PrefixAttribute.PrefixType.Show)]
    public bool baseUpgrade;

    /// <summary>
    /// Filled by Initialize from children, inactive ones included; the other methods read these
    /// arrays and assume Initialize has run.
    /// </summary>
    private BuyableAbility[] buyableAbilities;
    private UpgradableAbility[] upgradableAbilities;
    private Skin skin;
    /// <summary>
    /// Copied from SkinsShop and part of every PlayerPrefs key here, so it must be refreshed before
    /// loading or saving.
    /// </summary>
    private int selectedSkin;


    public override void OnOpen()
    {
        // Before Initialize the ability arrays are still null, so opening does nothing.
        if (!initialized) return;

        SkinsShop skinsShop = SkinsShop.Instance;
        if (skinsShop == null) skinsShop = ShopController.Instance.skinsShop;
		if (skinsShop == null) 
            Debug.LogError("Магазин скинов не инициализировался!", this);
        selectedSkin = skinsShop.selectedSkin;
        skin = skinsShop.skins[selectedSkin];
        // Prefs are loaded before UpdateScreen because the bars and prices read ability.level.
        LoadPlayerPrefs();
        UpdateScreen();
    }

    public override void Initialize()
    {
        if (!initialized)
        {
            // Set first, so a repeated call skips the whole block.
            initialized = true;
            upgradableAbilities = GetComponentsInChildren<UpgradableAbility>(true);
            // A null or empty sheet id disables cloud data even if the inspector enabled it.
            if (GameManager.balanceSheetId == null || GameManager.balanceSheetId.Equals(string.Empty))
                useCloudData = false;
            UpgradableCloudData[] cloudData = null;
            // Row i of the sheet belongs to the i-th child in hierarchy order.
            if (useCloudData) cloudData = CloudSheets.ReadSheet<UpgradableCloudData>(GameManager.balanceSheetId, name);
            for (int i = 0; i < upgradableAbilities.Length; i++)
            {
                if (cloudData != null)
                {
                    // Children beyond the row count keep their inspector name and prices and only
                    // log.
                    if (cloudData.Length > i)
                    {
                        upgradableAbilities[i].nameText.text = cloudData[i].name;
                        // Prices stops at the first non-positive level, so a row of 100, 250, 0
                        // gives two levels.
                        upgradableAbilities[i].levelsPrices = cloudData[i].Prices();
                    }
                    else
                    {
                        Debug.LogError("Не хватает цен в облаке! Магазин " + name + " абилка " + upgradableAbilities[i].abilityTypeName, upgradableAbilities[i]);
                    }
                }
                upgradableAbilities[i].UpgradeEvent += Upgrade;
                // index lets Upgrade find this entry again; Awake runs here so the bar total
                // follows the cloud prices.
                upgradableAbilities[i].index = i;
                upgradableAbilities[i].Awake();
            }
            buyableAbilities = GetComponentsInChildren<BuyableAbility>(true);
            SkinsShop skinsShop = SkinsShop.Instance;
            if (skinsShop == null) skinsShop = ShopController.Instance.skinsShop;
            selectedSkin = skinsShop.selectedSkin;
            skin = skinsShop.skins[selectedSkin];
            LoadPlayerPrefs();
            int baseValue = baseUpgrade ? skin.minValue : 0;
            // Repeats the level load of LoadPlayerPrefs, but first re-runs Awake for an unbound
            // ability and afterwards refills a stat ability that already has a positive value to
            // its new maximum.
            foreach (var upgradableAbility in upgradableAbilities)
            {
                try
                {
                    if (upgradableAbility.ability == null) upgradableAbility.Awake();
                    // For a type named Speed on skin 2 the key is Ability_Speed_skin2_level; a
                    // missing key reads as 0.
                    int level = PlayerPrefs.GetInt(AbilityName(upgradableAbility, selectedSkin) + "_level");
                    // Example: stored 3 with baseUpgrade and skin minValue 2 gives level 5.
                    upgradableAbility.ability.level = level + baseValue;
                    upgradableAbility.ability.UpdateLevel();
                    var statAbility = upgradableAbility.ability as StatAbility;
                    if (statAbility != null && statAbility.Value > 0)
                        statAbility.UpdateToMaxValue();
                }
                catch (System.Exception e)
                {
                    Debug.LogError(e);
                }
            }

        }
    }

    /// <summary>
    /// Throws when Awake found no player ability of the stored type; the load loops catch and log
    /// this.
    /// </summary>
    private string AbilityName(UpgradableAbility upgradable, int skin)
    {
        if (upgradable.ability == null)
            throw new System.Exception("В магазине " + this.name + " лишняя абилка " +
                                       upgradable.abilityTypeName + "!");
        return "Ability_" + upgradable.ability.GetType().FullName + "_skin" + skin;
    }

    /// <summary>
    /// Same key scheme as the upgradable overload; callers add _bought instead of _level.
    /// </summary>
    private string AbilityName(BuyableAbility buyable, int skin)
    {
        if (buyable.ability == null)
            throw new System.Exception("В магазине " + this.name + " лишняя абилка " +
                                       buyable.abilityTypeName + "!");
        return "Ability_" + buyable.ability.GetType().FullName + "_skin" + skin;
    }
    
    private void LoadPlayerPrefs()
    {
        // The skin's minValue is added on load and subtracted again in SavePlayerPrefs, so stored
        // numbers stay relative to the skin base.
        int baseValue = baseUpgrade ? skin.minValue : 0;
        foreach (var upgradableAbility in upgradableAbilities)
        {
            try
            {
                int level = PlayerPrefs.GetInt(AbilityName(upgradableAbility, selectedSkin) + "_level");
                upgradableAbility.ability.level = level + baseValue;
                upgradableAbility.ability.UpdateLevel();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }
        foreach (var buyableAbility in buyableAbilities)
        {
            try
            {
                // Any non-zero stored value counts as bought; a missing key means not bought.
                buyableAbility.bought =
                    PlayerPrefs.GetInt(AbilityName(buyableAbility, selectedSkin) + "_bought") != 0;
                // An ability that was not bought gets this shop added as a deactivator; a bought
                // one (the skin switched to may own it) has it removed.
                if (!buyableAbility.bought) buyableAbility.ability.AddDeactivator(this);
                else buyableAbility.ability.RemoveDeactivator(this);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    private void SavePlayerPrefs()
    {
        // Removes the offset added on load: level 5 with minValue 2 is stored as 3.
        var baseValue = baseUpgrade ? skin.minValue : 0;
        foreach (UpgradableAbility upgradableAbility in upgradableAbilities)
        {
            PlayerPrefs.SetInt(AbilityName(upgradableAbility, selectedSkin) + "_level", upgradableAbility.ability.level - baseValue);
        }
        foreach (BuyableAbility buyableAbility in buyableAbilities)
        {
            PlayerPrefs.SetInt(AbilityName(buyableAbility, selectedSkin) + "_bought", buyableAbility.bought ? 1 : 0);
        }
    }

    /// <summary>
    /// Reached through UpgradeEvent with the child's index; nothing happens unless the current skin
    /// is bought.
    /// </summary>
    public void Upgrade(int index)
    {
        if (skin.bought)
        {
            UpgradableAbility upgradableAbility = upgradableAbilities[index];
            Ability ability = upgradableAbility.ability;
            // The cap is the skin's maxValue with baseUpgrade, otherwise the number of prices.
            if (ability.level < (baseUpgrade ? skin.maxValue : upgradableAbility.levelsPrices.Length))
            {
                // The current level picks the price of the next step, so level 0 pays
                // levelsPrices[0]; with baseUpgrade the level already includes minValue, so a
                // fresh skin with minValue 2 pays levelsPrices[2].
                var levelIndex = ability.level;
                // When Buy returns false the level stays as it is and only the screen is redrawn.
                if (GameManager.Instance.Buy(upgradableAbility.levelsPrices[levelIndex]))
                {
                    ability.level++;
                    ability.UpdateLevel();
                    var statAbility = ability as StatAbility;
                    if (statAbility != null)
                        statAbility.UpdateToMaxValue();
                    AnalyticsPack.Analytics.Instance.events.SendEventByName("Upgrade", ability.name, ability.level.ToString());
                    // Saves every ability of the current skin, not just the upgraded one.
                    SavePlayerPrefs();
                }
            }
            UpdateScreen();
        }
    }

    private void Update()
    {
        if (initialized)
        {
            UpdateScreen();
        }
    }

    private void UpdateScreen()
    {
        foreach (var upgradableAbility in upgradableAbilities)
        {
            var ability = upgradableAbility.ability;
            // Fill uses the raw level, which includes minValue when baseUpgrade is set.
            upgradableAbility.bar.Fill = ability.level;
            upgradableAbility.bar.MaxValue = baseUpgrade ? skin.maxValue : upgradableAbility.levelsPrices.Length;
            // At or above the cap the button and price are hidden; otherwise the price shown is
            // the same levelsPrices entry that Upgrade would charge.
            if (ability.level >= (baseUpgrade ? skin.maxValue : upgradableAbility.levelsPrices.Length))
            {
                upgradableAbility.buyButton.SetActive(false);
                upgradableAbility.priceText.gameObject.SetActive(false);
            }
            else
            {
                upgradableAbility.buyButton.SetActive(true);
                upgradableAbility.priceText.gameObject.SetActive(true);
                upgradableAbility.priceText.text = upgradableAbility.levelsPrices[ability.level].ToString();
            }
        }
    }

    /// <summary>
    /// Reloads only when the index differs from the skin last read; OnOpen then takes the index
    /// from SkinsShop, not from this argument.
    /// </summary>
    public override void Select(int index)
    {
        if (index != selectedSkin)
            OnOpen();
    }
}
