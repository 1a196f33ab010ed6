/*
 * Keeps a shop item's mannequin dressed like the player: once the item reports it has initialized
 * with a mannequin, the player's selected customization is copied onto that mannequin's main
 * customization.
 */
using UnityEngine;

public class DeadAnimalChecker : MonoBehaviour {
    public CustomizeMaterialAbility playerCustomize;
    public ShopItem deadAnimalItem;

    private void Awake() {
        if (deadAnimalItem != null) {
            deadAnimalItem.InitializeEvent += SetSkin;
        }
    }

    private void SetSkin(bool hasMannequin) {
        if (playerCustomize != null) {
            if (hasMannequin && deadAnimalItem.mannequin != null && deadAnimalItem.mannequin.mainCustomize != null) {
                deadAnimalItem.mannequin.mainCustomize.SetCustom(playerCustomize.selected);
            }
        }
    }
}
