using DG.Tweening;
using FMODUnity;
using Unwilling.Hud;
using Unwilling.Input;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.UI
{
    /// <summary>
    /// <see cref="Unwilling.UI.CreditsManager"/> class.
    /// Manages the credits cinematic. Scrolls the credits according to the speed and backs to the main menu when it ends.
    /// </summary>
    public class CreditsManager : MonoBehaviour
    {

        #region Private variables

        /// <summary> The <see cref="Unwilling.UI.CreditsManager"/> content. </summary>
        [SerializeField]
        private ScrollRect m_scrollRect = default;
        /// <summary> Event instance for the credits music. </summary>
        private FMOD.Studio.EventInstance m_creditsEventInstance = default;
        /// <summary> Path to the event for the credits music. </summary>
        [SerializeField, EventRefAttribute]
        private string m_creditsMusic = default;
        /// <summary> Ratio of the scrolling speed. </summary>
        [SerializeField]
        private float m_defaultScrollSpeed = 1;
        /// <summary> Ratio for speeding up the cinematic. </summary>
        [SerializeField]
        private float m_fastScrollSpeedMultiplier = 2;
        /// <summary> Indicates if the cinematic is sped up or not. </summary>
        private bool m_isSpeededUp = false;
        /// <summary> Indicates if the cinematic can listen to input or not. </summary>
        private bool m_enableInput = false;
        /// <summary> Indicates whether the cinematic is about to end or not. Making true will start the end animation. </summary>
        private bool m_startEndingAnimation = false;
        /// <summary> Reference to this <see cref="UnityEngine.RectTransform"/>. </summary>
        private RectTransform m_rectTransform = default;
        /// <summary> Reference to the content <see cref="UnityEngine.RectTransform"/>. </summary>
        private RectTransform m_contentRectTransform = default;
        #endregion Private variables

        #region Unity methods

        // Called by Unity when the script instance is being loaded
        // Return: void
        private void Awake()
        {
            m_rectTransform = GetComponent<RectTransform>();
            // Cached once, so m_scrollRect and its content must be assigned before Awake.
            m_contentRectTransform = m_scrollRect.content;
        }

        // Called by Unity on the frame when a script is enabled just before any of the Update methods are called the first time
        // Return: void
        private void Start()
        {
            m_creditsEventInstance = RuntimeManager.CreateInstance(m_creditsMusic);
            m_creditsEventInstance.start();
            // Update does nothing until this fade finishes, so scrolling and input only begin once
            // the screen is visible.
            FadeTransition.FadeFromBlackCallback(() =>
            {
                HudButtons.EvHideHud();
                GlobalTime.Instance.SetTimePaused(true);
                m_enableInput = true;
            });
        }

        // Called by Unity when the script is unloading
        // Return: void
        private void OnDestroy()
        {
            // ALLOWFADEOUT lets the music fade out instead of cutting off. Release then frees the
            // instance.
            m_creditsEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            m_creditsEventInstance.release();
        }

        // Called by Unity every frame
        // Return: void
        private void Update()
        {
            if (m_enableInput)
            {
                // Because of the else-if, a B press in the same frame as A is ignored.
                if (InputRewiredManager.Instance.A_ButtonPressed)
                {
                    m_isSpeededUp = !m_isSpeededUp;
                }
                else if (InputRewiredManager.Instance.B_ButtonPressed)
                {
                    // Input is cleared before the fade so a second B press can't queue another
                    // fade and the credits stop scrolling meanwhile.
                    m_enableInput = false;
                    FadeTransition.FadeToBlackCallback(() =>
                    {
                        GameSceneManager.Instance.ActiveSceneGraphics = "Credits";
                        GameSceneManager.Instance.LoadSceneGraphics("Start_Menu");
                    });
                }

                // Holding X freezes the scroll. Toggles and exit still work while it is held.
                if(!InputRewiredManager.Instance.X_ButtonDown)
                {
                    // Speed is in local units per second. For example, default 1 with multiplier 2
                    // moves the content 2 units per second when sped up.
                    float speed = m_isSpeededUp ? m_defaultScrollSpeed * m_fastScrollSpeedMultiplier : m_defaultScrollSpeed;
                    m_contentRectTransform.localPosition += Vector3.up * speed * Time.deltaTime;
                }

                // Reaching the bottom (normalized position 0) schedules the ending only once,
                // because the flag stays set. Clearing input also stops scrolling and any further
                // toggles. The fade back to the menu starts after a 5 second hold.
                if (m_scrollRect.verticalNormalizedPosition <= 0 && !m_startEndingAnimation)
                {
                    m_startEndingAnimation = true;
                    m_enableInput = false;
                    DOTween.Sequence().AppendInterval(5).AppendCallback(() =>
                    {
                        FadeTransition.FadeToBlackCallback(() =>
                        {
                            GameSceneManager.Instance.ActiveSceneGraphics = "Credits";
                            GameSceneManager.Instance.LoadSceneGraphics("Start_Menu");
                        });
                    });
                }
            }
        }
        #endregion Unity methods
    }
}
