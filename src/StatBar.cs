/*
 * An animated bar for a fill value from 0 to 1. The shown fill eases toward fillAmount each frame,
 * either as an Image fill or as a fraction of the bar's original width. An optional fader pulses
 * while the target fill is below a quarter.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class StatBar : MonoBehaviour {
    public Image bar;
    public bool disableParentObject = true;
    [Range(0, 1)]
    public float fillAmount = 1;
    public Image fader;
    public Image icon;
    public Text timer;
    public float startTime;
    public float endTime;
    private float lerpingFillAmount = 1;
    private Coroutine faderCoroutine;
    public Vector2 originSize;
    private float faderTimer;

    private void Awake() {
        lerpingFillAmount = fillAmount;
        // If either dimension of originSize is zero, the bar's current size is taken as its full
        // size.
        if (originSize.x == 0 || originSize.y == 0) {
            originSize = bar.rectTransform.sizeDelta;
        }

        if (timer != null) {
            startTime = Time.time;
        }
    }

    private void Update() {
        // Each frame closes a fraction of the gap: at 60 frames per second that is 8/60, about 13
        // percent.
        lerpingFillAmount = Mathf.Lerp(lerpingFillAmount, fillAmount, Time.unscaledDeltaTime * 8);

        switch (bar.type) {
            case Image.Type.Filled:
                bar.fillAmount = lerpingFillAmount;
                break;

            default:
                var newSize = bar.rectTransform.sizeDelta;
                newSize.x = lerpingFillAmount * originSize.x;
                bar.rectTransform.sizeDelta = newSize;
                break;
        }

        // fader
        if (fader != null) {
            UpdateFader();
        }
    }

    private void UpdateFader() {
        if (fillAmount < 0.25f) {
            faderTimer += Time.unscaledDeltaTime;
            // Wrapping at PI keeps the sine between 0 and 1, so alpha runs from 0.5 to 1 and back
            // about every 3.14 seconds.
            if (faderTimer >= Mathf.PI) {
                faderTimer -= Mathf.PI;
            }

            Color col = Color.white;
            col.a = Mathf.Sin(faderTimer) / 2f + 0.5f;
            fader.color = col;
        }
        else {
            fader.color = Color.white;
        }
    }

    /// <summary>
    /// The width is set directly, and setting both fill values leaves Update nothing to ease
    /// toward, so the change shows at once.
    /// </summary>
    public void FillRaw(float fillValue) {
        if (originSize.x == 0 || originSize.y == 0) {
            originSize = bar.rectTransform.sizeDelta;
        }

        var newSize = bar.rectTransform.sizeDelta;
        newSize.x = fillValue * originSize.x;
        bar.rectTransform.sizeDelta = newSize;
        lerpingFillAmount = fillValue;
        fillAmount = fillValue;
    }
}
