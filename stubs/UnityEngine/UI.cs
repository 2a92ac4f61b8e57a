// Stand-in for Unity's UI components and events (not the engine's code). Nothing is drawn: each widget keeps
// its state (text, focus, toggles, dropdown options and value with the caption following it, colours).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    public abstract class UnityEventBase
    {
        readonly Dictionary<int, UnityEventCallState> states = new Dictionary<int, UnityEventCallState>();
        public void SetPersistentListenerState(int index, UnityEventCallState state) { states[index] = state; }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        /// <summary>
        /// This stub has no way to add listeners, so Invoke calls nothing. Unity runs added and
        /// persistent listeners here.
        /// </summary>
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
        /// <summary>
        /// Does nothing here, whereas Unity makes the object the event system's current selection.
        /// </summary>
        public virtual void Select() { }
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public class ToggleEvent : Events.UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool isOnValue;
        public bool isOn
        {
            get { return isOnValue; }
            set
            {
                if (isOnValue == value) return;
                isOnValue = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    // One field at a time has the focus: Select or ActivateInputField gives it, DeactivateInputField
    // (or selecting another field) takes it away.
    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        internal static InputField focused;
        public string text = "";
        public OnValidateInput onValidateInput { get; set; }
        public bool isFocused { get { return focused == this && gameObject.activeInHierarchy; } }
        public override void Select() { focused = this; }
        public void ActivateInputField() { focused = this; }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : Events.UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        Text caption;
        int valueField;

        public Text captionText
        {
            get
            {
                // Unity returns whatever Text was assigned, possibly null. Here a Label child with
                // a Text is created on first read and filled with the current option.
                if (caption == null)
                {
                    GameObject label = new GameObject("Label", typeof(RectTransform));
                    label.transform.SetParent(transform, false);
                    caption = label.AddComponent<Text>();
                    RefreshShownValue();
                }
                return caption;
            }
        }

        public int value
        {
            get { return valueField; }
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == valueField) return;
                valueField = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<string> options)
        {
            foreach (string o in options) this.options.Add(new OptionData(o));
            RefreshShownValue();
        }
        public void ClearOptions()
        {
            options.Clear();
            valueField = 0;
            RefreshShownValue();
        }
        public void RefreshShownValue()
        {
            if (caption != null) caption.text = valueField < options.Count ? options[valueField].text : "";
        }
    }

    public class ScrollRect : EventSystems.UIBehaviour
    {
        public float scrollSensitivity = 1;
    }
}
