/*
 * Cooldown overlay on a button: SetTimer starts a countdown scaled by CD_multiplier, and
 * LateUpdate keeps the parent Button locked and drains this Image's fill until the countdown ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class btnCd : MonoBehaviour
{
    public float timer;
    public float duration;
    public float startTimer;
    public float CD_multiplier = 1;
    public int water;
    public int energy;

    private Button button;
    private Image image;

    void Start()
    {
        button = transform.parent.GetComponent<Button>();
        image = GetComponent<Image>();
    }

    void LateUpdate()
    {
        if (timer > Time.time)
        {
            if (image)
            {
                image.enabled = true;
            }
            button.interactable = false;
        }
        else
        {
            button.interactable = true;
        }

        if (image)
        {
            // The fill is the remaining share of the cooldown; for example, 4 s left of 10 gives
            // 0.4.
            image.fillAmount = (timer - Time.time) / duration;
        }
    }

    public void SetTimer(float xTime)
    {
        // For example, 20 s at a multiplier of 0.75 lasts 15 s.
        duration = xTime * CD_multiplier;
        startTimer = Time.time;
        timer = Time.time + duration;
    }
}
