using System;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Environment;
using Unwilling.Ink;
using Unwilling.Save;
using Unwilling.Scenes;
using Unwilling.ScriptableObjects;
using Unwilling.Timer;
using Unwilling.Utils;

namespace Unwilling.Interlude
{
    /// <summary>
    /// The interludes: short scenes of the city (InterludeDataSO) that may take place on the morning after a dream,
    /// in their scene, until their finish time. When the player wakes from a dream the next story interlude takes
    /// place, or else a random one by chance, a chance that grows each time that none does. An interlude is on through
    /// its Ink variable (true) and the scene's mission object of its name; it counts as seen once the player reaches
    /// its scene, and one that is seen never comes again. All of it is saved with the game.
    /// </summary>
    public class InterludeManager : Singleton<InterludeManager>
    {
        [Serializable]
        public class RuntimeInterludes
        {
            public InterludeDataSO.InterludeData interludeData;
            public bool hasBeenSeen;
            /// <summary>The game day on which it takes place.</summary>
            public int day;

            public RuntimeInterludes(InterludeDataSO.InterludeData interludeData)
            {
                this.interludeData = interludeData;
            }
        }

        [SerializeField]
        private InterludeDataSO m_interludeDataSO;

        [Tooltip("Chance of a random interlude on a new game and after one took place")]
        [SerializeField]
        private float m_initialChanceForAnInterludeToSpawn = 0.25f;

        [Tooltip("Chance added each time that no random interlude takes place")]
        [SerializeField]
        private float m_chanceIncrease = 0.25f;

        private List<RuntimeInterludes> m_runtimeInterludesList = new List<RuntimeInterludes>();
        private List<RuntimeInterludes> m_activeInterludes = new List<RuntimeInterludes>();
        private float m_chanceForAnInterludeToSpawn;
        private bool m_hasInterludeBeenSeen;

        protected InterludeManager() { }

        #region Properties

        public List<RuntimeInterludes> RuntimeInterludesList => m_runtimeInterludesList;

        /// <summary>The interludes taking place now (or on the day that is about to begin).</summary>
        public List<RuntimeInterludes> ActiveInterludes => m_activeInterludes;

        public float ChanceForAnInterludeToSpawn => m_chanceForAnInterludeToSpawn;

        /// <summary>Whether the player has seen the last interlude that took place.</summary>
        public bool HasInterludeBeenSeen => m_hasInterludeBeenSeen;

        #endregion

        private void Awake()
        {
            InitInterludes();
            SaveGameManager.SaveLoaded += LoadInterludesFromSave;
            ResetGame.EvResetGame += InitInterludes;
        }

        private void Update()
        {
            for (int i = m_activeInterludes.Count - 1; i >= 0; i--)
            {
                RuntimeInterludes interlude = m_activeInterludes[i];
                if (HasInterludeFinished(interlude))
                {
                    FinishInterlude(interlude);
                }
                else if (!interlude.hasBeenSeen && GlobalTime.Instance.GameDay == interlude.day &&
                    GameSceneManager.Instance.ActiveSceneGraphics == interlude.interludeData.interludeScene)
                {
                    interlude.hasBeenSeen = true;
                    m_hasInterludeBeenSeen = true;
                }
            }
        }

        protected override void OnDestroy()
        {
            SaveGameManager.SaveLoaded -= LoadInterludesFromSave;
            ResetGame.EvResetGame -= InitInterludes;
            base.OnDestroy();
        }

        #region Public Functions

        /// <summary>
        /// The player wakes from a dream: the next story interlude not seen takes place on the day that begins, or else,
        /// by chance, a random one not seen; none whose scene is prohibited on that day of the week.
        /// </summary>
        public void CheckActivateInterlude()
        {
            for (int i = m_activeInterludes.Count - 1; i >= 0; i--)
            {
                FinishInterlude(m_activeInterludes[i]);
            }

            // The dream ends the night: the day that begins is the next one, but for the first dream of a game.
            // Day 1 is a Monday; the prohibited days are a mask of the days of the week (Monday the first bit).
            int day = GlobalTime.Instance.GameDay > 1 ? GlobalTime.Instance.GameDay + 1 : GlobalTime.Instance.GameDay;
            int weekDayFlag = 1 << ((day - 1) % 7);

            List<RuntimeInterludes> storyInterludes = new List<RuntimeInterludes>();
            List<RuntimeInterludes> randomInterludes = new List<RuntimeInterludes>();
            foreach (RuntimeInterludes interlude in m_runtimeInterludesList)
            {
                if (!interlude.hasBeenSeen && ((int)interlude.interludeData.daysSceneIsProhibited & weekDayFlag) == 0)
                {
                    if (interlude.interludeData.typeOfInterlude == InterludeDataSO.InterludeTypes.STORY)
                    {
                        storyInterludes.Add(interlude);
                    }
                    else
                    {
                        randomInterludes.Add(interlude);
                    }
                }
            }

            if (storyInterludes.Count > 0)
            {
                StartInterlude(storyInterludes[0], day);
            }
            else if (randomInterludes.Count > 0)
            {
                if (UnityEngine.Random.value < m_chanceForAnInterludeToSpawn)
                {
                    m_chanceForAnInterludeToSpawn = m_initialChanceForAnInterludeToSpawn;
                    StartInterlude(randomInterludes[UnityEngine.Random.Range(0, randomInterludes.Count)], day);
                }
                else
                {
                    m_chanceForAnInterludeToSpawn = Mathf.Min(1f, m_chanceForAnInterludeToSpawn + m_chanceIncrease);
                }
            }
        }

