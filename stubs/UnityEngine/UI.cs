// Stand-in for Unity's uGUI: Text, Image, Button, Toggle, Slider, Canvas, layout groups and the event-system types the project names.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public class PointerEventData { }

    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
    }

    public class Text : UIBehaviour
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize = 14;
        /// <summary>
        /// Height is the line count times fontSize, with no wrapping, line spacing or font metrics,
        /// unlike Unity, which measures the laid-out text; "a\nb" at size 14 gives 28.
        /// </summary>
        public float preferredHeight { get { return string.IsNullOrEmpty(text) ? 0f : text.Split('\n').Length * fontSize; } }
    }

    public class Image : UIBehaviour
    {
        [SerializeField] float m_FillAmount = 1f;
        public float fillAmount { set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        internal bool Press()
        {
            if (!isActiveAndEnabled || !interactable) return false;
            try { Click(); }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }

        internal virtual void Click() { }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        internal override void Click() { onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;

        internal override void Click() { isOn = !isOn; }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;

        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }

        void Set(float input)
        {
            var clamped = input < m_MinValue ? m_MinValue : input > m_MaxValue ? m_MaxValue : input;
            if (m_Value == clamped) return;
            m_Value = clamped;
            onValueChanged.Invoke(clamped);
        }
    }

    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        public abstract float minWidth { get; }
        public abstract float preferredWidth { get; }
        public abstract float flexibleWidth { get; }
        public abstract float minHeight { get; }
        public abstract float preferredHeight { get; }
        public abstract float flexibleHeight { get; }
        public int layoutPriority { get { return 0; } }

        protected ILayoutElement[] Elements
        {
            // Active children without an ILayoutElement are dropped, so they add no spacing,
            // whereas Unity counts them in the spacing at size zero.
            get { return transform.children.Where(c => c.gameObject.activeInHierarchy).Select(c => c.GetComponent<ILayoutElement>()).Where(e => e != null).ToArray(); }
        }
    }

    public class VerticalLayoutGroup : LayoutGroup
    {
        public float spacing;

        float Stacked(Func<ILayoutElement, float> size)
        {
            var elements = Elements;
            return elements.Sum(size) + spacing * Math.Max(0, elements.Length - 1);
        }

        public override float minWidth { get { return Elements.Select(e => e.minWidth).DefaultIfEmpty().Max(); } }
        public override float preferredWidth { get { return Elements.Select(e => e.preferredWidth).DefaultIfEmpty().Max(); } }
        public override float flexibleWidth { get { return Elements.Select(e => e.flexibleWidth).DefaultIfEmpty().Max(); } }
        public override float minHeight { get { return Stacked(e => e.minHeight); } }
        /// <summary>
        /// No padding is added and each preferred height is used as given, whereas Unity adds
        /// padding and raises each to at least its minimum.
        /// </summary>
        public override float preferredHeight { get { return Stacked(e => e.preferredHeight); } }
        public override float flexibleHeight { get { return Elements.Sum(e => e.flexibleHeight); } }
    }
}
