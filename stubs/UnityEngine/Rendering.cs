// Stand-in for UnityEngine's rendering, animation, audio and asset types. There is no renderer, sound
// device or animation player here: these keep the values that the game sets and reads (a sprite, a colour,
// a sorting layer, an animator's triggers and parameters) so that its logic runs; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// These types only hold values. Materials keep a name-to-value table and renderers a sorting
    /// layer and a lazily made material. The Animator keeps a state name, its clip and a time that
    /// Tick advances, firing the clip's events by name through the runtime.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }

        internal RenderTexture() { }
    }

    /// <summary>An image asset, known here by its name.</summary>
    public sealed class Sprite : Object
    {
        public static Sprite Create(string name) => new Sprite { name = name };
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };

        public static void SetGlobalTexture(string name, Texture value) { }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }

        internal Material() { }

        public Shader shader { get; set; }

        public void SetFloat(string name, float value) => m_properties[name] = value;
        /// <summary>
        /// Reads give 0, and HasProperty gives false, until the property has been set on this
        /// object; Unity takes both from the shader.
        /// </summary>
        public float GetFloat(string name) => m_properties.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetColor(string name, Color value) => m_properties[name] = value;
        public void SetTexture(string name, Texture value) => m_properties[name] = value;
        public bool HasProperty(string name) => m_properties.ContainsKey(name);
    }

    public class Renderer : Component
    {
        private Material m_material;
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }

        public Material material
        {
            // The first read makes a new Material with no shader, not a copy of a shared material
            // as in Unity.
            get { return m_material ?? (m_material = new Material()); }
            set { m_material = value; }
        }

        /// <summary>
        /// This is a box at the position sized by lossyScale, not the world bounds of the sprite as
        /// in Unity.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one));
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public sealed class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera, as Unity finds it.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float orthographicSize { get; set; } = 5f;
        public float aspect { get; set; } = 16f / 9f;
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; } = Color.black;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public void Render() { }

        public void RenderWithShader(Shader shader, string replacementTag) { }
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Motion : Object
    {
    }

    /// <summary>
    /// A clip, known here by its name, its length, its events (the methods it calls on its object) and the sprite
    /// that it shows on its object's SpriteRenderer (its sprite keyframes, reduced to one; none leaves the sprite).
    /// </summary>
    public sealed class AnimationClip : Motion
    {
        private readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

        public float length { get; set; } = 1f;

        public Sprite sprite { get; set; }

        public AnimationEvent[] events
        {
            get { return m_events.OrderBy(e => e.time).ToArray(); }
            set
            {
                m_events.Clear();
                m_events.AddRange(value);
            }
        }

        public void AddEvent(AnimationEvent evt) => m_events.Add(evt);
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        /// <summary>The state that the animator plays when it starts (its state machine's default state); none when empty.</summary>
        public string defaultState { get; set; } = "";
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    /// <summary>
    /// No animation is drawn here. The animator keeps its parameters; a trigger or Play enters the state of that
    /// name, which plays the controller's clip of the same name (when it has one): its time runs on, and its
    /// events call their methods on the object's scripts, as Unity's animation events do.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();
        private string m_state = "";
        private AnimationClip m_clip;
        private float m_stateTime;
        private int m_nextEvent;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode { get; set; }

        /// <summary>
        /// Only names set so far are listed, typed by their stored value: true gives Trigger, a
        /// float gives Float, and anything else, including a reset trigger, gives Int. Unity lists
        /// the controller's declared parameters.
        /// </summary>
        public AnimatorControllerParameter[] parameters => m_parameters.Select(p => new AnimatorControllerParameter
        {
            name = p.Key,
            type = p.Value is bool b && b ? AnimatorControllerParameterType.Trigger : p.Value is float ? AnimatorControllerParameterType.Float : AnimatorControllerParameterType.Int
        }).ToArray();

        public string CurrentState => m_state;

        public static int StringToHash(string name) => name == null ? 0 : name.Aggregate(17, (h, c) => unchecked(h * 31 + c));

        private AnimationClip FindClip(string state)
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            while (controller != null)
            {
                AnimationClip clip = controller.animationClips?.FirstOrDefault(c => c != null && c.name == state);
                if (clip != null)
                {
                    return clip;
                }
                controller = (controller as AnimatorOverrideController)?.runtimeAnimatorController;
            }
            return null;
        }

        private void Enter(string state, float normalizedTime)
        {
            m_state = state ?? "";
            m_clip = FindClip(m_state);
            m_stateTime = normalizedTime * (m_clip?.length ?? 1f);
            m_nextEvent = 0;
            if (m_clip?.sprite != null && GetComponent<SpriteRenderer>() != null)
            {
                GetComponent<SpriteRenderer>().sprite = m_clip.sprite;
            }
        }

        /// <summary>Runs the state's clip on by the frame's time, firing the events that it passes.</summary>
        internal void Tick()
        {
            if (!isActiveAndEnabled)
            {
                return;
            }
            if (m_state.Length == 0 && !string.IsNullOrEmpty(runtimeAnimatorController?.defaultState))
            {
                Enter(runtimeAnimatorController.defaultState, 0f);
            }
            m_stateTime += (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
            AnimationClip clip = m_clip;
            if (clip == null)
            {
                return;
            }
            // Events fire once per entry into the state, because m_nextEvent only goes back to 0
            // in Enter. A clip that Unity would loop does not repeat its events here.
            AnimationEvent[] events = clip.events;
            while (m_nextEvent < events.Length && events[m_nextEvent].time <= m_stateTime && clip == m_clip)
            {
                AnimationEvent evt = events[m_nextEvent++];
                Runtime.SendMessage(gameObject, evt.functionName, evt.stringParameter);
            }
        }

        public void SetTrigger(string name)
        {
            m_parameters[name] = true;
            Enter(name, 0f);
        }

        public void ResetTrigger(string name) => m_parameters[name] = false;
        public void SetFloat(string name, float value) => m_parameters[name] = value;
        /// <summary>
        /// The hash and layer are ignored: the current state restarts at normalizedTime, where
        /// Unity plays the state with that hash.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) => Enter(m_state, normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The hash is of the bare state name, not of Unity's layer-qualified path.
            int hash = StringToHash(m_state);
            float length = m_clip?.length ?? 1f;
            return new AnimatorStateInfo { fullPathHash = hash, normalizedTime = m_stateTime / length };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            // With no clip, a new clip named after the state is returned, where Unity gives an
            // empty array.
            return new[] { new AnimatorClipInfo { clip = m_clip ?? new AnimationClip { name = m_state } } };
        }

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
        {
            // There are no transitions here, so this is always one clip with an empty name, where
            // Unity gives an empty array when not transitioning.
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = "" } } };
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioSource : AudioBehaviour
    {
        public float volume { get; set; } = 1f;
    }

    public sealed class Font : Object
    {
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    /// <summary>A text file asset (the Ink story, the localisation table), read from src/Data by the host.</summary>
    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset() : this("") { }

        public TextAsset(string text) { m_text = text ?? ""; }

        public string text => m_text;
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public sealed class Resources
    {
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Runtime.FindObjectsOfType(typeof(T), true).Cast<T>().ToArray();
    }

    public struct UIVertex
    {
        public Vector3 position;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
        public float topY;
    }

    /// <summary>Lays a text out as a fixed grid: every character one unit of the font size wide, lines as the text breaks them.</summary>
    public sealed class TextGenerator : IDisposable
    {
        private readonly List<UIVertex> m_verts = new List<UIVertex>();
        private readonly List<UILineInfo> m_lines = new List<UILineInfo>();

        public IList<UIVertex> verts => m_verts;
        public IList<UILineInfo> lines => m_lines;
        public int characterCount { get; private set; }
        public int lineCount => m_lines.Count;

        internal void Populate(string text, int fontSize)
        {
            m_verts.Clear();
            m_lines.Clear();
            text = text ?? "";
            characterCount = text.Length + 1;
            int line = 0, column = 0;
            m_lines.Add(new UILineInfo { startCharIdx = 0, height = fontSize, topY = 0 });
            for (int i = 0; i <= text.Length; i++)
            {
                float x = column * fontSize, y = -line * fontSize;
                m_verts.Add(new UIVertex { position = new Vector3(x, y) });
                m_verts.Add(new UIVertex { position = new Vector3(x + fontSize, y) });
                m_verts.Add(new UIVertex { position = new Vector3(x + fontSize, y - fontSize) });
                m_verts.Add(new UIVertex { position = new Vector3(x, y - fontSize) });
                if (i < text.Length && text[i] == '\n')
                {
                    line++;
                    column = 0;
                    m_lines.Add(new UILineInfo { startCharIdx = i + 1, height = fontSize, topY = -line * fontSize });
                }
                else
                {
                    column++;
                }
            }
        }

        public void Dispose() { }
    }

    #region Attributes

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header) { this.header = header; }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;

        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute() { height = 8f; }

        public SpaceAttribute(float height) { this.height = height; }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;

        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }

        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }

        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2)
        {
            m_Type2 = requiredComponent3;
        }
    }

    #endregion
}
