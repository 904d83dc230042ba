/*
 * Plays a notification popup for either a new journal entry or a new item. An Animator drives it,
 * and its animation events call back into this component. OpenNotification picks the localization
 * key and fires the open trigger. When the open clip ends, AnimOpenEnded either runs a close that
 * was requested during the clip, or waits m_stayTime in a DOTween sequence and then closes on its
 * own. That automatic close deactivates the GameObject and then invokes the callback given to
 * OpenNotification, and AnimClosedEnded runs whichever callback is stored when the close clip
 * finishes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Polyglot;

using Unwilling.Input;
using Unwilling.Audio;
using Unwilling.Utils;

namespace Unwilling.UI.Dialogue
{
    public class DialogueNotification : MonoBehaviour
    {
        private enum NotificationState
        {
            OPENING,
            CLOSING
        }

        /// <summary>
        /// Callback run by AnimClosedEnded; every Open or Close call overwrites it, so only the
        /// latest request's callback survives.
        /// </summary>
        UIExtensions.UIAnimComplete animComplete = null;

        [SerializeField] private Text m_notificationText = null;
        [SerializeField] private LocalizedText m_notificationTextKey = null;
        [SerializeField] private Text m_shadownotificationText = null;
        [SerializeField] private LocalizedText m_shadowNotificationTextKey = null;

        [SerializeField] private float m_stayTime = 0f;

        /// <summary>
        /// Lets AnimOpenEnded and the delayed auto-close tell whether a close was requested while
        /// the panel was opening.
        /// </summary>
        private NotificationState m_notificationPanelState = NotificationState.OPENING;

        private string m_notebookEntry = "GAME_UI_NOTIFICATION_ENTRY_JOURNAL";
        private string m_newItemEntry = "GAME_UI_NOTIFICATION_NEW_ITEM";

        private Animator m_animator = null;
        private bool m_isInAnimation = false;

        public bool IsInAnimation { get { return m_isInAnimation; } }

        private void Awake()
        {
            m_animator = GetComponent<Animator>();
        }

        // Called from: UIManager::OpenNotificationPanel
        public void OpenNotification(bool isItemUpdate = false, UIExtensions.UIAnimComplete callback = null)
        {
            animComplete = callback;
            m_notificationPanelState = NotificationState.OPENING;

            if (isItemUpdate)
            {
                // The text and its shadow get the same key so both show the same localized string.
                m_notificationTextKey.Key = m_newItemEntry;
                m_shadowNotificationTextKey.Key = m_newItemEntry;
            }
            else
            {
                m_notificationTextKey.Key = m_notebookEntry;
                m_shadowNotificationTextKey.Key = m_notebookEntry;
            }

            m_isInAnimation = true;
            m_animator.SetTrigger("Open_Notification");
        }

        // Called from: UIManager::OpenNotificationPanel && DialogueNotification::AnimOpenEnded
        public void CloseNotification(UIExtensions.UIAnimComplete callback = null)
        {
            // While a clip plays, the request is only recorded; AnimOpenEnded sees CLOSING and
            // sends the close trigger itself once the open clip is over.
            if (m_isInAnimation)
            {
                animComplete = callback;
                m_notificationPanelState = NotificationState.CLOSING;
                m_isInAnimation = true;
            }
            else
            {
                animComplete = callback;
                m_notificationPanelState = NotificationState.CLOSING;
                m_animator.SetTrigger("Close_Notification");
                m_isInAnimation = true;
            }
        }

        // Called from: animation event
        private void AnimOpenEnded()
        {
            m_isInAnimation = false;

            // A close requested during the open clip runs now, skipping the stay time; the stored
            // callback is the one passed to CloseNotification, which replaced the open callback.
            if (m_notificationPanelState == NotificationState.CLOSING)
            {
                m_animator.SetTrigger("Close_Notification");
                m_isInAnimation = true;
                return;
            }

            DOTween.Sequence()
                .AppendInterval(m_stayTime)
                .AppendCallback(() =>
                {
                    // If CloseNotification was called during the wait, the state is already
                    // CLOSING and this auto-close does nothing.
                    if (m_notificationPanelState == NotificationState.OPENING)
                    {
                        // Copied first because CloseNotification overwrites animComplete with the
                        // wrapper below, which calls this copy after deactivating the object.
                        UIExtensions.UIAnimComplete openCallback = animComplete;
                        CloseNotification(() =>
                        {
                            gameObject.SetActive(false);
                            if (openCallback != null)
                                openCallback();
                        });
                    }
                }
                );
        }

        // Called from: animation event
        private void AnimClosedEnded()
        {
            m_isInAnimation = false;

            if (m_notificationPanelState == NotificationState.CLOSING)
            {
                if (animComplete != null)
                {
                    animComplete();
                }
            }
        }
    }
}
