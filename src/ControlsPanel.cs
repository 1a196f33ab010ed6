/*
 * Turns pointer drags on a panel into a per-frame camera-control vector. Drag adds up screen-space
 * movement since the last pointer event. Update turns that sum into currentVector, scaled by
 * multiplier and divided by screen height so it doesn't depend on resolution, then clears the sum
 * for the next frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ControlsPanel : MonoBehaviour
{
    static ControlsPanel instance;

    public Vector3 currentVector;

    Vector2 deltaVector2;

    public float multiplier = 5f;

    Vector2 lastPoint;

    #region properties

    public static ControlsPanel Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ControlsPanel>();
            }
            return instance;
        }
    }

    public bool active
    {
        get;
        private set;
    }

    #endregion

    public void PointerDown(BaseEventData eventData)
    {
        var data = eventData as PointerEventData;
        lastPoint = data.position;

        active = true;
    }

    public void Drag(BaseEventData eventData)
    {
        var data = eventData as PointerEventData;
        // The old point minus the new one, so dragging right gives a negative x.
        deltaVector2 += lastPoint - data.position;

        lastPoint = data.position;
        active = true;
    }

    public void PointerExit(BaseEventData eventData)
    {
        active = false;
        currentVector = Vector3.zero;
    }

    public void Update()
    {
        // Example: a 100-pixel drag on a 1000-pixel-high screen with multiplier 5 gives 0.5.
        currentVector = multiplier * deltaVector2 / Screen.height;
        deltaVector2 = Vector2.zero;
    }
}
