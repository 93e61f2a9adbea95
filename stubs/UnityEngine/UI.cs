// Stand-in for Unity's engine API (UnityEngine, UnityEngine.UI, UnityEngine.Events): Canvas, CanvasRenderer, UnityEvent and the UI components.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's canvas, renderer, event and UI component classes as plain fields and
    /// listener lists; none of it draws, lays out or takes input.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        internal override bool IsUI { get { return true; } }
    }

    public sealed class CanvasRenderer : Component
    {
        Color color = Color.white;
        internal override bool IsUI { get { return true; } }
        public void SetAlpha(float alpha) { color.a = alpha; }
        public float GetAlpha() { return color.a; }
        public void SetColor(Color c) { color = c; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneFor(IDictionary<object, object> map);
        // A listener bound to an object of the cloned tree is bound to its clone.
        internal static T Rebind<T>(T d, IDictionary<object, object> map) where T : Delegate
        {
            return d.Target != null && map.TryGetValue(d.Target, out object t) ? (T)Delegate.CreateDelegate(typeof(T), t, d.Method) : d;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
        /// <summary>
        /// Keeps listeners added with AddListener on the copy, rebound to the copied objects;
        /// Unity's Instantiate copies only the listeners saved in the editor.
        /// </summary>
        internal override UnityEventBase CloneFor(IDictionary<object, object> map)
        {
            var e = (UnityEvent)MemberwiseClone();
            e.calls = calls.Select(c => Rebind(c, map)).ToList();
            return e;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
        internal override UnityEventBase CloneFor(IDictionary<object, object> map)
        {
            var e = (UnityEvent<T0>)MemberwiseClone();
            e.calls = calls.Select(c => Rebind(c, map)).ToList();
            return e;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        internal override bool IsUI { get { return true; } }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string value = "";
        public virtual string text { get { return value; } set { this.value = value ?? ""; } }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public Graphic targetGraphic { get; set; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    // Setting text shows it in textComponent (default: the child "Text") and hides the placeholder (default: child "Placeholder") unless empty.
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        string value = "";

        public string text
        {
            get { return value; }
            // Fires onValueChanged even when the text is unchanged, and applies no validation or
            // character limit; Unity's InputField returns early on equal text.
            set
            {
                this.value = value ?? "";
                Text label = textComponent ?? transform.Find("Text")?.GetComponent<Text>();
                if (label != null) label.text = this.value;
                Graphic hint = placeholder ?? transform.Find("Placeholder")?.GetComponent<Graphic>();
                if (hint != null) hint.enabled = this.value.Length == 0;
                onValueChanged.Invoke(this.value);
            }
        }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public TouchScreenKeyboardType keyboardType { get; set; }
        public bool shouldHideMobileInput { get; set; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
    }

    public class Scrollbar : Selectable
    {
        float v;
        public float value { get { return v; } set { v = Mathf.Clamp01(value); } }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }
}
