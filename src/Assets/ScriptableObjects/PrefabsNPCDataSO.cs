/*
 * Maps names to NPC prefabs. GetNPCPrefabFromName lower-cases both sides before comparing, so
 * "Guard" matches "guard". It returns the first match's prefab or null. A null argument or a null
 * entry name makes it throw.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Unwilling.Utils;

namespace Unwilling.ScriptableObjects
{
	[CreateAssetMenu(fileName = "Prefabs_Data", menuName = "Data (Scrip.Obj.)/Prefabs Data")]
	public class PrefabsNPCDataSO : ScriptableObject
	{
        [System.Serializable]
        public class NPCPrefabData
        {
            public GameObject NPCPrefab;
            public string name = "Insert Roaming Data Name Here";
        }

        /// <summary>
        /// The field is private, but NpcPrefabData exposes this same list object.
        /// </summary>
        [SerializeField]
		private List<NPCPrefabData> m_npcPrefabData = new List<NPCPrefabData>();
		public List<NPCPrefabData> NpcPrefabData => m_npcPrefabData;

        public GameObject GetNPCPrefabFromName(string npcName)
		{
            foreach (NPCPrefabData characterNPC in m_npcPrefabData.Where(characternpc => characternpc.name.ToLower() == npcName.ToLower()))
            {
				return characterNPC.NPCPrefab;
			}

			return null;
		}
	}
}
