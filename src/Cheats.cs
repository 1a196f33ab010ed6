/*
 * In-game debug panel that persists across scenes as a single instance. It exists only when
 * GameSettingsFlags.cheats is set and stays hidden until alternating taps enable it. With
 * collectLogs on, it records Unity log messages in a static list and shows the newest twenty that
 * pass the type filters. After each scene load it wires a click on every stat bar that has a
 * matching StatAbility so the click fills that stat. Other handlers pause the game, add money,
 * wipe saved prefs, finish the current task or resurrect the player.
 */
using BralaRel;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Cheats : MonoBehaviour
{
    private static Cheats instance;
    /// <summary>
    /// Static, so collected records outlive scene changes.
    /// </summary>
    static List<Log> log = new List<Log>();

    public bool collectLogs;
    public GameObject[] logPanels;
    public Text logText;

    public bool showErrors;
    public bool showAssert;
    public bool showWarnings;
    public bool showLogs;
    public bool showExceptions;

    /// <summary>
    /// Rebuilt on each scene load, with one entry per stat bar matched to an ability.
    /// </summary>
    internal List<StatAbilityCheat> statCheats;

    public GameObject cheatsPanel;
    public Image enableCheatsPanelButton;
    public int neededTaps = 10;
    private int tapCount = 0;
    private float onOpenTimescale;
    private bool prevTap = false;

    /// <summary>
    /// When cheats are off, the getter destroys the found object and returns null, so callers must
    /// handle null.
    /// </summary>
    public static Cheats Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<Cheats>();
            if (!GameSettingsFlags.cheats && instance != null)
            {
                Destroy(instance.gameObject);
                return null;
            }
            else
                return instance;
        }
    }

    public static void Test()
    {
    }

    private void Awake()
    {
        if (!GameSettingsFlags.cheats)
        {
            Destroy(gameObject);
            return;
        }

        // The first copy becomes the instance and is hidden with SetActive(false), and later
        // copies destroy themselves. Log subscription happens only here, paired with the removal
        // in OnDestroy.
        if (instance != this)
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                if (collectLogs)
                    Application.logMessageReceived += OnMessageReceived;
                gameObject.SetActive(false);
                instance = this;
            }
        }
        DontDestroyOnLoad(gameObject);

        SubscribeForAds();

        foreach (var panel in logPanels)
            if (panel != null)
                panel.SetActive(collectLogs);

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Does nothing while the cheats object is inactive, so stat buttons are wired only in
        // scenes loaded after EnableCheats.
        if (!gameObject.activeInHierarchy) return;

        SubscribeForAds();

        if(UIController.Instance != null)
        {
            var panel = UIController.Instance.statsLayout;
            if(panel != null)
            {
                statCheats = new List<StatAbilityCheat>();
                // Includes inactive bars. Each bar is paired with the first StatAbility whose
                // statBar is that bar, and bars with no match are dropped.
                var barsList = new List<StatBar>(panel.GetComponentsInChildren<StatBar>(true));
                var abilities = Player.Instance.GetAbilities<StatAbility>();
                while (barsList.Count > 0)
                {
                    var ability = abilities.Find(o => o.statBar == barsList[0]);
                    if (ability == null)
                    {
                        barsList.RemoveAt(0);
                        continue;
                    }
                    var button = barsList[0].GetComponent<Button>();
                    var cheat = new StatAbilityCheat(ability, barsList[0], button);
                    // A bar without a Button still gets a cheat entry, but has nothing to click.
                    if(button != null)
                    {
                        button.enabled = true;
                        button.onClick.AddListener(cheat.ClickCheat);
                    }
                    statCheats.Add(cheat);
                    barsList.RemoveAt(0);
                }
            }
        }
    }

    void SubscribeForAds()
    {
    }

    void OnShowAds()
    {
        enableCheatsPanelButton.StartCoroutine(OnShowAdsCoroutine());
    }

    IEnumerator OnShowAdsCoroutine()
    {
        Color from = Color.white;
        Color to = Color.black;
        from.a = 0.7f;
        to.a = 0.7f;
        // f falls from π to 0 in unscaled time, so the fade runs about π seconds even while
        // paused. (cos f + 1) / 2 goes from 0 to 1, moving the color from white to black at 0.7
        // alpha.
        for (float f = Mathf.PI; f >= 0; f -= Time.unscaledDeltaTime)
        {
            enableCheatsPanelButton.color = Color.Lerp(from, to, (Mathf.Cos(f) + 1.0f) * 0.5f);
            yield return null;
        }
    }

    private void OnDestroy()
    {
        if (collectLogs)
            Application.logMessageReceived -= OnMessageReceived;
    }

    private class Log
    {
        public string condition;
        public string stackTrace;
        public LogType type;
        public Log(string condition, string stackTrace, LogType type)
        {
            this.condition = condition;
            this.stackTrace = stackTrace;
            this.type = type;
        }
    }

    void OnMessageReceived(string condition, string stackTrace, LogType type)
    {
        if (log == null)
            log = new List<Log>();
        log.Add(new Log(condition, stackTrace, type));
        // The text is rebuilt only while it is visible. OpenPanel rebuilds it when the panel
        // opens.
        if (logText.gameObject.activeInHierarchy)
            UpdateLogText();
    }

    void UpdateLogText()
    {
        logText.text = string.Empty;
        // count walks back from the newest record, so lines appear newest first. The loop stops
        // after 20 shown lines or once every record has been checked. Example with 30 records and
        // only errors shown: it scans from the newest until 20 errors are added or all 30 are
        // checked.
        int added = 1;
        int count = 0;
        while (true)
        {
            if (added > 20)
                break;
            if (log.Count - added < 0 || count >= log.Count)
                break;
            count++;
            Log current = log[log.Count - count];
            switch (current.type)
            {
                case LogType.Error:
                    if (showErrors)
                    {
                        AddLogText(current);
                        added++;
                    }
                    break;
                case LogType.Assert:
                    if (showAssert)
                    {
                        AddLogText(current);
                        added++;
                    }
                    break;
                case LogType.Warning:
                    if (showWarnings)
                    {
                        AddLogText(current);
                        added++;
                    }
                    break;
                case LogType.Log:
                    if (showLogs)
                    {
                        AddLogText(current);
                        added++;
                    }
                    break;
                case LogType.Exception:
                    if (showExceptions)
                    {
                        AddLogText(current);
                        added++;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Each filter toggle rebuilds the text at once with the new filter.
    /// </summary>
    public void ChangeErrorValue(bool value)
    {
        showErrors = value;
        UpdateLogText();
    }

    public void ChangeAssertsValue(bool value)
    {
        showAssert = value;
        UpdateLogText();
    }

    public void ChangeWarningsValue(bool value)
    {
        showWarnings = value;
        UpdateLogText();
    }

    public void ChangeLogsValue(bool value)
    {
        showLogs = value;
        UpdateLogText();
    }

    public void ChangeExceptionsValue(bool value)
    {
        showExceptions = value;
        UpdateLogText();
    }

    void AddLogText(Log logRecord)
    {
        logText.text += logRecord.type.ToString().ToUpper() + ": " + logRecord.condition + "\n";
    }

    /// <summary>
    /// Opening saves the current time scale and pauses with 0. Closing restores the saved value.
    /// </summary>
    public void OpenPanel(bool open)
    {
        if (open)
            onOpenTimescale = Time.timeScale;
        Time.timeScale = open ? 0.0f : onOpenTimescale;
        if (collectLogs)
            UpdateLogText();
        cheatsPanel.SetActive(open);
    }

    public void EnableCheats()
    {
        gameObject.SetActive(true);
    }

    public void DisableCheats()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only a change of side counts, and repeating a side adds nothing without resetting the count.
    /// prevTap starts false, so a first tap with left true counts. With neededTaps 10, cheats
    /// enable on the tenth switch and the count returns to 0.
    /// </summary>
    public void TapEnableCheats(bool left)
    {
        if (left != prevTap)
        {
            tapCount++;
            if (tapCount >= neededTaps)
            {
                tapCount = 0;
                EnableCheats();
            }
        }
        prevTap = left;
    }

    public void AddMoney(int count)
    {
        GameManager.Instance.AddMoney(count);
    }

    public void ClearPlayerPrefs()
    {
        // Wipes every saved key, then reloads the first scene in the build list.
        PlayerPrefs.DeleteAll();
        SceneManager.LoadScene(0);
    }

    public void CompleteTask()
    {
        if (Mission.Instance != null)
        {
            // Reports 10000 progress for the type of the current task.
            Mission.Progress(Mission.Instance.tasks[Mission.Instance.currentTask].type, 10000);
        }
    }

    public void Totem()
    {
        // Resurrects only in the scene named game and only when health is exactly 0. It then hides
        // cheats and sets time scale back to 1.
        if (GameManager.Instance != null)
            if (SceneManager.GetActiveScene().name.Equals("game"))
                if (Player.Instance.GetAbility<Health>().Value == 0)
                {
                    GameManager.Instance.Resurrect();
                    DisableCheats();
                    Time.timeScale = 1.0f;
                }
    }

    public class StatAbilityCheat
    {
        public StatAbility ability;
        public StatBar bar;
        public Button button;

        public StatAbilityCheat(StatAbility ability, StatBar bar, Button button)
        {
            this.ability = ability;
            this.bar = bar;
            this.button = button;
        }

        /// <summary>
        /// Fills the stat to its maximum.
        /// </summary>
        public void ClickCheat()
        {
            ability.Value = ability.maxValue;
        }
    }
}
