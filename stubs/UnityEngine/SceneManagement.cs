// Stand-in for UnityEngine.SceneManagement: scenes are loaded by name from the builders that the host
// registers (Engine.RegisterScene). LoadScene completes at the next frame; LoadSceneAsync reaches 0.9 and
// waits there while allowSceneActivation is false, holding back the async loads queued after it, as Unity does.
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene wraps the runtime's own scene record, so two Scenes are equal only when they wrap the
    /// same record, and a default Scene answers as unloaded with handle 0. SceneManager queues
    /// every load and unload with the runtime instead of acting at once, and the runtime raises
    /// sceneLoaded and sceneUnloaded through the internal Raise methods. The UnityEvent classes
    /// keep their listeners in one delegate.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal readonly SceneData m_data;

        internal Scene(SceneData data) { m_data = data; }

        public string name => m_data?.name;

        public int handle => m_data?.handle ?? 0;

        public bool isLoaded => m_data != null && m_data.isLoaded;

        public GameObject[] GetRootGameObjects() => m_data == null ? new GameObject[0] : Runtime.Roots(m_data).ToArray();

        public static bool operator ==(Scene a, Scene b) => a.m_data == b.m_data;

        public static bool operator !=(Scene a, Scene b) => a.m_data != b.m_data;

        public override bool Equals(object other) => other is Scene s && s == this;

        public override int GetHashCode() => handle;
    }

    public class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event UnityAction<Scene> sceneUnloaded;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);

        internal static void RaiseSceneUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        public static Scene GetActiveScene() => new Scene(Runtime.s_activeScene);

        public static Scene GetSceneByName(string name) => new Scene(Runtime.FindLoadedScene(name));

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                Debug.LogError("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
                return false;
            }
            Scene previous = GetActiveScene();
            Runtime.s_activeScene = scene.m_data;
            activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Runtime.QueueSceneOperation(new Runtime.SceneOperation { name = sceneName, mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            Runtime.QueueSceneOperation(new Runtime.SceneOperation { name = sceneName, mode = mode, isAsync = true, operation = operation });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // The first loaded of that name, as Unity unloads
            SceneData scene = Runtime.s_scenes.FirstOrDefault(s => s.isLoaded && s.name == sceneName);
            if (scene == null)
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            Runtime.QueueSceneOperation(new Runtime.SceneOperation { name = sceneName, unload = true, scene = scene, operation = operation });
            return operation;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null)
            {
                Debug.LogError("Gameobject is not a root in a scene");
                return;
            }
            go.SetSceneRecursive(scene.m_data);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private UnityAction m_calls;

        public void AddListener(UnityAction call) => m_calls += call;
        public void Invoke() => m_calls?.Invoke();
    }

    public abstract class UnityEvent<T0>
    {
        private UnityAction<T0> m_calls;

        public void AddListener(UnityAction<T0> call) => m_calls += call;
        public void RemoveAllListeners() => m_calls = null;
        public void Invoke(T0 arg0) => m_calls?.Invoke(arg0);
    }
}
