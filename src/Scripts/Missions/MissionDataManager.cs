/*
 * Keeps the runtime mission state and the audio event references for missions, and ties them to
 * the game's Ink story, save, reset and pause systems. Awake builds one runtime MissionData per
 * entry in the assigned ScriptableObject and subscribes handlers to static events on those
 * systems. OnDestroy detaches the handlers it removes, so static events stop calling into the
 * destroyed instance. Each frame, Update polls for mission changes while the check flag is set.
 */
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using Polyglot.FMOD;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using Unwilling.Ink;
using Unwilling.Environment;
using Unwilling.ScriptableObjects;
using Unwilling.Save;
using Unwilling.Transitions;
using Unwilling.UI;

using Unwilling.UI.Pause;

namespace Unwilling.Missions {

    public partial class MissionDataManager : Utils.Singleton<MissionDataManager> {

        [SerializeField]
        private ScriptableObjects.MissionsDataSO m_missionDataSO;

        [Header("Sound events")]
        private FMOD.Studio.EventInstance m_helperMissionMusicEvent;

        /// <summary>
        /// Starts false, so Update does no mission polling until this is switched on.
        /// </summary>
        private bool m_canCheckMissionUpdates = false;
        private bool m_areInkListenersApplied;

        /// <summary>
        /// EventRef marks each string as an FMOD event path picked in the inspector; these hold
        /// paths, not playing instances.
        /// </summary>
        [EventRef]
        [SerializeField]
        private string m_mylesFirecracker;
        [EventRef]
        [SerializeField]
        private string m_mylesPainting;

        [EventRef]
        [SerializeField]
        private string m_harrietChickenKill;

        [EventRef]
        [SerializeField]
        private string m_danaMedicina;

        [EventRef]
        [SerializeField]
        private string m_dorisShovelHit;
        [EventRef]
        [SerializeField]
        private string m_dorisOperation;
        [EventRef]
        [SerializeField]
        private string m_dorisOperationSpleen;
        [EventRef]
        [SerializeField]
        private string m_dorisOperationGloves;
        [EventRef]
        [SerializeField]
        private string m_dorisOperationLoop;

        [EventRef]
        [SerializeField]
        private string m_augustFuck;
        [EventRef]
        [SerializeField]
        private string m_augustBeating;
        [EventRef]
        [SerializeField]
        private string m_augustQuestioning;

        [EventRef]
        [SerializeField]
        private string m_saulTreasureLoop;
        [EventRef]
        [SerializeField]
        private string m_saulTreasureShot;
        [EventRef]
        [SerializeField]
        private string m_saulTreasureSplash;
        [EventRef]
        [SerializeField]
        private string m_saulCrazy;
        [EventRef]
        [SerializeField]
        private string m_saulFavor;

        [EventRef]
        [SerializeField]
        private string m_emilyCake;

        [EventRef]
        [SerializeField]
        private string m_wallaceSpy;
        [EventRef]
        [SerializeField]
        private string m_wallaceSpyCrowdLeaves;
        [EventRef]
        [SerializeField]
        private string m_wallaceGalaToast;

        [EventRef]
        [SerializeField]
        private string m_gailFollow;
        [EventRef]
        [SerializeField]
        private string m_gailPlay;

        [EventRef]
        [SerializeField]
        private string m_saturdayPoorCrowd;

        /// <summary>
        /// Serialized, so any inspector entries stay at the front and Awake appends the
        /// ScriptableObject copies after them.
        /// </summary>
        [SerializeField]
        private List<MissionDataManager.MissionData> m_missionDatas = new List<MissionDataManager.MissionData>();

        [SerializeField]
        private List<Vector3> m_teleportLocationsForMissions = new List<Vector3>();

        [SerializeField]
        private List<MissionDataManager.MissionData> m_missionsToDeactivateAtTheEndOfTheDay = new List<MissionDataManager.MissionData>();

        private List<string> m_richQuadrantsVisited = new List<string>();

        private List<string> m_poorQuadrantsVisited = new List<string>();

        private InteractableScriptObjectClass m_interactableObject = new InteractableScriptObjectClass();

        /// <summary>
        /// Returns the live list, not a copy, so callers that add or remove entries change this
        /// manager's own state.
        /// </summary>
        public List<MissionDataManager.MissionData> MissionsToDeactivateAtTheEndOfTheDay {
            get { return m_missionsToDeactivateAtTheEndOfTheDay; }
        }

        /// <summary>
        /// Protected so only the class and its subclasses can construct it, which suits the
        /// singleton base.
        /// </summary>
        protected MissionDataManager()
        {
            //Pure constructor
        }

        private void Awake()
        {
            // Throws NullReferenceException if no ScriptableObject is assigned in the inspector,
            // before any event is subscribed.
            foreach (MissionsDataSO.MissionData missionData in m_missionDataSO.MissionsData)
            {
                // Wraps each asset entry in a new runtime object, so later changes don't write
                // back into the shared asset.
                m_missionDatas.Add(new MissionDataManager.MissionData(missionData));
            }
            InkManager.InkStoryAwaken += new System.Action(SetInkMissionVariableListeners);
            InkManager.InkStoryLoaded += new System.Action(LoadMissionsFromInk);
            SaveGameManager.SaveLoaded += new System.Action<SaveGameData>(LoadMissionsToDeactivateFromSave);
            // The same handler runs on story awaken and on game init, while reset removes all
            // listeners, so a reset followed by init leaves a fresh set attached.
            ResetGame.EvInitGame += new System.Action(SetInkMissionVariableListeners);
            ResetGame.EvResetGame += new System.Action(RemoveAllMissionVariableListeners);
            PauseController.EvStartGame += new System.Action(GameStarts);
            PauseController.EvCloseGame += new System.Action(CloseGame);
        }

        private void Update()
        {
            if (m_canCheckMissionUpdates)
            {
                CheckForMissionUpdates();
            }
        }

        private void OnDestroy()
        {
            // Removing a freshly built delegate still works, because delegate equality compares
            // the target object and method, not the delegate instance.
            InkManager.InkStoryAwaken -= new System.Action(SetInkMissionVariableListeners);
            InkManager.InkStoryLoaded -= new System.Action(LoadMissionsFromInk);
            SaveGameManager.SaveLoaded -= new System.Action<SaveGameData>(LoadMissionsToDeactivateFromSave);
            ResetGame.EvInitGame -= new System.Action(SetInkMissionVariableListeners);
            ResetGame.EvResetGame -= new System.Action(RemoveAllMissionVariableListeners);
            // Runs the base class teardown only after this object's handlers are detached from the
            // static events.
            base.OnDestroy();
        }
    }
}
