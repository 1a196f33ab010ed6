/*
 * Drives one level-select button. SetStars shows it either as locked (n == -1) or as opened with n
 * of its three stars lit. LoadLevel stores levelNumber in PlayerPrefs under levelCurrent and then
 * loads the Game scene. A locked button is disabled and has no label, and it may show the needInfo
 * or buyLevel overlay depending on flags for each level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace LevelMenu
{
    public class LevelButton : MonoBehaviour
    {
        public int levelNumber;
        public Text textLevelNumber;
        public Sprite spriteButtonOpened;
        public Sprite spriteButtonLocked;	
        public Image locker;
        public GameObject needInfo;
        public GameObject buyLevel;
        public GameObject starsBack;
        public GameObject[] starsOpened;
        public GameObject[] starsLocked;
        public bool[] needInfoFlags;
        public bool[] buyLevelFlags;

        public void LoadLevel()
        {
            // Time scale is set back to normal before loading, because a scale left at zero would
            // freeze the Game scene.
            Time.timeScale = 1f;
            PlayerPrefs.SetInt("levelCurrent", levelNumber);//текущий уровень

            //имя для лога: имя уровня + номер
            Debug.Log("<color=yellow><b><i>Уровень "+levelNumber+" загружен</i></b></color>");		
            Application.LoadLevel("Game");
        }

        public void SetStars(int n)
        {
            if (n == -1)
            {
                starsBack.SetActive(false);
                needInfo.SetActive(false);
                buyLevel.SetActive(false);

                // The flag arrays start at index zero while levels start at 1, so level 1 reads
                // element 0. A levelNumber past the array length throws.
                if (needInfoFlags[levelNumber-1]) needInfo.SetActive(true);
                if (buyLevelFlags[levelNumber-1]) buyLevel.SetActive(true);
                GetComponent<Image>().sprite = spriteButtonLocked;

                for (int i = 0; i < 3; i++)
                {
                    starsOpened[i].SetActive(false);
                    starsLocked[i].SetActive(false);
                }
                GetComponent<Button>().enabled = false;
                textLevelNumber.text = string.Empty;
            }
            else
            {
                locker.GetComponent<Image>().enabled = false;
                needInfo.SetActive(false);
                buyLevel.SetActive(false);

                GetComponent<Image>().sprite = spriteButtonOpened;

                // Three stars are expected. For n = 2, locked stars 0 and 1 are hidden, opened
                // stars 0 and 1 are shown and opened star 2 is hidden, while starsLocked[2] keeps
                // its current state.
                for (int i = 0; i <= n - 1; i++)
                {
                    starsLocked[i].SetActive(false);
                }
                for (int i = 0; i < n; i++)
                {
                    starsOpened[i].SetActive(true);
                }
                for (int i = n; i < 3; i++)
                {
                    starsOpened[i].SetActive(false);
                }
                textLevelNumber.text = levelNumber.ToString();
            }

        }
    }
}
