// A listener that the inspector wired to a control of a prefab (a persistent listener): the event stand-ins
// keep runtime listeners only, and Instantiate does not copy those, so each copy adds its own on Awake.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class PersistentListener : MonoBehaviour
    {
        public Selectable Source;
        public MonoBehaviour Target;
        public string Method;
        // The argument the inspector gave the call, if any (else the event's value is passed).
        public Object Argument;

        /// <summary>
        /// Wires source's event (a button's click, a toggle's change, an input field's text change) to target's method.
        /// </summary>
        public static void Add(Selectable source, MonoBehaviour target, string method, Object argument = null)
        {
            PersistentListener listener = source.gameObject.AddComponent<PersistentListener>();
            listener.Source = source;
            listener.Target = target;
            listener.Method = method;
            listener.Argument = argument;
        }

        private void Awake()
        {
            Button button = Source as Button;
            InputField input = Source as InputField;
            Toggle toggle = Source as Toggle;
            if (button != null)
            {
                button.onClick.AddListener(() => Invoke());
            }
            else if (toggle != null)
            {
                toggle.onValueChanged.AddListener(value => Invoke(value));
            }
            else if (input != null)
            {
                input.onValueChanged.AddListener(text => Invoke(text));
            }
        }

        private void Invoke(params object[] arguments)
        {
            if (Argument != null)
            {
                arguments = new object[] { Argument };
            }
            Target.GetType().GetMethod(Method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Target, arguments);
        }
    }
}
