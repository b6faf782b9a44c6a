// Stand-in for Unity's UI controls (UnityEngine.UI): Selectable, Button, Toggle/ToggleGroup, Slider and InputField keep their
// values and raise their events when a value changes; nothing is drawn and no pointer input reaches them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Selectable only holds interactable, and Button only holds its click event. Toggle, Slider
    /// and InputField raise onValueChanged only when a set value actually differs. A Toggle turned
    /// on switches off the other members of its ToggleGroup.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick ??= new ButtonClickedEvent(); set => m_OnClick = value; }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void Unregister(Toggle t) => toggles.Remove(t);

        internal void TurnOthersOff(Toggle on)
        {
            toggles.RemoveAll(t => t == null || t.group != this);
            foreach (var t in toggles.ToArray()) if (t != on) t.isOn = false;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        // As Unity's, a toggle joins its group when enabled (a copied window's toggles too).
        void OnEnable() { if (m_Group) m_Group.Register(this); }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group) m_Group.Unregister(this);
                m_Group = value;
                if (value) { value.Register(this); if (m_IsOn) value.TurnOthersOff(this); }
            }
        }

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && m_Group) { m_Group.Register(this); m_Group.TurnOthersOff(this); }
                onValueChanged?.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        public float maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => m_Value;
            set
            {
                // The lower bound is fixed at 0, since this slider has no minValue, unlike
                // Unity's.
                float v = Mathf.Clamp(value, 0f, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged?.Invoke(v);
            }
        }

        public float normalizedValue { set => this.value = value * maxValue; }
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [SerializeField] string m_Text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public OnValidateInput onValidateInput;

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged?.Invoke(value);
            }
        }
    }
}
