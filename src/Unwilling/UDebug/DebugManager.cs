/*
 * Answers debug key queries through a static reference to the most recently awoken DebugManager.
 * Awake registers the instance and OnDestroy clears it only if it is still the registered one.
 * Each query returns false unless that instance exists and allows debugging, and only then reads
 * its configured key.
 */
using UnityEngine;

namespace Unwilling.UDebug
{
    /// <summary>
    /// Allows the debug overlays and reads their keys. Only where a DebugManager allows debugging do the keys answer.
    /// </summary>
    public class DebugManager : MonoBehaviour
    {
        [SerializeField]
        private bool m_canUseDebug = false;

        [SerializeField]
        private KeyCode m_toggleTimeCanvasKey = KeyCode.F1;

        [SerializeField]
        private KeyCode m_toggleMissionDebuggerKey = KeyCode.F2;

        [SerializeField]
        private KeyCode m_playerSprintKey = KeyCode.LeftShift;

        /// <summary>
        /// This is the last instance to run Awake; a later one replaces an earlier one.
        /// </summary>
        private static DebugManager m_activeDebugManager;

        public bool CanUseDebug => m_canUseDebug;

        private static bool IsDebugAllowed => m_activeDebugManager != null && m_activeDebugManager.m_canUseDebug;

        private void Awake()
        {
            m_activeDebugManager = this;
        }

        private void OnDestroy()
        {
            // An older manager destroyed after a newer one woke leaves the newer one registered.
            if (m_activeDebugManager == this)
            {
                m_activeDebugManager = null;
            }
        }

        public static bool InputToggleTimeCanvas()
        {
            return IsDebugAllowed && UnityEngine.Input.GetKeyDown(m_activeDebugManager.m_toggleTimeCanvasKey);
        }

        public static bool InputToggleMissionDebugger()
        {
            return IsDebugAllowed && UnityEngine.Input.GetKeyDown(m_activeDebugManager.m_toggleMissionDebuggerKey);
        }

        public static bool InputPlayerSprint()
        {
            // GetKey stays true every frame the key is held, unlike the GetKeyDown toggles above.
            return IsDebugAllowed && UnityEngine.Input.GetKey(m_activeDebugManager.m_playerSprintKey);
        }
    }
}
