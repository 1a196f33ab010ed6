/*
 * Runs the main menu: Awake restores or seeds PlayerPrefs, builds one LevelButton per level,
 * shapes the level grid and then shows the main panel. Button handlers write the chosen level and
 * mode to PlayerPrefs before loading the game scene, toggle sound and control type, and quit.
 * Level progress is kept in keys levelStars1 to levelStarsN, where -1 marks a level not yet opened
 * and 0 or more is its star count.
 */
using UnityEngine;
using UnityEngine.UI;
using BralaRel;
using LevelMenu;
using UnityEngine.SceneManagement;


namespace BralaRel
{
    public class MenuManager : MonoBehaviour
    {
        // Coins
        public int crystals;
        public int xp;

        [Header("GUI")]
        public GameObject popupMainMenu;
		public GameObject popupLevels;
		public GameObject popupOptions;
		public GameObject textLoading;
        public GameObject textLoadingLevel;
        public GameObject loadingPanel;
        public GameObject mainPanel;

        public Text textScores;
        public Text textCrystals;

        //Game parameters
        [Header("Game Parameters")]
        public int LevelMax = 6;
        public int paidVersionStartMoney = 10000;
        public GridLayoutGroup panelLevel;
        public SwipePanelLevel panelLevelSwipe;
        // Управление
        public Image[] controlTypeImage;

        [Header("Button Audio On/Off")]
        // Button Sound ON/OFF
        public Image imageSoundButton;
        public Sprite soundEnabled;                     // "ВКЛЮЧЕНА" спрайт кнопки
        public Sprite soundDisabled;                    // "ОТКЛЮЧЕНА" спрайт кнопки
        public Slider soundSlider;                      // слайдер регулировки громкости
        public float soundValue;                        // значение громкости

        [Header("Buttons Select Level")]
        // Button start selected Level
        public GameObject panelLevels;
        public GameObject levelButton;                  // Кнопка уровня
        public LevelButton[] levelButtons;              // Кнопки выбора уровня

        [Header("Main")]
        public Camera cameraMain;
        public AudioListener cameraAudioListener;
        public AudioSource soundEffects;                // звуковые эффекты
        public AudioSource music;                       // фоновая музыка
        public bool soundOn;                            // вкл/выкл звука
        public int controlType;                         // Тип управления: 0 - лево, 1 - право
        float ftimer = 0;

        [Header("IAP")]
        public GameObject iapMessage;
        public GameObject iapMessageGold;

        public void OpenGameURL(string sURL)
        {
        }

        public void btnQuit()
        {
            Application.Quit();
        }

        /// <summary>
        /// If levelMax is exactly 1, the single level loads directly with currentLevel 1. Otherwise
        /// the level selection popup replaces the main menu. PlayerPrefsLoad writes levelMax from
        /// LevelMax on Awake, so this branch follows the inspector value.
        /// </summary>
        public void btnStart()
        {
            // Time scale is set back to 1 before any scene load, because a value of 0 set
            // elsewhere would persist into the next scene.
            Time.timeScale = 1f;
            if (PlayerPrefs.GetInt("levelMax") == 1)
            {
                PlayerPrefs.SetInt("currentLevel", 1);   // Игра-платная версия
                textLoading.SetActive(true);
                Application.LoadLevel("Game");
            }
            else
            {
                popupMainMenu.SetActive(false);
                popupLevels.SetActive(true);

            }
        }
        public void btnLevel(int n)
        {
            Debug.Log("<color=yellow><b>Уровень " + n + " загружен</b></color>");
            Time.timeScale = 1f;
            // When the player has an age ability, the age selected in AgesShop is saved as the
            // level instead of the button number n. Otherwise n is saved.
            AgeAbility ageAbbility = Player.Instance.GetAbility<AgeAbility>();
            if (ageAbbility != null)
            {
                PlayerPrefs.SetInt("currentLevel", AgesShop.Instance.selectedAge);
                Debug.Log("Загрузка миссии по возрасту " + AgesShop.Instance.ageItems[AgesShop.Instance.selectedAge].age.name);
            }
            else
            {
                PlayerPrefs.SetInt("currentLevel", n);   // Игра-платная версия
                Debug.Log("Загрузка миссии " + n);
            }
            // Picking a level from the list always enters missions mode.
            PlayerPrefs.SetInt("MissionsMode", 1);
            textLoadingLevel.SetActive(true);
            Application.LoadLevel("Game");
        }


