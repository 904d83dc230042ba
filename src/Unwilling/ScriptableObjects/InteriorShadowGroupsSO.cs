/*
 * Stores an integer group number for each interior, keyed by InteriorManager's enum. The property
 * hands out the same mutable list.
 */
using System.Collections.Generic;

using UnityEngine;

using Unwilling.Interior;

namespace Unwilling.ScriptableObjects
{
    [CreateAssetMenu(fileName = "Interior_Shadow_Groups_Data", menuName = "Data (Scrip.Obj.)/Interior Shadow Groups Data", order = 16)]
    public class InteriorShadowGroupsSO : ScriptableObject
    {
        [System.Serializable]
        public class DailyShadowGroup
        {
            public InteriorManager.InteriorToTransition enumInterior;
            public int currentGroup;
        }

        [SerializeField]
        private List<DailyShadowGroup> m_dailyShadowGroups = new List<DailyShadowGroup>();
        public List<DailyShadowGroup> DailyShadowGroups => m_dailyShadowGroups;
    }
}
