// Part of a plain stand-in for the Unity engine: the event system, pointer event data and the handler calls.
// Nothing raycasts: the host picks the target and calls ExecuteEvents as Unity's input module would.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    /// <summary>current is the first enabled one; a pointer is over a GameObject while its last event data has pointerEnter.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        internal static readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        internal override void OnEnabled() { systems.Add(this); base.OnEnabled(); }
        internal override void OnDisabled() { systems.Remove(this); base.OnDisabled(); }

        GameObject selected;
        public GameObject currentSelectedGameObject => selected;
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        /// <summary>The mouse (left button, pointer id -1).</summary>
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(PointerEventData.MouseLeftId);
        public bool IsPointerOverGameObject(int pointerId) => pointers.TryGetValue(pointerId, out var p) && p.pointerEnter != null;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        internal const int MouseLeftId = -1;
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = MouseLeftId;
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);

        /// <summary>
        /// Calls the handler on each active and enabled component of target that implements T; true if there was one.
        /// Pointer data is remembered by pointerId; enter sets its pointerEnter and exit clears it (IsPointerOverGameObject).
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            Track<T>(target, eventData);
            return Run(target, eventData, functor);
        }

        /// <summary>Execute on target, else on the nearest parent that handles T; returns the object that handled it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            Track<T>(root, eventData);
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Run(t.gameObject, eventData, functor)) return t.gameObject;
            return null;
        }

        static void Track<T>(GameObject target, BaseEventData eventData)
        {
            if (!(eventData is PointerEventData p)) return;
            EventSystem.pointers[p.pointerId] = p;
            if (typeof(T) == typeof(IPointerEnterHandler)) p.pointerEnter = target;
            else if (typeof(T) == typeof(IPointerExitHandler) && p.pointerEnter == target) p.pointerEnter = null;
        }

        static bool Run<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool handled = false;
            foreach (var c in target.GetComponents<T>())
            {
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                handled = true;
                try { functor(c, eventData); } catch (Exception e) { Debug.LogException(e); }
            }
            return handled;
        }
    }
}
