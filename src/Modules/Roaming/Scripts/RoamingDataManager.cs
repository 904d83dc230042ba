/*
 * For each character listed in the inspector, keeps a default and an active roaming routine name.
 * It also gives access to NPC prefab data and roaming routine data held in two ScriptableObject
 * assets. Awake resets every active routine to its default, and the setters and getters then look
 * characters up by name. Routine names are plain strings, and GetCharacterRoutineData turns a name
 * into routine data through the roaming asset.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Utils;
using Unwilling.ScriptableObjects;
using System.Linq;

namespace Unwilling.Roaming
{
    public class RoamingDataManager : Singleton<RoamingDataManager>
    {
        #region Editor variables
        [SerializeField]
        PrefabsNPCDataSO m_NPCPrefabsDataSO;
        [SerializeField]
        RoamingNPCDataSO m_NPCRoamingDataSO;
        [SerializeField]
        List<CharacterRoamData> m_characterRoamDatas = new List<CharacterRoamData>();
        #endregion

        #region Properties
        /// <summary>
        /// These return the lists held by the assets, so both assets must be assigned before the
        /// properties are read.
        /// </summary>
        public List<PrefabsNPCDataSO.NPCPrefabData> NpcPrefabsData
        {
            get { return m_NPCPrefabsDataSO.NpcPrefabData; }
        }

        public List<RoamingNPCDataSO.RoamingNPCData> NPCRoamingData
        {
            get { return m_NPCRoamingDataSO.RoamingNpcData; }
        }
        #endregion

        protected RoamingDataManager()
        {

        }

        void Awake()
        {
            //Reset the default values when the lunch game starts
            foreach (CharacterRoamData charData in m_characterRoamDatas)
            {
                // Any active value entered in the inspector is overwritten here.
                charData.activeRoamDataName = charData.defaultRoamDataName;
            }
        }

        public void SetCharacterRoamData(string character, string roamData)
        {
            // Every lookup in this class uses First. An unknown character name throws
            // InvalidOperationException, and with duplicate names only the first entry is read or
            // changed.
            CharacterRoamData character1 = m_characterRoamDatas.First((CharacterRoamData x) =>
            {
                return x.characterName == character;
            });

            character1.activeRoamDataName = roamData;
        }

        public void SetCharacterDefaultRoamData(string character)
        {
            CharacterRoamData character1 = m_characterRoamDatas.First((CharacterRoamData x) =>
            {
                return x.characterName == character;
            });

            character1.activeRoamDataName = character1.defaultRoamDataName;
        }

        public string GetCharacterActiveRoamData(string character)
        {
            CharacterRoamData character1 = m_characterRoamDatas.First((CharacterRoamData x) =>
            {
                return x.characterName == character;
            });

            return character1.activeRoamDataName;
        }

        public string GetCharacterDefaultRoamData(string character)
        {
            CharacterRoamData character1 = m_characterRoamDatas.First((CharacterRoamData x) =>
            {
                return x.characterName == character;
            });

            return character1.defaultRoamDataName;
        }

        public RoamingNPCDataSO.RoamingNPCData GetCharacterRoutineData(string routine)
        {
            return m_NPCRoamingDataSO.GetRoamingDataFromName(routine);
        }

        public GameObject GetCharacterNpcPrefab(string character)
        {
            return m_NPCPrefabsDataSO.GetNPCPrefabFromName(character);
        }

        /// <summary>
        /// Serializable so entries can be edited in the inspector list; defaultRoamDataName is the
        /// value that Awake and SetCharacterDefaultRoamData restore.
        /// </summary>
        [System.Serializable]
        public class CharacterRoamData
        {
            public string characterName = string.Empty;
            public string defaultRoamDataName = string.Empty;

            public string activeRoamDataName = string.Empty;
        }
    }
}
