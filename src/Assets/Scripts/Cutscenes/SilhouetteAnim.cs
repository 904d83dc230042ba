/*
 * Forwards CriticalAnimationEnded to the parent's WindowController, which is looked up once in
 * Awake; Awake throws if the object has no parent.
 */
using UnityEngine;

namespace Unwilling.Environment
{
    public class SilhouetteAnim : MonoBehaviour
    {
        WindowController m_winController;

        private void Awake()
        {
            m_winController = transform.parent.GetComponent<WindowController>();
        }

        public void CriticalAnimationEnded()
        {
            m_winController.SetAvailable();
        }
    }
}
