/*
 * Shop tab that can be locked behind a purchase and is linked to a player ability by type name.
 * For paid tabs, Initialize finds the ability among the player's abilities, loads the bought flag
 * from PlayerPrefs and listens for skin changes. UpdateTab then shows the lock icon and adds or
 * removes this tab as a deactivator of the ability. Buy sets the flag, saves it and applies it;
 * free tabs disable themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tab : MonoBehaviour
{
    [Header("Покупается ли таба")]
    public bool paid;
    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public string connectedAbilityTypeName;
    public Ability connectedAbility;
    public int price;
    public bool bought;

	public GameObject lockIcon;
	[HideInInspector]
	public int index;

	int selectedSkin;

	void OnValidate () {
		if (connectedAbility != null) {
			// In the editor, the type name is copied from the assigned ability, so FindAbility can
			// match it again at runtime.
			connectedAbilityTypeName = connectedAbility.GetType ().Name;
		}
		if (lockIcon) {
			lockIcon.SetActive (paid && !bought);
		}
	}

    public void Initialize()
    {
        if (paid)
        {
            FindAbility();
			LoadPlayerPrefs ();
			if (SkinsShop.Instance != null) {
				SkinsShop.Instance.ChangeSkinEvent += SkinChecking;
			}
        }
        else
        {
            enabled = false;
        }
        UpdateTab();
    }
			

    private void SkinChecking(int skinNumber) {
		// Ownership is stored per skin. A tab bought under skin 0 shows locked again after
		// switching to skin 1 until it is bought there.
		if (selectedSkin != skinNumber) {
			LoadPlayerPrefs ();
			UpdateTab ();
		}
	}


    public void Buy()
    {
        bought = true;
        SavePlayerPrefs();
        UpdateTab();
    }

    public void Select()
    {
		
		string adverType = "native";
		// The string passed to the Java call depends on the stored PHONE value; OPPO and any other
		// value both give native.
		if (PlayerPrefs.GetString ("PHONE") == "XIAOMI") {
			adverType = "interstitial";
		}
		else if (PlayerPrefs.GetString ("PHONE") == "OPPO") {
			adverType = "native";
		}
		// Any exception from the Java call is caught and ignored, so SelectTab still runs.
		try {
			AndroidJavaClass cls = new AndroidJavaClass ("com.selrobex.KdTool"); 
            cls.CallStatic("showKds", adverType, 11);
		}
		catch{
		}


        ShopController.Instance.SelectTab(index);
    }

    private void FindAbility()
    {
        List<Ability> abilities = Player.Instance.abilities;
        foreach (Ability ability in abilities)
        {
            // If several abilities share the type name, the last one wins; if none match,
            // connectedAbility keeps its previous value.
            if (ability.GetType().Name.Equals(connectedAbilityTypeName))
            {
                connectedAbility = ability;
            }
        }
    }

    private void LoadPlayerPrefs()
    {
		if (SkinsShop.Instance != null) {
			selectedSkin = SkinsShop.Instance.selectedSkin;
		}
        // The key combines the ability type name and skin number; a missing key reads as 0,
        // meaning not bought.
        bought = (PlayerPrefs.GetInt("paidTabBough_" + connectedAbilityTypeName + "_skin" + selectedSkin) == 0) ? false : true;
    }

    private void SavePlayerPrefs()
    {
        PlayerPrefs.SetInt("paidTabBough_" + connectedAbilityTypeName + "_skin" + selectedSkin, (bought == false) ? 0 : 1);
    }

    private void UpdateTab()
    {
		if (lockIcon != null) {
			lockIcon.SetActive (paid && !bought);
		}
        if (paid && connectedAbility != null)
        {
            if (!bought)
            {
                // A locked paid tab registers itself as a deactivator of its ability, and buying
                // removes that registration.
                connectedAbility.AddDeactivator(this);
            }
            else
            {
                connectedAbility.RemoveDeactivator(this);
            }
        }
    }
}
