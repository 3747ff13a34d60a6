// Stand-in for the Unity engine: UI components (UnityEngine.UI) and events (UnityEngine.Events).
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<System.Delegate> Listeners = new List<System.Delegate>();

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        public void Invoke()
        {
            // Only listeners added through AddListener are called here; Unity also calls the
            // persistent listeners set up in the editor.
            foreach (UnityAction call in Listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int _value;

        // The label the scene would have assigned: a child object made when the component is added.
        public Text captionText;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        // As in the engine: a new value shows its option and is reported.
        public int value
        {
            get { return _value; }
            set
            {
                value = System.Math.Max(0, System.Math.Min(value, options.Count - 1));
                if (value == _value)
                {
                    return;
                }
                _value = value;
                if (options.Count > 0)
                {
                    captionText.text = options[_value].text;
                }
                onValueChanged.Invoke(_value);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    // Only imported by the scripts (IAppHandler.cs); no member is used, this type only makes the namespace exist.
    internal static class Marker
    {
    }
}
