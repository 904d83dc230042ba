/*
 * Runs the title screen. It starts the logo sound, waits two seconds, and then fades in a slowly
 * spinning logo followed by the press-start prompt. Confirming once the prompt is fully shown
 * fades the prompt out and asks MenuManager to show the main menu. Nothing here stops the logo
 * sound except the static EvShutUpLogoSound, which fades the sound out and releases the FMOD
 * instance.
 */
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using Unwilling.Input;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.UI.Pause;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.Menu
{
    public class IntroLogoCanvas : MonoBehaviour
    {
        /// <summary>
        /// Static, so other scripts can silence the logo without a reference; Awake adds the
        /// handler and OnDestroy removes it, so a destroyed instance is not called.
        /// </summary>
        public static System.Action EvShutUpLogoSound;

        [EventRef, SerializeField]
        private string m_logoSound;

        EventInstance m_logoEventInstance;

        [SerializeField]
        private Image m_bgLogo;

        [SerializeField]
        private Image m_bgImage;

        [SerializeField]
        private CanvasGroup m_logoCanvasGroup;

        [SerializeField]
        private MenuText m_pressStartText;
        [SerializeField]
        private Image m_startRightArrow;
        [SerializeField]
        private Image m_startLeftArrow;
        [SerializeField]
        private MenuText m_endDemoText;

        [SerializeField]
        private MenuManager m_menuManager;

        enum LogoState
        {
            HIDDEN,
            SHOWN,
            LOADING_GAME,
        }

        LogoState m_logoState;

        /// <summary>
        /// Delay in seconds, counted only while the state is HIDDEN.
        /// </summary>
        float m_timeToWaitToShowLogo = 2.0f;

        float m_timePassed;

        /// <summary>
        /// Set when the prompt finishes fading in and cleared on the first confirm, so a second
        /// press during the fade-out does nothing.
        /// </summary>
        bool m_ableToLoadGame;

        void Awake()
        {            
            Singleton<GlobalTime>.Instance.ResetSessionTime();
            EvShutUpLogoSound += StopFmodInstance;
            if (!Application.isEditor)
            {
                Cursor.visible = false;
            }
        }

        void Start()
        {
            m_bgLogo.color = new Color(m_bgLogo.color.r, m_bgLogo.color.g, m_bgLogo.color.b, 0);
            // Tweens the background material's dissolve parameters over 0.1 s.
            m_bgImage.material.DOFloat(0.395f, "_Threshold", 0.1f);
            m_bgImage.material.DOFloat(0.387f, "_DissolveFadeWidth", 0.1f);
            m_pressStartText.SetTextAlphaTo(0.0f);
            m_endDemoText.SetTextAlphaTo(0.0f);
            m_startRightArrow.color = new Color(m_startRightArrow.color.r, m_startRightArrow.color.g, m_startRightArrow.color.b, 0);
            m_startLeftArrow.color = new Color(m_startLeftArrow.color.r, m_startLeftArrow.color.g, m_startLeftArrow.color.b, 0);
            m_logoCanvasGroup.alpha = 0.0f;
            m_logoEventInstance = RuntimeManager.CreateInstance(m_logoSound);
            m_logoEventInstance.start();
            // Invokes the pause controller's static close action directly, so it needs a
            // subscriber by this point.
            PauseController.EvCloseGame();
            FadeTransition.FadeFromBlack();
        }

        void Update()
        {
            if (Singleton<InputRewiredManager>.Instance.A_ButtonPressed || Singleton<InputRewiredManager>.Instance.START_ButtonPressed || Singleton<InputRewiredManager>.Instance.ENTER_ButtonPressed)
            {
                if (m_ableToLoadGame)
                {
                    m_ableToLoadGame = false;
                    m_startRightArrow.DOFade(0f, 1.0f);
                    m_startLeftArrow.DOFade(0f, 1.0f);
                    m_pressStartText.FadeTextAlphaTo(0f, 1.0f, () =>
                    {
                        m_menuManager.ShowMainMenu();
                        
                    });
                }
            }

            switch (m_logoState)
            {
                case LogoState.HIDDEN:
                    // Once the accumulated time passes 2 s, the state moves to SHOWN; because no
                    // other state advances, the logo is shown only once.
                    m_timePassed += Time.deltaTime;
                    if (m_timePassed > m_timeToWaitToShowLogo)
                    {
                        m_logoState = LogoState.SHOWN;
                        ShowLogo();
                    }
                    break;

                default:
                    break;
            }
        }

        private void ShowLogo()
        {
            // One full turn every 100 s, looped forever with linear easing for an even spin.
            m_bgLogo.rectTransform.DORotate(new Vector3(0, 0, -360), 100f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            m_bgLogo.DOFade(1.0f, 3.0f).SetEase(Ease.InOutSine);
            m_logoCanvasGroup.DOFade(1.0f, 2.0f).SetEase(Ease.InOutSine).OnComplete(() =>
            {
                m_startRightArrow.DOFade(1f, 1.0f);
                m_startLeftArrow.DOFade(1f, 1.0f);
                m_pressStartText.FadeTextAlphaTo(1f, 1.0f, () =>
                {
                    // The size pulse starts and input opens only after the prompt is fully
                    // visible.
                    m_pressStartText.TweenSizeLoop(1.05f, 1f);
                    m_ableToLoadGame = true;
                });
            });
        }

        void OnDestroy()
        {
            EvShutUpLogoSound -= StopFmodInstance;
        }

        private void StopFmodInstance()
        {
            // ALLOWFADEOUT lets the event fade out; release then frees the instance once it has
            // stopped.
            m_logoEventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            m_logoEventInstance.release();
        }

    }
}
