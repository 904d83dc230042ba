/*
 * Keeps a list of object-name and state-string pairs that other code reaches through
 * Singleton<ObjectDataManager>.Instance; MissionObjectsManager reads it to decide which objects to
 * restore. Setting a state inserts or overwrites an entry, the default-state call removes it, and
 * the getter returns null for a missing name. The whole list is cleared when ResetGame.EvResetGame
 * fires, so every object reads as having no saved state after a reset.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Utils;
using System.Linq;
using Unwilling.Timer;
using System;

namespace Unwilling.Environment
{
    public class ObjectDataManager : Singleton<ObjectDataManager>
    {
        [Serializable]
        public class ObjectData
        {
            public string objectName = string.Empty;
            public string objectState = string.Empty;
            public ObjectData()
            {
            }
        }

        /// <summary>
        /// SetObjectStateData never adds a second entry for a name already present; it updates the
        /// first match instead.
        /// </summary>
        [SerializeField]
        List<ObjectData> m_objectDatas = new List<ObjectData>();

        protected ObjectDataManager()
        {

        }

        void Awake()
        {
            ResetGame.EvResetGame += ResetObjects;
        }

        void OnDestroy()
        {
            ResetGame.EvResetGame-= ResetObjects;
        }

        public void SetObjectStateData(string objName, string state)
        {
            ObjectData existing = m_objectDatas.FirstOrDefault(x => x.objectName == objName);
            if (existing != null)
            {
                existing.objectState = state;
                return;
            }
            ObjectData newData = new ObjectData();
            newData.objectName = objName;
            newData.objectState = state;
            m_objectDatas.Add(newData);
        }
        /// <summary>
        /// Removing the entry makes GetObjectActiveStateData return null again for this name. An
        /// unknown name changes nothing, and if the list holds duplicates only the last match is
        /// removed.
        /// </summary>
        public void SetObjectDefaultStateData(string objName)
        {
            int indexToDelete = -1;
            for(int i = 0; i < m_objectDatas.Count; i++)
            {
                if (m_objectDatas[i].objectName.Equals(objName)) 
                {
                    indexToDelete = i;
                }
            }
            if(indexToDelete != -1)
            {
                m_objectDatas.RemoveAt(indexToDelete);
            }
        }

        /// <summary>
        /// An empty list and an unknown name both give null, which is never equal to "on" in
        /// MissionObjectsManager's restore check.
        /// </summary>
        public string GetObjectActiveStateData(string objName)
        {
            //Find a result with the given name
            if (m_objectDatas.Count > 0)
            {
                var result = m_objectDatas.FirstOrDefault(x => x.objectName == objName);
                if (result == null)
                {
                    return null;
                }
                return result.objectState;
            }
            else
            {
                return null;
            }

        }

        

        void ResetObjects()
        {
            m_objectDatas.Clear();
        }
    }
}
