/*
 * Keeps the unlocked map places as indices into MapTeleportDataSO.MapNodes. The list starts with
 * index 0 and is replaced as a whole when a save loads. UnlockMapPlaceToTheMap appends new places,
 * and LoadMap turns the list, in its stored order, into view rows for the map screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Save;
using Unwilling.ScriptableObjects;
using Unwilling.Utils;

namespace Unwilling.UI.Map
{
    public class MapModel : Singleton<MapModel>
    {
        #region Unity Methods

        protected MapModel() { }

        #endregion Unity Methods

        #region Instance Properties
        [SerializeField] private MapTeleportDataSO m_mapTeleportDataSO;
        private List<int> m_runtimeMapPlaces = new List<int> {};

        public List<int> RuntimeMapPlaces => m_runtimeMapPlaces;
        public MapTeleportDataSO MapTeleportDataSO => m_mapTeleportDataSO;

        #endregion Instance Properties

        #region Unity Methods

        private void Awake()
        {
            InitRuntimeList();
            // Subscribed here and removed in OnDestroy, so a destroyed instance stops receiving
            // save data.
            SaveGameManager.SaveLoaded += LoadMapFromSave;
        }

        private void OnDestroy()
        {
            SaveGameManager.SaveLoaded -= LoadMapFromSave;
        }

        /// <summary>
        /// Editor aid: draws a radius-1 wire sphere at every node's teleport position while this
        /// object is selected.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.white;
            for (int i = 0; i < m_mapTeleportDataSO.MapNodes.Count; i++)
            {
                Gizmos.DrawWireSphere(m_mapTeleportDataSO.MapNodes[i].quadrantTeleportPosition, 1);
            }
            Gizmos.color = Color.yellow;
        }

        #endregion Unity Methods

        #region Data Access Methods

        /// <summary>
        /// Builds one row per unlocked place, carrying its localization key, quadrant name and
        /// MapNodes index; an empty list yields no rows.
        /// </summary>
        public List<MapPlacesDataView> LoadMap()
        {
            List<MapPlacesDataView> viewList = new List<MapPlacesDataView> {};

            for (int i = 0; i < m_runtimeMapPlaces.Count; i++)
            {
                viewList.Add(new MapPlacesDataView(m_mapTeleportDataSO.MapNodes[m_runtimeMapPlaces[i]].nameInTheMapUI, m_mapTeleportDataSO.MapNodes[m_runtimeMapPlaces[i]].quadrantName, m_runtimeMapPlaces[i]));
            }

            return viewList;
        }

        /// <summary>
        /// Adds every node whose quadrantName equals the argument, skipping indices already
        /// present; an unknown name changes nothing. New places go to the end, so they appear last
        /// in the map's order.
        /// </summary>
        public void UnlockMapPlaceToTheMap(string quadrantToUnlock)
        {
            for (int i = 0; i < m_mapTeleportDataSO.MapNodes.Count; i++)
            {
                if (m_mapTeleportDataSO.MapNodes[i].quadrantName == quadrantToUnlock)
                {
                    if (!m_runtimeMapPlaces.Contains(i))
                    {
                        m_runtimeMapPlaces.Add(i);
                    }

                }
            }
        }

        private void InitRuntimeList()
        {
            m_runtimeMapPlaces.Add(0);
        }

        private void LoadMapFromSave(SaveGameData saveGameData)
        {
            // The old list is emptied before the save's list object is adopted as is, not copied,
            // so any reference taken earlier from RuntimeMapPlaces ends up empty.
            m_runtimeMapPlaces.Clear();
            m_runtimeMapPlaces = saveGameData.MapPlacesUnlocked;
        }

        #endregion Data Access Methods

        #region Class Methods

        /// <summary>
        /// Row passed to the map view; placeIndex is the MapNodes index that the controller uses
        /// for fare lookup.
        /// </summary>
        [Serializable]
        public class MapPlacesDataView
        {
            public string namePlace;
            public string quadrantName;
            public int placeIndex;
            public MapPlacesDataView(string _namePlace, string _quadrantName, int _placeIndex)
            {
                namePlace = _namePlace;
                quadrantName = _quadrantName;
                placeIndex = _placeIndex;
            }
        }

        #endregion Class Methods
    }
}
