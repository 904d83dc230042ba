// Stand-in for the Unity engine's player loop: it keeps the objects of the loaded scenes, calls the scripts'
// messages by reflection as Unity does (Awake and OnEnable on activation, Start before the first Update,
// FixedUpdate, the 2D triggers, Update, coroutines, LateUpdate, OnDisable, OnDestroy), runs frames at a fixed
// step, and loads scenes by name from the builders that the host registers (see Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        private static int s_nextHandle;

        public readonly string name;
        public readonly int handle = ++s_nextHandle;
        public readonly bool isPrefabStore;
        public bool isLoaded;

        public SceneData(string name, bool isPrefabStore = false)
        {
            this.name = name;
            this.isPrefabStore = isPrefabStore;
        }
    }

    internal static class Runtime
    {
        private sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy;
            public MethodInfo OnTriggerEnter2D, OnTriggerStay2D, OnTriggerExit2D, OnApplicationQuit;
        }

        private sealed class Routine
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitingFor;
            public bool done;
        }

        private sealed class PendingDestroy
        {
            public Object target;
            public float time;
        }

        internal sealed class SceneOperation
        {
            public string name;
            public LoadSceneMode mode;
            public bool unload;
            public bool isAsync;
            public AsyncOperation operation;
            public SceneData scene;
        }

        private static readonly Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages>();
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
        private static readonly List<Routine> s_routines = new List<Routine>();
        private static readonly List<PendingDestroy> s_destroyQueue = new List<PendingDestroy>();
        private static readonly List<SceneOperation> s_sceneOperations = new List<SceneOperation>();
        internal static readonly List<SceneData> s_scenes = new List<SceneData>();
        internal static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();

        internal static SceneData s_activeScene;
        internal static SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad");
        internal static readonly SceneData PrefabStore = new SceneData("Prefabs", true);
        private static SceneData s_buildScene;
        private static int s_deferActivation;

        internal static bool QuitRequested;

        static Runtime()
        {
            DontDestroyScene.isLoaded = true;
            s_scenes.Add(DontDestroyScene);
        }

        #region Objects

        internal static SceneData SceneForNewObject()
        {
            if (s_buildScene != null)
            {
                return s_buildScene;
            }
            if (s_activeScene == null)
            {
                s_activeScene = new SceneData("Untitled") { isLoaded = true };
                s_scenes.Add(s_activeScene);
            }
            return s_activeScene;
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return s_objects.Where(go => !go.m_destroyed && go.m_scene != null && go.m_scene.isLoaded).ToList();
        }

        internal static IEnumerable<GameObject> Roots(SceneData scene)
        {
            return s_objects.Where(go => !go.m_destroyed && go.m_scene == scene && ReferenceEquals(go.transform.m_parent, null)).ToList();
        }

        internal static int RootIndex(GameObject go) => Roots(go.m_scene).ToList().IndexOf(go);

        /// <summary>The object and its descendants, depth first, in sibling order.</summary>
        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeInactive)
        {
            if (go == null || (!includeInactive && !go.activeInHierarchy))
            {
                yield break;
            }
            yield return go;
            foreach (Transform child in go.transform.m_children.ToList())
            {
                foreach (GameObject descendant in Descendants(child.m_gameObject, includeInactive))
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>The live components of each exact type, in the order they were added (transforms left out).</summary>
        private static readonly Dictionary<Type, List<Component>> s_componentsByType = new Dictionary<Type, List<Component>>();
        private static readonly Dictionary<Type, List<Component>> s_matchingTypes = new Dictionary<Type, List<Component>>();

        private static void Track(Component component)
        {
            Type type = component.GetType();
            if (!s_componentsByType.TryGetValue(type, out List<Component> list))
            {
                list = new List<Component>();
                s_componentsByType[type] = list;
            }
            list.Add(component);
            s_matchingTypes.Clear();
        }

        private static void Untrack(Component component)
        {
            if (s_componentsByType.TryGetValue(component.GetType(), out List<Component> list) && list.Remove(component))
            {
                s_matchingTypes.Clear();
            }
        }

        internal static IEnumerable<Object> FindObjectsOfType(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                foreach (GameObject go in AllGameObjects())
                {
                    if (includeInactive || go.activeInHierarchy)
                    {
                        yield return go;
                    }
                }
                yield break;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                foreach (GameObject go in AllGameObjects())
                {
                    if ((includeInactive || go.activeInHierarchy) && type.IsInstanceOfType(go.transform))
                    {
                        yield return go.transform;
                    }
                }
                yield break;
            }
            if (!s_matchingTypes.TryGetValue(type, out List<Component> candidates))
            {
                candidates = s_componentsByType.Where(pair => type.IsAssignableFrom(pair.Key)).SelectMany(pair => pair.Value).ToList();
                candidates.Sort((a, b) => a.m_instanceId.CompareTo(b.m_instanceId));
                s_matchingTypes[type] = candidates;
            }
            List<Component> found = new List<Component>();
            foreach (Component component in candidates)
            {
                GameObject go = component.m_gameObject;
                if (!component.m_destroyed && go.m_scene != null && go.m_scene.isLoaded && (includeInactive || go.activeInHierarchy))
                {
                    found.Add(component);
                }
            }
            foreach (Component component in found)
            {
                yield return component;
            }
        }

        #endregion

        #region Messages

        private static Messages MessagesOf(MonoBehaviour mb)
        {
            return (Messages)(mb.m_messages ?? (mb.m_messages = MessagesOf(mb.GetType())));
        }

        private static Messages MessagesOf(Type type)
        {
            if (!s_messages.TryGetValue(type, out Messages messages))
            {
                messages = new Messages();
                foreach (FieldInfo field in typeof(Messages).GetFields())
                {
                    field.SetValue(messages, FindMethod(type, field.Name));
                }
                s_messages[type] = messages;
            }
            return messages;
        }

        /// <summary>The most derived method of that name, public or not, as Unity finds its messages.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length <= 1)
                    {
                        return method;
                    }
                }
            }
            return null;
        }

        internal static void Call(Object target, MethodInfo method, params object[] args)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void CallAssetMessage(ScriptableObject asset, string message)
        {
            Call(asset, FindMethod(asset.GetType(), message));
        }

        private static void Awake(MonoBehaviour mb)
        {
            if (mb.m_awoken)
            {
                return;
            }
            mb.m_awoken = true;
            Call(mb, MessagesOf(mb).Awake);
        }

        private static void Enable(MonoBehaviour mb)
        {
            if (mb.m_onEnableCalled || mb.m_destroyed)
            {
                return;
            }
            mb.m_onEnableCalled = true;
            if (!mb.m_started && !s_pendingStart.Contains(mb))
            {
                s_pendingStart.Add(mb);
            }
            Call(mb, MessagesOf(mb).OnEnable);
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_onEnableCalled)
            {
                return;
            }
            mb.m_onEnableCalled = false;
            Call(mb, MessagesOf(mb).OnDisable);
        }

        private static bool Deferred(GameObject go) => s_deferActivation > 0 && go.m_scene == s_buildScene;

        /// <summary>Awake and OnEnable for every behaviour of an object that is now active, depth first.</summary>
        private static void Activate(GameObject root)
        {
            foreach (GameObject go in Descendants(root, false).ToList())
            {
                foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToList())
                {
                    if (!go.activeInHierarchy || mb.m_destroyed)
                    {
                        break;
                    }
                    Awake(mb);
                    if (mb.m_enabled && go.activeInHierarchy && !mb.m_destroyed)
                    {
                        Enable(mb);
                    }
                }
            }
        }

        private static void Deactivate(GameObject root)
        {
            foreach (GameObject go in Descendants(root, true).ToList())
            {
                if (go.activeInHierarchy)
                {
                    continue;
                }
                foreach (MonoBehaviour mb in go.m_components.OfType<MonoBehaviour>().ToList())
                {
                    if (mb.m_onEnableCalled)
                    {
                        Disable(mb);
                        StopCoroutines(mb, null);
                    }
                }
            }
        }

        internal static void OnComponentAdded(Component component)
        {
            Track(component);
            if (component is MonoBehaviour mb)
            {
                s_behaviours.Add(mb);
                if (!Deferred(component.m_gameObject) && component.m_gameObject.activeInHierarchy)
                {
                    Awake(mb);
                    if (mb.m_enabled && mb.m_gameObject.activeInHierarchy)
                    {
                        Enable(mb);
                    }
                }
            }
        }

        internal static void OnActiveInHierarchyChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive == wasActive || Deferred(go))
            {
                return;
            }
            if (isActive)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour mb) || mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy || Deferred(mb.m_gameObject))
            {
                return;
            }
            if (mb.m_enabled)
            {
                Awake(mb);
                Enable(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        #endregion

        #region Destroy

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_destroyQueue.Add(new PendingDestroy { target = obj, time = Time.time + delay });
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    List<GameObject> all = Descendants(go, true).ToList();
                    List<MonoBehaviour> behaviours = all.SelectMany(g => g.m_components.OfType<MonoBehaviour>()).ToList();
                    foreach (MonoBehaviour mb in behaviours)
                    {
                        Disable(mb);
                    }
                    foreach (MonoBehaviour mb in behaviours)
                    {
                        if (mb.m_awoken && !mb.m_destroyed)
                        {
                            Call(mb, MessagesOf(mb).OnDestroy);
                        }
                    }
                    if (!ReferenceEquals(go.transform.m_parent, null))
                    {
                        go.transform.m_parent.m_children.Remove(go.transform);
                    }
                    foreach (GameObject g in all)
                    {
                        g.m_destroyed = true;
                        foreach (Component component in g.m_components)
                        {
                            Forget(component);
                        }
                        s_objects.Remove(g);
                    }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component component:
                    if (component is MonoBehaviour single)
                    {
                        Disable(single);
                        if (single.m_awoken)
                        {
                            Call(single, MessagesOf(single).OnDestroy);
                        }
                    }
                    Forget(component);
                    component.m_gameObject?.m_components.Remove(component);
                    break;
                default:
                    obj.m_destroyed = true;
                    break;
            }
        }

        private static void Forget(Component component)
        {
            component.m_destroyed = true;
            Untrack(component);
            if (component is MonoBehaviour mb)
            {
                s_behaviours.Remove(mb);
                s_pendingStart.Remove(mb);
                StopCoroutines(mb, null);
            }
        }

        #endregion

        #region Instantiate

        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is ScriptableObject asset)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
                Serialization.CopySerialized(asset, copy, new Dictionary<Object, Object>());
                copy.name = asset.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            SceneData scene = parent != null ? parent.m_gameObject.m_scene : SceneForNewObject();
            SceneData previousBuild = s_buildScene;
            s_buildScene = scene;
            s_deferActivation++;
            GameObject clone;
            try
            {
                clone = CloneHierarchy(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        Serialization.CopyEngineState(from, (Component)pair.Value, map);
                        Serialization.CopySerialized(from, pair.Value, map);
                    }
                }
                clone.name = source.name + "(Clone)";
                if (parent != null)
                {
                    clone.transform.SetParent(parent, false);
                }
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    clone.transform.rotation = rotation.Value;
                }
                foreach (GameObject go in Descendants(clone, true).ToList())
                {
                    foreach (Component component in go.m_components.ToList())
                    {
                        Serialization.FillBlanks(component, go);
                    }
                }
            }
            finally
            {
                s_deferActivation--;
                s_buildScene = previousBuild;
            }
            if (clone.activeInHierarchy && !Deferred(clone))
            {
                Activate(clone);
            }
            return original is GameObject ? clone : map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name);
            map[source] = clone;
            clone.m_activeSelf = source.m_activeSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.m_isPlaceholder = source.m_isPlaceholder;
            if (source.transform is RectTransform)
            {
                clone.AddComponent<RectTransform>();
            }
            clone.transform.CopyLocal(source.transform);
            map[source.transform] = clone.transform;
            foreach (Component component in source.m_components)
            {
                if (component is Transform || component.m_destroyed)
                {
                    continue;
                }
                Component copy = clone.AddComponent(component.GetType());
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)copy).m_enabled = behaviour.m_enabled;
                }
                map[component] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childClone = CloneHierarchy(child.m_gameObject, map);
                childClone.transform.m_parent = clone.transform;
                clone.transform.m_children.Add(childClone.transform);
            }
            return clone;
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator enumerator)
        {
            if (enumerator == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine routine = new Routine { owner = owner, handle = new Coroutine() };
            routine.handle.m_routine = routine;
            routine.stack.Push(enumerator);
            s_routines.Add(routine);
            Advance(routine);
            return routine.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Routine routine in s_routines.Where(r => ReferenceEquals(r.owner, owner)).ToList())
            {
                if (methodName == null || routine.stack.Last().GetType().Name.Contains("<" + methodName + ">"))
                {
                    routine.done = true;
                    s_routines.Remove(routine);
                }
            }
        }

        /// <summary>Runs a coroutine up to its next yield and notes what it waits for.</summary>
        private static void Advance(Routine routine)
        {
            while (routine.stack.Count > 0)
            {
                IEnumerator top = routine.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    routine.stack.Clear();
                    break;
                }
                if (!more)
                {
                    routine.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    routine.stack.Push(nested);
                    continue;
                }
                routine.waitingFor = current;
                return;
            }
            routine.done = true;
            s_routines.Remove(routine);
        }

        private static bool Ready(Routine routine)
        {
            switch (routine.waitingFor)
            {
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine coroutine:
                    return coroutine.m_routine == null || ((Routine)coroutine.m_routine).done;
                default:
                    // Any yielded value that is not an AsyncOperation, a Coroutine or an
                    // IEnumerator, null included, lets the routine resume on the next Step
                    // whatever its type, unlike Unity, which keeps a WaitForSeconds waiting until
                    // its scaled time has passed.
                    return true;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Routine routine in s_routines.ToList())
            {
                if (routine.done || routine.owner == null || !routine.owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (Ready(routine))
                {
                    Advance(routine);
                }
            }
        }

        #endregion

        #region Scenes

        internal static void QueueSceneOperation(SceneOperation operation)
        {
            s_sceneOperations.Add(operation);
        }

        internal static SceneData FindLoadedScene(string name)
        {
            return s_scenes.LastOrDefault(s => s.isLoaded && s.name == name);
        }

        private static void ProcessSceneOperations()
        {
            bool asyncBlocked = false;
            foreach (SceneOperation op in s_sceneOperations.ToList())
            {
                if (op.unload)
                {
                    s_sceneOperations.Remove(op);
                    UnloadScene(op.scene);
                    op.operation.Complete();
                    continue;
                }
                if (op.isAsync)
                {
                    if (asyncBlocked)
                    {
                        continue;
                    }
                    if (op.operation.progress < 0.9f)
                    {
                        op.operation.progress = 0.9f;
                        asyncBlocked = true;
                        continue;
                    }
                    if (!op.operation.allowSceneActivation)
                    {
                        asyncBlocked = true;
                        continue;
                    }
                }
                s_sceneOperations.Remove(op);
                LoadSceneNow(op.name, op.mode);
                op.operation?.Complete();
            }
        }

        internal static void LoadSceneNow(string name, LoadSceneMode mode)
        {
            if (!s_builders.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData loaded in s_scenes.Where(s => s.isLoaded && s != DontDestroyScene).ToList())
                {
                    UnloadScene(loaded);
                }
            }
            SceneData scene = new SceneData(name);
            s_scenes.Add(scene);
            SceneData previousBuild = s_buildScene;
            s_buildScene = scene;
            s_deferActivation++;
            try
            {
                builder();
                scene.isLoaded = true;
                foreach (GameObject go in s_objects.Where(o => o.m_scene == scene).ToList())
                {
                    foreach (Component component in go.m_components.ToList())
                    {
                        Serialization.FillBlanks(component, go);
                    }
                }
            }
            finally
            {
                s_deferActivation--;
                s_buildScene = previousBuild;
            }
            if (s_activeScene == null || !s_activeScene.isLoaded || mode == LoadSceneMode.Single || s_activeScene.name == "Untitled")
            {
                s_activeScene = scene;
            }
            foreach (GameObject root in Roots(scene))
            {
                if (root.activeInHierarchy)
                {
                    Activate(root);
                }
            }
            SceneManager.RaiseSceneLoaded(new Scene(scene), mode);
        }

        private static void UnloadScene(SceneData scene)
        {
            if (scene == null || !scene.isLoaded)
            {
                return;
            }
            foreach (GameObject root in Roots(scene))
            {
                DestroyNow(root);
            }
            scene.isLoaded = false;
            s_scenes.Remove(scene);
            if (s_activeScene == scene)
            {
                s_activeScene = s_scenes.FirstOrDefault(s => s.isLoaded && s != DontDestroyScene);
            }
            SceneManager.RaiseSceneUnloaded(new Scene(scene));
        }

        internal static GameObject BuildPrefab(string name, Action<GameObject> build)
        {
            SceneData previousBuild = s_buildScene;
            s_buildScene = PrefabStore;
            s_deferActivation++;
            try
            {
                GameObject root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally
            {
                s_deferActivation--;
                s_buildScene = previousBuild;
            }
        }

        #endregion

        #region Frames

        private static void RunPendingStarts()
        {
            foreach (MonoBehaviour mb in s_pendingStart.ToList())
            {
                if (mb.m_destroyed)
                {
                    s_pendingStart.Remove(mb);
                    continue;
                }
                if (!mb.m_started && mb.m_enabled && mb.m_gameObject.activeInHierarchy)
                {
                    s_pendingStart.Remove(mb);
                    mb.m_started = true;
                    Call(mb, MessagesOf(mb).Start);
                }
            }
        }

        private static void RunPhase(Func<Messages, MethodInfo> select)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToList())
            {
                MethodInfo method = select(MessagesOf(mb));
                if (method != null && mb.m_started && mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
                {
                    Call(mb, method);
                }
            }
        }

        internal static void Step()
        {
            Time.Advance();
            ProcessSceneOperations();
            RunPendingStarts();
            // FixedUpdate and the trigger pass run exactly once per Step while time moves, unlike
            // Unity, which runs them zero or more times a frame to catch up with the fixed
            // timestep.
            if (Time.timeScale > 0f)
            {
                RunPhase(m => m.FixedUpdate);
                Physics2D.UpdateTriggers();
            }
            RunPendingStarts();
            RunPhase(m => m.Update);
            RunCoroutines();
            foreach (Animator animator in Object.FindObjectsOfType<Animator>())
            {
                animator.Tick();
            }
            RunPhase(m => m.LateUpdate);
            foreach (PendingDestroy pending in s_destroyQueue.Where(d => Time.time >= d.time).ToList())
            {
                s_destroyQueue.Remove(pending);
                if (pending.target != null)
                {
                    DestroyNow(pending.target);
                }
            }
        }

        internal static void SendTrigger(Collider2D receiver, Collider2D other, int kind)
        {
            List<GameObject> targets = new List<GameObject> { receiver.m_gameObject };
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.m_gameObject != receiver.m_gameObject)
            {
                targets.Add(body.m_gameObject);
            }
            foreach (GameObject target in targets)
            {
                foreach (MonoBehaviour mb in target.m_components.OfType<MonoBehaviour>().ToList())
                {
                    // Disabled behaviours are skipped here, unlike Unity, which also sends the 2D
                    // trigger messages to disabled MonoBehaviours.
                    if (mb.m_destroyed || !mb.m_enabled || !target.activeInHierarchy)
                    {
                        continue;
                    }
                    Messages messages = MessagesOf(mb);
                    Call(mb, kind == 0 ? messages.OnTriggerEnter2D : kind == 1 ? messages.OnTriggerStay2D : messages.OnTriggerExit2D, other);
                }
            }
        }

        /// <summary>Calls a method by name on every script of the object, as an animation event does.</summary>
        internal static void SendMessage(GameObject target, string methodName, object argument)
        {
            bool received = false;
            foreach (MonoBehaviour mb in target.m_components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo method = FindMethod(mb.GetType(), methodName);
                if (method != null && !mb.m_destroyed)
                {
                    received = true;
                    Call(mb, method, argument);
                }
            }
            if (!received)
            {
                Debug.LogError("'" + target.name + "' AnimationEvent '" + methodName + "' has no receiver!");
            }
        }

        internal static void Quit()
        {
            if (QuitRequested)
            {
                return;
            }
            QuitRequested = true;
            foreach (MonoBehaviour mb in s_behaviours.ToList())
            {
                if (!mb.m_destroyed && mb.m_awoken)
                {
                    Call(mb, MessagesOf(mb).OnApplicationQuit);
                }
            }
        }

        internal static void Reset()
        {
            foreach (SceneData scene in s_scenes.ToList())
            {
                UnloadScene(scene);
            }
            for (int pass = 0; pass < 5 && s_objects.Count > 0; pass++)
            {
                foreach (GameObject go in s_objects.ToList())
                {
                    DestroyNow(go);
                }
            }
            s_objects.Clear();
            s_componentsByType.Clear();
            s_matchingTypes.Clear();
            s_behaviours.Clear();
            s_pendingStart.Clear();
            s_routines.Clear();
            s_destroyQueue.Clear();
            s_sceneOperations.Clear();
            s_scenes.Clear();
            DontDestroyScene = new SceneData("DontDestroyOnLoad") { isLoaded = true };
            s_scenes.Add(DontDestroyScene);
            s_activeScene = null;
            QuitRequested = false;
            SceneManager.ClearEvents();
            Physics2D.Reset();
        }

        #endregion
    }
}
