// Stand-in for UnityEngine.UI.ToggleGroup: the enabled toggles registered with it; when one turns on
// the others turn off (firing their events).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;

        private List<Toggle> toggles;

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        private List<Toggle> Toggles
        {
            get { return toggles ?? (toggles = new List<Toggle>()); }
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!Toggles.Contains(toggle))
            {
                Toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            Toggles.Remove(toggle);
        }

        internal bool AnyTogglesOn()
        {
            foreach (Toggle toggle in Toggles)
            {
                if (toggle.isOn)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike Unity, which throws an ArgumentException for a toggle not in this group, this
        /// stub accepts any toggle and turns off every other registered one.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in Toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }
    }
}
