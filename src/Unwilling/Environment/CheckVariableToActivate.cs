using System.Collections.Generic;
using UnityEngine;
using Unwilling.Ink;
using Unwilling.Utils;

namespace Unwilling.Environment
{
    /// <summary>
    /// Swaps a scene's objects by an Ink variable: while it has the given value the first objects show and the
    /// others hide, and the other way round.
    /// </summary>
    public class CheckVariableToActivate : MonoBehaviour
    {
        [SerializeField]
        private string m_inkVariableName = string.Empty;

        [SerializeField]
        private string m_inkVariableState = string.Empty;

        [SerializeField]
        private List<GameObject> m_objectsToActivate = new List<GameObject>();

        [SerializeField]
        private List<GameObject> m_objectsToDeactivate = new List<GameObject>();

        public void CheckInkVariableAndSwap()
        {
            object inkValue = Singleton<InkManager>.Instance.GetVarState(m_inkVariableName);
            bool hasState = inkValue != null && inkValue.ToString() == m_inkVariableState;

            foreach (GameObject objectToActivate in m_objectsToActivate)
            {
                objectToActivate.SetActive(hasState);
            }

            foreach (GameObject objectToDeactivate in m_objectsToDeactivate)
            {
                objectToDeactivate.SetActive(!hasState);
            }
        }
    }
}
