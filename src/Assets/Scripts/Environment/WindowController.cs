/*
 * Drives a window's light and an optional silhouette, either on randomized timers each frame or on
 * demand through the public turn-on and turn-off methods. Awake first checks whether the window is
 * broken for the current game day or by an ink variable. A broken window gets its broken sprite
 * and no timers or lighting setup. Otherwise LateUpdate advances a light timer and a silhouette
 * timer and flips states when they elapse. Turning things on, turning the projected light off or
 * changing the silhouette animation sets a blocked flag, which pauses both timers until
 * SetAvailable runs.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using Unwilling.Utils;
using Unwilling.Timer;
using Unwilling.Ink;

namespace Unwilling.Environment
{
    public class WindowController : MonoBehaviour
    {
        /// <summary>
        /// Ranges from which each light period is drawn with Random.Range, in the same seconds that
        /// Time.deltaTime adds up.
        /// </summary>
        [System.Serializable]
        private struct WindowTimes
        {
            [Range(1,100)]
            [SerializeField] public float m_minWindowOnTime;
            [Range(1,100)]
            [SerializeField] public float m_maxWindowOnTime;
            [Range(1,100)]
            [SerializeField] public float m_minWindowOffTime;
            [Range(1,100)]
            [SerializeField] public float m_maxWindowOffTime;
        }
        /// <summary>
        /// Ranges for silhouette periods, drawn the same way as the light ranges.
        /// </summary>
        [System.Serializable]
        private struct SilhouetteTimes
        {
            [Range(1,100)]
            [SerializeField] public float m_minSilhouetteOnTime;
            [Range(1,100)]
            [SerializeField] public float m_maxSilhouetteOnTime;
            [Range(1,100)]
            [SerializeField] public float m_minSilhouetteOffTime;
            [Range(1,100)]
            [SerializeField] public float m_maxSilhouetteOffTime;
        }
        public enum SilhouetteAnims
        {
            IDLE = 0,
            SURPRISED = 1
        }
        private enum WindowState
        {
            LIGHT_ON = 0,
            LIGHT_OFF = 1
        }
        private enum SilhouetteState
        {
            ON = 0,
            OFF = 1
        }
        private enum AvailableState
        {
            AVAILABLE = 0,
            BLOCKED = 1,
        }
        /// <summary>
        /// Rolled once at the start of each light-on period. When it is false, ToggleSilhouette
        /// never shows the silhouette during that period.
        /// </summary>
        private bool m_silhouetteAppears;
        [SerializeField] private Animator m_windowAnimator;
        [SerializeField] private Animator m_projectedLightAnimator;
        [SerializeField] private Animator m_silhouetteAnimator;
        [SerializeField] private WindowTimes m_windowTimes;
        [SerializeField] private SilhouetteTimes m_silhouetteTimes;
        [Range(0, 100)]
        [Tooltip("Percentage probability (0-100) to start with the window light ON")]
        [SerializeField] private float m_startOnProbability;
        [Range(0, 100)]
        [Tooltip("Percentage probability (0-100) of shadow to appear with the window light ON")]
        [SerializeField] private float m_silhouetteProbability;
        [SerializeField] private bool m_fadeTypeWindow;
        [SerializeField] private SpriteRenderer m_windowOnSpriteRenderer;
        /// <summary>
        /// Duration of the current light period, compared against m_currentWindowTimePassed. It is
        /// serialized, but Awake overwrites it whenever the window is not broken.
        /// </summary>
        [SerializeField] private float m_currentWindowStateTime;
        private float m_currentSilhouetteStateTime;
        private float m_currentWindowTimePassed;
        private float m_currentSilhouetteTimePassed;
        /// <summary>
        /// Starts as AVAILABLE because that is the zero value. While BLOCKED, LateUpdate stops
        /// advancing both timers.
        /// </summary>
        private AvailableState m_availableState;
        [Header("Broken Window Stuff")]
        [Tooltip("Check this so the window can be broken")]
        [SerializeField] private bool m_canWindowBeBroken;
        [Tooltip("Here you have to attach the component fo the windowd that is going to broke.")]
        [SerializeField] private SpriteRenderer m_windowRenderer;
        private bool m_isWindowBroken;
        [Tooltip("This is the sprite that will appear as a broken window")]
        [SerializeField] private Sprite m_brokenSpriteWindow;

        [Header("General Window Parameters")]
        [Tooltip("If turned to FALSE, the window will not behave automatically")]
        [SerializeField] bool m_autoBehaviour = true;
        [Tooltip("If turned to FALSE, the window will project light on the floor")]
        [SerializeField] private bool m_hasProjectedLight = true;

        [Tooltip("What days the window will be broken, if a day is selected, it will be broken ALL day!!")]
        [SerializeField] private List<int> m_daysWindowsAreBroken = new List<int>();
        [Tooltip("Ink Variables to check in case it's activated by some mission.")]
        [SerializeField] private List<string> m_variableToCheck = new List<string>();
        [Tooltip("The values that the ink variables above have to have to broke the window. Each index checks for one position.")]
        [SerializeField] private List<string> m_variableValuesToCheck = new List<string>();

        /// <summary>
        /// Recomputed in Awake from whether a silhouette animator is assigned. When it is false,
        /// the silhouette timer never runs.
        /// </summary>
        private bool m_hasSilhouette = true;
        private WindowState m_windowState = WindowState.LIGHT_OFF;
        private SilhouetteState m_silhouetteState = SilhouetteState.OFF;

        /// <summary>
        /// The broken check runs first because a broken window skips all timer and light setup.
        /// LateUpdate also never runs the timers for it.
        /// </summary>
        private void Awake()
        {
            if (!IsWindowBroken())
            {
                RandomizeWindowTimes();
                RandomizeSilhouetteTimes();
                m_hasSilhouette = m_silhouetteAnimator != null;
                if (m_hasSilhouette)
                {
                    RandomizeSilhouetteTimes();
                }
                CheckProjectedLight();
                CheckIfStartOn();
            }
        }

        /// <summary>
        /// Only the automatic cycle is gated here; the public turn-on and turn-off methods still
        /// work when m_autoBehaviour is false.
        /// </summary>
        private void LateUpdate()
        {
            if (!m_isWindowBroken && m_autoBehaviour && m_availableState == AvailableState.AVAILABLE)
            {
                CheckAnimState();
            }
        }

        /// <summary>
        /// Does nothing if the light is already on. In fade mode it also triggers the projected
        /// light, and the sprite fades to full alpha over 0.4s, after which SetAvailable resumes
        /// the timers. In animator mode only the window trigger fires, and nothing in this class
        /// calls SetAvailable, so the timers stay paused until it is called.
        /// </summary>
        public void TurnOnWindow()
        {
            if (m_windowState == WindowState.LIGHT_OFF)
            {
                m_availableState = AvailableState.BLOCKED;

                m_windowState = WindowState.LIGHT_ON;

                if(m_fadeTypeWindow)
                {
                    TurnOnProjectedLight();
                    m_windowOnSpriteRenderer.DOFade(1, 0.4f).SetEase(Ease.InOutSine).OnComplete(SetAvailable);
                    
                }
                else
                {
                    m_windowAnimator.SetTrigger("Turn_On");
                }
            }
        }

        /// <summary>
        /// Checks no state and neither changes m_windowState nor blocks the timers. Those steps
        /// happen in TurnOffProjectedLight, which is what ToggleLight calls when the light goes
        /// off.
        /// </summary>
        public void TurnOffWindow()
        {
            if(m_fadeTypeWindow)
            {
                m_windowOnSpriteRenderer.DOFade(0, 0.4f).SetEase(Ease.InOutSine).OnComplete(SetAvailable);
            }
            else
            {
                m_windowAnimator.SetTrigger("Turn_Off");
            }
            
        }

        public void TurnOnProjectedLight()
        {
            m_projectedLightAnimator.SetTrigger("Turn_On");
        }

        /// <summary>
        /// The switch to LIGHT_OFF happens here, and the silhouette is hidden at the same moment so
        /// it is never shown in a dark window.
        /// </summary>
        public void TurnOffProjectedLight()
        {
            if (m_windowState == WindowState.LIGHT_ON)
            {
                m_availableState = AvailableState.BLOCKED;
                m_windowState = WindowState.LIGHT_OFF;
                m_projectedLightAnimator.SetTrigger("Turn_Off");
                TurnOffSilhouette();
            }
        }

        public void TurnOnSilhouette()
        {
            if (m_silhouetteState == SilhouetteState.OFF)
            {
                m_availableState = AvailableState.BLOCKED;
                m_silhouetteState = SilhouetteState.ON;
                m_silhouetteAnimator.SetTrigger("Entering");
            }
        }

        /// <summary>
        /// Unlike turning it on, hiding the silhouette does not block the timers.
        /// </summary>
        public void TurnOffSilhouette()
        {
            if (m_silhouetteState == SilhouetteState.ON)
            {
                m_silhouetteState = SilhouetteState.OFF;
                m_silhouetteAnimator.SetTrigger("Exiting");
            }
        }

        /// <summary>
        /// Acts only while the silhouette is shown. Any value outside the enum reaches the default
        /// branch and leaves the animator untouched, though the timers are still blocked.
        /// </summary>
        public void ChangeSilhouetteAnimation(SilhouetteAnims _silhouetteAnims)
        {
            if (m_silhouetteState == SilhouetteState.ON)
            {
                m_availableState = AvailableState.BLOCKED;

                switch (_silhouetteAnims)
                {
                    case SilhouetteAnims.IDLE:
                        m_silhouetteAnimator.SetTrigger("Idle");
                        break;
                    case SilhouetteAnims.SURPRISED:
                        m_silhouetteAnimator.SetTrigger("Surprised");
                        break;
                    default:
                        break;
                }
            }
        }

        public void SetAvailable()
        {
            m_availableState = AvailableState.AVAILABLE;
        }

        /// <summary>
        /// The silhouette timer advances only while the light is on. Both timers reset when a light
        /// period ends, so a silhouette period never carries across a light change. Comparisons are
        /// strict, so a toggle happens on the first frame past the drawn time.
        /// </summary>
        private void CheckAnimState()
        {
            if (m_hasSilhouette && m_windowState == WindowState.LIGHT_ON)
            {
                m_currentSilhouetteTimePassed += Time.deltaTime;
                if (m_currentSilhouetteTimePassed > m_currentSilhouetteStateTime)
                {
                    m_currentSilhouetteTimePassed = 0;
                    ToggleSilhouette();
                }
            }

            m_currentWindowTimePassed += Time.deltaTime;

            if (m_currentWindowTimePassed > m_currentWindowStateTime)
            {
                m_currentWindowTimePassed = 0;
                m_currentSilhouetteTimePassed = 0;
                ToggleLight();
            }
        }

        /// <summary>
        /// New durations are drawn before the state flips, so RandomizeWindowTimes sees the state
        /// being left: leaving LIGHT_ON draws from the off range. The silhouette roll happens
        /// before the light turns on, so the whole on period shares one result.
        /// </summary>
        private void ToggleLight()
        {
            RandomizeWindowTimes();
            RandomizeSilhouetteTimes();

            switch (m_windowState)
            {
                case WindowState.LIGHT_ON:
                    TurnOffProjectedLight();
                    break;
                case WindowState.LIGHT_OFF:
                    CheckSilhouetteProbability();
                    TurnOnWindow();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The silhouette is shown only if its freshly drawn on time fits in what remains of the
        /// light period. Example: a 20s period with 12s passed leaves 8s. A draw of 5s shows it; a
        /// draw of 10s does not, and the silhouette stays off for those 10s.
        /// </summary>
        private void ToggleSilhouette()
        {
            RandomizeSilhouetteTimes();

            switch (m_silhouetteState)
            {
                case SilhouetteState.ON:
                    TurnOffSilhouette();
                    break;
                case SilhouetteState.OFF:
                    if (!(m_currentSilhouetteStateTime > m_currentWindowStateTime - m_currentWindowTimePassed) && m_silhouetteAppears)
                    {
                        TurnOnSilhouette();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks the duration for the state about to begin, which holds when the caller changes
        /// m_windowState afterwards.
        /// </summary>
        private void RandomizeWindowTimes()
        {
            switch (m_windowState)
            {
                case WindowState.LIGHT_ON:
                    m_currentWindowStateTime = Random.Range(m_windowTimes.m_minWindowOffTime, m_windowTimes.m_maxWindowOffTime);
                    break;
                case WindowState.LIGHT_OFF:
                    m_currentWindowStateTime = Random.Range(m_windowTimes.m_minWindowOnTime, m_windowTimes.m_maxWindowOnTime);
                    break;
            }
        }

        private void RandomizeSilhouetteTimes()
        {
            switch (m_silhouetteState)
            {
                case SilhouetteState.ON:
                    m_currentSilhouetteStateTime = Random.Range(m_silhouetteTimes.m_minSilhouetteOffTime, m_silhouetteTimes.m_maxSilhouetteOffTime);
                    break;
                case SilhouetteState.OFF:
                    m_currentSilhouetteStateTime = Random.Range(m_silhouetteTimes.m_minSilhouetteOnTime, m_silhouetteTimes.m_maxSilhouetteOnTime);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Uses the Turn_On_Instant triggers and a full sprite colour so the window is lit on the
        /// first frame without blocking. Durations are drawn while the state is still LIGHT_OFF, so
        /// the first period uses the on range.
        /// </summary>
        private void StartWithLightOn()
        {
            RandomizeSilhouetteTimes();
            RandomizeWindowTimes();
            CheckSilhouetteProbability();
            m_windowState = WindowState.LIGHT_ON;
            if(m_fadeTypeWindow)
            {
                m_windowOnSpriteRenderer.color = Color.white;
            }
            else
            {
                m_windowAnimator.SetTrigger("Turn_On_Instant");
            }

            m_projectedLightAnimator.SetTrigger("Turn_On_Instant");
        }

        /// <summary>
        /// The float roll lies between 0 and 100 inclusive, so a probability of 0 never passes.
        /// With 30, a roll of 12.5 passes and a roll of 30 or more fails.
        /// </summary>
        private void CheckSilhouetteProbability()
        {
            m_silhouetteAppears = Random.Range(0f, 100f) < m_silhouetteProbability;
        }

        private void CheckIfStartOn()
        {
            if (Random.Range(0f, 100f) < m_startOnProbability)
            {
                StartWithLightOn();
            }
        }

        /// <summary>
        /// Hides the projected light by making its sprite transparent rather than disabling the
        /// object. This needs a SpriteRenderer on the same object as the projected light animator.
        /// </summary>
        private void CheckProjectedLight()
        {
            m_projectedLightAnimator.transform.GetComponent<SpriteRenderer>().color = m_hasProjectedLight ? Color.white : Color.clear;
        }

        /// <summary>
        /// The day list is checked first. Then each ink variable's value, converted to a string, is
        /// compared with the value at the same index. The first match swaps in the broken sprite
        /// and returns true.
        /// </summary>
        private bool IsWindowBroken()
        {

            if (m_canWindowBeBroken && !m_isWindowBroken && m_daysWindowsAreBroken.Count > 0 && m_daysWindowsAreBroken.Contains(Singleton<GlobalTime>.Instance.GameDay))
            {
                m_isWindowBroken = true;
                m_windowRenderer.sprite = m_brokenSpriteWindow;
                return true;
            }

            if(m_canWindowBeBroken && !m_isWindowBroken && m_variableToCheck.Count > 0)
            {

                for (int i = 0; i < m_variableToCheck.Count; i++)
                {
                    if(Singleton<InkManager>.Instance.GetVarState(m_variableToCheck[i]).ToString() == m_variableValuesToCheck[i])
                    {
                        m_isWindowBroken = true;
                        m_windowRenderer.sprite = m_brokenSpriteWindow;
                        return true;
                    }
                }

                return false;
            }

            return false;
        }
    }
}
