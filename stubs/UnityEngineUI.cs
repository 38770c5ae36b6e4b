// Stand-in for Unity's UI (UnityEngine.UI) and Unity.Mathematics: UI components hold their values and
// raise their events; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action a) { listeners.Add(a); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }
    public class UnityEvent<T>
    {
        private readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> a) { listeners.Add(a); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public void Invoke(T value) { foreach (var l in listeners.ToArray()) l(value); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }
    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }
    public class Image : Graphic
    {
        public float fillAmount = 1;
        public Sprite sprite;
    }
    public class RawImage : Graphic
    {
        public Texture texture;
    }
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
    public class InputField : Selectable
    {
        public string text = "";
    }
    public class Slider : Selectable
    {
        public float value;
        public float minValue;
        public float maxValue = 1;
    }
    public class Toggle : Selectable
    {
        public bool isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
    }
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public int value;
        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
    }
    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition = 1;
        public RectTransform content;
    }
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}

namespace Unity.Mathematics
{
    public static class math
    {
        public static int abs(int x) { return Math.Abs(x); }
        public static float abs(float x) { return Math.Abs(x); }
    }
}
