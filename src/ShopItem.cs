/*
 * A shop entry that shows a mannequin preview in its skin image. Initialize creates the mannequin
 * when the item has none, shows its texture and raises InitializeEvent with whether a mannequin
 * exists. OnEnable also reapplies the configured animator bool and trigger.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ShopItem : MonoBehaviour {
    public RawImage skinImage;
    public new Camera camera;
    public Transform mannequinTarget;

    public bool setAnimationBool = false;
    public string animationBoolToSet;

    public bool setAnimationTrigger = false;
    public string animationTriggerToSet;

    public bool freezeMannequin = false;

    public Action<bool> InitializeEvent;

    [ColorBackground(ColorBackground.ColorType.DebugOnly)]
    public Mannequin mannequin;

    /// <summary>
    /// Set only in play mode, so in the editor each Initialize call runs the whole setup again.
    /// </summary>
    [NonSerialized]
    protected bool initialized = false;


    public virtual void Initialize() {
        if (!initialized) {
            if (Application.isPlaying) {
                initialized = true;
            }

            if (mannequin == null) {
                Mannequin.CreateMannequin(this);
            }

            if (mannequin != null) {
                skinImage.texture = mannequin.texture;
            }

            if (InitializeEvent != null) {
                InitializeEvent(mannequin != null);
            }
        }
    }

    /// <summary>
    /// Creates a mannequin only if neither the field nor any child, inactive ones included, holds
    /// one.
    /// </summary>
    public void CheckMannequins() {
        var mannequins = GetComponentsInChildren<Mannequin>(true);
        if (mannequin == null && mannequins.Length == 0) {
            Mannequin.CreateMannequin(this);
        }
    }

    /// <summary>
    /// OnEnable runs before Start, so in play mode this second call finds the item initialized and
    /// does nothing.
    /// </summary>
    public void Start() {
        Initialize();
    }

    void OnEnable() {
        Initialize();
        SetAnimatorParameters();
    }

    /// <summary>
    /// Runs on each enable, so the trigger fires again every time the item is shown.
    /// </summary>
    public void SetAnimatorParameters() {
        if (mannequin != null && mannequin.animators != null) {
            mannequin.animators.ForEach(animator => { animator.updateMode = AnimatorUpdateMode.UnscaledTime; });
            if (setAnimationBool) {
                foreach (var animator in mannequin.animators) {
                    animator.SetBool(animationBoolToSet, true);
                }
            }

            if (setAnimationTrigger) {
                foreach (var animator in mannequin.animators) {
                    animator.SetTrigger(animationTriggerToSet);
                }
            }
        }
    }
}