        #endregion

        #region Private Functions

        private void InitInterludes()
        {
            m_runtimeInterludesList = new List<RuntimeInterludes>();
            if (m_interludeDataSO != null)
            {
                foreach (InterludeDataSO.InterludeData interludeData in m_interludeDataSO.InterludeScenesData)
                {
                    m_runtimeInterludesList.Add(new RuntimeInterludes(interludeData));
                }
            }
            m_activeInterludes = new List<RuntimeInterludes>();
            m_chanceForAnInterludeToSpawn = m_initialChanceForAnInterludeToSpawn;
            m_hasInterludeBeenSeen = false;
        }

        private void StartInterlude(RuntimeInterludes interlude, int day)
        {
            interlude.day = day;
            m_activeInterludes.Add(interlude);
            m_hasInterludeBeenSeen = false;
            SetInterludeOn(interlude, true);
        }

        private void FinishInterlude(RuntimeInterludes interlude)
        {
            m_activeInterludes.Remove(interlude);
            SetInterludeOn(interlude, false);
        }

        /// <summary>
        /// Its Ink variable, and the state of the scene's mission object of its name, which shows it when the scene loads.
        /// </summary>
        private void SetInterludeOn(RuntimeInterludes interlude, bool isOn)
        {
            if (!string.IsNullOrEmpty(interlude.interludeData.inkStoryVar))
            {
                InkManager.Instance.SetVarState(interlude.interludeData.inkStoryVar, isOn);
            }
            SetInterludeObjectOn(interlude, isOn);
        }

        private void SetInterludeObjectOn(RuntimeInterludes interlude, bool isOn)
        {
            string objectName = interlude.interludeData.interludeName;
            if (string.IsNullOrEmpty(objectName))
            {
                return;
            }

            ObjectDataManager.Instance.SetObjectDefaultStateData(objectName);
            if (isOn)
            {
                ObjectDataManager.Instance.SetObjectStateData(objectName, "on");
            }
            else
            {
                MissionObjectsManager.EvDeactivateObject?.Invoke(objectName);
            }
        }

        private bool HasInterludeFinished(RuntimeInterludes interlude)
        {
            return GlobalTime.Instance.GameDay > interlude.day ||
                (GlobalTime.Instance.GameDay == interlude.day &&
                 TimeExtensions.IsCurrentTimeLaterThanCheckTime(interlude.interludeData.finishHour, interlude.interludeData.finishMinute));
        }

        /// <summary>
        /// The saved state of the data's interludes (by name), the active ones on again (the Ink story keeps their variables).
        /// </summary>
        private void LoadInterludesFromSave(SaveGameData saveGameData)
        {
            InitInterludes();
            foreach (RuntimeInterludes saved in saveGameData.InterludesRuntimeData)
            {
                RuntimeInterludes interlude = FindInterlude(saved);
                if (interlude != null)
                {
                    interlude.hasBeenSeen = saved.hasBeenSeen;
                    interlude.day = saved.day;
                }
            }
            foreach (RuntimeInterludes saved in saveGameData.ActiveInterludes)
            {
                RuntimeInterludes interlude = FindInterlude(saved);
                if (interlude != null)
                {
                    m_activeInterludes.Add(interlude);
                    SetInterludeObjectOn(interlude, true);
                }
            }
            m_chanceForAnInterludeToSpawn = saveGameData.ChanceForAnInterludeToSpawn;
            m_hasInterludeBeenSeen = saveGameData.HasInterludeBeenSeen;
        }

        private RuntimeInterludes FindInterlude(RuntimeInterludes saved)
        {
            return saved.interludeData == null ? null :
                m_runtimeInterludesList.Find(x => x.interludeData.interludeName == saved.interludeData.interludeName);
        }

        #endregion
    }
}
