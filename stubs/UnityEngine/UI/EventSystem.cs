// Stand-in for the Unity engine: EventSystem, pointer event data and handlers; input comes from the
// stand-in extras Click and Drag instead of a touch screen.
using System;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// Screen pixels.
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public int pointerId { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
    }

    /// Base of the UI components; the engine finds these lifecycle methods by name.
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem sCurrent;

        /// Made on first use when the scene has none.
        public static EventSystem current
        {
            get
            {
                if (sCurrent == null)
                {
                    sCurrent = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return sCurrent;
            }
            set { sCurrent = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        protected override void OnEnable()
        {
            if (sCurrent == null)
            {
                sCurrent = this;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        /// Stand-in extra: a tap on go. Selects the interactable Selectable at or above go (else
        /// nothing), then sends pointer down, up and click, each to the nearest object at or above go
        /// that handles it. Ignored when go is inactive or under a CanvasGroup that blocks no raycasts.
        public void Click(GameObject go)
        {
            if (!Reachable(go))
            {
                return;
            }
            Selectable selectable = null;
            for (Transform t = go.transform; t != null && selectable == null; t = t.parent)
            {
                selectable = t.GetComponent<Selectable>();
                if (selectable != null && !(selectable.IsActive() && selectable.IsInteractable()))
                {
                    selectable = null;
                }
            }
            SetSelectedGameObject(selectable != null ? selectable.gameObject : null);
            PointerEventData data = NewData(ScreenPosition(go));
            data.pointerPress = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
        }

        /// Stand-in extra: presses on go at fromScreen, moves to toScreen in steps (one frame each)
        /// and releases. Order as Unity's input module: pointer down; frame; then per step begin drag
        /// (first step only) and drag, frame; at release pointer up, then end drag.
        public void Drag(GameObject go, Vector2 fromScreen, Vector2 toScreen, int steps)
        {
            if (!Reachable(go))
            {
                return;
            }
            PointerEventData data = NewData(fromScreen);
            data.pointerPress = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            EngineLoop.Step();
            steps = Math.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                Vector2 next = Vector2.Lerp(fromScreen, toScreen, (float)i / steps);
                data.delta = next - data.position;
                data.position = next;
                if (i == 1)
                {
                    data.dragging = true;
                    data.pointerDrag = Send<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
                }
                Send<IDragHandler>(data.pointerDrag != null ? data.pointerDrag : go, h => h.OnDrag(data));
                EngineLoop.Step();
            }
            data.delta = new Vector2();
            Send<IPointerUpHandler>(data.pointerPress != null ? data.pointerPress : go, h => h.OnPointerUp(data));
            data.dragging = false;
            Send<IEndDragHandler>(data.pointerDrag != null ? data.pointerDrag : go, h => h.OnEndDrag(data));
        }

        PointerEventData NewData(Vector2 position)
        {
            PointerEventData data = new PointerEventData(this);
            data.position = data.pressPosition = position;
            return data;
        }

        static bool Reachable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.blocksRaycasts)
                {
                    return false;
                }
            }
            return true;
        }

        static Vector2 ScreenPosition(GameObject go)
        {
            Camera camera = Camera.main;
            return camera != null ? (Vector2)camera.WorldToScreenPoint(go.transform.position) : (Vector2)go.transform.position;
        }

        /// Calls every enabled T on the nearest object at or above go that has one; returns that object.
        static GameObject Send<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null)
            {
                return null;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                bool found = false;
                foreach (MonoBehaviour b in t.gameObject.GetComponents<MonoBehaviour>())
                {
                    T handler = b as T;
                    if (handler != null && b.enabled)
                    {
                        found = true;
                        call(handler);
                    }
                }
                if (found)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
