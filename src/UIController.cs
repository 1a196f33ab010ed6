/*
 * Runs the in-game HUD: money counters, mission text, a red-flash damage fader, a full-screen
 * fade, an enemy health bar, per-sprite progress bars and the records panels. Awake first picks a
 * layout variant by swapping the widget references, so later writes go to that variant's widgets.
 * Start, only in the scene named "game", subscribes to the player's health and attack events. Each
 * timed effect keeps its coroutine handle in a field, so a repeat trigger stops the running
 * animation before starting a new one. Progress bars are cloned from a template on first use and
 * looked up by their sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    /// <summary>
    /// Lazy singleton: the scene is searched with FindObjectOfType only while no instance has been
    /// cached, and the getter yields null if no UIController exists.
    /// </summary>
    static UIController instance;
    public static UIController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<UIController>();
            }
            return instance;
        }
    }

    public Text[] moneyCounters;
    public LayoutGroup statsLayout;
    public LayoutGroup inGameProgressBarsContainer;
    public StatBar templateProgressBar;
    public Image fadeScreen;
    public Image damageFader;
    public Text missionInfo;
    public Text pauseMissionInfo;
    public MapController mapController;
    
    [Header("Animals")]
    public StatBar enemyHealthBar;
    public GameObject shopButton;
    public GameObject ControlButtons;

    [Header("AngryAnimals")]
    public RecordsPanel ingamePanel;
    public RecordsPanel losePanel;
    
    /// <summary>
    /// Last enemy whose health was shown; Update reads it every frame while enemyHealthBarCoroutine
    /// is non-null.
    /// </summary>
    Health previousEnemy;
    
    Coroutine fadeCoroutine;
    Coroutine enemyHealthBarCoroutine;
    Coroutine missionInfoFadeCoroutine;
    Coroutine damageFadeCoroutine;
    
    /// <summary>
    /// Pairs a bar with its running coroutine so a later request for the same sprite can stop that
    /// animation first.
    /// </summary>
    public class ProgressBar
    {
        public StatBar bar;
        public Coroutine coroutine;
    }
    
    /// <summary>
    /// Keyed by sprite, so each distinct sprite gets its own bar. It is created in Start, so
    /// ShowProgress, ResetProgressBar and ShowProgressBar need Start to have run first.
    /// </summary>
    Dictionary<Sprite, ProgressBar> progressBars;
    public InterfaceChanger interfaceChanger;
    public List<InterfaceComponents> interfacesList;

    /// <summary>
    /// One layout variant; SetInterface copies only its non-null or non-empty fields, so unset
    /// fields keep the inspector defaults.
    /// </summary>
    [Serializable]
    public class InterfaceComponents
    {
        public InterfaceTypes interfaceType;
        public LayoutGroup statsLayout;
        public LayoutGroup inGameProgressBarsContainer;
        public StatBar templateProgressBar;
        public Text[] moneyCounters;
        public Text missionInfo;
        public Text pauseMissionInfo;
    }

    public void SetMoney(int money)
    {
        // The number is formatted once and the same string goes to every counter in the active
        // variant.
        var moneyCounterContent = money.ToString();
        foreach (var moneyCounter in moneyCounters)
        {
            moneyCounter.text = moneyCounterContent;
        }
    }

    public void SetControlButtons(bool isActive)
    {
        if (ControlButtons)
        {
            ControlButtons.SetActive(isActive);
        }
    }
    void Awake()
    {
        // An inspector-assigned changer wins; the global instance is only a fallback.
        if (interfaceChanger == null && InterfaceChanger.Instance != null)
        {
            interfaceChanger = InterfaceChanger.Instance;
        }
        
        if (interfaceChanger != null)
        {
            // This runs in Awake so the swapped references are in place before Start writes
            // pauseMissionInfo.
            SetInterface(interfaceChanger.interfaceType);
        }

        if (mapController != null)
        {
            mapController.Initialize();
        }
    }

    void Start()
    {
       
        progressBars = new Dictionary<Sprite, ProgressBar>();
      
        // Outside the "game" scene, nothing is subscribed and the panels and shop button keep
        // their scene state.
        if (SceneManager.GetActiveScene().name.Equals("game"))
        {
            enemyHealthBar.gameObject.SetActive(false);

            // The records panels are shown only in AngryAnimal mode, and both get the same
            // visibility.
            ingamePanel.gameObject.SetActive(BralaRel.GameManager.Instance.IsAngryAnimal);
            losePanel.gameObject.SetActive(BralaRel.GameManager.Instance.IsAngryAnimal);
            
            var health = Player.Instance.GetAbility<Health>();

            if (health != null)
            {
                health.Damaged += OnPlayerDamaged;
            }
            
            // Outside AngryAnimal mode, every attack kind feeds the same OnPlayerAttacked path, so
            // the enemy bar reacts to any of them.
            if (!BralaRel.GameManager.Instance.IsAngryAnimal)
            {
                shopButton.SetActive(true);
                var attack = Player.Instance.GetAbility<AttackAbility>();
                attack.Attacked += OnPlayerAttacks;
                var huntAttack = Player.Instance.GetAbility<HuntAbility>();

                if (huntAttack != null)
                {
                    huntAttack.Attacked += OnPlayerHuntAttacks;
                }

                var superAttack = Player.Instance.GetAbility<SuperAttackAbility>();

                if (superAttack != null)
                {
                    superAttack.Attacked += OnPlayerSuperAttacks;
                }

                var poisonAttack = Player.Instance.GetAbility<PoisonAttack>();

                if (poisonAttack != null)
                {
                    poisonAttack.Attacked += OnPlayerPoisonAttacks;
                }

                // Outside mission mode the pause label is fixed here; in mission mode SetProgress
                // writes it instead.
                if (!MissionManager.Instance.missionMode)
                {
                    pauseMissionInfo.text = "Free play";
                }
            }
            else
            {
                shopButton.SetActive(false);
                pauseMissionInfo.text = "Survive";
            }
        }
    }

    void Update()
    {
        // Keeps the bar live between hits, for example while poison lowers health. At Value 30 of
        // maxValue 120 the fill is 0.25.
        if (previousEnemy != null && enemyHealthBarCoroutine != null)
        {
            enemyHealthBar.fillAmount = previousEnemy.Value / previousEnemy.maxValue;
        }
    }

    void OnPlayerDamaged(UnityEngine.Object source, Health health, string message)
    {
        // A new hit restarts the flash from full opacity instead of stacking two fades.
        if (damageFadeCoroutine != null)
        {
            StopCoroutine(damageFadeCoroutine);
        }
        
        damageFadeCoroutine = StartCoroutine(DamageFadeCoroutine());
    }

    /// <summary>
    /// Fades the damage overlay linearly from alpha 1 to 0 over 0.3 scaled seconds. For example,
    /// 0.15 s in, t is 0.5 and alpha is 0.5. Because it uses Time.time, a timeScale of 0 freezes
    /// the fade.
    /// </summary>
    IEnumerator DamageFadeCoroutine()
    {
        var endTime = Time.time + 0.3f;
        var color = Color.white;
        color.a = 1f;

        while (endTime > Time.time)
        {
            if (color.a <= 0f)
            {
                break;
            }
            var t = (Time.time - (endTime - 0.3f)) / 0.3f;
            color.a = 1f - t;
            damageFader.color = color;
            yield return null;
        }
        
        // Forces the overlay fully clear, since the last frame inside the loop can leave a small
        // alpha.
        color.a = 0f;
        damageFader.color = color;
    }

    public void SetProgress(string _missionName, string _progress)
    {
        // Outside mission mode the method returns at once, leaving both labels unchanged.
        if (!MissionManager.Instance.missionMode)
        {
            return;
        }

        var task = Mission.Instance.tasks[Mission.Instance.currentTask];
        // A counter is appended only for multi-step tasks. A task at 2 of 5 turns "Name" into
        // "Name\n2/5"; a single-step task shows the name alone.
        if (task.neededProgress > 1)
        {
            var progress = $"{task.progress}/{task.neededProgress}";
            _missionName += $"\n{progress}";
        }

        missionInfo.text = _missionName;
        pauseMissionInfo.text = _missionName;
        
        if (missionInfoFadeCoroutine != null)
        {
            StopCoroutine(missionInfoFadeCoroutine);
        }
        
        missionInfoFadeCoroutine = StartCoroutine(MissionInfoFadeCoroutine());
    }

    /// <summary>
    /// Shows the text fully opaque for 3 scaled seconds, then fades it over 1 real second. The
    /// alpha equals the seconds left, so 0.4 s before the end the alpha is 0.4.
    /// </summary>
    IEnumerator MissionInfoFadeCoroutine()
    {
        Color c = Color.white;
        missionInfo.color = c;

        yield return new WaitForSeconds(3f);

        var startTime = Time.realtimeSinceStartup;

        while (startTime + 1f > Time.realtimeSinceStartup)
        {
            c.a = startTime + 1f - Time.realtimeSinceStartup;
            missionInfo.color = c;

            yield return null;
        }

        c.a = 0f;
        missionInfo.color = c;
    }
    
    void OnPlayerAttacks(AttackAbility attack, Health enemyHealth)
    {
        OnPlayerAttacked(enemyHealth);
    } 
    
    void OnPlayerHuntAttacks(HuntAbility attack, Health enemyHealth)
    {
        OnPlayerAttacked(enemyHealth);
    }

    void OnPlayerSuperAttacks(SuperAttackAbility superAttack, Health enemyHealth)
    {
        OnPlayerAttacked(enemyHealth);
    }

    void OnPlayerPoisonAttacks(PoisonAttack poisonAttack, Health enemyHealth)
    {
        OnPlayerAttacked(enemyHealth);
    }

    void OnPlayerAttacked(Health enemyHealth)
    {
        // Null targets and targets already at zero health are ignored, so a killing blow does not
        // reopen the bar.
        if (enemyHealth != null && enemyHealth.Value > 0f )
        {
            if (enemyHealthBarCoroutine != null)
            {
                StopCoroutine(enemyHealthBarCoroutine);
            }

            // When the target changes, the fill is set at once to the new enemy's ratio so the old
            // enemy's value never shows.
            if (enemyHealth != previousEnemy )
            {
                previousEnemy = enemyHealth;
                enemyHealthBar.FillRaw(enemyHealth.Value / enemyHealth.maxValue);
            }
            // Each hit restarts the 3-second visibility window; the fill itself is then kept
            // current by Update.
            enemyHealthBarCoroutine = StartCoroutine(ProgressCoroutine(enemyHealthBar, enemyHealth.Value / enemyHealth.maxValue, 3f, false));
        }
    }

    public void ShowProgress(Sprite sprite, float targetValue, float duration = 1f, bool ignoreTimeScale = false)
    {
        // For an existing bar, its running coroutine is stopped. A hidden bar is moved to sibling
        // index 0 so that it reappears first in the layout.
        if (progressBars.ContainsKey(sprite))
        {
            var bar = progressBars[sprite];
            if (progressBars[sprite].coroutine != null)
            {
                StopCoroutine(progressBars[sprite].coroutine);
            }
                
            if(!bar.bar.gameObject.activeInHierarchy)
            {
                Transform transform = bar.bar.disableParentObject ? bar.bar.transform.parent : bar.bar.transform;
                transform.SetSiblingIndex(0);
            }
        }
        else
        {
            // A new bar goes into the in-game container, and its fill is set before the coroutine
            // shows it.
            progressBars.Add(sprite, CreateProgressBar(sprite, targetValue, true));
            progressBars[sprite].bar.FillRaw(targetValue);
        }

        // Only the upper bound is clamped; values below 0 pass through unchanged.
        if (targetValue > 1f)
        {
            targetValue = 1f;
        }

        progressBars[sprite].coroutine = StartCoroutine(ProgressCoroutine(progressBars[sprite].bar, targetValue, duration, ignoreTimeScale));
    }

    /// <summary>
    /// Clones the template's parent object, not just the StatBar. With inGame true the clone goes
    /// into the in-game container; otherwise it goes next to the template, under the template's
    /// grandparent.
    /// </summary>
    public ProgressBar CreateProgressBar(Sprite sprite, float targetValue, bool inGame)
    {
        var t = Instantiate(templateProgressBar.transform.parent, inGame ? inGameProgressBarsContainer.transform : templateProgressBar.transform.parent.parent);
        // Passing true also finds the StatBar when the clone starts inactive, as a hidden template
        // would.
        var newBar = t.GetComponentInChildren<StatBar>(true);
        Transform transform = newBar.disableParentObject ? newBar.transform.parent : newBar.transform;
        transform.SetSiblingIndex(0);
        
        var p = new ProgressBar {bar = newBar};
            
        newBar.FillRaw(targetValue);

        newBar.icon.sprite = sprite;

        return p;
    }

    /// <summary>
    /// Creates the bar if it is missing and stops any animation, then sets the fill at once without
    /// changing the bar's visibility.
    /// </summary>
    public void ResetProgressBar(Sprite sprite, float value = 0f)
    {
        if (!progressBars.ContainsKey(sprite))
        {
            progressBars.Add(sprite, CreateProgressBar(sprite, value, true));
        }

        if (progressBars[sprite].coroutine != null)
        {
            StopCoroutine(progressBars[sprite].coroutine);
        }

        progressBars[sprite].bar.FillRaw(value);

    }

    /// <summary>
    /// Unlike ShowProgress, this animates from startValue to targetValue and creates bars outside
    /// the in-game container. By default it ignores timeScale, so it still runs while the game is
    /// paused.
    /// </summary>
    public void ShowProgressBar(Sprite sprite, float startValue, float targetValue, float duration, bool ignoreTimeScale = true)
    {
        if (progressBars.ContainsKey(sprite))
        {
            if (progressBars[sprite].coroutine != null)
            {
                StopCoroutine(progressBars[sprite].coroutine);
            }
        }
        else
        {
            progressBars.Add(sprite, CreateProgressBar(sprite, startValue, false));
            progressBars[sprite].bar.icon.sprite = sprite;
            progressBars[sprite].bar.FillRaw(startValue);
        }

        if (targetValue > 1f)
        {
            targetValue = 1f;
        }
        
        progressBars[sprite].coroutine = StartCoroutine(ProgressBarCoroutine(progressBars[sprite].bar, startValue, targetValue, duration, ignoreTimeScale));
    }

    public void UpdateRecords(int meters, int killedAnaimals, int spawnedAnimals)
    {
        ingamePanel.Set(meters, killedAnaimals, spawnedAnimals);
    }

    public void ShowTotalRecords(int meters, int killedAnaimals, int spawnedAnimals, int reward)
    {
        losePanel.Set(meters, killedAnaimals, spawnedAnimals, reward);
    }
    
    /// <summary>
    /// Sets the fill at once with no tween, keeps the bar visible for the given duration, then
    /// hides it. Scaled time uses WaitForSeconds; unscaled time polls realtimeSinceStartup every
    /// frame.
    /// </summary>
    IEnumerator ProgressCoroutine(StatBar bar, float targetValue, float duration, bool ignoreTimeScale)
    {
        if (bar.disableParentObject)
        {
            bar.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            bar.gameObject.SetActive(true);
        }

        var time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        
        (bar.transform.parent.gameObject).SetActive(true);
        bar.fillAmount = targetValue;

        if (!ignoreTimeScale)
        {
            yield return new WaitForSeconds(duration);
        }
        else
        {
            while (time + duration > Time.realtimeSinceStartup)
            {
                yield return null;
            }
        }

        // Hides the same object that was shown, either the parent or the bar itself, according to
        // disableParentObject.
        if (bar.disableParentObject)
        {
            bar.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            bar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tweens the fill linearly, then keeps the bar visible for one more second before hiding its
    /// parent. For example, with a start of 0.2, a target of 0.8 and a duration of 2, after 0.5 s t
    /// is 0.25 and the fill is 0.35. A duration of 0 skips the tween loop, so no division happens.
    /// </summary>
    IEnumerator ProgressBarCoroutine(StatBar bar, float startValue, float targetValue, float duration, bool ignoreTimeScale)
    {
        var time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
        
        bar.transform.parent.gameObject.SetActive(true);
        
        while (time + duration > (ignoreTimeScale ? Time.realtimeSinceStartup : Time.time))
        {
            var now = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
            var t = (now - time)/ duration;
  
            var v = startValue + (targetValue - startValue) * t;
            bar.fillAmount = v;

            yield return null;
        }
      
    
        while (time + duration + 1f > (ignoreTimeScale ? Time.realtimeSinceStartup : Time.time))
        {
            yield return null;
        }
  
        bar.transform.parent.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// The new fade starts from whatever color the screen has now, so an interrupted fade carries
    /// on smoothly from its current state.
    /// </summary>
    public void FadeTo(Color color, float duration)
    {
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }

        fadeCoroutine = StartCoroutine(FadeCoroutine(color, duration));
    }

    /// <summary>
    /// Uses unscaled time so fades also work while paused. The final assignment lands exactly on
    /// the target color, and a duration of 0 snaps straight to it.
    /// </summary>
    IEnumerator FadeCoroutine(Color color, float duration)
    {  
        var c = fadeScreen.color;
        var startTime = Time.realtimeSinceStartup;
        while (startTime + duration > Time.realtimeSinceStartup)
        {
            var t = (Time.realtimeSinceStartup - startTime) / duration;
            fadeScreen.color = Color.Lerp(c, color, t);
            yield return null;
        }

        fadeScreen.color = color;
    }
    
    void SetInterface(InterfaceTypes interfaceType)
    {
        // Only the first entry whose type matches is applied. Widgets outside InterfaceComponents,
        // such as enemyHealthBar and fadeScreen, are never swapped.
        foreach (var components in interfacesList)
        {
            if (components.interfaceType == interfaceType)
            {
                if (components.moneyCounters.Length > 0)
                {
                    moneyCounters = components.moneyCounters;
                }
            
                if (components.statsLayout != null)
                {
                    statsLayout = components.statsLayout;
                }

                if (components.inGameProgressBarsContainer != null)
                {
                    inGameProgressBarsContainer = components.inGameProgressBarsContainer;
                }

                if (components.missionInfo != null)
                {
                    missionInfo = components.missionInfo;
                }

                if (components.pauseMissionInfo != null)
                {
                    pauseMissionInfo = components.pauseMissionInfo;
                }

                if (components.templateProgressBar != null)
                {
                    templateProgressBar = components.templateProgressBar;
                }

                break;
            }
        }
    }
}
