// Stand-in for Unity's UI (UnityEngine.UI) and Unity.Mathematics: UI components hold their values;
// nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }
    public class Text : Graphic
    {
        public string text = "";
    }
    public class Image : Graphic
    {
        public float fillAmount = 1;
    }
    public class RawImage : Graphic { }
    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }
    public class Button : Selectable { }
    public class InputField : Selectable
    {
        public string text = "";
    }
    public class Slider : Selectable
    {
        public float value;
    }
    public class Toggle : Selectable
    {
        public bool isOn;
    }
    public class Dropdown : Selectable
    {
        public int value;
    }
    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition = 1;
    }
    public class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing in this stub, whereas Unity brings every canvas up to date.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }
}

namespace Unity.Mathematics
{
    public static class math
    {
        public static int abs(int x) { return Math.Abs(x); }
    }
}
