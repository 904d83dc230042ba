/*
 * Plays one of two fixed FMOD sound events as a fire-and-forget one-shot whenever
 * PlayStatic01Sound or PlayStatic02Sound is called, and holds no other state.
 */
using UnityEngine;
using FMODUnity;

namespace Unwilling.Environment
{
    public class AnimatedNewspaper : MonoBehaviour
    {
        string m_static01Sound = "event:/SFX/Animations/Newspaper/Newspaper Static01";
        string m_static02Sound = "event:/SFX/Animations/Newspaper/Newspaper Static02";

        public void PlayStatic01Sound() {
            RuntimeManager.PlayOneShot(m_static01Sound);
        }

        public void PlayStatic02Sound() {
            RuntimeManager.PlayOneShot(m_static02Sound);
        }
    }
}
