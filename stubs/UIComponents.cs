// Stand-in for Unity: the UI components (UnityEngine.UI graphics, controls, layout groups, CanvasScaler; Canvas, TextAnchor). Plain, no rendering and no layout pass.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
        MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8
    }

    /// <summary>
    /// Unlike Unity's Canvas, this one has no renderMode, scaleFactor or sorting order.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }

        // The screen area the canvas covers: the whole screen here.
        public Rect pixelRect
        {
            get { return new Rect(0, 0, Screen.width, Screen.height); }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>
    /// Only the reference resolution is stored; unlike Unity's CanvasScaler, there is no scale mode
    /// and nothing is scaled.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        // Clamped to 0..1, as in Unity.
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp(value, 0f, 1f); }
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        protected bool IsActiveAndInteractable()
        {
            return isActiveAndEnabled && m_Interactable;
        }

        // In Unity these only change the visual state (highlighted, pressed); nothing is drawn here.
        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }

        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Button also ignores clicks that don't come from the left button; this event
            // data has no button, so every click counts.
            if (!IsActiveAndInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set { if (m_MinValue != value) { m_MinValue = value; Set(m_Value); } }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { if (m_MaxValue != value) { m_MaxValue = value; Set(m_Value); } }
        }

        // Clamped to minValue..maxValue; raises onValueChanged when the value changes.
        public virtual float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        void Set(float input)
        {
            // Unity's Slider also rounds the value here when wholeNumbers is set; this stub has no
            // wholeNumbers.
            float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == newValue) return;
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        // No layout here: the scroll position is kept as is. Starts at the top-left, where content sits.
        [SerializeField] private float m_Horizontal = 0f;
        [SerializeField] private float m_Vertical = 1f;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(m_Horizontal, m_Vertical); }
            set { SetPosition(value.x, value.y); }
        }

        /// <summary>
        /// Unity also has verticalNormalizedPosition; here the vertical part can be set only
        /// through normalizedPosition.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get { return m_Horizontal; }
            set { SetPosition(value, m_Vertical); }
        }

        void SetPosition(float horizontal, float vertical)
        {
            if (m_Horizontal == horizontal && m_Vertical == vertical) return;
            m_Horizontal = horizontal;
            m_Vertical = vertical;
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }

    // Layout groups hold their settings; no layout is computed.
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] private TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public TextAnchor childAlignment
        {
            get { return m_ChildAlignment; }
            set { m_ChildAlignment = value; }
        }
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private int m_ConstraintCount = 2;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        /// <summary>
        /// Unity's GridLayoutGroup uses this count only under a fixed-count constraint mode, which
        /// this stub lacks; the value is just stored.
        /// </summary>
        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = Math.Max(1, value); }
        }
    }
}
