using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows cross-promotion icons on a button and cycles through them with a white flash that fades
/// out. The button is visible only when both the cross-promo and ads flags are on and at least one
/// icon is ready. It asks the loader for data whenever the flag changes or the button is enabled,
/// and appends each icon the loader announces to the rotation.
/// </summary>
public class CrosspromoButton : MonoBehaviour
{
    public Image mainImage;
    public GameObject text;
    public Image flashFx;
    public float changeIconsTimer = 5.0f;
    public float faderTimer = 0.5f;

    float t = 0;
    /// <summary>
    /// Static, so every button shares and advances the same rotation position, and the position
    /// survives re-enabling.
    /// </summary>
    static int index;

    List<string> itemsId;

    private void Awake()
    {
        // Subscribed in Awake and removed only in OnDestroy, so an inactive button keeps listening
        // and can switch itself on when an item arrives.
        GameSettingsFlags.OnResetCrosspromo += OnReset;
        CrosspromoLoader.OnNewItemIsReady += AddNewItem;
    }

    private void OnEnable()
    {
        // ItemsID builds a new list of ready items on each read. Items that become ready later
        // reach this button only through AddNewItem.
        itemsId = CrosspromoLoader.ItemsID;
        OnReset(GameSettingsFlags.Crosspromo);
    }

    private void OnReset(bool state)
    {
        SetActive(state);

        // Loading requires both flags, the same as visibility.
        state &= GameSettingsFlags.Ads;

        if (state)
        {
            CrosspromoLoader.LoadCrosspromo(GameSettingsFlags.crosspromoJson);
        }
    }

    private void SetActive(bool state)
    {
        state &= GameSettingsFlags.Ads;

        if (!state)
        {
            gameObject.SetActive(false);
            return;
        }

        if(itemsId != null && itemsId.Count != 0)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void Start()
    {
        text.SetActive(false);
        if (mainImage == null)
        {
            mainImage = GetComponent<Image>();
        }

        flashFx.color = Color.clear;
        if(itemsId != null && itemsId.Count > 0)
        {
            mainImage.sprite = CrosspromoLoader.GetSprite(itemsId[0]);
        }
    }

    void Update()
    {
        lock(itemsId)
        {
            if(flashFx.color.a > 0)
            {
                // Color.black subtracts only alpha, so the flash fades linearly. With faderTimer
                // 0.5 it goes from 1 to 0 in half a second of unscaled time, unaffected by
                // timeScale.
                flashFx.color -= Color.black * (Time.unscaledDeltaTime / faderTimer);
            }

            t += Time.unscaledDeltaTime;
            // Every changeIconsTimer seconds (5 by default) the next icon is shown and the flash
            // restarts at full white. index wraps to 0 after the last item.
            if (t > changeIconsTimer)
            {
                t = 0;
                flashFx.color = Color.white;
                index++;
			    if(index > itemsId.Count - 1) {
				    index = 0;
			    }

                mainImage.sprite = CrosspromoLoader.GetSprite(itemsId[index]);
            }
        }
    }

    private void AddNewItem(string id)
    {
        // The first item creates the list and is shown at once; later items only join the
        // rotation.
        if (itemsId == null)
        {
            itemsId = new List<string>();
            itemsId.Add(id);
            mainImage.sprite  = CrosspromoLoader.GetSprite(id);
        }
        else
        {
            itemsId.Add(id);
        }
        // Rechecked so a hidden button appears once it has an item.
        SetActive(GameSettingsFlags.Crosspromo);
    }

    public void ShowCrosspromo()
    {
    }

    void OnDestroy()
    {
        GameSettingsFlags.OnResetCrosspromo -= OnReset;
        CrosspromoLoader.OnNewItemIsReady -= AddNewItem;
    }
}
