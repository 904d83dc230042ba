/*
 * Plays a one-shot FMOD event at the object's position when it starts and relays two callbacks
 * that a caller stores through the setters. Each relay method skips a callback that is unset, and
 * AnimEnded destroys this object after its callback.
 */
namespace Unwilling.Character {
    using UnityEngine;
    using FMODUnity;
    using static Unwilling.Character.NpcController;

    public class ShadowTransformation : MonoBehaviour {
        [EventRef]
        [SerializeField]
        private string m_transformationSound;

        private VoidCallback callbackAnim;
        private VoidCallback callbackFade;

        private void Start() {
            RuntimeManager.PlayOneShot(m_transformationSound, transform.position);
        }

        public void SetEndAnimCallback(VoidCallback _callbackAnim) {
            callbackAnim = _callbackAnim;
        }

        public void SetCharacterFadeCallback(VoidCallback _callbackFade) {
            callbackFade = _callbackFade;
        }

        public void FadeCharacterFromAlpha() {
            if (callbackFade != null) {
                callbackFade();
            }
        }

        /// <summary>
        /// Destroy runs whether or not a callback was set.
        /// </summary>
        public void AnimEnded() {
            if (callbackAnim != null) {
                callbackAnim();
            }

            Destroy(gameObject);
        }
    }
}
