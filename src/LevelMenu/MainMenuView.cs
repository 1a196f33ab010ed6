/*
 * When showTopPanel is off, Awake destroys the PanelTop object and sets PanelMain's local position
 * and size delta to zero.
 */
using UnityEngine;

namespace LevelMenu
{
    public class MainMenuView : MonoBehaviour
    {
        public bool showTopPanel;
		
        void Awake()
        {		
            if (!showTopPanel) {
                Destroy(GameObject.Find("PanelTop"));					
                GameObject.Find("PanelMain").GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
                GameObject.Find("PanelMain").GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
            }
        }		
    }
}
