/*
 * Holds debug presets for missions. Each preset gives a quadrant and position to teleport to, a
 * day and time to set, and ink variables to change.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Unwilling.ScriptableObjects
{
    [CreateAssetMenu(fileName = "Mission_Debug_Data", menuName = "Data (Scrip.Obj.)/Mission Debug", order = 14)]
    public class MissionsDebugDataSO : ScriptableObject
    {
        public enum InkVariableType { STRING, BOOL, NUMBER}

        [System.Serializable]
        public class MissionInfo
        {
            public string MissionName;

            public string QuadrantToTeleport;
            public Vector3 quadrantTeleportPosition;
            public int dayToChange;
            public float hourToChange;
            public float minutesToChange;

            /// <summary>
            /// Each value is kept as a string with its own InkVariableType. Nothing here checks
            /// that the three arrays have equal length.
            /// </summary>
            public InkVariableType[] typeOfInkVariable;
            public string[] inkVariablesToChange;
            public string[] inkValuesVariableChange;
        }

        [SerializeField]
        private List<MissionInfo> m_missionDataDebug = new List<MissionInfo>();
        public List<MissionInfo> MissionDataDebug => m_missionDataDebug;
    }
}
