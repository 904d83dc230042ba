/*
 * Drives a sprite material's "_Threshold" float and a particle system through three effect states.
 * SetEffectActive plays or stops the particles and starts DOTween tweens that animate a private
 * threshold field, and Update copies that field into the material every frame. Each transition
 * first kills the tweens tagged with this component, so an earlier rush or loop stops before the
 * new one begins. Entering an active state tweens the threshold to an upper value, then yoyos it
 * forever against a nearby lower value; going inactive tweens it back to 1.
 */
namespace Unwilling.Character {
    using UnityEngine;
    using DG.Tweening;

    public class ContemplateEffect : MonoBehaviour {
        [SerializeField]
        private SpriteRenderer m_effectRenderer;
        [SerializeField]
        private ParticleSystem m_effectParticleSystem;

        public enum EffectState {
            INACTIVE = 0,
            ACTIVE_HALF = 1,
            ACTIVE_FULL = 2
        }

        public EffectState State {
            get {
                return m_effectState;
            }
        }

        private EffectState m_effectState;

        /// <summary>
        /// Starts at 1, the same value the inactive transition returns to; Start writes it to the
        /// material so the first frame matches.
        /// </summary>
        private float m_shaderThresholdValue = 1f;
        private float m_shaderUpperValue = 0.38f;
        private float m_shaderLowerValue = 0.42f;

        /// <summary>
        /// Half-strength pair, closer to 1 than the full pair (0.38/0.42).
        /// </summary>
        private float m_shaderUpperHalfValue = 0.69f;
        private float m_shaderLowerHalfValue = 0.73f;

        private float m_shaderEffectDuration = 1.2f;
        private float m_shaderLoopEffectDuration = 0.75f;

        private void Start() {
            m_effectRenderer.material.SetFloat("_Threshold", m_shaderThresholdValue);
        }

        private void Update() {
            UpdateEffects();
        }

        /// <summary>
        /// Each branch needs the requested state to differ from the current one, so asking for the
        /// current state does nothing.
        /// </summary>
        public void SetEffectActive(EffectState effectState) {
            if (effectState == EffectState.ACTIVE_FULL && (m_effectState == EffectState.INACTIVE || m_effectState == EffectState.ACTIVE_HALF)) {
                // The rush below reads the previous state for its length: 1.2 * 0.65 = 0.78 s
                // coming from ACTIVE_HALF, 1.2 s coming from INACTIVE.
                m_effectParticleSystem.Play();

                // Kill a tween on this if there's any running
                DOTween.Kill(this);

                // Rush/Iddle
                DOTween.To(() => m_shaderThresholdValue, (float value) => m_shaderThresholdValue = value, m_shaderUpperValue, m_effectState == EffectState.ACTIVE_HALF ? m_shaderEffectDuration * 0.65f : m_shaderEffectDuration)
                    .SetEase(Ease.InOutSine)
                    .SetId(this)
                    .OnComplete(() => {
                        // Once the rush reaches 0.38, loop 0.38 to 0.42 and back, 0.75 s each way,
                        // without end (-1); tagged with this so the next Kill stops it.
                        DOTween.To(() => m_shaderThresholdValue, (float value) => m_shaderThresholdValue = value, m_shaderLowerValue, m_shaderLoopEffectDuration)
                            .SetEase(Ease.InOutSine)
                            .SetLoops(-1, LoopType.Yoyo)
                            .SetId(this);
                    });

                // Assigned only after the tween is built, because the rush duration above reads
                // the old state.
                m_effectState = EffectState.ACTIVE_FULL;
            }

            if (effectState == EffectState.ACTIVE_HALF && (m_effectState == EffectState.INACTIVE || m_effectState == EffectState.ACTIVE_FULL)) {
                // Set first here, since no duration in this branch depends on the previous state.
                m_effectState = EffectState.ACTIVE_HALF;

                m_effectParticleSystem.Play();

                // Kill a tween on this if there's any running
                DOTween.Kill(this);

                // Rush/Iddle
                DOTween.To(() => m_shaderThresholdValue, (float value) => m_shaderThresholdValue = value, m_shaderUpperHalfValue, m_shaderEffectDuration * 0.65f)
                    .SetEase(Ease.InOutSine)
                    .SetId(this)
                    .OnComplete(() => {
                        // Endless yoyo between 0.69 and 0.73, 0.75 s each way.
                        DOTween.To(() => m_shaderThresholdValue, (float value) => m_shaderThresholdValue = value, m_shaderLowerHalfValue, m_shaderLoopEffectDuration)
                            .SetEase(Ease.InOutSine)
                            .SetLoops(-1, LoopType.Yoyo)
                            .SetId(this);
                    });
            }

            if (effectState == EffectState.INACTIVE && (m_effectState == EffectState.ACTIVE_FULL || m_effectState == EffectState.ACTIVE_HALF)) {
                m_effectParticleSystem.Stop();

                // Kill tween and revert to 1.
                DOTween.Kill(this);
                // Length again uses the old state: 0.78 s leaving ACTIVE_HALF, 1.2 s leaving
                // ACTIVE_FULL; the state changes only after this line.
                DOTween.To(() => m_shaderThresholdValue, (float value) => m_shaderThresholdValue = value, 1f, m_effectState == EffectState.ACTIVE_HALF ? m_shaderEffectDuration * 0.65f : m_shaderEffectDuration)
                    .SetEase(Ease.InOutSine)
                    .SetId(this);

                m_effectState = EffectState.INACTIVE;
            }
        }

        /// <summary>
        /// The tweens change only the field, so the material shows them only through this per-frame
        /// copy.
        /// </summary>
        private void UpdateEffects() {
            m_effectRenderer.material.SetFloat("_Threshold", m_shaderThresholdValue);
        }
    }
}
