/*
 * Runs the game's top-level flow. It switches UI panels by game state, pauses and resumes play
 * through Time.timeScale, reloads the "game" and "menu" scenes, and keeps the player's money in
 * the PlayerPrefs key "scores". Awake reads saved state, picks menu or in-game music from the
 * scene name and subscribes to GameEvents. Init then runs once ads report loaded, or at once if
 * there is no ad component, and chooses the opening state and the shop controller. Buttons, Win,
 * Lose and Resurrect all pass through SetGameState, which shows the matching panel, plays its
 * music and swaps cameras. Many buttons first ask an Android Java class to show an ad, ignoring
 * any failure.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;
using UnityEngine.UI;
using CocosMarket;

using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using Pathfinding;
using System.Linq;
using LA_CanvasManager;
namespace BralaRel
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Filled lazily by the Instance getter.
        /// </summary>
        private static GameManager instance;

        public GameManagerSettings settings;

        /// <summary>
        /// Static, so once resolved it keeps its value across scene loads and new GameManager
        /// instances.
        /// </summary>
        private static string balanceSheet;

        /// <summary>
        /// Searches the scene only while the cache is null, so it can still return null when no
        /// GameManager exists.
        /// </summary>
        public static GameManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<GameManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Resolved once and then cached. CloudBookHelper.currentBookId wins when it is set;
        /// otherwise settings.cloudId is read through Instance. A book id set after the first read
        /// is never picked up.
        /// </summary>
        public static string balanceSheetId
        {
            get
            {
                if (balanceSheet == null)
                {
                    if (CloudBookHelper.currentBookId != null)
                    {
                        balanceSheet = CloudBookHelper.currentBookId;
                    }

                    if (balanceSheet == null)
                    {
                        balanceSheet = Instance.settings.cloudId;
                    }
                }
                return balanceSheet;
            }
        }

        /// <summary>
        /// Set in Awake: true when the lowercased active scene name does not contain "game", so a
        /// scene called "Menu" gives true.
        /// </summary>
        public static bool inMenu { get; private set; }

        public void OpenGameURL(string sURL)
        {

        }

        /// <summary>
        /// Restarts the missions if a MissionManager exists and the player's MakeChildAbility if
        /// present. Player.Instance itself must not be null.
        /// </summary>
        public void ResetProgress()
        {
            if (MissionManager.Instance != null) MissionManager.Instance.Restart();

            MakeChildAbility child = Player.Instance.GetAbility<MakeChildAbility>();
            if (child != null)
            {
                child.Restart();
            }
        }

        #region Animals

        public bool IsAngryAnimal
        {
            get { return settings.isAngryAnimal; }
        }

        #endregion

        public int paidVersionStartMoney
        {
            get { return settings.amazonStartMoney; }
        }

        /// <summary>
        /// Editor-only hook that renames each panel entry after its state, so inspector list rows
        /// read "Shop", "Pause" and so on instead of the element index.
        /// </summary>
        private void OnValidate()
        {
            if (panels != null)
            {
                foreach (var p in panels)
                {
                    p.name = p.state.ToString();
                }
            }
        }

        public enum GameState
        {
            Game,
            Pause,
            Shop,
            Win,
            Lose,
            Map,
            Tutorial,
            Menu,
            SelectMode,
            SelectOnline
        }

        /// <summary>
        /// One entry groups the objects shown for a state. Several entries may share a state and
        /// differ by interfaceType. targetMusicIndex points into music, and useMainCam chooses
        /// between the main camera and the other camera with a frozen backdrop.
        /// </summary>
        [System.Serializable]
        public class Panel
        {
            /// <summary>
            /// Filled by OnValidate; hidden because it only labels the list row.
            /// </summary>
            [HideInInspector] public string name;
            public GameState state;
            public GameObject[] gameObjects;
            public InterfaceTypes interfaceType;
            public Vector2 initialSize;
            public int targetMusicIndex;
            public bool useMainCam = true;
        }

        public void ButtonOpenShop()
        {
            SetGameState(GameState.Shop);
        }

        /// <summary>
        /// Walks forward from the current panel's index to the first entry whose state differs,
        /// then switches to that state. With panels [Menu, Menu, SelectMode] and current index 0, i
        /// reaches 2 and SelectMode opens. At i equal to 2 an ad with id 13 is requested, but only
        /// for the two phone values checked. If no later entry differs, nothing changes.
        /// </summary>
        public void ButtonNextPanel()
        {
            int currentIndex = this.panels.IndexOf(this.currentPanel);
            print("====>num:" + currentIndex);

            for (int i = currentIndex; i < this.panels.Count; i++)
            {
                if (this.panels[currentIndex].state != this.panels[i].state)
                {
                    print("====>num2:" + i);
                    if (i == 2)
                    {
                        
                        if (PlayerPrefs.GetString("PHONE")== "XIAOMI")
                        {
                            ShowAd("interstitial", 13);
                        }
                        else if (PlayerPrefs.GetString("PHONE") == "OPPO")
                        {
                            ShowAd("native", 13);
                        }
                    }
                    this.SetGameState(this.panels[i].state);
                    return;
                }
            }
        }
        /// <summary>
        /// Requests ad id 12, then walks backwards from the current index to the nearest entry with
        /// a different state. The ad type defaults to "native" and becomes "interstitial" only for
        /// one "PHONE" value.
        /// </summary>
        public void ButtonPrevPanel()
        {
            string adType = "native";
            if (PlayerPrefs.GetString("PHONE") == "XIAOMI")
            {
                adType = "interstitial";
            }
            else if (PlayerPrefs.GetString("PHONE") == "OPPO")
            {
                adType = "native";
            }
            try
            {
                // The empty catch swallows any exception from the Java call, so panel navigation
                // continues on devices or platforms where the call fails.
                new AndroidJavaClass("com.kdivs.KdTool").CallStatic("showKds", new object[]
                {
                            adType,
                            12
                });
            }
            catch
            {
            }



            
            int currentIndex = this.panels.IndexOf(this.currentPanel);
            print("====>num:" + currentIndex);
            for (int i = currentIndex; i >= 0; i--)
            {
                if (this.panels[currentIndex].state != this.panels[i].state)
                {
                    print("====>num2:" + i);

                    this.SetGameState(this.panels[i].state);
                    return;
                }
            }
        }

        /// <summary>
        /// Shows ad id 14, resets missions and player progress, and reloads the game scene.
        /// </summary>
        public void ButtonRestart()
        {
            string adType = "native";

            if (PlayerPrefs.GetString("PHONE") == "XIAOMI")
            {
                adType = "interstitial";
            }
            else if (PlayerPrefs.GetString("PHONE") == "OPPO")
            {
                adType = "native";
            }
            try
            {
                new AndroidJavaClass("com.kdivs.KdTool").CallStatic("showKds", new object[]
                {
                            adType,
                            14
                });
            }
            catch
            {
            }
            ResetProgress();
            // Time.timeScale is global and survives LoadScene, so it must be restored here or the
            // reloaded scene would stay frozen after a pause or loss.
            Time.timeScale = 1f;
            SceneManager.LoadScene("game");
        }

        /// <summary>
        /// The log prints the level number before the increment.
        /// </summary>
        public void ButtonNextLevel()
        {
            Debug.Log("<color=yellow><b>Уровень " + (PlayerPrefs.GetInt("currentLevel") + 1) + " загружен</b></color>");

            Time.timeScale = 1f;

            // Advances only while below levelMax, so on the last level the same level reloads.
            // Example: currentLevel 4 with levelMax 5 becomes 5; at 5 it stays 5.
            if (PlayerPrefs.GetInt("currentLevel") < PlayerPrefs.GetInt("levelMax"))
            {
                PlayerPrefs.SetInt("currentLevel", PlayerPrefs.GetInt("currentLevel") + 1);
            }

            SceneManager.LoadScene("game");
        }

        /// <summary>
        /// Requests ad id 9, unfreezes time so the menu scene is not paused, then loads "menu".
        /// </summary>
        public void ButtonMainMenu()
        {
            string adType = "native";
            if (PlayerPrefs.GetString("PHONE") == "XIAOMI")
            {
                adType = "interstitial";
            }
            else if (PlayerPrefs.GetString("PHONE") == "OPPO")
            {
                adType = "native";
            }
            try
            {
                new AndroidJavaClass("com.kdivs.KdTool").CallStatic("showKds", new object[]
                {
                            adType,
                            9
                });
            }
            catch
            {
            }
            Time.timeScale = 1f;
            SceneManager.LoadScene("menu");


        }

        /// <summary>
        /// Pausing requests ad id 5 and freezes scaled time before showing the Pause panel.
        /// Resuming shows no ad and returns to the Game state.
        /// </summary>
        public void ButtonPause(bool pauseOn)
        {
            if (pauseOn)
            {
                string adType = "native";
                if (PlayerPrefs.GetString("PHONE") == "XIAOMI")
                {
                    adType = "interstitial";
                }
                else if (PlayerPrefs.GetString("PHONE") == "OPPO")
                {
                    adType = "native";
                }
                try
                {
                    new AndroidJavaClass("com.kdivs.KdTool").CallStatic("showKds", new object[]
                    {
                            adType,
                            5
                    });
                }
                catch
                {
                }

                Time.timeScale = 0f;
                SetGameState(GameState.Pause);
            }
            else
            {
                Time.timeScale = 1f;
                SetGameState(GameState.Game);
            }
        }

        /// <summary>
        /// Shows no ad. It clears the AdRewardManager game-scene flag while the shop is open and
        /// sets it again on close, freezing and unfreezing time around it.
        /// </summary>
        public void ButtonShop(bool shopOn)
        {
            if (shopOn)
            {
                AdRewardManager.Instance.SetGameSceneFlag(false);
                Time.timeScale = 0f;
                SetGameState(GameState.Shop);
            }
            else
            {
                Time.timeScale = 1f;
                AdRewardManager.Instance.SetGameSceneFlag(true);
                SetGameState(GameState.Game);
            }
        }

        /// <summary>
        /// Opening requests ad id 6 and lets the map controller prepare before time freezes and the
        /// Map panel shows. Closing simply resumes play.
        /// </summary>
        public void ButtonMap(bool mapOn)
        {
            if (mapOn)
            {
                string adType = "native";
                if (PlayerPrefs.GetString("PHONE") == "XIAOMI")
                {
                    adType = "interstitial";
                }
                else if (PlayerPrefs.GetString("PHONE") == "OPPO")
                {
                    adType = "native";
                }
                try
                {
                    new AndroidJavaClass("com.kdivs.KdTool").CallStatic("showKds", new object[]
                    {
                            adType,
                            6
                    });
                }
                catch
                {
                }
                UIController.Instance.mapController.OnOpen();
                Time.timeScale = 0f;
                SetGameState(GameState.Map);
            }
            else
            {
                Time.timeScale = 1f;
                SetGameState(GameState.Game);
            }
        }

        /// <summary>
        /// Stores the choice as MissionsMode, 1 for missions and 0 for free play, for the game
        /// scene to read. It shows the loading panel while the scene loads.
        /// </summary>
        public void ButtonSelectMode(bool missionMode)
        {

            AnalyticsPack.Analytics.Instance.events.SendEventByName("Start Mode " + (missionMode ? "Missions" : "Free Play"));

            PlayerPrefs.SetInt("MissionsMode", (!missionMode ? 0 : 1));

            if (loadingPanel)
            {
                loadingPanel.SetActive(true);
            }

            SceneManager.LoadScene("game");
        }

        /// <summary>
        /// Passes the tap on only when the global cheats flag is on and a Cheats instance exists;
        /// otherwise the tap is ignored.
        /// </summary>
        public void TapEnableCheats(bool left)
        {
            if (GameSettingsFlags.cheats)
            {
                if (Cheats.Instance != null)
                {
                    Cheats.Instance.TapEnableCheats(left);
                }
            }
          
        }

        /// <summary>
        /// Behaviour depends on the "GAMETYPE" preference. "ONLINE" shows a fixed toast through the
        /// Java class for every event. "AD" maps two event names to ads: the settings tap gives ad
        /// id 10, typed by phone, and the reward tap gives video ad id 4. Any other type or event
        /// name only prints.
        /// </summary>
        public void _FlurryEvent(string eventName)
        {
            print("====> eventName:" + eventName);

            string type = PlayerPrefs.GetString("GAMETYPE");
            if (type == "ONLINE")
            {
                try
                {
                     new AndroidJavaClass("com.kdivs.KdTool").CallStatic("toast", new object[]
                    {
                            "广告暂未开启"
                    });
                }
                catch
                {
                }
              
            }
            else if (type == "AD")
            {
                if (eventName == "Tap Settings MM")//游戏设置
                {
                    int adID = 10;
                    if (PlayerPrefs.GetString("PHONE") == "XIAOMI")
                    {
                        ShowAd("interstitial", adID);
                    }
                    else if (PlayerPrefs.GetString("PHONE") == "OPPO")
                    {
                        ShowAd("native", adID);
                    }
                }
                else if (eventName == "Tap Reward NoMoney Shop")//icon领取奖励
                {
                    int adID = 4;

                    ShowAd("video", adID);
                }
            }

        }
       
        /// <summary>
        /// Freezes play, pays the level's score into money, shows the Win panel and sets the star
        /// icons. The star arrays need at least three entries each.
        /// </summary>
        public void Win()
        {
            Time.timeScale = 0f;
            int _stars = 0;

            AddMoney(ScoresOnCurrentLevel);
            SetGameState(GameState.Win);

            // Thresholds: 300 or more gives 3 stars, 200 to 299 gives 2, anything lower gives 1,
            // so even a score of 0 earns one star. Example: 250 gives 2.
            if (ScoresOnCurrentLevel >= 300)
            {
                _stars = 3;
            }
            else if (ScoresOnCurrentLevel >= 200)
            {
                _stars = 2;
            }
            else
            {
                _stars = 1;
            }

            // The first _stars slots show the enabled icon and the rest show the disabled one, so
            // each of the three slots ends up with exactly one visible icon.
            for (int i = 0; i < _stars; i++)
            {
                starsEnabled[i].SetActive(true);
                starsDisabled[i].SetActive(false);
            }
            for (int i = _stars; i < 3; i++)
            {
                starsEnabled[i].SetActive(false);
                starsDisabled[i].SetActive(true);
            }

            //save this result
            if (PlayerPrefs.GetInt("levelStars" + PlayerPrefs.GetInt("currentLevel")) < _stars)
            {
                // Only raises the stored best. The key is "levelStars" plus the level number, for
                // example "levelStars3", so a replay with fewer stars keeps the old record.
                PlayerPrefs.SetInt("levelStars" + PlayerPrefs.GetInt("currentLevel"), _stars);
            }
        }

        /// <summary>
        /// Requests ad id 7, freezes play and shows the Lose panel. Only in angry-animal mode does
        /// a loss also compute records and pay money.
        /// </summary>
        public void Lose()
        {
            string adType = "native";
            if (PlayerPrefs.GetString("PHONE") == "XIAOMI")
            {
                adType = "interstitial";
            }
            else if (PlayerPrefs.GetString("PHONE") == "OPPO")
            {
                adType = "native";
            }

            try
            {
                new AndroidJavaClass("com.kdivs.KdTool").CallStatic("showKds", new object[]
                {
                            adType,
                            7
                });
            }
            catch
            {
            }
            Time.timeScale = 0f;
            SetGameState(GameState.Lose);

            if (IsAngryAnimal)
            {
                CalculateRecords();
            }
        }

        /// <summary>
        /// Score is meters × 0.5 plus killedReward plus spawned animals × 2.5, with each part
        /// truncated by the int cast. Example: 101 meters, killedReward 40 and 3 spawned give 50 +
        /// 40 + 7 = 97. The total is shown and then added to money.
        /// </summary>
        private void CalculateRecords()
        {
            RecordsCounter counter = RecordsCounter.Instance;

            int metersCount = (int)(counter.meters * 0.5f);
            int animlasKilledReward = (int)(counter.killedReward);
            int spawnedAnimalsReward = (int)(counter.spawnedAnimals * 2.5f);

            ScoresOnCurrentLevel = metersCount + animlasKilledReward + spawnedAnimalsReward;

            UIController.Instance.ShowTotalRecords((int)counter.meters, counter.killedAnimals, counter.spawnedAnimals, ScoresOnCurrentLevel);

            AddMoney(ScoresOnCurrentLevel);
        }

        /// <summary>
        /// Writes the settings asset's flag, which is the value IsAngryAnimal reads.
        /// </summary>
        public void SetAngryAnimal(bool isAngryAnimal)
        {
            settings.isAngryAnimal = isAngryAnimal;
        }

        [SerializeField, Header("Game Parameters")]
        private bool isAngryAnimal;

        public AudioClip[] music;
        /// <summary>
        /// Reset to 0 in Awake and paid out by Win or CalculateRecords. scores is the money
        /// balance, mirrored in the "scores" preference.
        /// </summary>
        public int ScoresOnCurrentLevel;
        public int scores;
        public int crystals;
        public int xp;

        [Header("GUI")]
        public GameObject[] starsEnabled;
        public GameObject[] starsDisabled;
        public GameObject noMoneyPanel;
        public GameObject loadingPanel;
        public Text infoText;
        private Coroutine infoCoroutine;
        public Text textScores;
        #region MainCamera
        [Header("Main Camera")]
        public Camera cameraMain;
        public Camera otherCamera;
        public RawImage backgroundCamImage;
        /// <summary>
        /// The render texture is created in Awake at screen size and destroyed in OnDestroy.
        /// tempTexture2D holds the latest frame captured by SetCanvasBackground.
        /// </summary>
        internal RenderTexture mainScreenRenderTexture;
        internal Texture2D tempTexture2D;
        #endregion


        public Transform mapMarksContainer;

        /// <summary>
        /// True on a first run, because a missing "tutorialShown" key reads as 0. It is only
        /// evaluated in the game scene.
        /// </summary>
        bool tutorial;

        public GameState state;

        public List<Panel> panels;

        /// <summary>
        /// The panel last activated by SetGameState. It is null before the first switch, which is
        /// why that switch skips the camera backdrop.
        /// </summary>
        protected Panel currentPanel;

        public Text levelReward;

        [HideInInspector]
        public ShopController shopController;
        public InterfaceChanger interfaceChanger;

        [HideInInspector]
        public bool isAlternativeUI;

        private int garbageCollectorHelper;

        /// <summary>
        /// Order matters here. The music array needs at least one slot because music[0] is assigned
        /// below, and loadingPanel and UIController.Instance must exist.
        /// </summary>
        void Awake()
        {
            print("====>GameManager.name:"+ name);

            if (interfaceChanger == null)
            {
                interfaceChanger = InterfaceChanger.Instance;
            }

            if (interfaceChanger != null)
            {
                isAlternativeUI = (interfaceChanger.interfaceType == InterfaceTypes.Alternative);
            }

            if (this.music == null || this.music.Length == 0)
            {
                this.music = new AudioClip[1];
            }
            inMenu = !SceneManager.GetActiveScene().name.ToLower().Contains("game");

            // Writes the key so it exists before anything reads the balance.
            if (!PlayerPrefs.HasKey("scores"))
            {
                PlayerPrefs.SetInt("scores", 0);
            }

            if (balanceSheet == null)
            {
                if (CloudBookHelper.currentBookId != null)
                {
                    balanceSheet = CloudBookHelper.currentBookId;
                }
            }

            SettingsManager.Instance.licensesText.text = settings.licensesText;

                // In the game scene, each load rereads the tutorial flag, hooks level completion
                // and clears the resurrection flag, so a resurrection counts once per level load.
                if (!inMenu)
                {
                    tutorial = PlayerPrefs.GetInt("tutorialShown") == 0;
                    GameEvents.OnWinLevel += CompleteTask;
                    music[0] = settings.inGameMusic;
                    PlayerPrefs.SetInt("useRessurrect", 0);
                }
                else
                {
                    music[0] = settings.inMenuMusic;
                }
            

            ScoresOnCurrentLevel = 0;
            scores = PlayerPrefs.GetInt("scores");
            UIController.Instance.SetMoney(scores);
            // Sized to the screen as it is at Awake with a 16-bit depth buffer; the main camera is
            // rendered into it for the menu backdrop.
            mainScreenRenderTexture = new RenderTexture(Screen.width, Screen.height, 16);
            // Stays visible until OnAdsLoaded runs Init and hides it.
            loadingPanel.SetActive(true);

            GameEvents.OnAddMoney += AddMoney;
            GameEvents.OnClearPrefs += ClearPlayerPrefs;

            //Проверяет наличие компонента.
            //Если он есть, запрашивает сообщение “OnAdsLoaded”.
            if (FindObjectOfType<UnityMonetizationContent>() != null)
            {
                // Init is deferred until the ad component reports it has loaded.
                UnityMonetizationContent.AddOnLoadListener(OnAdsLoaded);
            }
            else
            {
                // Without the ad component, Init runs synchronously inside Awake, so the first
                // state switch happens before other objects' Start.
                OnAdsLoaded(true);
            }
        }

        /// <summary>
        /// On a won level, reports progress of 10000 for the current mission task's type.
        /// </summary>
        public void CompleteTask()
        {
            if (Mission.Instance != null) Mission.Progress(Mission.Instance.tasks[Mission.Instance.currentTask].type, 10000);
        }

        /// <summary>
        /// Wipes every preference, shows the Pause panel unless it is already up, and reloads build
        /// index 0 asynchronously behind the loading panel.
        /// </summary>
        public void ClearPlayerPrefs()
        {
            PlayerPrefs.DeleteAll();
            if (state != GameState.Pause)
                SetGameState(GameState.Pause);
            if (loadingPanel)
            {
                loadingPanel.SetActive(true);
            }

            SceneManager.LoadSceneAsync(0);
        }

        /// <summary>
        /// Pays out by the reward type the AdRewardManager recorded. 2 resurrects the player, 1
        /// adds money and closes the no-money panel, 0 adds money. The amount comes from the ad
        /// content keyed "reward" plus the type, such as "reward1", truncated to int. Other values
        /// do nothing.
        /// </summary>
        public void GetReward()
        {
            int rewardType = AdRewardManager.Instance.currentRewardType;

            switch (rewardType)
            {
                case 2:
                    AnalyticsPack.Analytics.Instance.events.SendEventByName("Reward Continue Earned");
                    Resurrect();
                    break;
                case 1:
                    AnalyticsPack.Analytics.Instance.events.SendEventByName("Reward NoMoney Shop Earned");
                    AddMoney((int)UnityMonetizationContent.GetDelay("reward" + rewardType, false));
                    noMoneyPanel.SetActive(false);
                    break;
                case 0:
                    AnalyticsPack.Analytics.Instance.events.SendEventByName("Reward FreeMoney Shop Earned");
                    AddMoney((int)UnityMonetizationContent.GetDelay("reward" + rewardType, false));
                    break;
            }
        }

        /// <summary>
        /// The flag argument is not used; any callback runs Init and hides the loading panel.
        /// </summary>
        private void OnAdsLoaded(bool check)
        {
            Init();
            loadingPanel.SetActive(false);
        }

        void OnDestroy()
        {
            // Unsubscribes so the static ad load event and game events do not call a destroyed manager.
            UnityMonetizationContent.RemoveOnLoadListener(OnAdsLoaded);
            GameEvents.OnWinLevel -= CompleteTask;
            GameEvents.OnAddMoney -= AddMoney;
            GameEvents.OnClearPrefs -= ClearPlayerPrefs;
            // The textures made for the menu backdrop go with the manager.
            Destroy(mainScreenRenderTexture);
            if (tempTexture2D != null) Destroy(tempTexture2D);
        }

        /// <summary>
        /// Loads cloud data, then picks the opening state. Outside a scene named exactly "game", it
        /// opens the Menu, first dropping SelectMode panels in angry-animal mode. In the game
        /// scene, a first run opens the frozen Tutorial and marks it shown; otherwise play starts.
        /// </summary>
        void Init()
        {
            if (CloudHelper.Instance != null)
            {
                CloudHelper.Instance.LoadData();
            }

            Scene scene = SceneManager.GetActiveScene();

            if (!scene.name.Equals("game"))
            {
                if (IsAngryAnimal)
                {
                    Debug.Log("AngryAnimal, панель выбора режима удалена");
                    panels.RemoveAll(o => o.state == GameState.SelectMode);
                }
                SetGameState(GameState.Menu);

            }
            else
            {
                if (!tutorial)
                    SetGameState(GameState.Game);
                else
                {
                    Time.timeScale = 0f;
                    SetGameState(GameState.Tutorial);
                    PlayerPrefs.SetInt("tutorialShown", 1);
                }
            }

            // Prefers the ShopController inside the first Shop panel that matches the current
            // interface type, searching inactive children too. If none matches, it falls back to
            // any ShopController under this object. Initialize runs only when one is found.
            bool requiredInterfaceShopFinded = false;

            if (interfaceChanger != null)
            {
                foreach (Panel o in panels)
                {
                    if (o.state == GameState.Shop && interfaceChanger.interfaceType == o.interfaceType)
                    {
                        foreach (GameObject obj in o.gameObjects)
                        {
                            shopController = obj.GetComponentInChildren<ShopController>(true);
                            if (shopController != null)
                            {
                                requiredInterfaceShopFinded = true;
                                break;
                            }
                        }
                    }
                    if (requiredInterfaceShopFinded)
                    {
                        break;
                    }
                }
            }

            if (!requiredInterfaceShopFinded)
            {
                shopController = GetComponentInChildren<ShopController>(true);
            }

            if (shopController != null)
            {
                shopController.Initialize();
            }
        }

        /// <summary>
        /// Resumes play after the tutorial panel, undoing the freeze set in Init.
        /// </summary>
        public void ExitTutorial()
        {
            SetGameState(GameState.Game);
            Time.timeScale = 1f;
        }

        /// <summary>
        /// A balance equal to the price is enough: 100 against 100 leaves 0 and returns true. On
        /// failure the balance is untouched and the no-money panel opens if it is assigned.
        /// </summary>
        public bool Buy(int price)
        {
            if (this.scores >= price)
            {
                this.scores -= price;
                PlayerPrefs.SetInt("scores", this.scores);
                UIController.Instance.SetMoney(this.scores);
                return true;
            }

            if (noMoneyPanel)
            {
                noMoneyPanel.SetActive(true);
            }

            return false;
        }

        /// <summary>
        /// No bounds are applied, so a negative amount lowers the balance. Each change is saved and
        /// shown at once. It also handles GameEvents.OnAddMoney.
        /// </summary>
        public void AddMoney(int add)
        {
            this.scores += add;
            PlayerPrefs.SetInt("scores", this.scores);
            UIController.Instance.SetMoney(this.scores);
        }

        /// <summary>
        /// The camera must have a targetTexture. The caller owns the returned texture and must
        /// destroy it.
        /// </summary>
        Texture2D RTImage(Camera cam)
        {
            // The Render Texture in RenderTexture.active is the one
            // that will be read by ReadPixels.
            var currentRT = RenderTexture.active;
            RenderTexture.active = cam.targetTexture;

            // Render the camera's view.
            cam.Render();

            // Make a new texture and read the active Render Texture into it.
            Texture2D image = new Texture2D(cam.targetTexture.width, cam.targetTexture.height);
            image.ReadPixels(new Rect(0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0);
            image.Apply();

            // Replace the original active Render Texture.
            RenderTexture.active = currentRT;
            return image;
        }
        /// <summary>
        /// A panel is active when its state matches and, if an InterfaceChanger instance exists,
        /// its interfaceType is Any or equals the manager's interfaceChanger type. Null objects are
        /// skipped.
        /// </summary>
        public void SetGameState(GameState _state)
        {
            this.state = _state;

            foreach (Panel p in this.panels)
            {
                bool state = p.state == this.state;
                if (InterfaceChanger.Instance != null)
                {
                    if (state)
                        state = p.interfaceType == InterfaceTypes.Any || p.interfaceType == interfaceChanger.interfaceType;
                }

                foreach (GameObject g in p.gameObjects)
                {
                    if (g != null)
                    {
                        g.SetActive(state);
                    }
                }

                // When several entries match, each becomes currentPanel in turn and starts its
                // music, so the last match in list order wins. A music index beyond the array
                // plays nothing new.
                if (state)
                {
                    if (currentPanel != null)
                    { // меняем канву
                        SetCanvasBackground(p);
                    }

                    currentPanel = p;

                    if (currentPanel.targetMusicIndex < this.music.Length)
                    {
                   
                            SoundManager.PlayMusic(music[currentPanel.targetMusicIndex], 1f, true, true, 0.5f, 0.5f);
                    
                    }
                }
            }
        }

        /// <summary>
        /// Both cameras must be set, or nothing changes. Going from a main-camera panel to one
        /// without it captures the main camera's frame into the render texture and shows it as a
        /// still backdrop. Afterwards the main camera is active only for useMainCam panels, and the
        /// other camera and backdrop otherwise.
        /// </summary>
        private void SetCanvasBackground(Panel panel)
        {
            if (cameraMain != null && otherCamera != null)
            {
                bool setToMenu = (currentPanel.useMainCam && !panel.useMainCam);
                if (setToMenu)
                {
                    cameraMain.targetTexture = mainScreenRenderTexture;
                    cameraMain.Render();
                    // The previous capture is destroyed before it is replaced, so only one copy is
                    // held.
                    if (tempTexture2D != null) Destroy(tempTexture2D);
                    tempTexture2D = RTImage(cameraMain);
                    // Clearing the target sends the main camera's output back to the screen for
                    // later main-camera panels.
                    cameraMain.targetTexture = null;
                    backgroundCamImage.texture = mainScreenRenderTexture;
                }
                cameraMain.gameObject.SetActive(panel.useMainCam);
                otherCamera.gameObject.SetActive(!panel.useMainCam);
                backgroundCamImage.gameObject.SetActive(!panel.useMainCam);
            }
        }

        public void PaidResurrect()
        {
        }
        /// <summary>
        /// Resumes play, then revives through the player's Health ability and records the use in
        /// "useRessurrect", which Awake clears on the next game load. Without that ability it calls
        /// Lose, which shows an ad and the Lose panel.
        /// </summary>
        public void Resurrect()
        {
            SetGameState(GameState.Game);
            Time.timeScale = 1f;
            Health health = Player.Instance.GetAbility<Health>();
            if (health)
            {
                health.Resurrect();
                AnalyticsPack.Analytics.Instance.events.SendEventByName("Use Ressurrection");
                PlayerPrefs.SetInt("useRessurrect", 1);
            }
            else
            {
                Lose();
            }
        }

        /// <summary>
        /// Stopping the running coroutine lets a new message restart the full display time instead
        /// of fading with the old timer.
        /// </summary>
        public void ShowInfo(string info)
        {
            if (infoCoroutine != null)
                StopCoroutine(infoCoroutine);

            infoCoroutine = StartCoroutine(ShowInfoCoroutine(info));
        }

        /// <summary>
        /// Shows the text fully opaque, then fades it out over one real-time second.
        /// </summary>
        IEnumerator ShowInfoCoroutine(string info)
        {
            infoText.text = info;
            Color c = Color.white;
            infoText.color = c;
            // WaitForSeconds uses scaled time, so while timeScale is 0 the message stays until
            // play resumes.
            yield return new WaitForSeconds(3);
            float time = Time.realtimeSinceStartup;
            while (time + 1 > Time.realtimeSinceStartup && c.a > 0)
            {
                // Alpha is the real time left in the fade. Example: 0.25 seconds in gives alpha
                // 0.75.
                c.a = time + 1 - Time.realtimeSinceStartup;
                infoText.color = c;
                yield return 0;
            }
            // Forces full transparency in case the last frame left a small alpha.
            c.a = 0;
            infoText.color = c;
        }

        /// <summary>
        /// Video ads pass a third string argument to the Java call; other types send only the type
        /// and id. Exceptions are ignored.
        /// </summary>
        public static void ShowAd(string AdType, int AdId)
        {
            if (AdType == "video")
            {
                try
                {
                    new AndroidJavaClass("com.kdivs.KdTool").CallStatic("showKds", new object[]
                    {
                            AdType,
                            AdId,
                            "CanvasMenu,VideoReward,adid"
                    });
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    new AndroidJavaClass("com.kdivs.KdTool").CallStatic("showKds", new object[]
                    {
                            AdType,
                            AdId
                    });
                }
                catch
                {
                }
            }
            
        }

        /// <summary>
        /// Adds a fixed 200 to the balance, which is saved at once.
        /// </summary>
        public void VideoReward()
        {
            AddMoney(200);
        }
    }
}
