/*
 * Shows one skin: setting Skin reruns Initialize, which fills price, name, description and bought
 * state; Select passes index to the shop panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinShopItem : ShopItem 
{
	public Text priceText;
	public Text stateText;
	public Text skinName;
	public Text descriptionText;
	public int price;
	public int index;
	Skin skin;
	
	/// <summary>
	/// True hides the price and shows the state text; there is no getter.
	/// </summary>
	public bool Bought {
		set {
			priceText.gameObject.SetActive(!value);
			stateText.gameObject.SetActive(value);
		}
	}

	public Skin Skin {
		get {
			return skin;
		}
		set {
			skin = value;
			initialized = false;
			Initialize ();
		}
	}

	void Awake ()
	{
		Initialize ();
	}

	public override void Initialize ()
	{
		if(!initialized)
		{
			base.Initialize ();
			if (skin != null) {
				priceText.text = skin.price.ToString ();
				// Index 0 always counts as bought.
				Bought = index == 0 || skin.bought;
				skinName.text = skin.name;
				descriptionText.text = skin.description;
			}
		}
	}

	public ShopPanel shop;

	public void Select ()
	{
		shop.Select(index);
	}
}
