/*
 * Shows one age on a mannequin: SetAge looks up its age ability once, sets that age's index and
 * shows the age's name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AgesShopItem : ShopItem {
	public Text ageName, descriptionText;
	public AgeAbility ageAbility;
	public AgesShop shop;

	public void SetAge(AgesShop.AgeItem ageItem) {
		if (ageAbility == null)
			ageAbility = mannequin.GetAbility<AgeAbility>();
		ageAbility.SetCustom(ageAbility.ages.IndexOf(ageItem.age));
		ageName.text = ageItem.age.name;
	}
}
