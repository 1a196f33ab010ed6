/*
 * Hides itself on enable once resurrection has been used or when MopubController.Ads is false.
 */
using UnityEngine;

public class RessurrectButton : MonoBehaviour
{

    private void OnEnable()
    {
        if (PlayerPrefs.GetInt("useRessurrect", 0) == 1 || !MopubController.Ads)
        {
            gameObject.SetActive(false);
        }
    }
}