        // Загрузка Player Preferences
        public void PlayerPrefsLoad()
        {
            // levelMax is overwritten on every menu start, so the stored value always matches the
            // LevelMax field.
            PlayerPrefs.SetInt("levelMax", LevelMax);

            if (!PlayerPrefs.HasKey("sound"))
            {
                PlayerPrefs.SetFloat("sound", 1);
            }
            if (!PlayerPrefs.HasKey("currentLevel"))
            {
                PlayerPrefs.SetInt("currentLevel", 0);
            }

            // Level 1 starts at 0 stars, while other missing levels get -1 in the loop below. A
            // level moves from -1 to 0 only when the level before it has more than 0 stars.
            if (!PlayerPrefs.HasKey("levelStars1"))
            {
                PlayerPrefs.SetInt("levelStars1", 0);
            }

            for (int i = 1; i <= LevelMax; i++)
            {
                if (!PlayerPrefs.HasKey("levelStars" + i))
                {
                    PlayerPrefs.SetInt("levelStars" + i, -1);
                }
                // Example with LevelMax 3 and stars 2, -1, -1: at i = 1 level 1 has stars and
                // level 2 is -1, giving 2, 0, -1. Level 2 has 0 stars, so level 3 stays -1. The
                // levelMax check stops the last level from touching a key past the end.
                if (PlayerPrefs.GetInt("levelStars" + i) > 0 && i != PlayerPrefs.GetInt("levelMax"))
                {
                    if (PlayerPrefs.GetInt("levelStars" + (i + 1)) == -1)
                    {
                        PlayerPrefs.SetInt("levelStars" + (i + 1), 0);
                    }
                }
            }

            // Вывод кнопок для выбора уровней
            if (LevelMax != 1)
            {
                // Slot 0 reuses the levelButton already in the scene, and clones for levels 2 to
                // LevelMax fill slots 1 to LevelMax-1. When LevelMax is 1, the array stays as
                // assigned in the inspector.
                levelButtons = new LevelButton[LevelMax];
                levelButtons[0] = this.levelButton.GetComponent<LevelButton>();
                for (int i = 2; i <= LevelMax; i++)
                {
                    GameObject buttonLevelTemp = Instantiate(this.levelButton);
                    // Clones are parented under panelLevels so the grid lays them out. Scale is
                    // reset to 1 afterwards, because setting transform.parent keeps world scale.
                    buttonLevelTemp.transform.parent = panelLevels.transform;
                    buttonLevelTemp.name = "btnLevel" + i;
                    LevelButton lb = buttonLevelTemp.GetComponent<LevelButton>();
                    lb.levelNumber = i;
                    lb.textLevelNumber.text = i.ToString();
                    buttonLevelTemp.transform.localScale = new Vector3(1, 1, 1);
                    levelButtons[i - 1] = lb;
                }
            }

            // The grid is chosen by level count. Up to 4 levels get a constraint count of 1,
            // centered and raised by a tenth of screen width. Up to 8 get a count of 2, centered.
            // More than 8 get a count of 2 with swiping turned on.
            if (LevelMax <= 4)
            {
                panelLevel.transform.position += new Vector3(0f, Screen.width / 10, 0f);
                panelLevel.constraintCount = 1;
                panelLevel.childAlignment = TextAnchor.MiddleCenter;
                panelLevelSwipe.enabled = false;
            }
            else if (LevelMax <= 8)
            {
                panelLevel.constraintCount = 2;
                panelLevel.childAlignment = TextAnchor.MiddleCenter;
                panelLevelSwipe.enabled = false;
            }
            else if (LevelMax > 8)
            {
                panelLevel.constraintCount = 2;
                panelLevelSwipe.enabled = true;
                // LevelMax / 2 is integer division. Example with LevelMax 10 and screen height
                // 1080: 1080 * 1.33 - 5 * 1080 / 4.5 = 1436.4 - 1200 = 236.4. LevelMax 11 gives
                // the same result.
                panelLevelSwipe.leftBorderX = Screen.height * 1.33f - LevelMax / 2 * Screen.height / 4.5f;
            }

            // Reapplies the saved control type, defaulting to 0, which also refreshes the
            // highlight images.
            SetControlType(PlayerPrefs.GetInt("controlType", 0));
        }

