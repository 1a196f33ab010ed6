/*
 * Fills a run-results panel's texts with the distance, kill count and ally count, and optionally
 * the reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordsPanel : MonoBehaviour
{
    public Text distanceText;
    public Text killedText;
    public Text spawnedText;
    public Text rewardText;

    public void Set(int meters, int killedAnaimals, int spawnedAnimals)
    {
        distanceText.text = meters + " meters";
        killedText.text = killedAnaimals + " killed";
        spawnedText.text = spawnedAnimals + " allies";
    }

    public void Set(int meters, int killedAnaimals, int spawnedAnimals, int reward)
    {
        // Writes the reward first, then passes to the three-value Set so the other texts are
        // filled the same way.
        rewardText.text = reward.ToString();
        Set(meters, killedAnaimals, spawnedAnimals);
    }
}
