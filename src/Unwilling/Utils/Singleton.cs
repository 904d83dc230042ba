using UnityEngine;

namespace Unwilling.Utils
{
    /// <summary>
    /// Base of the game's managers. Instance is the one that the loaded scenes hold; when none does, a new one is
    /// created on its own object, kept across scene loads. Subclasses that declare OnDestroy call base.OnDestroy().
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<T>();

                    if (s_instance == null)
                    {
                        GameObject singleton = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(singleton);
                        s_instance = singleton.AddComponent<T>();
                    }
                }

                return s_instance;
            }
        }

        protected virtual void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
