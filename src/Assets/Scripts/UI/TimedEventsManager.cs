/*
 * Queues callbacks and runs them one at a time, only while the UI is off and the player is in free
 * roam. The head of the list stays in place after it runs. The next CheckEvents removes it and
 * runs the following one, with m_isCallbackCalled recording whether the head has already run. The
 * queue is emptied on game init, on reset and when a save loads.
 */
using System.Collections.Generic;
using Unwilling.Utils;
using Unwilling.Character;
using Unwilling.Save;

namespace Unwilling.UI
{
    public class TimedEventsManager : Singleton<TimedEventsManager>
    {
        /// <summary>
        /// True while a callback still waits to run: either more than one is queued, or exactly one
        /// is queued and has not run yet.
        /// </summary>
        public bool WillEventsBeCalledAfterDialogue { get { return m_listDialogueEndedEventsCallback.Count > 1 || (m_listDialogueEndedEventsCallback.Count > 0 && m_isCallbackCalled == false); } }
        private bool m_isCallbackCalled = false;
        /// <summary>
        /// Set by AddEvent only when the player is already free, and cleared by every CheckEvents.
        /// Each arming therefore lets Update take at most one step.
        /// </summary>
        private bool m_canEventBeCalled = false;

        private List<UIExtensions.UIAnimComplete> m_listDialogueEndedEventsCallback = new List<UIExtensions.UIAnimComplete>();

        private void Awake()
        {
            ResetGame.EvInitGame += ResetEvents;
            ResetGame.EvResetGame += ResetEvents;
            SaveGameManager.SaveLoaded += ResetEventsWhenLoading;
        }

        private void Update()
        {
            if (Singleton<UIManager>.Instance.State == UIManager.UIState.OFF && Singleton<PlayerController>.Instance.State == PlayerController.PlayerState.FREE_ROAM && m_listDialogueEndedEventsCallback.Count > 0 && m_canEventBeCalled)
            {
                CheckEvents();
            }
        }

        private void OnDestroy()
        {
            ResetGame.EvInitGame -= ResetEvents;
            ResetGame.EvResetGame -= ResetEvents;
        }


        public void AddEvent(UIExtensions.UIAnimComplete callback)
        {
            m_listDialogueEndedEventsCallback.Add(callback);
            TriggerNextEvent();
        }

        /// <summary>
        /// Example: A is added while the player is free, so A runs and stays at the head. Adding B
        /// arms Update again, which removes A and runs B. When the head that has already run is the
        /// last entry, it is removed and the flag is cleared.
        /// </summary>
        public void CheckEvents()
        {
            m_canEventBeCalled = false;

            if (m_listDialogueEndedEventsCallback.Count > 0)
            {
                if (m_isCallbackCalled)
                {
                    m_listDialogueEndedEventsCallback.RemoveAt(0);
                    if (m_listDialogueEndedEventsCallback.Count > 0)
                    {
                        ExecuteEvent();
                        m_isCallbackCalled = true;
                    }
                    else
                    {
                        m_isCallbackCalled = false;
                    }
                }
                else
                {
                    ExecuteEvent();
                    m_isCallbackCalled = true;
                }
            }
            else
            {
                m_isCallbackCalled = false;
            }
        }

        public void ResetEvents()
        {
            m_listDialogueEndedEventsCallback.Clear();
            m_isCallbackCalled = false;
        }

        private void TriggerNextEvent()
        {
            if(Singleton<UIManager>.Instance.State == UIManager.UIState.OFF && Singleton<PlayerController>.Instance.State == PlayerController.PlayerState.FREE_ROAM)
            {
                m_canEventBeCalled = true;
            }
        }

        private void ExecuteEvent()
        {
            m_listDialogueEndedEventsCallback[0]();
        }

        private void ResetEventsWhenLoading(SaveGameData saveGameData)
        {
            ResetEvents();
        }

    }
}
