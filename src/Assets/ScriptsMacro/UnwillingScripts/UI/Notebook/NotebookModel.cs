/*
 * Keeps the story's mission entries as a list, each holding a mission variable, an accumulated
 * description string, and updated and finished flags. UpdateMission adds text to a matching entry
 * or inserts a new one at the front, then raises the notebook event and plays a sound.
 * LoadNotebook turns the list into view objects by resolving each description piece and the title
 * through Ink knots, with unfinished missions first. SaveNotebookData copies the updated flags
 * back by index. Loading a save replaces the list, and a game reset empties it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using Unwilling.Ink;
using Unwilling.UI;
using Unwilling.Save;
using Unwilling.UI.Dialogue;
using Unwilling.Utils;
using Unwilling.ScriptableObjects;

namespace Unwilling.UI.Notebook
{
    /***
     * The notebook is the in-game interface to keep track of the missions of the story. The notebook contains the additional information the player has recorded in it.
     */
    public class NotebookModel : Singleton<NotebookModel>
    {
        [SerializeField] MissionsDataSO m_missionsDataSO;
        /// <summary>
        /// Separator passed to ParseStringWithCustomChar, both when reading descriptions and when
        /// comparing new text.
        /// </summary>
        char m_missionChar = '*';

        /// <summary>
        /// Newest missions sit at index 0, because UpdateMission inserts new entries there.
        /// </summary>
        [SerializeField] List<RuntimeNotebookData> m_notebookMissionData = new List<RuntimeNotebookData>();

        /// <summary>
        /// FMOD event path played each time an entry is added or extended.
        /// </summary>
        [FMODUnity.EventRef]
        [SerializeField] string m_updateNotificationNotebookInterfaceSound;


        /// <summary>
        /// Protected, so outside code cannot create instances with new.
        /// </summary>
        protected NotebookModel() { }

        #region Properties

        public MissionsDataSO MissionDataPropertiesSO => m_missionsDataSO;
        public List<RuntimeNotebookData> NotebookMissionData { get => m_notebookMissionData; set => m_notebookMissionData = value; }

        #endregion

        #region Unity

        /// <summary>
        /// Handlers are registered here and removed in OnDestroy, so a destroyed instance stops
        /// receiving save-load and reset events.
        /// </summary>
        private void Awake()
        {
            SaveGameManager.SaveLoaded += LoadDataNotebookFromSave;
            ResetGame.EvResetGame += ResetNotebook;
        }

        private void OnDestroy()
        {
            SaveGameManager.SaveLoaded -= LoadDataNotebookFromSave;
            ResetGame.EvResetGame -= ResetNotebook;
        }
        #endregion

        #region Notebook

        /// <summary>
        /// Returns new view objects rather than the stored entries, so the view cannot change
        /// m_notebookMissionData directly.
        /// </summary>
        public List<NotebookMissionDataView> LoadNotebook()
        {
            List<NotebookMissionDataView> notebookMissionsDataView = new List<NotebookMissionDataView>();
            List<NotebookMissionDataView> notebookMissionsDataViewOrdered = new List<NotebookMissionDataView>();

            for (int i = 0; i < m_notebookMissionData.Count; i++)
            {
                // Each parsed piece is treated as a knot name, and its first string becomes one
                // description line.
                string[] notebookData = m_notebookMissionData[i].missionDescription.ParseStringWithCustomChar(m_missionChar, true);
                List<string> _notebookDataProcessed = new List<string>();

                for (int j = 0; j < notebookData.Length; j++)
                {
                    _notebookDataProcessed.Add(InkManager.Instance.GetFirstStringFromKnot(notebookData[j]));
                }

                // Entries are matched to mission assets by lowercased variable name. An entry with
                // no matching asset is left out with a warning, so view positions can differ from
                // missionIndex.
                if (m_missionsDataSO.m_missionsData.FirstOrDefault(x => x.name == m_notebookMissionData[i].missionVariable.ToLower()) != null)
                {
                    // missionIndex is i, the position in m_notebookMissionData. SOIndex is the
                    // position of the first asset with that name. The title comes from the knot
                    // named by the variable plus "_NAME".
                    notebookMissionsDataView.Add(new NotebookMissionDataView(_notebookDataProcessed, i, m_missionsDataSO.m_missionsData.IndexOf(m_missionsDataSO.m_missionsData.First(x => x.name == m_notebookMissionData[i].missionVariable.ToLower())), InkManager.Instance.GetFirstStringFromKnot(m_notebookMissionData[i].missionVariable + "_NAME"), m_notebookMissionData[i].isMissionUpdated, m_notebookMissionData[i].isMissionFinished));
                }
                else
                {
                    Debug.LogWarning("The mission " + m_notebookMissionData[i].missionVariable.ToLower() + " does not exist and gives an error.");
                }
            }

            // OrderBy is stable and false sorts before true. Unfinished missions come first and
            // each group keeps list order, so for finished flags [true, false, true] the result
            // order is 1, 0, 2.
            notebookMissionsDataViewOrdered = notebookMissionsDataView.OrderBy(o => o.isMissionFinished).ToList();

            return notebookMissionsDataViewOrdered;
        }

        /// <summary>
        /// Writes back only isMissionUpdated, using each view's missionIndex. Views whose index is
        /// outside the current list are skipped.
        /// </summary>
        public void SaveNotebookData(List<NotebookMissionDataView> notebookToSave)
        {
            for (int i = 0; i < notebookToSave.Count; i++)
            {
                int missionIndex = notebookToSave[i].missionIndex;
                if (missionIndex < 0 || missionIndex >= m_notebookMissionData.Count) { continue; }

                m_notebookMissionData[missionIndex].isMissionUpdated = notebookToSave[i].isMissionUpdated; 
            }
        }

        /// <summary>
        /// True as soon as at least one mission entry exists.
        /// </summary>
        public bool CanNotebookBeOpened()
        {
            if(m_notebookMissionData.Count > 0) { return true; }

            return false;
        }

        /// <summary>
        /// Matching ignores case. Every matching entry is checked, so duplicate entries can each be
        /// extended and each can raise the event.
        /// </summary>
        public void UpdateMission(string missionVariableName, string newTextToAdd)
        {
            bool missionFound = false;

            if(m_notebookMissionData.Count > 0)
            {
                foreach(RuntimeNotebookData notebookData in m_notebookMissionData.Where(missionToUpdate => missionToUpdate.missionVariable.ToLower() == missionVariableName.ToLower()))
                {
                    missionFound = true;

                    string[] notebookProcessed = notebookData.missionDescription.ParseStringWithCustomChar(m_missionChar, true);
                    // Indexing [0] assumes the new text parses into at least one piece.
                    string[] missionToAddProcessed = newTextToAdd.ParseStringWithCustomChar(m_missionChar, true);

                    // Text whose first piece is already in the description is ignored, so
                    // repeating the same update neither duplicates text nor notifies again.
                    if (!notebookProcessed.Contains(missionToAddProcessed[0]))
                    {
                        // The raw text is appended unchanged, so it must carry its own separators
                        // to parse as a new piece later.
                        notebookData.missionDescription += newTextToAdd;
                        notebookData.isMissionUpdated = true;

                        DialogueManager.EvNotebookUpdated();
                        FMODUnity.RuntimeManager.PlayOneShot(m_updateNotificationNotebookInterfaceSound);
                    }
                }
            }

            // Also reached when the list is empty, so the first update always creates an entry,
            // flagged as updated and not finished.
            if(!missionFound)
            {
                m_notebookMissionData.Insert(0, new RuntimeNotebookData(missionVariableName, newTextToAdd, true, false));
                DialogueManager.EvNotebookUpdated();
                FMODUnity.RuntimeManager.PlayOneShot(m_updateNotificationNotebookInterfaceSound);
            }
        }

        /// <summary>
        /// Sets isMissionFinished on every entry whose variable matches ignoring case. Entries stay
        /// in place, and LoadNotebook does the reordering.
        /// </summary>
        public void MarkMissionAsCompleted(string missionVariableName)
        {
            int missionIndex = 0;
           
            int missionFinishedIndex = 0;
            bool firstFinishedMissionFound = false;

            RuntimeNotebookData notebookDataToRefresh = new RuntimeNotebookData("", "", false, false);

            for(int i = 0; i < m_notebookMissionData.Count; i++)
            {
                if(m_notebookMissionData[i].isMissionFinished && !firstFinishedMissionFound)
                {
                    firstFinishedMissionFound = true;
                    missionFinishedIndex = i;
                }

                if (m_notebookMissionData[i].missionVariable.ToLower() == missionVariableName.ToLower())
                {
                    m_notebookMissionData[i].isMissionFinished = true;
                    missionIndex = i;
                    notebookDataToRefresh = m_notebookMissionData[i];
                }
            }
        }

        #endregion

        #region Internal

        /// <summary>
        /// Replaces the whole list with the save's notebook data instead of merging the two.
        /// </summary>
        private void LoadDataNotebookFromSave(SaveGameData saveGameData)
        {
           m_notebookMissionData = saveGameData.NotebookData;
        }

        #endregion

        #region Reset

        /// <summary>
        /// Clears the current list in place.
        /// </summary>
        private void ResetNotebook()
        {
            m_notebookMissionData.Clear();
        }

        #endregion

        #region Structs

        [System.Serializable]
        public class RuntimeNotebookData
        {
            public string missionVariable;
            public string missionDescription;
            public bool isMissionUpdated;
            public bool isMissionFinished;

            public RuntimeNotebookData(string _missionVariable = "", string _missionDescription = "", bool _isMissionUpdated = false, bool _isMissionFinished = false)
            {
                this.missionVariable = _missionVariable;
                this.missionDescription = _missionDescription;
                this.isMissionUpdated = _isMissionUpdated;
                this.isMissionFinished = _isMissionFinished;
            }
        }

        /***
         * This structure is used to send the information to the notebook view. It is instantiated from the NotebookModel.LoadNotebook()
         * from a copy from the data stored in the list so we avoid any unexpected behaviour if the view makes any changes.
         */

        [System.Serializable]
        public class NotebookMissionDataView
        {
            public int missionIndex;
            /// <summary>
            /// Position in the MissionsDataSO asset list, unlike missionIndex, which points into
            /// m_notebookMissionData.
            /// </summary>
            public int SOIndex;
            public string missionTitle;
            public List<string> missionDescription;
            public bool isMissionUpdated;
            public bool isMissionFinished;

            public NotebookMissionDataView(List<string> _missionDescription, int _missionIndex = 0, int _SOIndex = 0, string _missionTitle = "", bool _isMissionUpdated = false, bool _isMissionFinished = false)
            {
                this.missionIndex = _missionIndex;
                this.SOIndex = _SOIndex;
                this.missionTitle = _missionTitle;
                // Builds a new list, so the caller's list can change without affecting this view.
                this.missionDescription = new List<string>(_missionDescription);
                this.isMissionUpdated = _isMissionUpdated;
                this.isMissionFinished = _isMissionFinished;
            }
        }
        #endregion
    }

}
