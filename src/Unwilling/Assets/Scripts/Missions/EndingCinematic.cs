/*
 * Plays the ending timeline. On Start it stops the intro music event, starts the PlayableDirector
 * on this object and fires the ending music once. Each frame it checks whether the director has
 * reached the end of its asset and then invokes the ending event a single time.
 */
using FMODUnity;
using UnityEngine.Playables;
using Unwilling.Audio;
using Unwilling.UI.Ending;
using Unwilling.Utils;
using UnityEngine;

namespace Unwilling.Missions
{

    public class EndingCinematic : MonoBehaviour
    {

        private PlayableDirector m_endingDirector;

        /// <summary>
        /// Latches after the first invoke, so the ending event fires once even while the timeline
        /// time stays at its end.
        /// </summary>
        private bool m_endingTriggered;

        [EventRef, SerializeField]
        private string m_endingMusic;


        private void Start()
        {
            AudioController.Instance.StopEventWithName("event:/Music/IntroMusic");
            m_endingDirector = GetComponent<PlayableDirector>();
            m_endingDirector.Play();
            RuntimeManager.PlayOneShot(m_endingMusic);
        }

        private void Update()
        {
            if (CheckTimelineHasFinished() && !m_endingTriggered)
            {
                m_endingTriggered = true;

                EndingManager.EvLaunchEnding.Invoke();

            }

        }


        private bool CheckTimelineHasFinished()
        {
            // Finished means the current time is at or past the asset's duration, both in seconds.
            if (m_endingDirector.playableAsset.duration <= m_endingDirector.time)
                return true;

            return false;
        }
    }
}
