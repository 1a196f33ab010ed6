/*
 * Draws a segmented bar. Initialize clones the start tile into total background tiles and takes
 * each tile's first child image as its fill. Fill then stretches one tiled image or turns on the
 * first fill children. MaxValue swaps background sprites to mark which tiles are available.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Bar : MonoBehaviour {
	[SerializeField]
	int fill;
	public int Fill {
		get {
			return fill;
		}
		set
		{
			fill = value;
			switch(type) {
			case Type.Tiled:
				var size = originSize;
				// The width scales by fill/total in float math: fill 3 of total 10 gives 30% of
				// the original width.
				size.x = originSize.x * fill/total;
				onTiles.rectTransform.sizeDelta = size;
				break;
			case Type.LayoutGroup:
				for (int i = 0; i < childsBgs.Length; i++) {
					childsBgs[i].gameObject.SetActive(i<fill);
				}
				break;
			}
		}
	}
	[SerializeField]
	int maxValue;
	public Type type;
	public Image startBarTile;
	public Image onTiles;
	UnityEngine.UI.Image[] backgrounds, childsBgs;
	public int total = 10;
	public Sprite availableSprite, unavailableSprite;

	Vector2 originSize;
	Rect originRect;
	public int MaxValue {
		get {
			return maxValue;
		}
		set
		{
			maxValue = value;
			// Sprites change only when an unavailable sprite is set; tiles below maxValue get the
			// available sprite and the rest get the unavailable one.
			if(unavailableSprite!=null) {
				for (int i = 0; i < maxValue; i++) {
					if(backgrounds[i] == null)
						Debug.LogError(this.gameObject.name + " bar has no background");
					backgrounds[i].sprite = availableSprite;
				}
				for (int i = maxValue; i < backgrounds.Length; i++) {
					backgrounds[i].sprite = unavailableSprite;
				}
			}
		}
	}

	public enum Type { LayoutGroup, Tiled }

	// Use this for initialization
	void Awake() {
		Initialize();
	}

	bool initialized = false;
	/// <summary>
	/// Fill and MaxValue index the arrays built here, so they need this to run first.
	/// </summary>
	public void Initialize() {
		if (!initialized) {
			if (type == Type.Tiled)
				originSize = onTiles.rectTransform.sizeDelta;
			backgrounds = new Image[total];
			backgrounds[0] = startBarTile;
			for (int i = 1; i < total; i++) {
				// Tile 0 is startBarTile itself, and its clones go under the same parent.
				backgrounds[i] = Instantiate(backgrounds[0], backgrounds[0].transform.parent);
			}
			childsBgs = new Image[total];
			for (int i = 0; i < childsBgs.Length; i++) {
				childsBgs[i] = backgrounds[i].transform.GetChild(0).GetComponent<Image>();
			}
			// After setup the bar is empty and every tile is marked available.
			Fill = 0;
			MaxValue = childsBgs.Length;
			initialized = true;
		}
	}
}
