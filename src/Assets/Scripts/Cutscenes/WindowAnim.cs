/*
 * Forwards two public calls, one to turn on the projected light and one to mark the critical
 * animation ended, to the parent's WindowController cached in Awake.
 */
using UnityEngine;

namespace Unwilling.Environment
{
    public class WindowAnim : MonoBehaviour
    {
        WindowController m_winController;

        private void Awake()
        {
            m_winController = transform.parent.GetComponent<WindowController>();
        }

        public void StartProjectedLightOnAnim()
        {
            m_winController.TurnOnProjectedLight();
        }

        public void CriticalAnimationEnded()
        {
            m_winController.SetAvailable();
        }
    }
}
