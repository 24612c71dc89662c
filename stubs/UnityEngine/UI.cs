// Stand-in for the Unity engine's UI and events (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// plain holders of what the game sets, with events that call their listeners. Not Unity's code; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    /// <summary>Persistent listeners stand for the calls wired in the editor; each has a state that can mute it.</summary>
    public abstract class UnityEventBase
    {
        internal readonly List<UnityEventCallState> persistentStates = new List<UnityEventCallState>();

        public abstract void RemoveAllListeners();

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
            if (index < persistentStates.Count) persistentStates[index] = state;
        }

        protected bool PersistentOn(int index) { return persistentStates[index] != UnityEventCallState.Off; }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        readonly List<UnityAction> persistent = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        /// <summary>Stand-in only: a call wired in the editor.</summary>
        public void AddPersistentListener(UnityAction call)
        {
            persistent.Add(call);
            persistentStates.Add(UnityEventCallState.RuntimeOnly);
        }

        public override void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            for (int i = 0; i < persistent.Count; i++) if (PersistentOn(i)) persistent[i]();
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        readonly List<UnityAction<T0>> persistent = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        /// <summary>Stand-in only: a call wired in the editor.</summary>
        public void AddPersistentListener(UnityAction<T0> call)
        {
            persistent.Add(call);
            persistentStates.Add(UnityEventCallState.RuntimeOnly);
        }

        public override void RemoveAllListeners() { calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            for (int i = 0; i < persistent.Count; i++) if (PersistentOn(i)) persistent[i](arg0);
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>Stand-in only: what a tap on the button does; an exception of a listener is logged, as the event system does.</summary>
        public void Click()
        {
            try { if (interactable && isActiveAndEnabled) onClick.Invoke(); }
            catch (Exception e) { PlayerLoop.Report(e); }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool _isOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float _value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get { return _value; }
            set
            {
                // Any float is stored as given. Unity's Slider clamps the value to
                // minValue..maxValue, 0 to 1 by default, and rounds it when wholeNumbers is set.
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int> { }

        int _value;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return _value; }
            set
            {
                // Any integer is stored as given. Unity's Dropdown clamps the value to the indices
                // of its options.
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
