// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour and
// ScriptableObject, with Unity's rules for null (a destroyed object equals null), activation and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextInstanceId;

        internal readonly int m_instanceId = ++s_nextInstanceId;
        internal bool m_destroyed;
        private string m_name;

        public string name
        {
            get
            {
                if (this is Component component && !ReferenceEquals(component.m_gameObject, null))
                {
                    return component.m_gameObject.name;
                }
                return m_name ?? "";
            }
            set
            {
                if (this is Component component && !ReferenceEquals(component.m_gameObject, null))
                {
                    component.m_gameObject.name = value;
                    return;
                }
                m_name = value;
            }
        }

        public int GetInstanceID() => m_instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return m_destroyed;
            }
            return other is Object o && this == o;
        }

        public override int GetHashCode() => m_instanceId;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            Runtime.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            Runtime.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            Transform root = go.transform.root;
            if (!ReferenceEquals(root, go.transform))
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            root.gameObject.SetSceneRecursive(Runtime.DontDestroyScene);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Runtime.Instantiate(original, null, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => Runtime.FindObjectsOfType(type, false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Runtime.FindObjectsOfType(typeof(T), false).Cast<T>().ToArray();
    }

    /// <summary>A data asset. The example builds them from src/Data; CreateInstance makes a blank one.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            Serialization.FillBlanks(so, null);
            Runtime.CallAssetMessage(so, "Awake");
            Runtime.CallAssetMessage(so, "OnEnable");
            return so;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal SceneData m_scene;
        internal bool m_isPlaceholder;
        private Transform m_transform;
        private string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            base.name = name;
            m_scene = Runtime.SceneForNewObject();
            m_transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            Runtime.Register(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform => m_transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is kept here, while Unity only accepts layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_tag; }
            // Any string is accepted here and null becomes "Untagged", while Unity throws when the
            // tag is not defined in the tag manager.
            set { m_tag = value ?? "Untagged"; }
        }

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf || m_scene == null || m_scene.isPrefabStore)
                {
                    return false;
                }
                Transform parent = m_transform.m_parent;
                return ReferenceEquals(parent, null) || parent.m_gameObject.activeInHierarchy;
            }
        }

        public Scene scene => new Scene(m_scene);

        /// <summary>
        /// This is a plain string comparison here, while Unity logs an error when the tag is not
        /// defined.
        /// </summary>
        public bool CompareTag(string tag) => m_tag == tag;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            Runtime.OnActiveInHierarchyChanged(this, wasActive);
        }

        internal void SetSceneRecursive(SceneData scene)
        {
            m_scene = scene;
            foreach (Transform child in m_transform.m_children)
            {
                child.m_gameObject.SetSceneRecursive(scene);
            }
        }

        internal void ReplaceTransform(Transform newTransform)
        {
            Transform old = m_transform;
            newTransform.m_gameObject = this;
            newTransform.CopyFrom(old);
            m_components[m_components.IndexOf(old)] = newTransform;
            m_transform = newTransform;
            old.m_destroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(m_transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return m_transform;
            }
            if (componentType.IsAbstract)
            {
                throw new ArgumentException("Cannot add an abstract component: " + componentType.Name);
            }
            foreach (object attribute in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent require = (RequireComponent)attribute;
                foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && !required.IsAbstract && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            // Nothing here checks DisallowMultipleComponent, so a second component of that type is
            // added anyway, while Unity refuses to add it.
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.m_gameObject = this;
            m_components.Add(component);
            Runtime.OnComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component component in m_components)
            {
                if (!component.m_destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>() => m_transform.GetComponentsInChildren<T>();

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Runtime.AllGameObjects())
            {
                if (go.activeInHierarchy && go.MatchesPath(name))
                {
                    return go;
                }
            }
            return null;
        }

        private bool MatchesPath(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            Transform current = m_transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (ReferenceEquals(current, null) || current.m_gameObject.name != parts[i])
                {
                    return false;
                }
                current = current.m_parent;
            }
            return !path.StartsWith("/") || ReferenceEquals(current, null);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;

        public Transform transform => m_gameObject?.transform;

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return Runtime.Descendants(m_gameObject, includeInactive).SelectMany(go => go.GetComponents<T>()).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Runtime.Descendants(m_gameObject, includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // The walk checks every parent whether or not it is active, while Unity's
            // parameterless GetComponentInParent skips inactive game objects.
            for (Transform t = transform; !ReferenceEquals(t, null); t = t.m_parent)
            {
                T found = t.m_gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                Runtime.OnEnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_onEnableCalled;
        internal object m_messages;

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => Runtime.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName)
        {
            System.Reflection.MethodInfo method = Runtime.FindMethod(GetType(), methodName);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((System.Collections.IEnumerator)method.Invoke(this, null));
        }
    }

    /// <summary>The base of the game's animator state behaviours; nothing plays them here.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
