/*
 * A named scene object that MissionObjectsManager finds by MissionObjectName and switches on or
 * off by toggling its own GameObject. The optional Ink variable name and expected state, with
 * InkVariableActivates choosing whether a match or a mismatch allows activation, are read only by
 * that manager's restore step. ShadowToSpeak supplies the NpcController returned for dialog
 * lookups by name.
 */
using UnityEngine;
using Unwilling.Ink;
using Unwilling.Character;
using Unwilling.Utils;

namespace Unwilling.Environment
{
    public class MissionObject : MonoBehaviour
    {
        public string MissionObjectName { get => m_missionObjectName; }
        public string AdditionalInkVariableName { get => m_additionalInkVariableName; }
        public string AdditionalInkVariableState { get => m_additionalInkVariableState; }

        [SerializeField]
        //On which character is this dialog connected
        NpcController m_shadowToSpeak;
        public NpcController ShadowToSpeak { get => m_shadowToSpeak; }
        [SerializeField]
        bool m_inkVariableActivates;
        public bool InkVariableActivates { get => m_inkVariableActivates; }

        [SerializeField]
        string m_missionObjectName = string.Empty;

        [SerializeField]
        string m_additionalInkVariableName = string.Empty;

        [SerializeField]
        string m_additionalInkVariableState = string.Empty;

        public void ActivateObject()
        {
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Deactivating its own GameObject also disables this component, so it must be switched on
        /// again from elsewhere, such as MissionObjectsManager.ActivateObject.
        /// </summary>
        public void DeactivateObject()
        {
            this.gameObject.SetActive(false);
        }
    }
}
