// Stand-in for the game engine's UI and events (UnityEngine.UI, UnityEngine.Events): the widgets
// hold their values, buttons and toggles call their listeners.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    /// <summary>
    /// Imitates the engine's events and UI widgets, which only hold their values and call their
    /// listeners.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.black;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class ToggleGroup : Behaviour { }

    public class Toggle : Behaviour
    {
        bool on;
        public ToggleGroup group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        // a change calls the listeners
        public bool isOn
        {
            get { return on; }
            // The group is ignored in this stub; in Unity, turning a Toggle on in a ToggleGroup
            // turns the group's other toggles off.
            set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
        }
    }

    public class Scrollbar : Behaviour
    {
        public float size;
    }
}
