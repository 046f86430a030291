// Stand-in for UnityEngine.UI.Button, Toggle, InputField and Dropdown: their values; the host presses a button by invoking its onClick.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Button : UIBehaviour
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Toggle : UIBehaviour
    {
        [SerializeField] private bool m_IsOn;

        /// <summary>
        /// A plain field here; setting isOn on Unity's Toggle also raises onValueChanged and
        /// updates its graphic.
        /// </summary>
        public bool isOn { get { return m_IsOn; } set { m_IsOn = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class InputField : UIBehaviour
    {
        [SerializeField] protected string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Dropdown : UIBehaviour
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get { return m_Text; } set { m_Text = value; } }
        }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;

        /// <summary>The index of the chosen option, kept within the options; a new value is shown.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                // Clamps and refreshes the caption only; Unity's Dropdown setter also raises
                // onValueChanged.
                m_Value = Mathf.Clamp(value, 0, Mathf.Max(0, m_Options.Count - 1));
                RefreshShownValue();
            }
        }

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var o in options) m_Options.Add(new OptionData(o));
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText != null) m_CaptionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
        }
    }
}
