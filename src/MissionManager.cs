/*
 * Picks and runs one Mission among the Mission components under this object. Start reads the mode
 * and saved level from PlayerPrefs, lets an age ability override the level and wraps out-of-range
 * values to 0. It then initializes every mission and leaves only the current one active.
 * NextMission and SetMission switch the active mission and save its index to currentLevel, and the
 * age ability's Grew event calls SetMission.
 */
using UnityEngine;
using BralaRel;

public class MissionManager : MonoBehaviour
{
    [HideInInspector]
    public Mission[] levels;
    static MissionManager instance;

    int currentLevel;

    public static MissionManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<MissionManager>();
            return instance;
        }
    }

    private void Start()
    {
        // When the game manager reports IsAngryAnimal, the component deactivates itself before
        // reading anything, so levels and currentMission stay unset.
        if (GameManager.Instance.IsAngryAnimal)
        {
            gameObject.SetActive(false);
            return;
        }
        missionMode = PlayerPrefs.GetInt("MissionsMode") != 0;
        levels = GetComponentsInChildren<Mission>();
        currentLevel = PlayerPrefs.GetInt("currentLevel");
        var age = Player.Instance.GetAbility<AgeAbility>();
        if (age != null)
        {
            // With an age ability, the selected age is the mission index, and later growth
            // switches missions through OnGrow.
            currentLevel = age.selected;
            age.Grew += OnGrow;
        }
        if (currentLevel >= levels.Length)
            currentLevel = 0;
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].Initialize();
            levels[i].gameObject.SetActive(i == currentLevel);
        }
        currentMission = levels[currentLevel];
        currentMission.Activate();
    }

    public Mission currentMission
    {
        get; private set;
    }

    public bool missionMode { get; private set; }

    private void OnGrow(AgeAbility ageAbility)
    {
        Debug.Log("Возраст изменен! Смена миссии");
        SetMission(ageAbility.selected);
    }
    public void Restart()
    {
        if (missionMode)
            Mission.Instance.Restart();
    }

    public void Reset()
    {
        if (missionMode)
        {
            // The loop starts at 1, so task 0 keeps its progress. currentTask is then set to 0
            // before NextTask is called.
            for (int i = 1; i < Mission.Instance.tasks.Count; i++)
                Mission.Instance.tasks[i].ResetProgress();
            Mission.Instance.currentTask = 0;
            Mission.Instance.NextTask();
        }
    }

    public void NextMission()
    {
        int missionIndex = currentLevel;
        missionIndex++;
        // Wraps around: with 3 missions, index 2 advances to 3 and goes back to 0.
        if (missionIndex >= levels.Length)
            missionIndex = 0;
        currentMission.gameObject.SetActive(false);
        levels[missionIndex].gameObject.SetActive(true);

        currentMission = levels[missionIndex];
        currentLevel = missionIndex;
        currentMission.Initialize();
        currentMission.Activate();
        PlayerPrefs.SetInt("currentLevel", missionIndex);
    }

    public void SetMission(int index)
    {
        if (index >= levels.Length)
            index = 0;
        currentMission.gameObject.SetActive(false);
        levels[index].gameObject.SetActive(true);
        currentMission = levels[index];
        currentLevel = index;
        // Unlike NextMission, this calls Restart rather than Initialize on the newly active
        // mission.
        currentMission.Restart();
        currentMission.Activate();
        PlayerPrefs.SetInt("currentLevel", index);
    }

}
