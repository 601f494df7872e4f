// Stand-in for Unity's UnityEngine.EventSystems: the event system, event data, handler interfaces and ExecuteEvents.
// No input module runs: the player (or a test) sends events to objects through ExecuteEvents.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> live = new List<EventSystem>();

        static EventSystem() { EngineHost.OnReset += () => live.Clear(); }

        /// <summary>The first enabled event system; null while none is enabled (e.g. while the game locks input).</summary>
        public static EventSystem current
        {
            get { return live.Count > 0 ? live[0] : null; }
            set { if (value != null) { live.Remove(value); live.Insert(0, value); } }
        }

        private void OnEnable() { if (!live.Contains(this)) live.Add(this); }

        private void OnDisable() { live.Remove(this); }
    }

    public class BaseEventData
    {
        private readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        /// <summary>
        /// Unity's constructor starts with no click pending (eligibleForClick false, clickCount 0,
        /// pointerId -1) because its input module fills these in on a press; this stub starts with
        /// one click ready, and pointerId is 0.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { eligibleForClick = true; clickCount = 1; }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>Sends an event to the handlers on a GameObject (or up its hierarchy) as Unity's input module would.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>
        /// Unity throws an ArgumentException when the data is not of type T; this stub returns
        /// null, so a handler then receives null event data.
        /// </summary>
        public static T ValidateEventData<T>(BaseEventData data) where T : class { return data as T; }

        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));

        /// <summary>The handlers of type T on the object: components that are not behaviours, or behaviours active and enabled.</summary>
        private static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var list = new List<T>();
            if (target == null || !target.activeInHierarchy) return list;
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                list.Add((T)(object)c);
            }
            return list;
        }

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T h in handlers)
            {
                if (h is Object o && o == null) continue;
                // Unity catches an exception from each handler, logs it and goes on to the next
                // one; in this stub the exception propagates, and any remaining handlers on the
                // object are not called.
                functor(h, eventData);
            }
            return handlers.Count > 0;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            }
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            }
            return null;
        }
    }
}
