/*
 * Drives one dialogue speaker: its portrait, an optional closed-eyes overlay, optional fog layers,
 * a name panel and name text, all animated with DOTween fades, tints and scales. Start makes every
 * element transparent. Show then fades the portrait in with the look stored in m_speakerState, and
 * when that fade ends Update starts timing random blinks. SetActive and SetInactive tween between
 * full white at normal size and a darker, slightly smaller look, and they also fade the panel and
 * text. Hide fades the text first, then the panel and portrait. Most of these methods set
 * m_isInAnimation at the start and clear it in a completion callback; subclasses supply Swap.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.UI.Dialogue
{
    public abstract class Speaker : MonoBehaviour
    {
        /// <summary>
        /// Selects the full-colour, full-size look or the darkened, shrunk look; Show, SetActive,
        /// SetInactive and SpeakerR.Swap branch on it.
        /// </summary>
        public enum SpeakerState
        {
            ACTIVE,
            INACTIVE
        }

        /// <summary>
        /// Inactive look values: a mirrored portrait scaled as flipSign * 0.95 becomes (-0.95,
        /// 0.95, 0.95), and its RGB becomes 0.7 of white.
        /// </summary>
        protected float m_inactiveScale = 0.95f;
        protected float m_inactiveDarkTint = 0.7f;

        /// <summary>
        /// Base durations in seconds; most tweens multiply them by speedRegulation, so 0.5 with
        /// speedRegulation 2 gives a 1 s portrait fade.
        /// </summary>
        protected float m_portraitFadeDuration = 0.5f;
        protected float m_panelFadeDuration = 0.2f;
        protected float m_textFadeDuration = 0.15f;
        protected float m_toggleActiveDuration = 0.3f;

        /// <summary>
        /// The eyes-closed and fog images may be left unassigned; Start checks only the front fog
        /// image and then sets the back one too, so the two are treated as a pair.
        /// </summary>
        [SerializeField]
        protected Image m_portraitImg;
        [SerializeField]
        protected Image m_portraitEyesClosedImg;
        [SerializeField]
        protected Image m_backFogAncientImg;
        [SerializeField]
        protected Image m_frontFogAncientImg;
        [SerializeField]
        protected Image m_panelImg;

        [SerializeField]
        protected TextWithShadow m_textWithShadow;

        /// <summary>
        /// Starts as ACTIVE, the first enum value, until SetActive or SetInactive changes it.
        /// </summary>
        protected SpeakerState m_speakerState;

        /// <summary>
        /// Seconds since the last blink, compared against secondsBetweenBlink, which is re-rolled
        /// between 5 and 10 after every blink.
        /// </summary>
        private float m_timer;
        private float secondsBetweenBlink = 6f;
        /// <summary>
        /// Set true only when Show's portrait fade completes and false at the start of Hide; it
        /// gates the blink timer in Update.
        /// </summary>
        private bool m_isDialogueActive;
        private bool m_canCharacterBlink;


        /// <summary>
        /// Each method clears this in a different callback, so it does not always clear at the same
        /// moment the method's own callback runs.
        /// </summary>
        public bool IsInAnimation => m_isInAnimation;
        protected bool m_isInAnimation;



        // -----------
        // METHODS -
        // -----------

        private void Start()
        {
            // The first blink interval is randomised so that separate speakers do not blink in
            // step.
            secondsBetweenBlink = UnityEngine.Random.Range(5f, 10f);
            // Every element starts fully transparent, so the first Show or SetActive fades in from
            // alpha 0.
            m_portraitImg.color = new Color(1f, 1f, 1f, 0f);     
            if (m_portraitEyesClosedImg != null) {
                m_portraitEyesClosedImg.color = new Color(1f, 1f, 1f, 0f);
            }
            if (m_frontFogAncientImg != null) {
                m_frontFogAncientImg.color = new Color(1f, 1f, 1f, 0f);
                m_backFogAncientImg.color = new Color(1f, 1f, 1f, 0f);
            }
            m_panelImg.color = new Color(1f, 1f, 1f, 0f);
            m_textWithShadow.SetTextAlphaTo(0f);
            // The text starts empty and at alpha 0; later FadeTextAlphaTo calls bring it back.
            m_textWithShadow.ChangeTextTo(string.Empty);
            m_textWithShadow.SetShaderParamsToShowText();
        }

        private void Update()
        {
            // The timer only advances while dialogue is active. For example, with an interval of
            // 6.2 s at 60 fps, a blink fires after about 372 frames. BlinkEyes itself checks
            // m_canCharacterBlink, so the timer keeps running for characters without a closed-eyes
            // sprite.
            if (m_isDialogueActive && m_timer > secondsBetweenBlink)
            {
                secondsBetweenBlink = UnityEngine.Random.Range(5f, 10f);
                m_timer = 0f;
                BlinkEyes();
            }
            else if (m_isDialogueActive)
            {
                m_timer += Time.deltaTime;
            }
        }

        /// <summary>
        /// Applies the stored state's scale and tint at once, keeping the current alpha, then fades
        /// only the portrait (and fog) to alpha 1; the panel and text are left for SetActive. A
        /// larger speedRegulation gives a slower fade.
        /// </summary>
        public void Show(SpeakerState state, float speedRegulation, UIExtensions.UIAnimComplete callback = null)
        {
            m_isInAnimation = true;

            // Keeps horizontal mirroring: if the portrait's x scale is negative, every scale set
            // here uses (-1, 1, 1), so a flipped portrait stays flipped.
            var flipSign = m_portraitImg.rectTransform.localScale.x < 0 ? new Vector3(-1, 1, 1) : Vector3.one;

            switch (m_speakerState)
            {
                case SpeakerState.ACTIVE:
                    if (m_portraitEyesClosedImg != null) {
                        m_portraitEyesClosedImg.rectTransform.localScale = flipSign;
                    }
                    m_portraitImg.rectTransform.localScale = flipSign;
                    // The current alpha is kept so that the fade below starts from the portrait's
                    // present transparency.
                    m_portraitImg.color = new Color(1f, 1f, 1f, m_portraitImg.color.a);
                    // The fog layers are handled only when the portrait sprite is named
                    // "antiguo02"; they copy the portrait's scale, tint and alpha.
                    if (m_portraitImg.sprite.name == "antiguo02") {
                        m_backFogAncientImg.rectTransform.localScale = flipSign;
                        m_backFogAncientImg.color = new Color(1f, 1f, 1f, m_portraitImg.color.a);
                        m_frontFogAncientImg.rectTransform.localScale = flipSign;
                        m_frontFogAncientImg.color = new Color(1f, 1f, 1f, m_portraitImg.color.a);                            
                    }
                    break;

                case SpeakerState.INACTIVE:
                    if (m_portraitEyesClosedImg != null) {
                        m_portraitEyesClosedImg.rectTransform.localScale = flipSign * m_inactiveScale;
                        m_portraitImg.color = new Color(m_inactiveDarkTint, m_inactiveDarkTint, m_inactiveDarkTint, 0f);
                    }
                    m_portraitImg.rectTransform.localScale = flipSign * m_inactiveScale;
                    m_portraitImg.color = new Color(m_inactiveDarkTint, m_inactiveDarkTint, m_inactiveDarkTint, m_portraitImg.color.a);
                    if (m_portraitImg.sprite.name == "antiguo02") {
                        m_backFogAncientImg.rectTransform.localScale = flipSign * m_inactiveScale;
                        m_backFogAncientImg.color = new Color(m_inactiveDarkTint, m_inactiveDarkTint, m_inactiveDarkTint, m_portraitImg.color.a);
                        m_frontFogAncientImg.rectTransform.localScale = flipSign * m_inactiveScale;
                        m_frontFogAncientImg.color = new Color(m_inactiveDarkTint, m_inactiveDarkTint, m_inactiveDarkTint, m_portraitImg.color.a);
                    }
                    break;
            }

            // The completion callback marks the dialogue active, which starts blink timing in
            // Update, and then runs the caller's callback.
            m_portraitImg
                .DOFade(1f, m_portraitFadeDuration * speedRegulation)
                .SetEase(Ease.InOutSine)
                .OnComplete(() =>
                {
                    m_isInAnimation = false;
                    m_isDialogueActive = true;
                    if (callback != null)
                    {
                        callback();
                    }
                });

            if (m_portraitImg.sprite.name == "antiguo02") {
                m_backFogAncientImg
                .DOFade(1f, m_portraitFadeDuration * speedRegulation)
                .SetEase(Ease.InOutSine);
                m_frontFogAncientImg
                .DOFade(1f, m_portraitFadeDuration * speedRegulation)
                .SetEase(Ease.InOutSine);        
            }
        }

        /// <summary>
        /// Blinking stops at once. The text fades over 0.15 s, and only after that do the panel
        /// (0.2 s), the overlay (0.07 s) and the portrait (0.5 s) fade together. None of these are
        /// scaled by speedRegulation, and the callback runs before m_isInAnimation is cleared.
        /// </summary>
        public void Hide(UIExtensions.UIAnimComplete callback = null)
        {
            m_isInAnimation = true;
            m_isDialogueActive = false;
            m_textWithShadow.FadeTextAlphaTo(0f, m_textFadeDuration, () =>
            {
                m_panelImg
                    .DOFade(0f, m_panelFadeDuration)
                    .SetEase(Ease.InOutSine);
                if (m_portraitEyesClosedImg != null) {
                    m_portraitEyesClosedImg.DOFade(0f, 0.07f);
                }
                m_portraitImg
                    .DOFade(0f, m_portraitFadeDuration)
                    .SetEase(Ease.InOutSine)
                    .OnComplete(() =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                        m_isInAnimation = false;
                    });

                if (m_portraitImg.sprite.name == "antiguo02") {
                    m_backFogAncientImg
                        .DOFade(0f, m_portraitFadeDuration)
                        .SetEase(Ease.InOutSine);
                    m_frontFogAncientImg
                        .DOFade(0f, m_portraitFadeDuration)
                        .SetEase(Ease.InOutSine);        
                }
            });
        }

        /// <summary>
        /// Runs when the speaker is not ACTIVE, or when the portrait or panel is still fully
        /// transparent. For example, right after Start the state is ACTIVE but the panel alpha is
        /// 0, so the panel still fades in. Tweening to Color.white also brings the portrait alpha
        /// to 1.
        /// </summary>
        public void SetActive(float speedRegulation, UIExtensions.UIAnimComplete callback = null)
        {
            if (m_speakerState != SpeakerState.ACTIVE || (Mathf.Approximately(m_portraitImg.color.a, 0f) || Mathf.Approximately(m_panelImg.color.a, 0f)))
            {
                m_speakerState = SpeakerState.ACTIVE;
                m_isInAnimation = true;

                m_portraitImg
                    .DOColor(Color.white, m_toggleActiveDuration * speedRegulation)
                    .SetEase(Ease.InOutSine);

                m_panelImg
                    .DOFade(1f, m_panelFadeDuration * speedRegulation)
                    .SetEase(Ease.InOutSine)
                    .OnComplete(() =>
                    {
                        // The text fades in only after the panel is fully shown, and this text
                        // fade is not scaled by speedRegulation.
                        m_textWithShadow.FadeTextAlphaTo(1f, m_textFadeDuration, null);
                    });

                var flipSign = m_portraitImg.rectTransform.localScale.x < 0 ? new Vector3(-1, 1, 1) : Vector3.one;

                if (m_portraitEyesClosedImg != null) {
                    // The overlay goes to alpha 0 so that the closed eyes stay hidden until the
                    // next blink.
                    m_portraitEyesClosedImg.DOColor(new Color(1f, 1f, 1f, 0f), m_toggleActiveDuration * speedRegulation).SetEase(Ease.InOutSine);
                    m_portraitEyesClosedImg.rectTransform.DOScale(flipSign, m_toggleActiveDuration * speedRegulation).SetEase(Ease.InOutSine);
                }

                m_portraitImg.rectTransform
                    .DOScale(flipSign, m_toggleActiveDuration * speedRegulation)
                    .SetEase(Ease.InOutSine)
                    .OnComplete(() =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                        m_isInAnimation = false;
                    });

                // Only the front fog layer is rescaled here.
                if (m_portraitImg.sprite.name == "antiguo02") {
                    m_frontFogAncientImg.rectTransform.DOScale(flipSign, m_toggleActiveDuration * speedRegulation)
                    .SetEase(Ease.InOutSine);
                }
            }
            else
            {
                // When nothing changes, the flag is cleared and the callback runs immediately, so
                // a chain of calls waiting on it still goes on.
                Debug.LogWarning(gameObject.name + " was already in an ACTIVE state when 'SetActive' was called.");
                m_isInAnimation = false;
                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Mirrors SetActive: it runs when the speaker is not INACTIVE or the portrait or panel is
        /// fully opaque. The portrait tints to 0.7 grey with alpha 1, and the text fades out before
        /// the panel does. m_isInAnimation clears when the panel fade ends, but the callback fires
        /// when the portrait scale ends. Those scale tweens use the unscaled 0.3 s.
        /// </summary>
        public void SetInactive(float speedRegulation, UIExtensions.UIAnimComplete callback = null)
        {
            if (m_speakerState != SpeakerState.INACTIVE || (Mathf.Approximately(m_portraitImg.color.a, 1f) || Mathf.Approximately(m_panelImg.color.a, 1f)))
            {
                m_speakerState = SpeakerState.INACTIVE;
                m_isInAnimation = true;

                m_portraitImg
                .DOColor(new Color(m_inactiveDarkTint, m_inactiveDarkTint, m_inactiveDarkTint, 1f), m_toggleActiveDuration * speedRegulation)
                .SetEase(Ease.InOutSine);

                m_textWithShadow.FadeTextAlphaTo(0f, m_textFadeDuration * speedRegulation, () =>
                {
                    m_panelImg
                        .DOFade(0f, m_panelFadeDuration * speedRegulation)
                        .SetEase(Ease.InOutSine)
                        .OnComplete(() =>
                        {
                            m_isInAnimation = false;
                        });
                });

                var flipSign = m_portraitImg.rectTransform.localScale.x < 0 ? new Vector3(-1, 1, 1) : Vector3.one;

                if (m_portraitEyesClosedImg != null) {
                    m_portraitEyesClosedImg.DOColor(new Color(m_inactiveDarkTint, m_inactiveDarkTint, m_inactiveDarkTint, 0f), m_toggleActiveDuration * speedRegulation).SetEase(Ease.InOutSine);
                    m_portraitEyesClosedImg.rectTransform.DOScale(flipSign * m_inactiveScale, m_toggleActiveDuration).SetEase(Ease.InOutSine);
                }

                m_portraitImg.rectTransform
                    .DOScale(flipSign * m_inactiveScale, m_toggleActiveDuration)
                    .SetEase(Ease.InOutSine)
                    .OnComplete(() =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    });

                if (m_portraitImg.sprite.name == "antiguo02") {
                    m_frontFogAncientImg.rectTransform
                        .DOScale(flipSign * m_inactiveScale, m_toggleActiveDuration * speedRegulation)
                        .SetEase(Ease.InOutSine);
                }
            }
            else
            {
                // This path leaves m_isInAnimation untouched and runs the callback at once.
                Debug.LogWarning(gameObject.name + " was already in an INACTIVE state when 'SetInactive' was called.");
                if (callback != null)
                {
                    callback();
                }
            }
        }

        public void SetImgPortrait(Sprite img)
        {
            m_portraitImg.sprite = img;
        }

        /// <summary>
        /// A non-null sprite enables blinking. A null one disables blinking and hides the overlay
        /// by zeroing only its alpha, keeping the RGB.
        /// </summary>
        public void SetImgClosedEyesPortrait(Sprite img)
        {
            if (img != null) {
                m_portraitEyesClosedImg.sprite = img;
                m_canCharacterBlink = true;
            } else {
                m_canCharacterBlink = false;
                m_portraitEyesClosedImg.color = new Color(m_portraitEyesClosedImg.color.r, m_portraitEyesClosedImg.color.g, m_portraitEyesClosedImg.color.b, 0f);
            }
        }

        public void SetText(string speakerName)
        {
            m_textWithShadow.ChangeTextTo(speakerName);
        }

        /// <summary>
        /// Replaces the shown character; SpeakerR animates the change and SpeakerL refuses it.
        /// </summary>
        public abstract void Swap(string characterName, float speedRegulation, Sprite characterSprite, Sprite characterClosedEyes, UIExtensions.UIAnimComplete callback = null);

        /// <summary>
        /// One blink: the overlay fades in over 0.07 s, holds for 0.03 s through a sequence
        /// interval, and fades out over 0.18 s, about 0.28 s in all.
        /// </summary>
        private void BlinkEyes() {
            if (m_canCharacterBlink) {
                m_portraitEyesClosedImg.DOFade(1f, 0.07f).OnComplete(() => {
                    DOTween.Sequence().AppendInterval(0.03f).AppendCallback(()=> {
                    m_portraitEyesClosedImg.DOFade(0f, 0.18f);
                    });
                    }
                );
            }
        }

    }
}
