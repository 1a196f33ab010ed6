/*
 * Coordinates the shop's tabs. Initialize registers a single instance, drops hidden tabs, and
 * initializes the skins shop, each panel and each Tab. It then sends skin changes to the other
 * panels and sets up the ages shop, every ShopItem and the skins view. SelectTab closes all
 * panels, opens the chosen one and swaps the tab sprites. Enabling and disabling send analytics
 * events once initialization is done.
 */
using System;
using System.Collections.Generic;
using AnalyticsPack;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ShopController : MonoBehaviour
{
	static ShopController instance;
	public static ShopController Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<ShopController>();
			}
			return instance;
		}
	}
	public SkinsShop skinsShop;
	public AgesShop agesShop;
	public List<ShopTab> tabs;

	[HideInInspector]
	public int selectedTab;
	public Sprite activeTabSprite, inactiveTabSprite;
	public BuyTabScreen buyTabScreen;
	public GameObject ShopOverlay;
	bool initialized = false;

	[Serializable]
	public class ShopTab {
		[HideInInspector]
		public string name;
		public ShopPanel panel;
		public Image button;
		public bool show = true;

		public void SetActive(bool active) {
			if (button != null)
				button.gameObject.SetActive(active);
			if (panel != null)
				panel.gameObject.SetActive(active);
		}
	}

	public void Initialize ()
	{
		if (!initialized) 
		{
			// A second controller logs an error and stays uninitialized.
			if(instance != null && instance != this) {
				Debug.LogError("Больше одного магазина, ахтунг!");
				return;
			}
			instance = this;
		
			// After this every remaining tab is shown, and Tab indices count only the shown tabs.
			tabs.RemoveAll( o => !o.show);
			if (skinsShop != null)
			{
				skinsShop.Initialize();
			}
			for (int i = 0; i < tabs.Count; i++) {
				if(tabs[i].show) {
					if(tabs[i].panel != null) {
						tabs[i].panel.Initialize();
					}
					var tab = tabs[i].button.GetComponent<Tab>();
					if(tab != null) {
						tab.index = i;
						tab.Initialize();
					}
				}
				// Every panel other than the skins shop gets Select on each skin change.
				if(skinsShop!=null && tabs[i].panel!=null && tabs[i].panel!=skinsShop) {
					skinsShop.ChangeSkinEvent += tabs[i].panel.Select;
				}
			}
			initialized = true;
			if (agesShop)
			{
				// The first ages item uses the skin template's mannequin; this has to come before
				// agesShop.Initialize binds customize components to it.
				if(agesShop.ageShopItems[0] != null)
					agesShop.ageShopItems[0].mannequin = skinsShop.templateSkin.mannequin;
				agesShop.Initialize();
				agesShop.OnOpen();				
			}
			ShopItem[] shopItems = GetComponentsInChildren<ShopItem>(true);
			foreach (var shopItem in shopItems)
			{
				shopItem.Initialize();
			}
			if (skinsShop != null)
			{
				skinsShop.OnOpen();
			}
		}
	}

	/// <summary>
	/// In the editor, each tab is named after its button, buttons are ordered by list position, and
	/// the button and panel follow the show flag.
	/// </summary>
	public void OnValidate() {
		for (int i = 0; i < tabs.Count; i++) {
			var tab = tabs[i];
			if(tab.button!=null) {
				tab.name = tab.button.name;
				tab.button.transform.SetSiblingIndex(i);
			}
			tab.SetActive(tab.show);
		}
	}

	void OnEnable() {
		if (initialized) {
			Analytics.Instance.events.SendEventByName("Shop");
		}
		// Opens the first shown tab that has a panel.
		SelectTab(tabs.FindIndex(o => o.show && o.panel!=null));
		if (ShopOverlay) {
			// The overlay is shown only when the active scene is named "game" or "Game".
			var isGameScene = SceneManager.GetActiveScene().name.CompareTo("game") == 0 || SceneManager.GetActiveScene().name.CompareTo("Game") == 0;
			ShopOverlay.SetActive(isGameScene);
		}
	}
	void OnDisable() {
		if (initialized) {
			Analytics.Instance.events.SendEventByName("Close Shop");
		}
	}
	public void SelectTab(int index) {
		if (!tabs[index].show)
			return;
		var _tab = tabs[index].button.GetComponentInChildren<Tab>();
		// A paid tab that is not bought opens the buy screen with the previous tab index, and
		// selection still goes on below.
		if (_tab != null && _tab.paid && !_tab.bought) {
			buyTabScreen.Show(_tab, selectedTab);
		}
		for (int i = 0; i < tabs.Count; i++) {
			var tab = tabs[i];
			if (tab.panel != null) {
				// OnClose runs only for panels that were active.
				if (tab.panel.gameObject.activeSelf)
					tab.panel.OnClose();
				tab.panel.gameObject.SetActive(false);
			}
			// Tabs without a panel keep their sprite.
			if (tab.panel != null)
				tab.button.sprite = inactiveTabSprite;
		}
		if (tabs[index].panel != null) {
			tabs[index].panel.gameObject.SetActive(true);
			tabs[index].panel.OnOpen();
			
		}
		if(tabs[index].panel!=null)
			tabs[index].button.sprite = activeTabSprite;
		selectedTab = index;
	}
}
