/*
 * Tracks run statistics and pushes them to the UI every frame, adding up the player's travelled
 * distance from frame-to-frame position changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordsCounter : MonoBehaviour
{
    private static RecordsCounter instance;

    public float meters;
    public int killedAnimals;
    public float killedReward;
    public int allies;
    public int spawnedAnimals;

    private Vector3 prevPlayerPos;

    public static RecordsCounter Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<RecordsCounter>();
            return instance;
        }
    }

    void Start()
    {
        meters = 0;
        killedAnimals = 0;
        allies = 0;
        prevPlayerPos = Player.Instance.transform.position;
    }

    void Update()
    {
        float dist = Vector3.Distance(Player.Instance.transform.position, prevPlayerPos);
        // Summing per-frame straight-line steps gives path length, so walking out and back counts
        // twice, and any sudden jump in position is added as well.
        meters += dist;
        prevPlayerPos = Player.Instance.transform.position;
        // Meters are truncated to an int for display; for example, 12.9 shows as 12.
        UIController.Instance.UpdateRecords((int)meters, killedAnimals, allies);
    }
}