        // Установка количества звезд уровня
        public void LoadLevelButtons()
        {
            // Requires levelButtons to hold LevelMax entries, as built in PlayerPrefsLoad. Button
            // i takes its stars from key levelStars(i+1).
            for (int i = 0; i < LevelMax; i++)
            {
                levelButtons[i].SetStars(PlayerPrefs.GetInt("levelStars" + (i + 1)));
            }
        }

        // Вкл/откл звук
        public void btnSoundOnOff()
        {
            // This local shadows the soundOn field, so the field is not changed here.
            bool soundOn;

            // soundOnOff defaults to 1, so the first press turns sound off.
            if (PlayerPrefs.GetInt("soundOnOff", 1) == 0)
            {
                PlayerPrefs.SetInt("soundOnOff", 1);        // Записываем, что звук ВКЛЮЧЕН
                soundOn = true;                             // Запуск звука
                imageSoundButton.sprite = soundEnabled;     // Кнопка звука - "ВКЛЮЧЕНА"
                soundSlider.value = PlayerPrefs.GetFloat("sound");
            }
            else
            {
                PlayerPrefs.SetInt("soundOnOff", 0);        // Записываем, что звук аключен
                // The volume is stored before the slider drops to 0, so switching sound back on
                // restores the earlier slider value from the sound key.
                PlayerPrefs.SetFloat("sound", soundSlider.value); // Запоминаем последний уровень громкости
                soundOn = false;                            // Отключение звука
                imageSoundButton.sprite = soundDisabled;    // Кнопка звука - "ОТКЛЮЧЕНА"
                soundSlider.value = 0;
            }
            // Muting works by disabling the camera's AudioListener. The AudioSources themselves
            // are left as they are.
            cameraAudioListener.enabled = soundOn;          // Включен/отключен звук - AudioListener
        }
        private void Awake()
        {
            // Runs in Awake, so prefs are seeded and level buttons exist before any component's
            // Start.
            PlayerPrefsLoad();
            mainPanel.SetActive(true);
        }
        //Save currentValue of audio
        public void SaveSoundValue()
        {
            PlayerPrefs.SetFloat("sound", soundSlider.value);
        }

        /// <summary>
        /// n must be a valid index into controlTypeImage. Every image is dimmed to 0.25 alpha, then
        /// only the chosen one is drawn fully opaque, and the choice is saved.
        /// </summary>
        public void SetControlType(int n)
        {
            controlType = n;
            for (int i = 0; i < controlTypeImage.Length; ++i)
            {
                controlTypeImage[i].color = new Color(1, 1, 1, 0.25f);
            }
            controlTypeImage[controlType].color = new Color(1, 1, 1, 1);
            PlayerPrefs.SetInt("controlType", controlType);
        }

        /// <summary>
        /// Loads the scene named "game" through SceneManager, while btnStart and btnLevel load
        /// "Game" through Application.LoadLevel.
        /// </summary>
        public void MissionsMode()
        {
            PlayerPrefs.SetInt("MissionsMode", 1);
            SceneManager.LoadScene("game");
           
        }

        /// <summary>
        /// A MissionsMode value of 0 marks free mode for the loaded scene.
        /// </summary>
        public void FreeMode()
        {
            PlayerPrefs.SetInt("MissionsMode", 0);
            SceneManager.LoadScene("game");
        }
    }

}
