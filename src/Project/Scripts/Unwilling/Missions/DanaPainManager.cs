/*
 * Times Dana's poison warnings. CheckDanaPainStarts (day 2) and CheckDanaPotionIsEmpty (day 9)
 * queue interactions through TimedEventsManager. While "dana_envenenado" is true, Update adds
 * GlobalTime seconds to a counter, and each time the counter passes the current minute threshold
 * it queues a numbered warning and moves to the next index. TakePotionSip restarts the cycle, and
 * LoadGame restores the counter and index from save data through SaveGameManager.SaveLoaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Ink;
using Unwilling.Timer;
using Unwilling.Environment;
using Unwilling.Character;
using Unwilling.Save;
using Unwilling.UI;
using Unwilling.Utils;
using InteractableScriptObjectClass = Unwilling.Environment.InteractableScriptObjectClass;

namespace Unwilling.Missions
{
    public class DanaPainManager : Singleton<DanaPainManager>
    {
        #region serialized_fields

        /// <summary>
        /// Minute thresholds, one per recurring warning. Because the index must stay below Count -
        /// 1, the last entry never acts as a threshold. With {5, 10, 15}, only indices 0 and 1
        /// fire. An empty list never fires, and the short-circuit avoids indexing.
        /// </summary>
        [SerializeField]
        private List<float> m_minutesIngameUntilPainStarts =  new List<float>();

        #endregion

        #region private_fields

        /// <summary>
        /// Index of the next threshold, also used as the number in the warning name.
        /// </summary>
        private int m_indexOfRecursiveAdvise = 0;
        /// <summary>
        /// Seconds accumulated since the last warning or reset, compared after dividing by 60.
        /// </summary>
        private float m_secondsPassed = 0f;

        #endregion

        #region private_structure_declaration
        
        /// <summary>
        /// One shared object whose ObjectName is overwritten before each StartInteraction.
        /// </summary>
        private InteractableScriptObjectClass m_interactableObject = new InteractableScriptObjectClass();

        #endregion

        #region profperties

        public int IndexOfRecursiveAdvise 
        { 
            get
            {
                return m_indexOfRecursiveAdvise;
            } 
            set
            {
                m_indexOfRecursiveAdvise = value;
            }
        }

        public float SecondsPassed
        {
            get
            {
                return m_secondsPassed;
            }
            set
            {
                m_secondsPassed = value;
            }
        }
        #endregion

        protected DanaPainManager() { }

        private void Awake()
        {
            SaveGameManager.SaveLoaded += LoadGame;
        }

        private void Start()
        {
            // Base name, to which Update appends a number for each recurring warning.
            m_interactableObject.ObjectName = "DANA_DOLOR_AVISO_RECURSIVO_";
            m_interactableObject.IsImageDocument = false;
        }

        private void Update()
        {
            if (Convert.ToBoolean(InkManager.Instance.GetVarState("dana_envenenado")))
            {
                // A threshold of 5 fires once more than 300 seconds have accumulated. The frame
                // that fires adds no time.
                if (m_indexOfRecursiveAdvise < m_minutesIngameUntilPainStarts.Count - 1 &&
                    m_secondsPassed / 60f > m_minutesIngameUntilPainStarts[m_indexOfRecursiveAdvise])
                {
                    // The callback reads the field when it runs, not when it is queued, and the
                    // index is incremented right after queuing.
                    TimedEventsManager.Instance.AddEvent(() => {
                        PlayerController.Instance.StopPlayer();
                        m_interactableObject.ObjectName = "DANA_DOLOR_AVISO_RECURSIVO_" + (m_indexOfRecursiveAdvise + 1);
                        UIManager.Instance.StartInteraction(PlayerController.Instance, m_interactableObject);

                        // Once the index reaches Count - 1, the poison variable is cleared and
                        // Update stops counting.
                        if (m_indexOfRecursiveAdvise >= m_minutesIngameUntilPainStarts.Count - 1)
                        {
                            InkManager.Instance.SetVarState("dana_envenenado", false);
                        }
                    });
                    m_secondsPassed = 0f;
                    m_indexOfRecursiveAdvise++;
                }
                else
                {
                    // GlobalTime's SecondsPassed is added each frame in which no warning fires.
                    m_secondsPassed += GlobalTime.Instance.SecondsPassed;
                }
            }
        }

        private void OnDestroy()
        {
            SaveGameManager.SaveLoaded -= LoadGame;
        }

        public void CheckDanaPainStarts()
        {
            // Fires only on day 2, after the welcome variable is set and while Dana is not already
            // poisoned.
            if (GlobalTime.Instance.GameDay == 2 &&
                Convert.ToBoolean(InkManager.Instance.GetVarState("dana_bienvenida_bebe")) &&
                !Convert.ToBoolean(InkManager.Instance.GetVarState("dana_envenenado")))
            {
                TimedEventsManager.Instance.AddEvent(() => {
                    PlayerController.Instance.StopPlayer();
                    m_interactableObject.ObjectName = "DANA_DOLOR_AVISO";
                    // The poison flag is set inside the queued callback, so Update's counting
                    // begins only after the event runs.
                    InkManager.Instance.SetVarState("dana_envenenado", true);
                    UIManager.Instance.StartInteraction(PlayerController.Instance, m_interactableObject);
                });
            }
        }

        public void CheckDanaPotionIsEmpty()
        {
            if (GlobalTime.Instance.GameDay == 9 &&
                Convert.ToBoolean(InkManager.Instance.GetVarState("dana_envenenado")))
            {
                TimedEventsManager.Instance.AddEvent(() => {
                    PlayerController.Instance.StopPlayer();
                    m_interactableObject.ObjectName = "DANA_MEDICINA_AVISO";
                    UIManager.Instance.StartInteraction(PlayerController.Instance, m_interactableObject);
                });
            }
        }

        public void TakePotionSip()
        {
            // Resetting both makes the warnings restart from the first threshold.
            m_secondsPassed = 0f;
            m_indexOfRecursiveAdvise = 0;
            InkManager.Instance.SetVarState("dana_envenenado", true);
        }

        private void LoadGame(SaveGameData saveGameData)
        {
            // Restores the counter and index so the warnings resume mid-cycle after a load.
            m_secondsPassed = saveGameData.SecondsPassedUntilNextMessageDanaPain;
            m_indexOfRecursiveAdvise = saveGameData.IndexOfNextDanaPoisonMessage;
        }
    }
}
