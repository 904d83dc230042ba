/*
 * Plays the coat's open and close animations through Animator triggers and reports their
 * completion to callers. OpenCoat and CloseCoat store the caller's callbacks and record the
 * requested direction. AnimOpenEnded, AnimClosedEnded and DeactivateButtons fire the stored
 * callbacks only while m_coatState matches their direction.
 */
using UnityEngine;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.Inventory
{
    public class InventoryCoat : MonoBehaviour
    {
        enum CoatState
        {
            OPENING,
            CLOSING
        }

        UIAnimComplete animComplete;
        UIAnimComplete deactivateButtonsCallback;

        /// <summary>
        /// The last requested direction. It stops a stale end notification, such as an open
        /// finishing after a close was requested, from firing the current callback.
        /// </summary>
        CoatState m_coatState;

        Animator m_animator;

        private void Awake()
        {
            //Coger el animator
            m_animator = GetComponent<Animator>();

        }

        public void OpenCoat(UIAnimComplete callback = null)
        {
            animComplete = callback;

            m_coatState = CoatState.OPENING;

            m_animator.SetTrigger("Open_Coat");
        }


        public void CloseCoat(UIAnimComplete callback = null, UIAnimComplete deactivateButtons = null)
        {
            // This overwrites any callback from an earlier open or close that is still pending, so
            // only the latest request is notified. Passing null clears it.
            animComplete = callback;

            deactivateButtonsCallback = deactivateButtons;

            m_coatState = CoatState.CLOSING;

            m_animator.SetTrigger("Close_Coat");
        }

        void AnimOpenEnded()
        {
            if(m_coatState == CoatState.OPENING)
            {
                if (animComplete != null)
                    animComplete();
            }
        }

        void AnimClosedEnded()
        {
            if (m_coatState == CoatState.CLOSING)
            {
                if (animComplete != null)
                    animComplete();
            }
        }

        void DeactivateButtons()
        {
            if (m_coatState == CoatState.CLOSING)
            {
                if (deactivateButtonsCallback != null)
                    deactivateButtonsCallback();
            }
        }
    }
}
