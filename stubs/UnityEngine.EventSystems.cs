// Stand-in for Unity's UnityEngine.Events (UnityEvent) and UnityEngine.EventSystems (event system,
// input module base, pointer data and handler dispatch). The object under the pointer comes from
// StubHost.PointerTarget.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
    }
    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    // Each frame calls Process() on the first enabled input module on its object.
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }
        void Update()
        {
            if (current != this) return;
            // Unlike Unity, which ticks every module and checks ShouldActivateModule before
            // choosing one, this stub just calls Process on the first active and enabled module,
            // in component order.
            foreach (BaseInputModule m in GetComponents<BaseInputModule>()) if (m.isActiveAndEnabled) { m.Process(); break; }
        }
        // StubHost.PointerTarget, when it is active and no CanvasGroup on it or above blocks raycasts.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            GameObject t = StubHost.PointerTarget;
            if (Hittable(t)) raycastResults.Add(new RaycastResult { gameObject = t });
        }
        static bool Hittable(GameObject t)
        {
            if (t == null || !t.activeInHierarchy) return false;
            for (Transform x = t.transform; x != null; x = x.parent)
            {
                CanvasGroup g = x.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.blocksRaycasts) return false;
            }
            return true;
        }
    }
    public abstract class BaseInputModule : UIBehaviour
    {
        public abstract void Process();
        protected EventSystem eventSystem => GetComponent<EventSystem>();
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub, whereas Unity keeps it so the event
        /// can reach the current input module and selected object.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() => used = true;
    }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public GameObject pointerPress;
        public RaycastResult pointerCurrentRaycast;
        public InputButton button;
    }
    public struct RaycastResult
    {
        public GameObject gameObject;
        /// <summary>
        /// Unity also requires the raycast's module to be set; this stub has no module field and
        /// checks only the object.
        /// </summary>
        public bool isValid => gameObject != null;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);

        static List<T> Handlers<T>(GameObject target) where T : IEventSystemHandler
        {
            var l = new List<T>();
            if (target != null && target.activeInHierarchy)
                foreach (Component c in target.GetComponents<Component>()) if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) l.Add(h);
            return l;
        }
        // Calls the handlers on target's enabled components; true when there was one.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> l = Handlers<T>(target);
            foreach (T h in l) try { functor(h, eventData); } catch (Exception e) { Engine.Log(e); }
            return l.Count > 0;
        }
        // Executes on the first of root and its parents that handles T, and returns it.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject g = GetEventHandler<T>(root);
            if (g != null) Execute(g, eventData, callbackFunction);
            return g;
        }
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent) if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }
    }
}
