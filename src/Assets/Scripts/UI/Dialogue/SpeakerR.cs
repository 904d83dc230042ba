/*
 * Right-hand speaker that can change character in place. Awake records the resting x positions of
 * the portrait and panel. Swap slides the portrait right while fading it out, and does the same to
 * the panel and text when ACTIVE. When the portrait slide ends, it switches the name, sprite and
 * closed-eyes sprite, then slides and fades everything back to the recorded positions.
 */
using DG.Tweening;
using UnityEngine;

namespace Unwilling.UI.Dialogue {
    public class SpeakerR : Speaker
    {
        // -------------
        // VARIABLES -
        // -------------

        private float m_swapAnimPortraitDefaultXPos;
        /// <summary>
        /// Offsets are added to the resting x: a portrait resting at x = -200 slides out to -150,
        /// and the panel moves 30 units right.
        /// </summary>
        private float m_swapAnimPanelAndTextDefaultXPos;
        private float m_swapAnimPortraitXOffset = 50f;
        private float m_swapAnimPanelAndTextXOffset = 30f;
        /// <summary>
        /// Slide and fade times in seconds, multiplied by speedRegulation except where noted.
        /// </summary>
        private float m_swapAnimPortraitDuration = 0.6f;
        private float m_swapAnimPanelAndTextDuration = 0.4f;

        // ---------
        // UNITY -
        // ---------

        private void Awake()
        {
            // These are read before any Swap has moved the elements; every Swap returns to these
            // values.
            m_swapAnimPortraitDefaultXPos = m_portraitImg.rectTransform.localPosition.x;
            m_swapAnimPanelAndTextDefaultXPos = m_panelImg.rectTransform.localPosition.x;
        }

        // -----------
        // METHODS -
        // -----------

        public override void Swap(string characterName, float speedRegulation, Sprite characterSprite, Sprite characterClosedEyes, UIExtensions.UIAnimComplete callback = null)
        {
            // The panel and text only slide out when ACTIVE, because SetInactive has already faded
            // an inactive speaker's panel.
            if (m_speakerState == SpeakerState.ACTIVE)
            {
                m_textWithShadow.FadeTextAlphaTo(0f, m_swapAnimPanelAndTextDuration * speedRegulation, null);
                m_panelImg.DOFade(0f, m_swapAnimPanelAndTextDuration * speedRegulation).SetEase(Ease.InOutSine);
                    m_panelImg.rectTransform
                    .DOLocalMoveX(m_swapAnimPanelAndTextDefaultXPos + m_swapAnimPanelAndTextXOffset
                       , m_swapAnimPanelAndTextDuration * speedRegulation)
                    .SetEase(Ease.InOutSine);
            }
            
            // Whether the overlay slides depends on the incoming character having a closed-eyes
            // sprite, not on the current one.
            if (characterClosedEyes != null) {
                m_portraitEyesClosedImg.DOFade(0f, m_swapAnimPortraitDuration * speedRegulation).SetEase(Ease.InOutSine);
                m_portraitEyesClosedImg.rectTransform
                .DOLocalMoveX(m_swapAnimPortraitDefaultXPos + m_swapAnimPortraitXOffset
                       , m_swapAnimPortraitDuration * speedRegulation)
                .SetEase(Ease.InOutSine);
            }
            // The completion of this portrait slide is where the character's content is exchanged.
            m_portraitImg.DOFade(0f, m_swapAnimPortraitDuration * speedRegulation).SetEase(Ease.InOutSine);
            m_portraitImg.rectTransform
                .DOLocalMoveX(m_swapAnimPortraitDefaultXPos + m_swapAnimPortraitXOffset
                    , m_swapAnimPortraitDuration * speedRegulation)
                .SetEase(Ease.InOutSine)
                .OnComplete(() =>
                {
                    // Needed for when a character is moving in, but the other was already out
                    if (m_speakerState == SpeakerState.INACTIVE)
                    {
                        // Restore transparency
                        m_portraitImg.color = Color.white;

                        // Restore x scale
                        var newLocalScale = m_portraitImg.rectTransform.localScale.x < 0 ? new Vector3(-1, 1, 1) : Vector3.one;
                        // This gives the incoming portrait the ACTIVE scale (±1) and colour, while
                        // m_speakerState stays INACTIVE.
                        m_portraitImg.rectTransform.localScale = newLocalScale;
                        if (characterClosedEyes != null) {
                            m_portraitEyesClosedImg.color = Color.white;
                            m_portraitEyesClosedImg.rectTransform.localScale = newLocalScale;
                        }
                    }
                    // Change elements while the speaker is out
                    m_textWithShadow.ChangeTextTo(characterName);
                    m_portraitImg.sprite = characterSprite;
                    // This updates m_canCharacterBlink; with a null sprite it also hides the
                    // overlay.
                    SetImgClosedEyesPortrait(characterClosedEyes);
                    if (characterClosedEyes != null) {
                        m_portraitEyesClosedImg.sprite = characterClosedEyes;
                    }
                    // The panel and text come back even if the speaker was INACTIVE before the
                    // swap.
                    m_textWithShadow.FadeTextAlphaTo(1f, m_swapAnimPanelAndTextDuration * speedRegulation, null);
                    m_panelImg.DOFade(1f, m_swapAnimPanelAndTextDuration * speedRegulation);
                    m_panelImg.rectTransform
                        .DOLocalMoveX(m_swapAnimPanelAndTextDefaultXPos, m_swapAnimPanelAndTextDuration * speedRegulation)
                        .SetEase(Ease.InOutSine);
                    // Fake fade-in for portrait
                    m_portraitImg.DOFade(1f, m_swapAnimPortraitDuration);
                    // Restore original x pos for portrait, triggering the 'callback' on complete
                    if (callback != null)
                    {
                        if (m_portraitEyesClosedImg != null) {
                            m_portraitEyesClosedImg.rectTransform
                                .DOLocalMoveX(m_swapAnimPortraitDefaultXPos, m_swapAnimPortraitDuration * speedRegulation)
                                .SetEase(Ease.InOutSine);
                        }
                        // The callback waits only on this return slide. The portrait fade-in uses
                        // the unscaled 0.6 s, so with speedRegulation 0.5 the slide ends at 0.3 s
                        // while the fade is still running.
                        m_portraitImg.rectTransform
                            .DOLocalMoveX(m_swapAnimPortraitDefaultXPos, m_swapAnimPortraitDuration * speedRegulation)
                            .SetEase(Ease.InOutSine)
                            .OnComplete(()  =>
                            {
                                callback();
                            });
                    }
                    else
                    {
                        if (m_portraitEyesClosedImg != null) {
                            m_portraitEyesClosedImg.rectTransform
                                .DOLocalMoveX(m_swapAnimPortraitDefaultXPos, m_swapAnimPortraitDuration * speedRegulation)
                                .SetEase(Ease.InOutSine);
                        }
                        // Same return slides as above, with no completion hook.
                        m_portraitImg.rectTransform
                            .DOLocalMoveX(m_swapAnimPortraitDefaultXPos, m_swapAnimPortraitDuration * speedRegulation)
                            .SetEase(Ease.InOutSine);
                    }
                });
        }
    }
}
