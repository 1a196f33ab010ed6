// Stand-in for Unity: UnityEngine.EventSystems (EventSystem, pointer event data, handler interfaces) and UIInput, which delivers pointer events as Unity's input module would. Plain, no raycasts.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        // The first enabled EventSystem, as in Unity; null when there is none.
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
        }

        void OnEnable()
        {
            systems.Add(this);
        }

        void OnDisable()
        {
            systems.Remove(this);
        }
    }

    public class BaseEventData
    {
        readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    /// <summary>
    /// One touch, driven by the start program. Events go to the handlers on the named GameObject's
    /// active and enabled components, in the order a touch input module sends them:
    /// press = enter, down; release = up, click (if released where pressed), exit.
    /// Each method returns whether some handler received the event (for PointerUp and Click: up or click).
    /// </summary>
    public static class UIInput
    {
        static PointerEventData data;
        static GameObject pressed;

        // A new touch starts at the middle of the screen.
        static PointerEventData NewData()
        {
            var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            return new PointerEventData(EventSystem.current) { position = center };
        }

        public static bool PointerDown(GameObject target)
        {
            data = NewData();
            pressed = target;
            Send<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
            return Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
        }

        public static bool PointerUp(GameObject target)
        {
            if (data == null) data = NewData();
            data.delta = Vector2.zero;
            bool handled = Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            if (pressed == target)
                handled |= Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            Send<IPointerExitHandler>(target, h => h.OnPointerExit(data));
            pressed = null;
            return handled;
        }

        public static bool Click(GameObject target)
        {
            PointerDown(target);
            return PointerUp(target);
        }

        public static bool Drag(GameObject target, Vector2 delta)
        {
            if (data == null) data = NewData();
            data.delta = delta;
            data.position += delta;
            return Send<IDragHandler>(target, h => h.OnDrag(data));
        }

        static bool Send<T>(GameObject target, System.Action<T> call) where T : class, IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool handled = false;
            foreach (var handler in target.GetComponents<T>())
            {
                if (handler is Behaviour b && !b.isActiveAndEnabled) continue;
                // As Unity's ExecuteEvents: a handler's exception is logged and the event goes on.
                try { call(handler); }
                catch (System.Exception e) { Debug.LogException(e); }
                handled = true;
            }
            return handled;
        }
    }
}
