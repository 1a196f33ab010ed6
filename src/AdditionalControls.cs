using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Touch buttons feeding one virtual axis: forward sets 1, backward -1, release 0.
/// </summary>
public class AdditionalControls : MonoBehaviour
{
    private ControlsButton forwardButton, backwardButton;
    public enum ControlsOption
    {
        Both,
        OnlyForward,
        OnlyBackward
    }
    public ControlsOption controlsToUse;
    private bool m_UseForward, m_UseBackward;           // '_Forward' is generic but can also indicate backwards

    public string axisName = "Forward";                   // The name given to the float value this UIButtons represents
    public float axisValue;
    private CrossPlatformInputManager.VirtualAxis m_ForwardVirtualAxis;                    // Here we are reference the Axis used by the float value from the button, like “Horizontal” or “Vertical”

    // Use this for initialization
    void OnEnable()
    {
        // Needs at least one forward and one backward ControlsButton child, active or not; First
        // throws otherwise.
        var buttons = GetComponentsInChildren<ControlsButton>(true);
        forwardButton = buttons.First(o => o.forward);
        backwardButton = buttons.First(o => !o.forward);
        CreateVirtualAxis();
    }

    void UpdateVirtualAxis(float value)
    {
        CrossPlatformInputManager.SetAxis(m_ForwardVirtualAxis.name, value);
    }

    private void CreateVirtualAxis()
    {
        m_UseForward = controlsToUse == ControlsOption.Both || controlsToUse == ControlsOption.OnlyForward;
        m_UseBackward = controlsToUse == ControlsOption.Both || controlsToUse == ControlsOption.OnlyBackward;

        // Any existing axis with this name is unregistered first, so re-enabling does not register
        // it twice.
        if (CrossPlatformInputManager.AxisExists(axisName))
        {
            CrossPlatformInputManager.UnRegisterVirtualAxis(axisName);
        }


        if (m_ForwardVirtualAxis != null)
            m_ForwardVirtualAxis.Remove();

        m_ForwardVirtualAxis = new CrossPlatformInputManager.VirtualAxis(axisName);
        CrossPlatformInputManager.RegisterVirtualAxis(m_ForwardVirtualAxis);
        forwardButton.gameObject.SetActive(m_UseForward);
        backwardButton.gameObject.SetActive(m_UseBackward);
        // Handlers are added on every enable and removed again in OnDisable.
        if (m_UseForward)
        {
            forwardButton.PointerDown += CheckButton;
            forwardButton.PointerEnter += CheckButton;
            forwardButton.PointerExit += UncheckButton;
            forwardButton.PointerUp += UncheckButton;
        }
        if (m_UseBackward)
        {
            backwardButton.PointerDown += CheckButton;
            backwardButton.PointerEnter += CheckButton;
            backwardButton.PointerExit += UncheckButton;
            backwardButton.PointerUp += UncheckButton;
        }
    }

    void OnDisable()
    {
        m_ForwardVirtualAxis.Remove();
        CrossPlatformInputManager.UnRegisterVirtualAxis(axisName);
        m_ForwardVirtualAxis = null;
        forwardButton.PointerDown -= CheckButton;
        forwardButton.PointerEnter -= CheckButton;
        forwardButton.PointerExit -= UncheckButton;
        forwardButton.PointerUp -= UncheckButton;
        backwardButton.PointerDown -= CheckButton;
        backwardButton.PointerEnter -= CheckButton;
        backwardButton.PointerExit -= UncheckButton;
        backwardButton.PointerUp -= UncheckButton;
    }

    public void UncheckButton(PointerEventData data, ControlsButton button)
    {
        // While the other direction's button is active, releasing a button sets that direction: 1
        // when backward is released, -1 when forward is, not always 0.
        bool backwardHeld = button.forward && backwardButton.active;
        bool forwardHeld = !button.forward && forwardButton.active;
        if (!backwardHeld && !forwardHeld)
            UpdateVirtualAxis(0f);
        else
            UpdateVirtualAxis(!button.forward ? 1 : -1);
    }

    private void CheckButton(PointerEventData data, ControlsButton button)
    {
        UpdateVirtualAxis(!button.forward ? -1f : 1);
    }
    void Update()
    {
        // Mirrors the current axis value for inspection.
        axisValue = CrossPlatformInputManager.GetAxis(axisName);
    }
}
