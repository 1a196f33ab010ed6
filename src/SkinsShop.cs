/*
 * Handles buying and choosing skins for one customize ability of the player. Initialize rebinds
 * that ability by its stored type name, may rebuild the skin list from a cloud sheet, loads bought
 * flags from PlayerPrefs and clones the template shop item once for each further skin. SelectSkin
 * buys an unowned skin when the player can pay, then applies the choice to the player's customize
 * ability and to matching customize components on other shop items, saves, and raises
 * ChangeSkinEvent. In the alternative UI the template item alone shows the browsed skin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using AnalyticsPack;
using GameCore;
using BralaRel;

/// <summary>
/// Per-skin data; AbilitiesShop uses minValue as a level bonus and maxValue as the level cap.
/// </summary>
[Serializable]
public class Skin
{
	public string name;
	public int price;
	public bool bought;
	public string description;
	public int minValue, maxValue;
}

public class SkinsShop : ShopPanel {
	private static SkinsShop instance;

	[Header("Подгружать значения из облака (лист по имени gameObject'а")]
	public bool useCloudData;
	public bool mainShop;
	[HideInInspector]
	public string customizeName;
	public CustomizeAbillity customize;
	public SkinShopItem templateSkin;
	/// <summary>
	/// Initialize replaces this with every ShopItem under the same root that is not a skin item.
	/// </summary>
	public List<ShopItem> otherItems;
	/// <summary>
	/// Filled lazily by UpdateOtherItems; a null or empty list is rebuilt on the next call.
	/// </summary>
	public List<CustomizeAbillity> otherCustomizeAbillities;
	public Skin[] skins;
	/// <summary>
	/// AbilitiesShop reads this to choose its per-skin prefs keys.
	/// </summary>
	public int selectedSkin;
	private SkinShopItem[] skinsItems;
	public Action<int> ChangeSkinEvent;
	private CustomizeAbillity templateCustomizeAbility;

	/// <summary>
	/// Returns the cached instance or else the first SkinsShop found in the scene; a mainShop
	/// claims it during Initialize.
	/// </summary>
	public static SkinsShop Instance {
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<SkinsShop>();
			}
			return instance;
		}
	}

	void OnValidate()
	{
		if (customize != null) customizeName = customize.GetType().FullName;
	}

	public override void Initialize()
	{
		if (!initialized)
		{
			if (mainShop && instance != this) 
				instance = this;
			// Must come first, because LoadCloudData and LoadPlayerPrefs both read customize.
			FindCustomize();

			LoadCloudData();

			LoadPlayerPrefs();

			var parent = templateSkin.transform.parent;

			// Skin 0 reuses the template item and is never cloned.
			templateSkin.Skin = skins[0];
			templateSkin.price = skins[0].price;
			if (templateSkin.mannequin == null)
			{
				Debug.LogError("ShopItem: Mannequin.CreateMannequin for templateSkin");
				Mannequin.CreateMannequin(templateSkin);
			}
			// The template component whose type name equals customizeName becomes the mannequin's
			// main customize and shows skin 0.
			var ca = templateSkin.GetComponentsInChildren<CustomizeAbillity>(true);
			foreach (var o in ca)
			{
				if (o.GetType().ToString().Equals(customizeName))
				{
					templateSkin.mannequin.mainCustomize = o;
					o.SetCustom(0);
				}
			}
			templateCustomizeAbility = templateSkin.mannequin.mainCustomize;

			skinsItems = new SkinShopItem[skins.Length];
			skinsItems[0] = templateSkin;
			for (int i = 1; i < skins.Length; i++)
			{
				// In the normal UI clones sit beside the template under its parent; in the
				// alternative UI they are created without a parent.
				if (!GameManager.Instance.isAlternativeUI) {
					skinsItems[i] = Instantiate(templateSkin, parent);
				} else {
					skinsItems[i] = Instantiate(templateSkin);
				}
				skinsItems[i].transform.localScale = templateSkin.transform.localScale;
				skinsItems[i].index = i;

				skinsItems[i].Skin = skins[i];
				Mannequin.CreateMannequin(skinsItems[i]);
				// Each clone gets its own mannequin showing its own skin index.
				skinsItems[i].mannequin.mainCustomize.SetCustom(i);
			}

			// Applies the saved selection; if that skin is unowned, SelectSkin tries to buy it.
			SelectSkin(customize.selected);

			otherItems = new List<ShopItem>(transform.root.GetComponentsInChildren<ShopItem>(true));
			// Skin items are removed, so only the remaining shop items follow the selected skin.
			otherItems.RemoveAll(o => skinsItems.Contains(o));
			UpdateOtherItems(selectedSkin);
			// Set last, so an exception above leaves the shop uninitialized and a later call runs
			// the whole setup again.
			initialized = true;
		}
	}

	private void LoadCloudData()
	{
		SkinCloudData[] cloudData = null;
		if (useCloudData)
		{
			// A null sheet id leaves cloudData null and keeps the inspector skins.
			if (GameManager.balanceSheetId != null) cloudData = CloudSheets.ReadSheet<SkinCloudData>(GameManager.balanceSheetId, name);
			if (cloudData != null)
			{
				// The sheet replaces skins only when its row count equals customize.totalObjects;
				// otherwise both counts are logged and the inspector list stays.
				if (cloudData.Length == customize.totalObjects)
				{
					skins = new Skin[cloudData.Length];
					for (int i = 0; i < cloudData.Length; i++)
					{
						skins[i] = new Skin();
						skins[i].name = cloudData[i].name;
						// bonusStats becomes the level bonus that AbilitiesShop adds when
						// baseUpgrade is set.
						skins[i].minValue = cloudData[i].bonusStats;
						skins[i].maxValue = cloudData[i].maxStats;
						skins[i].price = cloudData[i].price;
						skins[i].description = cloudData[i].description;
					}
				}
				else
				{
					Debug.LogError("Количество скинов в абилке " + this.gameObject.name + " и в облаке не совпадает! " + skins.Length + " в магазине и " + cloudData.Length + " в таблице", customize);
				}
			}
		}
	}

	public override void Select(int index)
	{
		SelectSkin(index);
	}

	/// <summary>
	/// Any result below 0 becomes the last index and any result past the end becomes 0: with 4
	/// skins, step -1 from 0 gives 3 and step +1 from 3 gives 0.
	/// </summary>
	public void ChangeSkin(int step)
	{
		int newIndex = selectedSkin + step;
		if (newIndex < 0)
		{
			newIndex = skins.Length-1;
		}
		else if (newIndex >= skins.Length)
		{
			newIndex = 0;
		}
		SetSkin (newIndex);
	}

	/// <summary>
	/// Only in the alternative UI: the template shows the browsed skin's name and description, plus
	/// either its state text when bought or its price.
	/// </summary>
	private void SetTemplateCustomize(int index)
	{	
		if (GameManager.Instance.isAlternativeUI && templateCustomizeAbility != null) {
			
			templateSkin.skinName.text = skins[index].name;
			templateSkin.descriptionText.text = skins[index].description;
			templateSkin.index = index;

			if (skins[index].bought)
			{
				templateSkin.stateText.gameObject.SetActive(true);
				templateSkin.priceText.gameObject.SetActive(false);
			}
			else
			{
				templateSkin.stateText.gameObject.SetActive(false);
				templateSkin.priceText.gameObject.SetActive(true);
				templateSkin.priceText.text = skins[index].price.ToString();
			}
			
			templateCustomizeAbility.SetCustom(index);
			
		}
	}
		

	/// <summary>
	/// Browses without buying: a bought skin is applied and saved, while an unowned one is only
	/// recorded as selectedSkin in the alternative UI.
	/// </summary>
	public void SetSkin(int index)
	{	
		SetTemplateCustomize (index);

		if (skins[index].bought)
		{
			selectedSkin = index;
			customize.SetCustom(selectedSkin);
			SavePlayerPrefs();
			UpdateOtherItems(selectedSkin);
		} else if(GameManager.Instance.isAlternativeUI)
		{
			selectedSkin = index;
		}
		
		if (ChangeSkinEvent != null) ChangeSkinEvent.Invoke(selectedSkin);
		
		if (!GameManager.Instance.isAlternativeUI) {
			
			foreach (var skinsItem in skinsItems)
			{
				skinsItem.stateText.text = "Select";
			}
			skinsItems[index].stateText.text = "Selected";
			
		} else {
			
			skinsItems[0].stateText.text = "Selected";
		}
	}


	/// <summary>
	/// Unlike SetSkin, this buys an unowned skin when BuyCustom succeeds; the recursive call then
	/// takes the bought branch, so ChangeSkinEvent fires twice on a purchase.
	/// </summary>
	public void SelectSkin(int index)
	{
		SetTemplateCustomize(index);
		
		if (skins[index].bought)
		{
			selectedSkin = index;
			customize.SetCustom(selectedSkin);
			SavePlayerPrefs();
			UpdateOtherItems(selectedSkin);
		}
		else if (BuyCustom(index))
		{
			skinsItems[index].Bought = true;
			skinsItems[index].priceText.gameObject.SetActive(false);
			selectedSkin = index;
			customize.SetCustom(selectedSkin);
			SelectSkin(index);
		} else if(GameManager.Instance.isAlternativeUI)
		{
			selectedSkin = index;
		}
		
		if (ChangeSkinEvent != null) ChangeSkinEvent.Invoke(selectedSkin);
		
		// In the normal UI only the item at index reads Selected; the alternative UI always labels
		// the template item.
		if (!GameManager.Instance.isAlternativeUI) {
			
			foreach (var skinsItem in skinsItems)
			{
				skinsItem.stateText.text = "Select";
			}

			skinsItems[index].stateText.text = "Selected";
			
			
		} else {
			
			skinsItems[0].stateText.text = "Selected";
		}
	}

	/// <summary>
	/// Re-applies the current skin to the other items each time the panel opens.
	/// </summary>
	public override void OnOpen()
	{
		UpdateOtherItems(selectedSkin);
	}

	public override void OnClose()
	{
	}

	void CheckItems()
	{
		foreach (var otherItem in otherItems)
		{
			otherItem.CheckMannequins();
		}
	}

	void UpdateOtherItems(int index)
	{
		if (otherCustomizeAbillities == null || otherCustomizeAbillities.Count == 0)
		{
			otherCustomizeAbillities = new List<CustomizeAbillity>();
			foreach (var otherItem in otherItems)
			{
				if (otherItem.mannequin == null) Mannequin.CreateMannequin(otherItem);
				// The search is for the same runtime type as customize; items without a mannequin
				// get one first.
				var customizeComponent = otherItem.mannequin.GetComponentInChildren(this.customize.GetType(), true) as CustomizeAbillity;
				if (customizeComponent)
					otherCustomizeAbillities.Add(customizeComponent);
			}
		}
		foreach (var customizeAbility in otherCustomizeAbillities)
		{
			customizeAbility.SetCustom(index);
		}
	}

    /// <summary>
    /// Returns true only when the skin was unowned and GameManager.Buy succeeded; every other case
    /// calls customize.SetCustom() and returns false.
    /// </summary>
    public virtual bool BuyCustom(int index)
    {
        var skin = skins[index];
        if (!skin.bought)
        {
            if (GameManager.Instance.Buy(skin.price))
            {
                skin.bought = true;
                customize.selected = index;
            	AnalyticsPack.Analytics.Instance.events.SendEventByName("Buy Item", "Skin " + skinsItems[index].skinName.text, string.Empty);
                return true;
            }
        }
        customize.SetCustom();
        return false;
    }

    /// <summary>
    /// Skin 0 is skipped because LoadPlayerPrefs always marks it bought; for a customize type named
    /// Hat, skin 2 is stored under Customizable_Hat_2_bought.
    /// </summary>
    private void SavePlayerPrefs()
	{
		PlayerPrefs.SetInt("Customizable_" + customize.GetType() + "_selected", selectedSkin);
		for (int i = 1; i < skins.Length; i++)
		{
			PlayerPrefs.SetInt("Customizable_" + customize.GetType() + "_" + i + "_bought", skins[i].bought ? 1 : 0);
		}
	}
	private void LoadPlayerPrefs()
	{
		// A missing key reads as 0, so a first run selects skin 0.
		customize.selected = PlayerPrefs.GetInt("Customizable_" + customize.GetType() + "_selected");
		skins[0].bought = true;
		for (int i = 1; i < skins.Length; i++)
		{
			skins[i].bought = PlayerPrefs.GetInt("Customizable_" + customize.GetType() + "_" + i + "_bought") != 0;
		}
	}

	/// <summary>
	/// When no player ability has the stored type name, customize stays as it was.
	/// </summary>
	private void FindCustomize()
	{
		foreach (var _ability in Player.Instance.abilities)
		{
			string typeName = _ability.GetType().FullName;
			if (string.Equals(typeName, customizeName))
			{
				this.customize = _ability as CustomizeAbillity;
				break;
			}
		}
	}
}
