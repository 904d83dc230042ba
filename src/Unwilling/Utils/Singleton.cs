using UnityEngine;

namespace Unwilling.Utils
{
    /// <summary>
    /// Base of the game's managers. Instance is the one that the loaded scenes hold; when none does, a new one is
    /// created on its own object, kept across scene loads. Subclasses that declare OnDestroy call base.OnDestroy().
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_instance;

        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = FindObjectOfType<T>();

                    if (m_instance == null)
                    {
                        GameObject singleton = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(singleton);
                        m_instance = singleton.AddComponent<T>();
                    }
                }

                return m_instance;
            }
        }

        protected virtual void OnDestroy()
        {
            if (m_instance == this)
            {
                m_instance = null;
            }
        }
    }
}
