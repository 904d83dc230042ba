/*
 * Forwards two public calls to the WindowController that Awake finds on the parent object; Awake
 * throws if the object has no parent.
 */
using UnityEngine;

namespace Unwilling.Environment
{
    public class ProjectedLightAnim : MonoBehaviour
    {
        WindowController m_winController;

        private void Awake()
        {
            m_winController = transform.parent.GetComponent<WindowController>();
        }

        public void StartWindowOffAnim()
        {
            m_winController.TurnOffWindow();
        }

        public void CriticalAnimationEnded()
        {
            m_winController.SetAvailable();
        }
    }
}
