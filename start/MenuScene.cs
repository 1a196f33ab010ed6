// Scene 1, menu: GameManager with the menu panels (Menu, Shop, SelectMode), MenuManager with its popups
// and level buttons, the settings, daily reward, counters and the player preview.
using System.Collections.Generic;
using BralaRel;
using LevelMenu;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void BuildMenu()
    {
        // Camera and AudioListener are added here, and both are handed to MenuManager at the end
        // of this method as cameraMain and cameraAudioListener.
        var camera = Build.Node("Main Camera", null, typeof(Camera), typeof(AudioListener));
        camera.tag = "MainCamera";
        var mm = Build.Add<MenuManager>("MenuManager");
        var settings = Build.Add<SettingsManager>("SettingsManager");
        var ui = Build.Add<UIController>("UIController");
        // The player is built as the menu's preview, and the returned Player is not kept here.
        BuildPlayer(true);

        // GameManager sits on the canvas: it finds the shop's ShopController among its children.
        var canvas = Build.Canvas("Canvas").transform;
        var gm = canvas.gameObject.AddComponent<GameManager>();
        canvas.gameObject.AddComponent<MainMenuView>().showTopPanel = false;

        // Top bar (MainMenuView removes it) and the main area with MenuManager's popups.
        var top = Build.Panel("PanelTop", canvas);
        mm.textCrystals = Build.Text("TextCrystals", top.transform);
        // The crystals text gets a CounterUpdater of type Crystals, which keeps its own counter on
        // it.
        mm.textCrystals.gameObject.AddComponent<CounterUpdater>().counterType = CounterType.Crystals;
        var main = Build.Panel("PanelMain", canvas);

        var popupMain = Build.Panel("PopupMainMenu", main.transform).transform;
        var popupLevels = Build.Panel("PopupLevels", main.transform, false).transform;
        var popupOptions = Build.Panel("PopupOptions", main.transform, false).transform;

        // Build.Button's third argument is the click handler, and LoadLevelButtons is added as an
        // extra listener on the same click.
        Build.Button("btnStart", popupMain, mm.btnStart).onClick.AddListener(mm.LoadLevelButtons);
        Build.Button("ButtonNextPanel", popupMain, gm.ButtonNextPanel);
        Build.Button("ButtonOpenShop", popupMain, gm.ButtonOpenShop);
        // The options button first sends its analytics event through the handler, then the Popup
        // listeners below hide the main popup and show the options.
        var options = Build.Button("btnOptions", popupMain, () => gm._FlurryEvent("Tap Settings MM"));
        Popup(options, popupMain, popupOptions);
        var sound = Build.Button("btnSoundOnOff", popupMain, mm.btnSoundOnOff);
        mm.soundEnabled = Build.Sprite("SoundOn");
        mm.soundDisabled = Build.Sprite("SoundOff");
        mm.imageSoundButton = Build.Image("SoundIcon", sound.transform, mm.soundEnabled);
        Build.Button("btnQuit", popupMain, mm.btnQuit);
        var scores = Build.Text("TextScores", popupMain);
        scores.gameObject.AddComponent<CounterUpdater>().counterType = CounterType.Score;
        // The same score text object is shared by GameManager and MenuManager.
        gm.textScores = mm.textScores = scores;
        mm.textLoading = LoadingLabel("TextLoading", popupMain, false);
        var daily = Build.Panel("DailyReward", popupMain).AddComponent<DailyReward>();
        // The array holds seven slots: Day1 to Day7, each with its own RewardDay sprite.
        daily.dayImages = new Image[7];
        for (int i = 0; i < 7; i++) daily.dayImages[i] = Build.Image("Day" + (i + 1), daily.transform, Build.Sprite("RewardDay" + (i + 1)));
        daily.todayImage = Build.Image("TodayReward", daily.transform);
        Build.Panel("AdsPlaceholder", popupMain).AddComponent<AdsPlaceholder>();

        // The level list: one template button, which MenuManager copies for levels 2..LevelMax.
        var levels = Build.Panel("PanelLevel", popupLevels);
        // Screen.width and Screen.height are ints, so the halves are integer divisions; for
        // example, a width of 1025 gives 512.
        levels.transform.position = new Vector3(Screen.width / 2, Screen.height / 2, 0);   // the swipe's right border
        mm.panelLevel = levels.AddComponent<GridLayoutGroup>();
        mm.panelLevelSwipe = levels.AddComponent<SwipePanelLevel>();
        var swipe = levels.AddComponent<PointerEvents>();
        // Pressing the level panel turns the swipe on, and releasing it turns the swipe off.
        swipe.down.AddListener(() => mm.panelLevelSwipe.SetActiveSwipe(true));
        swipe.up.AddListener(() => mm.panelLevelSwipe.SetActiveSwipe(false));
        mm.panelLevels = levels;
        mm.levelButton = LevelButtonTemplate(levels.transform).gameObject;
        // LevelMax is the number of levels, and the template built below is level 1.
        mm.LevelMax = LevelCount;
        Build.Button("MissionsMode", popupLevels, mm.MissionsMode);
        Build.Button("FreeMode", popupLevels, mm.FreeMode);
        // The null handler leaves the back button with only the two Popup listeners.
        Popup(Build.Button("btnBack", popupLevels, null), popupLevels, popupMain);
        mm.textLoadingLevel = LoadingLabel("TextLoadingLevel", popupLevels, false);

        // Options: the sound slider is shared by SettingsManager and MenuManager's sound button.
        settings.soundSlider = mm.soundSlider = Build.Slider("SoundSlider", popupOptions);
        // The sound value is saved on pointer up, so a drag saves once on release. Runner's slide
        // presses, sets the value, then releases to reach this listener.
        settings.soundSlider.gameObject.AddComponent<PointerEvents>().up.AddListener(mm.SaveSoundValue);
        settings.musicSlider = Build.Slider("MusicSlider", popupOptions);
        settings.licensesText = Build.Text("LicensesText", popupOptions);
        mm.controlTypeImage = new Image[2];
        for (int i = 0; i < 2; i++)
        {
            // The loop variable is copied because a for loop's variable is shared by every lambda.
            // Capturing i directly would make both buttons call SetControlType(2).
            int type = i;
            // Slot i of controlTypeImage holds the Image of the button that picks control type i.
            mm.controlTypeImage[i] = Build.Button("SetControlType" + i, popupOptions, () => mm.SetControlType(type)).GetComponent<Image>();
        }
        Popup(Build.Button("btnCloseOptions", popupOptions, null), popupOptions, popupMain);

        // The panels that ButtonNextPanel / ButtonPrevPanel walk: Menu, Shop, SelectMode.
        var shop = Build.Panel("Shop", canvas, false).transform;
        // The shop's single money text is MoneyCounter's only entry.
        ui.moneyCounters = new[] { Build.Text("Money", shop) };
        Build.Button("ButtonPrevPanel", shop, gm.ButtonPrevPanel);
        Build.Button("ButtonNextPanel", shop, gm.ButtonNextPanel);
        var mode = Build.Panel("SelectMode", canvas, false).transform;
        Build.Button("ButtonMissions", mode, () => gm.ButtonSelectMode(true));
        Build.Button("ButtonFreePlay", mode, () => gm.ButtonSelectMode(false));
        Build.Button("ButtonPrevPanel", mode, gm.ButtonPrevPanel);

        var loading = Build.Panel("Loading", canvas, false);
        LoadingLabel("LoadingText", loading.transform, true);
        var noMoney = Build.Panel("NoMoney", canvas, false);
        Build.Text("NotEnoughMoney", noMoney.transform, "Not enough money");
        // The close button hides its own NoMoney panel.
        Build.Button("ButtonCloseNoMoney", noMoney.transform, () => noMoney.SetActive(false));
        gm.infoText = Build.Text("InfoText", canvas);

        gm.settings = LoadSettings();
        gm.loadingPanel = mm.loadingPanel = loading;
        gm.noMoneyPanel = noMoney;
        // BuildShop fills the Shop panel, whose GameManager component is found through the canvas.
        BuildShop(ui, shop, true);
        // The order of this list is the order the next and previous buttons walk. The Menu entry
        // shows two objects, the top bar and the main area.
        gm.panels = new List<GameManager.Panel>
        {
            new GameManager.Panel { name = "Menu", state = GameManager.GameState.Menu, gameObjects = new[] { top, main } },
            new GameManager.Panel { name = "Shop", state = GameManager.GameState.Shop, gameObjects = new[] { shop.gameObject } },
            new GameManager.Panel { name = "SelectMode", state = GameManager.GameState.SelectMode, gameObjects = new[] { mode.gameObject } },
        };
        mm.popupMainMenu = popupMain.gameObject;
        mm.popupLevels = popupLevels.gameObject;
        mm.popupOptions = popupOptions.gameObject;
        mm.mainPanel = main;
        mm.cameraMain = camera.GetComponent<Camera>();
        mm.cameraAudioListener = camera.GetComponent<AudioListener>();
    }

    /// <summary>A button that closes one popup and opens another (two GameObject.SetActive calls in a scene).</summary>
    static void Popup(Button button, Transform close, Transform open)
    {
        // Two listeners run on one click: the current popup closes, then the target popup opens.
        button.onClick.AddListener(() => close.gameObject.SetActive(false));
        button.onClick.AddListener(() => open.gameObject.SetActive(true));
    }

    /// <summary>
    /// Each label shows "Loading" and gets a LoadingText. The menu's two labels start hidden, while
    /// the Loading panel's label starts active under a hidden panel.
    /// </summary>
    static GameObject LoadingLabel(string name, Transform parent, bool active)
    {
        var text = Build.Text(name, parent, "Loading");
        text.gameObject.AddComponent<LoadingText>();
        text.gameObject.SetActive(active);
        return text.gameObject;
    }

    /// <summary>Level 1's button: number, lock, stars; its clicks reach the copies too (listeners bound to it are rebound).</summary>
    static LevelButton LevelButtonTemplate(Transform parent)
    {
        // A null handler is passed so the level clicks can be added at the end of this method.
        var button = Build.Button("btnLevel1", parent, null);
        var level = button.gameObject.AddComponent<LevelButton>();
        level.levelNumber = 1;
        level.textLevelNumber = Build.Text("Number", button.transform, "1");
        level.spriteButtonOpened = Build.Sprite("LevelOpen");
        level.spriteButtonLocked = Build.Sprite("LevelLocked");
        level.locker = Build.Image("Locker", button.transform, Build.Sprite("Lock"));
        level.needInfo = Build.Panel("NeedInfo", button.transform, false);
        level.buyLevel = Build.Panel("BuyLevel", button.transform, false);
        level.starsBack = Build.Panel("StarsBack", button.transform);
        level.starsOpened = new GameObject[3];
        level.starsLocked = new GameObject[3];
        var on = Build.Sprite("StarOn");
        var off = Build.Sprite("StarOff");
        for (int i = 0; i < 3; i++)
        {
            // The locked star is created before the open star under StarsBack, so the open star is
            // the later sibling and draws on top.
            level.starsLocked[i] = Build.Image("NoStar" + (i + 1), level.starsBack.transform, off).gameObject;
            level.starsOpened[i] = Build.Image("Star" + (i + 1), level.starsBack.transform, on).gameObject;
        }
        // Both flag arrays hold one entry per level, sized by LevelCount.
        level.needInfoFlags = new bool[LevelCount];
        level.buyLevelFlags = new bool[LevelCount];
        // LoadLevel runs first, then PickLevel, the extension below, reports this button's number.
        button.onClick.AddListener(level.LoadLevel);
        button.onClick.AddListener(level.PickLevel);
        return level;
    }

    /// <summary>MenuManager.btnLevel with the clicked button's number (bound to the button, so each copy passes its own).</summary>
    static void PickLevel(this LevelButton button)
    {
        // FindObjectOfType takes the first active MenuManager in the scene, and the number comes
        // from the template or copy the listener is bound to.
        Object.FindObjectOfType<MenuManager>().btnLevel(button.levelNumber);
    }
}

/// <summary>Stands in for the EventTrigger entries of a scene: pointer down and up call the wired handlers.</summary>
public class PointerEvents : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// The events are created at declaration so listeners can be added right after AddComponent, as
    /// BuildMenu does. AddListener on an unset event would throw.
    /// </summary>
    public UnityEvent down = new UnityEvent();
    public UnityEvent up = new UnityEvent();

    /// <summary>
    /// The EventSystem calls this when a pointer goes down over this object.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) { down.Invoke(); }

    public void OnPointerUp(PointerEventData eventData) { up.Invoke(); }
}
