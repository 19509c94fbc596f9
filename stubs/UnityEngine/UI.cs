// Part of a plain stand-in for the Unity engine: Canvas and the UI components. They hold state; no layout, no drawing.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Toggle, Slider, InputField and Dropdown fire their UnityEvents from their setters, and only
    /// when the stored value changes. Button and Toggle react only to a left click, and only while
    /// interactable, active and enabled. Canvas keeps nothing but its camera.
    /// </summary>
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }

    /// <summary>An orthographic 2D view: a screen point falls straight onto the rectangle's plane; no camera (an overlay canvas): screen = world.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            var p = cam != null ? cam.ScreenToWorldPoint(screenPoint) : (Vector3)screenPoint;
            worldPoint = new Vector3(p.x, p.y, rect.position.z);
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world);
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    /// <summary>Holds its text; the preferred size is an estimate: half the font size per character, the full size per CJK one, 1.15 × size per line.</summary>
    public class Text : Graphic
    {
        static readonly Regex RichTags = new Regex("</?(b|i|color|size|material|quad)(=[^>]*)?>");
        string content = "";
        public string text { get => content; set => content = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }

        float CharWidth(char c) => c >= '\u2E80' ? fontSize : fontSize * 0.5f;
        string[] Lines() => content.Length == 0 ? new string[0] : RichTags.Replace(content, "").Split('\n');
        public float preferredWidth
        {
            get
            {
                float max = 0;
                foreach (var line in Lines()) { float w = 0; foreach (var c in line) w += CharWidth(c); max = Math.Max(max, w); }
                return max;
            }
        }
        /// <summary>Lines wrap at the rectangle's width unless horizontalOverflow is Overflow.</summary>
        public float preferredHeight
        {
            get
            {
                float width = horizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.width : float.MaxValue;
                int lines = 0;
                foreach (var line in Lines())
                {
                    lines++;
                    float x = 0;
                    foreach (var c in line) { x += CharWidth(c); if (x > width && x > CharWidth(c)) { lines++; x = CharWidth(c); } }
                }
                return lines * fontSize * 1.15f;
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public struct ColorBlock
    {
        public Color highlightedColor;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = new ColorBlock { highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1) };
        Image targetImage;
        /// <summary>The Image set, else the one on this object (as Unity's editor sets targetGraphic).</summary>
        public Image image { get => targetImage != null ? targetImage : GetComponent<Image>(); set => targetImage = value; }
        internal bool IsInteractable() => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        public bool isOn { get => on; set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1;
        float current;
        public float value
        {
            get => current;
            set { var v = Mathf.Clamp(value, minValue, maxValue); if (v == current) return; current = v; onValueChanged.Invoke(v); }
        }
    }

    public class Scrollbar : Selectable
    {
        float current;
        public float value { get => current; set => current = Mathf.Clamp01(value); }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public Scrollbar verticalScrollbar;
    }

    /// <summary>Holds its text and caret; the host types by setting text and ends the edit with onEndEdit.Invoke(text).</summary>
    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Graphic placeholder;
        public LineType lineType;
        public ContentType contentType;
        string content = "";
        int caret;
        public string text
        {
            get => content;
            // The text is stored as given. Unity filters it by contentType and removes newlines
            // for SingleLine, but this stub does neither.
            set { value ??= ""; if (value == content) return; content = value; caret = Math.Min(caret, value.Length); onValueChanged.Invoke(value); }
        }
        public int caretPosition { get => caret; set => caret = Mathf.Clamp(value, 0, content.Length); }
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class OptionData { public string text; }
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        int current;
        /// <summary>Ignored while there are no options; else clamped to them.</summary>
        public int value
        {
            get => current;
            set { if (value == current || options.Count == 0) return; current = Mathf.Clamp(value, 0, options.Count - 1); onValueChanged.Invoke(current); }
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }

    public static class LayoutRebuilder
    {
        /// <summary>No layout engine: nothing moves.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
