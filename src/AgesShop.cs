/*
 * Runs the age upgrade shop. On the first Initialize it finds the player's age ability by its
 * stored type name, loads the bought flags and the selected age from PlayerPrefs, and binds each
 * display item to the matching customize component. UpgradeAge moves to the next age, wrapping to
 * the first after the last, and buys it through the game manager if it is not owned yet. It then
 * saves and redraws through OnOpen. OnOpen lists the ages starting at the selected one and shows
 * the buy or grow button for the next age.
 */
using Prime31;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AgesShop : ShopPanel
{
	/// <summary>
	/// Cached instance; Instance searches the scene while it is null, and Initialize overwrites it
	/// with this.
	/// </summary>
	static AgesShop instance;
	/// <summary>
	/// Full type name of the age ability; OnValidate sets it in the editor, and FindCustomize
	/// matches it against the player's abilities.
	/// </summary>
	[HideInInspector]
	public string customizeName;

	public AgeAbility ageAbility;
	/// <summary>
	/// Модели демонстрации
	/// </summary>
	public AgesShopItem[] ageShopItems;

	public GameObject buttonBuy;
	public Text priceText;
	public GameObject buttonGrow;

	[Serializable]
	public class AgeItem
	{
		public Age age;
		public int price;
		public bool bought;
		public string description;
		public bool use = true;
	}

	/// <summary>
	/// Entries in upgrade order; FindCustomize drops ages the ability does not list, so all indices
	/// refer to this filtered list.
	/// </summary>
	public List<AgeItem> ageItems;
	[HideInInspector]
	public int selectedAge;

	public static AgesShop Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<AgesShop>();
			}
			return instance;
		}
	}

	private void OnValidate() {
		if(ageAbility!=null)
			customizeName = ageAbility.GetType().FullName;
	}

	public override void Initialize()
	{
		if (!initialized)
		{
			instance = this;
			// Order matters: FindCustomize must set ageAbility and filter ageItems before
			// LoadPlayerPrefs builds keys from the ability type and reads flags by index.
			FindCustomize();
			LoadPlayerPrefs();
			for (int index = 0; index < ageShopItems.Length; index++)
			{
				ageShopItems[index].shop = this;
				ageShopItems[index].CheckMannequins();
				var cytomizides = ageShopItems[index].GetComponentsInChildren<CustomizeAbillity>(true);
				foreach(var c in cytomizides) {
					// Only components whose runtime type name equals customizeName become the
					// mannequin's main customize, and each is reset to custom 0.
					if(c.GetType().ToString().Equals(customizeName)) {
						ageShopItems[index].mannequin.mainCustomize = c;
						c.SetCustom(0);
					}
				}
			}
			ageAbility.SetCustom(selectedAge);
			initialized = true;
		}
	}

	public void UpgradeAge()
	{
		int selected = selectedAge;
		// The next index wraps: with 4 ages, selectedAge 3 gives -1 and then 0, and selectedAge 1
		// gives 2.
		if (selected >= ageItems.Count - 1)
		{
			selected = -1;
		}
		selected++;
		if (ageItems[selected].bought)
		{
			ageAbility.Grow();
			selectedAge = selected;
		}
		else if (BuyCustom(selected))
		{
			ageItems[selected].bought = true;
			ageAbility.Grow();
			selectedAge = selected;
		}
		// Saves and redraws even when the purchase fails, so the buttons show the unchanged state.
		SavePlayerPrefs();
		OnOpen();
	}

	/// <summary>
	/// Returns false for an owned entry or when GameManager.Buy refuses the price; on success it
	/// sends a "Buy Item" event and marks the entry bought without saving.
	/// </summary>
	public virtual bool BuyCustom(int index)
	{
		var i = ageItems[index];
		if (i.bought)
			return false;
		if (BralaRel.GameManager.Instance.Buy(i.price))
		{
			AnalyticsPack.Analytics.Instance.events.SendEventByName("Buy Item", "Age " + i.age.name, string.Empty);
			i.bought = true;
			return true;
		}
		return false;
	}

	public override void OnOpen()
	{
		base.OnOpen();
		for (int i = 0; i < ageShopItems.Length; i++)
		{
			// Display item i shows the age i steps after the selected one and wraps once: with 5
			// ages, selectedAge 3 and 3 items, the items show ages 3, 4 and 0.
			int j = selectedAge + i;
			if (j >= ageItems.Count)
				j = j - ageItems.Count;
			ageShopItems[i].SetAge(ageItems[j]);
		}
		int selected = selectedAge;
		if (selected >= ageItems.Count - 1)
		{
			selected = -1;
		}
		selected++;
		// In the alternative UI the buttons appear only once the selected skin is bought, and the
		// first item's name changes to the next age's name.
		if (BralaRel.GameManager.Instance.isAlternativeUI)
		{
			var isSkinBought = SkinsShop.Instance.skins[SkinsShop.Instance.selectedSkin].bought;
			if (isSkinBought)
			{
				buttonBuy.SetActive(!ageItems[selected].bought);
				buttonGrow.SetActive(ageItems[selected].bought);
				priceText.text = ageItems[selected].price.ToString();
				ageShopItems[0].ageName.text = ageItems[selected].age.name;
			}
			else
			{
				buttonBuy.SetActive(false);
				buttonGrow.SetActive(false);
			}
		}
		else
		{
			buttonBuy.SetActive(!ageItems[selected].bought);
			buttonGrow.SetActive(ageItems[selected].bought);
			priceText.text = ageItems[selected].price.ToString();
		}
	}

	private void SavePlayerPrefs()
	{
		PlayerPrefs.SetInt("Customizable_" + ageAbility.GetType() + "_selected", selectedAge);
		// Index 0 is not saved, because loading always marks it bought.
		for (int i = 1; i < ageItems.Count; i++)
		{
			PlayerPrefs.SetInt("Customizable_" + ageAbility.GetType() + "_" + i + "_bought",
				ageItems[i].bought ? 1 : 0);
		}
	}

	private void LoadPlayerPrefs()
	{
		// A missing key reads as 0, so a fresh save starts at the first age.
		ageAbility.selected = PlayerPrefs.GetInt("Customizable_" + ageAbility.GetType() + "_selected");
		selectedAge = ageAbility.selected;
		ageItems[0].bought = true;
		for (int i = 1; i < ageItems.Count; i++)
		{
			ageItems[i].bought = PlayerPrefs.GetInt("Customizable_" + ageAbility.GetType() + "_" + i + "_bought") != 0;
		}
	}

	private void FindCustomize()
	{
		foreach (var o in Player.Instance.abilities)
		{
			string full = o.GetType().FullName;
			if (string.Equals(full, customizeName))
			{
				ageAbility = o as AgeAbility;
				break;
			}
		}
		// If no player ability matched, ageAbility keeps its inspector value for this filter.
		ageItems.RemoveAll(age => !ageAbility.ages.Contains(age.age));
	}

	/// <summary>
	/// Left empty, so index selection has no effect in this shop.
	/// </summary>
	public override void Select(int index)
	{

	}
}
