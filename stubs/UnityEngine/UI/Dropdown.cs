// Stand-in for UnityEngine.UI.Dropdown: a list of option strings and the index of the chosen one
// (kept within the options; no caption or list is drawn).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [SerializeField] private List<string> m_Options = new List<string>();
        [SerializeField] private int m_Value;

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
            }
        }

        public void AddOptions(List<string> options)
        {
            m_Options.AddRange(options);
            RefreshShownValue();
        }

        // The caption would show the chosen option; there is no caption to update.
        public void RefreshShownValue()
        {
        }
    }
}
