// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems): the components keep their values
// (a text, a sprite, a colour, an input field's text and focus). Nothing is drawn; Engine.Look lists the
// texts, images and scrollbars (named, with their value) that would be visible (active, enabled, with alpha above 0
// through their canvas groups, not wholly outside a Mask above them); Engine.Click is a mouse click on one of those texts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public RectTransform rectTransform
        {
            get
            {
                if (!(transform is RectTransform))
                {
                    gameObject.AddComponent<RectTransform>();
                }
                return (RectTransform)transform;
            }
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Material m_material;

        public Color color { get; set; } = Color.white;

        public virtual Material material
        {
            get { return m_material ?? (m_material = new Material()); }
            set { m_material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {

        public Sprite sprite { get; set; }
    }

    public class RawImage : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
        private string m_text = "";
        private TextGenerator m_generator;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public FontStyle fontStyle { get; set; }

        /// <summary>Each line of the text (as it breaks) is one font size high.</summary>
        public float preferredHeight => (m_text.Count(c => c == '\n') + 1) * fontSize * lineSpacing;

        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_generator == null)
                {
                    m_generator = new TextGenerator();
                }
                m_generator.Populate(m_text, fontSize);
                return m_generator;
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public virtual void Select()
        {
            EventSystem.current?.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>A text box; the host types into the focused one (Engine.Type), a character at a time.</summary>
    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string m_text = "";

        internal static InputField s_focused;

        public string text
        {
            get { return m_text; }
            set
            {
                string newText = value ?? "";
                if (characterLimit > 0 && newText.Length > characterLimit)
                {
                    newText = newText.Substring(0, characterLimit);
                }
                if (newText == m_text)
                {
                    return;
                }
                m_text = newText;
                if (textComponent != null)
                {
                    textComponent.text = newText;
                }
                onValueChanged.Invoke(newText);
            }
        }

        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public bool isFocused => s_focused == this && isActiveAndEnabled;

        public void ActivateInputField()
        {
            s_focused = this;
        }

        public void DeactivateInputField()
        {
            if (s_focused == this)
            {
                s_focused = null;
                onEndEdit.Invoke(m_text);
            }
        }

        public override void Select()
        {
            base.Select();
            ActivateInputField();
        }
    }

    public class Scrollbar : Selectable
    {
        public float value { get; set; }
    }

    public class ScrollRect : UIBehaviour
    {
        private float m_verticalNormalizedPosition = 1f;

        public RectTransform content { get; set; }

        /// <summary>The visible area: this object's rect when none is set.</summary>
        public RectTransform viewport { get; set; }

        /// <summary>
        /// As Unity derives it from where the content stands in the viewport: 1 with the content's top at the
        /// viewport's top, 0 with its bottom at the viewport's bottom. Setting it moves the content. Without a
        /// content it is only kept.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get
            {
                if (content == null)
                {
                    return m_verticalNormalizedPosition;
                }
                VerticalBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize);
                if (contentSize <= viewSize)
                {
                    return viewMin > contentMin ? 1f : 0f;
                }
                return (viewMin - contentMin) / (contentSize - viewSize);
            }
            set
            {
                m_verticalNormalizedPosition = value;
                if (content != null)
                {
                    VerticalBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize);
                    float newContentMin = viewMin - value * (contentSize - viewSize);
                    content.localPosition += new Vector3(0f, newContentMin - contentMin, 0f);
                }
            }
        }

        /// <summary>The viewport's and the content's bottom and height, in the viewport's space.</summary>
        private void VerticalBounds(out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            RectTransform view = viewport != null ? viewport : rectTransform;
            viewMin = view.rect.y;
            viewSize = view.rect.height;
            Vector3 offset = view.InverseTransformPoint(content.position);
            float scale = Mathf.Abs(content.lossyScale.y / view.lossyScale.y);
            contentMin = offset.y + content.rect.y * scale;
            contentSize = content.rect.height * scale;
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }

            public OptionData(string text) { this.text = text; }

            public string text { get; set; }
        }

        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int m_value;

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get { return m_value; }
            set
            {
                int clamped = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (clamped != m_value)
                {
                    m_value = clamped;
                    onValueChanged.Invoke(m_value);
                }
            }
        }

        public void AddOptions(List<string> newOptions) => options.AddRange(newOptions.Select(o => new OptionData(o)));

        /// <summary>The open list: a text for each option, under the dropdown; null while it is closed.</summary>
        internal GameObject m_list;

        /// <summary>Opens the list of the options, as a click on the dropdown does.</summary>
        public void Show()
        {
            if (m_list != null)
            {
                return;
            }
            m_list = new GameObject("Dropdown List", typeof(RectTransform));
            m_list.transform.SetParent(transform, false);
            foreach (OptionData option in options)
            {
                GameObject item = new GameObject("Item: " + option.text, typeof(RectTransform), typeof(Text));
                item.transform.SetParent(m_list.transform, false);
                item.GetComponent<Text>().text = option.text;
            }
        }

        public void Hide()
        {
            Destroy(m_list);
            m_list = null;
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class Mask : UIBehaviour
    {
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Types into the focused input field, a character at a time, as a keyboard does.</summary>
        public static bool Type(string text)
        {
            InputField field = InputField.s_focused;
            if (field == null || !field.isActiveAndEnabled)
            {
                return false;
            }
            foreach (char c in text)
            {
                field.text += c;
            }
            return true;
        }

        /// <summary>
        /// A click of the mouse on a visible text: an option of an open dropdown is chosen (its value set) and the list
        /// closes; else the button under the text is pressed (onClick), or the dropdown under it opens. False if no
        /// visible text shows it.
        /// </summary>
        public static bool Click(string text)
        {
            List<Text> shown = Object.FindObjectsOfType<Text>().Where(t => t.text.Trim() == text && Describe(t, t.gameObject) != null).ToList();
            foreach (Text option in shown)
            {
                Dropdown dropdown = option.GetComponentInParent<Dropdown>();
                if (dropdown != null && dropdown.m_list != null && option.transform.parent == dropdown.m_list.transform)
                {
                    dropdown.value = option.transform.GetSiblingIndex();
                    dropdown.Hide();
                    return true;
                }
            }
            foreach (Text label in shown)
            {
                Selectable target = label.GetComponentInParent<Selectable>();
                if (target is Button button && button.interactable)
                {
                    button.onClick.Invoke();
                    return true;
                }
                if (target is Dropdown dropdown && dropdown.interactable)
                {
                    dropdown.Show();
                    return true;
                }
            }
            return false;
        }

        /// <summary>The alpha of the canvas groups above the object; 0 under a disabled canvas, which is not drawn.</summary>
        private static float GroupAlpha(GameObject go)
        {
            float alpha = 1f;
            for (Transform t = go.transform; !ReferenceEquals(t, null); t = t.m_parent)
            {
                if (t.m_gameObject.GetComponents<Canvas>().Any(c => !c.enabled))
                {
                    return 0f;
                }
                foreach (CanvasGroup group in t.m_gameObject.GetComponents<CanvasGroup>())
                {
                    if (group.enabled)
                    {
                        alpha *= group.alpha;
                    }
                }
            }
            return alpha;
        }

        /// <summary>What the screen would show: the visible texts and images, scene by scene, in hierarchy order
        /// (a text drawn again right over itself, as a shadow, is listed once).</summary>
        public static string Look()
        {
            StringBuilder screen = new StringBuilder();
            foreach (SceneData scene in Runtime.s_scenes.Where(s => s.isLoaded).ToList())
            {
                List<string> lines = new List<string>();
                foreach (GameObject root in Runtime.Roots(scene))
                {
                    foreach (GameObject go in Runtime.Descendants(root, false))
                    {
                        if (go.m_isPlaceholder)
                        {
                            continue;
                        }
                        foreach (Component component in go.m_components)
                        {
                            string line = Describe(component, go);
                            if (line != null && (lines.Count == 0 || lines[lines.Count - 1] != line || !line.StartsWith("\"")))
                            {
                                lines.Add(line);
                            }
                        }
                    }
                }
                if (lines.Count > 0)
                {
                    screen.AppendLine("[" + scene.name + "]");
                    foreach (string line in lines)
                    {
                        screen.AppendLine("  " + line);
                    }
                }
            }
            return screen.ToString();
        }

        /// <summary>Inside the main camera's view (the world's sprites are only seen through a camera).</summary>
        private static bool InView(Vector3 position)
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return false;
            }
            Vector3 offset = position - camera.transform.position;
            return Mathf.Abs(offset.y) <= camera.orthographicSize && Mathf.Abs(offset.x) <= camera.orthographicSize * camera.aspect;
        }

        /// <summary>Wholly outside the rect of a Mask above it (a mask shows its children only inside its rect).</summary>
        private static bool Masked(GameObject go)
        {
            if (!(go.transform is RectTransform own))
            {
                return false;
            }
            Vector3 lower = new Vector3(own.rect.x, own.rect.y, 0f);
            Vector3 upper = lower + new Vector3(own.rect.width, own.rect.height, 0f);
            for (Transform t = own.m_parent; !ReferenceEquals(t, null); t = t.m_parent)
            {
                Mask mask = t.m_gameObject.GetComponent<Mask>();
                if (mask != null && mask.enabled && t is RectTransform maskRect)
                {
                    Vector3 a = maskRect.InverseTransformPoint(own.TransformPoint(lower));
                    Vector3 b = maskRect.InverseTransformPoint(own.TransformPoint(upper));
                    Rect area = maskRect.rect;
                    if (Mathf.Max(a.x, b.x) < area.x || Mathf.Min(a.x, b.x) > area.x + area.width
                        || Mathf.Max(a.y, b.y) < area.y || Mathf.Min(a.y, b.y) > area.y + area.height)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static string Describe(Component component, GameObject go)
        {
            if ((component is Graphic || component is Scrollbar) && Masked(go))
            {
                return null;
            }
            switch (component)
            {
                case Scrollbar bar when bar.enabled && GroupAlpha(go) > 0.01f:
                    return "[" + go.name + " " + bar.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + "]";
                case Text text when text.enabled && text.text.Trim().Length > 0 && text.color.a * GroupAlpha(go) > 0.01f:
                    return "\"" + text.text.Trim().Replace("\n", " / ") + "\"";
                case Image image when image.enabled && image.sprite != null && image.color.a * GroupAlpha(go) > 0.01f:
                    return "[" + image.sprite.name + "]";
                case SpriteRenderer sprite when sprite.enabled && sprite.sprite != null && sprite.color.a > 0.01f && InView(sprite.transform.position):
                    return "[" + sprite.sprite.name + "]";
                default:
                    return null;
            }
        }
    }
}
