// Stand-in for the Unity engine: UI widgets (UnityEngine.UI), UnityEvent (UnityEngine.Events) and pointer events (UnityEngine.EventSystems).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase<TAction> where TAction : System.Delegate
    {
        protected readonly List<TAction> listeners = new List<TAction>();
        public void AddListener(TAction call) { if (call != null) listeners.Add(call); }
        public void RemoveAllListeners() => listeners.Clear();
        protected List<TAction> Calls() => new List<TAction>(listeners);
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() { foreach (var a in Calls()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) { foreach (var a in Calls()) a(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem : MonoBehaviour { }

    public class PointerEventData
    {
        /// <summary>
        /// The event system argument is dropped here, while Unity keeps it on the event data.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 delta;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    /// <summary>
    /// Unlike Unity's Button, this one handles no pointer input, so onClick runs only when
    /// something calls Invoke on it.
    /// </summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public Graphic placeholder;
        public Text textComponent;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string m_Text = "";
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn = true;
        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0;
        public float maxValue = 1;
        float m_Value;
        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    // No layout or inertia: a drag moves the content by the pointer delta and shifts the normalized
    // positions by the same share of the scrollable span.
    public class ScrollRect : MonoBehaviour, IDragHandler
    {
        public enum MovementType { Unrestricted, Elastic }
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;
        public Vector2 normalizedPosition;
        public float horizontalNormalizedPosition { get => normalizedPosition.x; set => normalizedPosition.x = value; }
        public float verticalNormalizedPosition { get => normalizedPosition.y; set => normalizedPosition.y = value; }

        /// <summary>
        /// Empty here; Unity's StopMovement zeroes the scroll velocity.
        /// </summary>
        public void StopMovement() { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData == null) return;
            Vector2 d = eventData.delta;
            if (!horizontal) d.x = 0;
            if (!vertical) d.y = 0;
            if (content != null) content.localPosition = content.localPosition + (Vector3)d;
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            if (content != null && view != null)
            {
                float spanX = content.rect.width - view.rect.width, spanY = content.rect.height - view.rect.height;
                if (spanX > 0) normalizedPosition.x -= d.x / spanX;
                if (spanY > 0) normalizedPosition.y -= d.y / spanY;
                if (movementType != MovementType.Unrestricted)
                    normalizedPosition = new Vector2(Mathf.Clamp01(normalizedPosition.x), Mathf.Clamp01(normalizedPosition.y));
            }
        }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
        public abstract float minWidth { get; }
        public abstract float minHeight { get; }
    }

    // Sizes follow Unity's grid rules for its active children; both read 0 until the first layout pass
    // (the end of the first frame the grid is active).
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing = Vector2.zero;
        public Constraint constraint;
        public int constraintCount = 2;
        bool m_LaidOut;

        void LateUpdate() { m_LaidOut = true; }

        int ActiveChildren()
        {
            int n = 0;
            for (int i = 0; i < transform.childCount; i++)
                if (transform.GetChild(i).gameObject.activeSelf) n++;
            return n;
        }

        int Columns(bool forWidth, int n)
        {
            int k = Mathf.Max(1, constraintCount);
            if (constraint == Constraint.FixedColumnCount) return k;
            if (constraint == Constraint.FixedRowCount) return Mathf.CeilToInt(n / (float)k - 0.001f);
            if (forWidth) return 1;
            float w = rectTransform.rect.width;
            return Mathf.Max(1, Mathf.FloorToInt((w + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
        }

        RectTransform rectTransform => transform as RectTransform;

        public override float minWidth
        {
            get
            {
                int n = ActiveChildren();
                if (!m_LaidOut || n == 0) return 0;
                int cols = Columns(true, n);
                return cols * cellSize.x + (cols - 1) * spacing.x;
            }
        }

        public override float minHeight
        {
            get
            {
                int n = ActiveChildren();
                if (!m_LaidOut || n == 0) return 0;
                int rows = constraint == Constraint.FixedRowCount ? Mathf.Max(1, constraintCount)
                    : Mathf.CeilToInt(n / (float)Columns(false, n) - 0.001f);
                return rows * cellSize.y + (rows - 1) * spacing.y;
            }
        }
    }
}
