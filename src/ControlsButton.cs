/*
 * Forwards Unity pointer and drag events to optional callbacks, passing the event data together
 * with this button. active becomes true on press or pointer enter and false on release or exit, so
 * it reflects whichever of those events came last.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ControlsButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler 
{
    public bool active;
    public bool forward;

    public Action<PointerEventData, ControlsButton> Drag;
    public Action<PointerEventData, ControlsButton> PointerUp;
    public Action<PointerEventData, ControlsButton> PointerDown;
    public Action<PointerEventData, ControlsButton> PointerEnter;
    public Action<PointerEventData, ControlsButton> PointerExit;

    /// <summary>
    /// Dragging leaves active unchanged.
    /// </summary>
    public void OnDrag(PointerEventData data)
    {
        if (Drag != null)
            Drag.Invoke(data, this);
    }

    public void OnPointerUp(PointerEventData data)
    {
        active = false;
        if (PointerUp != null)
            PointerUp.Invoke(data, this);
    }

    public void OnPointerDown(PointerEventData data)
    {
        active = true;
        if (PointerDown != null) 
            PointerDown.Invoke(data, this);
    }

    public void OnPointerEnter(PointerEventData data)
    {
        active = true;
        if (PointerEnter != null) 
            PointerEnter.Invoke(data, this);
    }

    public void OnPointerExit(PointerEventData data)
    {
        active = false;
        if (PointerExit != null) 
            PointerExit.Invoke(data, this);
    }
}
