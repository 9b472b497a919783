// Stand-in for Unity: UI components, UnityEvent and pointer events. Listeners are (target, method)
// pairs, so Instantiate can point them at the copy of their target.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract partial class UnityEventBase
    {
        internal sealed class Call
        {
            public object target;
            public MethodInfo method;
            public object[] args;
            public Delegate action;
        }

        internal List<Call> calls = new List<Call>();

        protected void AddDelegate(Delegate d)
        {
            if (d.Target is Object o) calls.Add(new Call { target = o, method = d.Method });
            else calls.Add(new Call { action = d });
        }

        /// <summary> Calls target.methodName, with args when given, else with the event's value where the method takes one. </summary>
        public void AddListener(Object target, string methodName, params object[] args)
        {
            MethodInfo found = null;
            for (var t = target.GetType(); t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == methodName && (args.Length == 0 || m.GetParameters().Length == args.Length)) { found = m; break; }
            if (found == null) throw new ArgumentException("No method " + methodName + " on " + target.GetType().Name);
            calls.Add(new Call { target = target, method = found, args = args.Length > 0 ? args : null });
        }

        public void RemoveAllListeners() { calls.Clear(); }

        protected void InvokeCalls(object[] value)
        {
            foreach (var c in calls.ToArray())
            {
                if (c.action != null) { Engine.Invoke(c.action.Method, c.action.Target, value); continue; }
                if (c.target is Object o && !o) continue;
                var parameters = c.method.GetParameters().Length;
                object[] args = c.args ?? (parameters == 0 ? new object[0] : value);
                Engine.Invoke(c.method, c.target, args);
            }
        }

        /// <summary>
        /// Listeners added as delegates are copied along with named ones, and those whose target is
        /// a mapped Object are pointed at its twin. Unity's Instantiate keeps only serialized
        /// persistent listeners and drops listeners added at run time.
        /// </summary>
        internal UnityEventBase CopyFor(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = new List<Call>();
            foreach (var c in calls)
                copy.calls.Add(new Call { target = c.target is Object o && map.TryGetValue(o, out var twin) ? twin : c.target, method = c.method, args = c.args, action = c.action });
            return copy;
        }
    }

    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void Invoke() { InvokeCalls(new object[0]); }
    }

    [Serializable]
    public partial class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void Invoke(T0 arg0) { InvokeCalls(new object[] { arg0 }); }
    }
}

namespace UnityEngine.EventSystems
{
    public partial class UIBehaviour : MonoBehaviour { }

    public partial class BaseEventData { }

    public partial class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public InputButton button;
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerClick }

    /// <summary> Pointer enter and leave hooks of a UI object, called by Play's hover and leave actions. </summary>
    public partial class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public partial class Entry
        {
            public EventTriggerType eventID;
            public Events.UnityEvent callback = new Events.UnityEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void AddListener(EventTriggerType type, Object target, string method)
        {
            var e = new Entry { eventID = type };
            e.callback.AddListener(target, method);
            triggers.Add(e);
        }

        public void Fire(EventTriggerType type)
        {
            foreach (var t in triggers.ToArray()) if (t.eventID == type) t.callback.Invoke();
        }
    }
}

namespace UnityEngine
{
    public partial class Canvas : Behaviour
    {
        /// <summary>
        /// This stub does nothing here, while Unity's ForceUpdateCanvases makes every canvas update
        /// its layout and geometry at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public partial class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public partial class MaskableGraphic : Graphic { }

    public partial class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public partial class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public partial class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public partial struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;

        public static ColorBlock defaultColorBlock
        {
            get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, disabledColor = Color.gray }; }
        }
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
    }

    public partial class Button : Selectable
    {
        public partial class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public partial class InputField : Selectable
    {
        public partial class SubmitEvent : UnityEvent<string> { }
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Text textComponent;
        string value = "";

        /// <summary> The text typed, mirrored into the child Text that shows it. </summary>
        public string text
        {
            get { return value; }
            set
            {
                this.value = value ?? "";
                // With no textComponent set, this stub writes the text into the first Text found
                // under a child. Unity's InputField shows nothing until a textComponent is
                // assigned.
                var shown = textComponent != null ? textComponent : FindChildText();
                if (shown != null) shown.text = this.value;
            }
        }

        Text FindChildText()
        {
            foreach (Transform child in transform)
            {
                var t = child.GetComponentInChildren<Text>(true);
                if (t != null) return t;
            }
            return null;
        }
    }

    public partial class Slider : Selectable
    {
        public partial class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f;
        public float maxValue = 1f;
        float current;

        public float value
        {
            get { return current; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public partial class HorizontalLayoutGroup : UIBehaviour { }

    public partial class Outline : UIBehaviour
    {
        public Color effectColor = new Color(0, 0, 0, 0.5f);
    }
}
