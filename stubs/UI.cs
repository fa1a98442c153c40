// Stand-in for UnityEngine.UI and UnityEngine.Events: Graphic, Text, Image, Button (onClick listeners), InputField,
// Scrollbar, ScrollRect, Canvas. They hold their values; nothing is drawn. A ScrollRect's content follows its vertical Scrollbar.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        string content = "";
        public int fontSize = 14;
        public string text { get => content; set => content = value ?? ""; }
        /// <summary>A plain measure: the font size per character of the longest line.</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in content.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * fontSize;
            }
        }
        public float preferredHeight => content.Split('\n').Length * fontSize * 1.2f;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class InputField : Behaviour
    {
        string content = "";
        public string text { get => content; set => content = value ?? ""; }
    }

    public class Scrollbar : Behaviour
    {
        float v;
        public float value { get => v; set => v = Mathf.Clamp01(value); }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public Scrollbar verticalScrollbar;

        /// <summary>Run each frame: value 1 shows the content's top, 0 its bottom (content and view centred on their positions).</summary>
        internal void Follow()
        {
            if (content == null || verticalScrollbar == null) return;
            float range = content.sizeDelta.y - ((RectTransform)transform).sizeDelta.y;
            content.localPosition = new Vector3(content.localPosition.x, range * (0.5f - verticalScrollbar.value), content.localPosition.z);
        }
    }
}
