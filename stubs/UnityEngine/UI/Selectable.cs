// Stand-in for the Unity engine: Selectable, Button, Toggle, ToggleGroup and ScrollRect, driven by
// EventSystem.Click / Drag.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        protected enum SelectionState
        {
            Normal,
            Highlighted,
            Pressed,
            Selected,
            Disabled,
        }

        [SerializeField] bool mInteractable = true;
        public Graphic targetGraphic;

        public bool interactable
        {
            get { return mInteractable; }
            set
            {
                if (mInteractable != value)
                {
                    mInteractable = value;
                    DoStateTransition(currentSelectionState, false);
                }
            }
        }

        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        protected SelectionState currentSelectionState
        {
            // Only Normal or Disabled in this stub; Unity's also reports Highlighted, Pressed and
            // Selected from pointer and selection state.
            get { return IsInteractable() ? SelectionState.Normal : SelectionState.Disabled; }
        }

        public virtual bool IsInteractable()
        {
            // Unity's also gives false when a parent CanvasGroup has interactable off; this stub
            // checks the flag alone.
            return mInteractable;
        }

        /// The graphic on the same object is the default target, as when Unity adds the component.
        protected override void Awake()
        {
            if (targetGraphic == null)
            {
                targetGraphic = GetComponent<Graphic>();
            }
        }

        protected override void OnEnable()
        {
            DoStateTransition(currentSelectionState, true);
        }

        /// Unity tints or swaps the target graphic here; nothing is drawn in the stand-in.
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Button ignores every button but the left one; this stub reacts to any.
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        [SerializeField] bool mIsOn;
        [SerializeField] ToggleGroup mGroup;

        /// Turning on in a group turns the others off first; the last one on in a group without
        /// allowSwitchOff stays on. onValueChanged hears every actual change.
        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (mIsOn == value)
                {
                    return;
                }
                bool inGroup = mGroup != null && mGroup.IsActive() && IsActive();
                mIsOn = value;
                if (inGroup && !value && !mGroup.allowSwitchOff && !mGroup.AnyTogglesOn())
                {
                    mIsOn = true;
                    return;
                }
                if (inGroup && value)
                {
                    mGroup.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(mIsOn);
            }
        }

        public ToggleGroup group
        {
            get { return mGroup; }
            set
            {
                if (mGroup != null)
                {
                    mGroup.UnregisterToggle(this);
                }
                mGroup = value;
                Register();
            }
        }

        void Register()
        {
            if (mGroup != null && IsActive())
            {
                mGroup.RegisterToggle(this);
                if (mIsOn)
                {
                    mGroup.NotifyToggleOn(this);
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Register();
        }

        protected override void OnDisable()
        {
            if (mGroup != null)
            {
                mGroup.UnregisterToggle(this);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Like Button, this stub skips Unity's left-button-only check.
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] List<Toggle> mToggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle)
        {
            if (!mToggles.Contains(toggle))
            {
                mToggles.Add(toggle);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            mToggles.Remove(toggle);
        }

        /// Turns every other toggle of the group off.
        public void NotifyToggleOn(Toggle toggle)
        {
            // Unity's throws when toggle is null or not in the group; this stub just turns off
            // every other registered toggle.
            foreach (Toggle other in mToggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return mToggles.Exists(t => t.isOn);
        }
    }

    /// Dragging moves content by the pointer delta (in canvas units) along the enabled axes and sets
    /// velocity from it. Normalized positions: 0 shows the content's left/bottom edge, 1 its right/top;
    /// content is taken to be a child of the viewport.
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;

        public Vector2 velocity { get; set; }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(0, value); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(1, value); }
        }

        RectTransform viewRect
        {
            get { return viewport != null ? viewport : transform as RectTransform; }
        }

        /// Content's lower edge in the view's space, and how far the content reaches past the view.
        float ContentMin(int axis, out float viewMin, out float hidden)
        {
            Rect view = viewRect.rect, area = content.rect;
            Vector3 min = viewRect.InverseTransformPoint(content.TransformPoint(new Vector3(area.xMin, area.yMin, 0)));
            viewMin = axis == 0 ? view.xMin : view.yMin;
            hidden = axis == 0 ? area.width - view.width : area.height - view.height;
            return min[axis];
        }

        float GetNormalizedPosition(int axis)
        {
            float viewMin, hidden;
            float contentMin = ContentMin(axis, out viewMin, out hidden);
            if (hidden <= 0)
            {
                return viewMin > contentMin ? 1 : 0;
            }
            return (viewMin - contentMin) / hidden;
        }

        void SetNormalizedPosition(int axis, float value)
        {
            float viewMin, hidden;
            float contentMin = ContentMin(axis, out viewMin, out hidden);
            Vector3 position = content.localPosition;
            position[axis] += viewMin - value * hidden - contentMin;
            content.localPosition = position;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            velocity = new Vector2();
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Canvas canvas = GetComponentInParent<Canvas>();
            // Unity's ScrollRect maps the pointer into the viewport and keeps content within its
            // movementType bounds; this stub adds the scaled delta unbounded.
            Vector2 move = eventData.delta / (canvas != null ? canvas.scaleFactor : 1);
            move = new Vector2(horizontal ? move.x : 0, vertical ? move.y : 0);
            content.localPosition = content.localPosition + (Vector3)move;
            if (Time.deltaTime > 0)
            {
                velocity = move / Time.deltaTime;
            }
        }

        /// <summary>
        /// Empty here, so content stops on release and velocity keeps its last value; Unity's
        /// ScrollRect goes on moving by inertia.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
