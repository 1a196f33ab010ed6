/*
 * Purchase dialog for a paid Tab. Show keeps the tab and the index of the tab to return to, then
 * displays the price. Buy charges through GameManager, logs an analytics event and unlocks the
 * tab.
 */
using UnityEngine;
using UnityEngine.UI;
using AnalyticsPack;

public class BuyTabScreen : MonoBehaviour
{
    public Text priceText;

    private Tab currentTab;
    private int returnTabIndex = 0;

    public void Show(Tab tab, int _returnTabIndex)
    {
        currentTab = tab;
        priceText.text = tab.price.ToString();
        gameObject.SetActive(true);
        returnTabIndex = _returnTabIndex;
    }

    public void Buy()
    {
        if (BralaRel.GameManager.Instance.Buy(currentTab.price))
        {
            Analytics.Instance.events.SendEventByName("Skill", currentTab.name, string.Empty);
            currentTab.Buy();
            Close();
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        // If the tab is still unbought, the shop switches back to the tab selected before the
        // dialog opened.
        if (!currentTab.bought)
        {
            ShopController.Instance.SelectTab(returnTabIndex);
        }
    }
}
