/*
 * Shows one string as two stacked Text components, an over layer and a shadow layer, and mirrors
 * every text, alpha, shader and animation change onto both through their TextMask components.
 * ChangeTextTo turns speaker identifiers into localization keys or the player's name.
 * StartTextAnimation is deferred: a call made outside the WAITED state hides the text, stores the
 * callback and sound, and Update re-invokes it two frames later. HighlightText swaps the two
 * layers' colors, which Awake captures once.
 */
using UnityEngine;
using UnityEngine.UI;
using Unwilling.UI.TextEffects;
using Unwilling.Character;
using Unwilling.Utils;
using Polyglot;

namespace Unwilling.UI.Dialogue
{
    public class TextWithShadow : MonoBehaviour
    {
        [SerializeField] private Text m_overText;
        [SerializeField] private Text m_shadowText;
        [SerializeField] private LocalizedText m_localizedOverText;
        [SerializeField] private LocalizedText m_localizedShadowText;

        /// <summary>
        /// Fetched in Awake from the two Text objects, so every method here expects those objects
        /// to carry a TextMask.
        /// </summary>
        private TextMask m_overTextMask;
        private TextMask m_shadowTextMask;
        /// <summary>
        /// Original colors read in Awake, kept so HighlightText can swap the layers' colors and
        /// later restore them.
        /// </summary>
        private Color m_overTextColor;
        private Color m_shadowTextColor;
        /// <summary>
        /// Kept so the deferred StartTextAnimation call from Update plays the same sound as the
        /// original request.
        /// </summary>
        private string m_speakerSound;
        private string m_textCurrValue = string.Empty;
        private string m_textNextValue = string.Empty;
        /// <summary>
        /// Countdown state. CHANGE_TO_WAIT_FOR_2_FRAMES moves to CHANGE_TO_WAIT_FOR_1_FRAME on one
        /// Update, then to WAITED on the next, which triggers the real start.
        /// </summary>
        private UIExtensions.WaitForOneFrame m_waitBeforeStartingAnimation;
        private UIExtensions.UIAnimComplete StartTextAnimCallback;
        private UIExtensions.UIAnimComplete OnCompleteAnim;

        public RectTransform TextRectTransform
        {
            // Layout and positioning code gets the shadow layer's rect.
            get { return m_shadowText.rectTransform; }
        }

        void Awake()
        {
            m_overTextMask = m_overText.GetComponent<TextMask>();
            m_shadowTextMask = m_shadowText.GetComponent<TextMask>();
            m_overTextColor = m_overTextMask.TextColor;
            m_shadowTextColor = m_shadowTextMask.TextColor;
        }

        void Update()
        {
            // Advances the deferral one step per frame. The transition to WAITED happens before
            // the call, so StartTextAnimation takes its immediate branch instead of deferring
            // again.
            if (m_waitBeforeStartingAnimation == UIExtensions.WaitForOneFrame.CHANGE_TO_WAIT_FOR_2_FRAMES)
            {
                m_waitBeforeStartingAnimation = UIExtensions.WaitForOneFrame.CHANGE_TO_WAIT_FOR_1_FRAME;
            }
            else if (m_waitBeforeStartingAnimation == UIExtensions.WaitForOneFrame.CHANGE_TO_WAIT_FOR_1_FRAME)
            {
                m_waitBeforeStartingAnimation = UIExtensions.WaitForOneFrame.WAITED;
                StartTextAnimation(StartTextAnimCallback, m_speakerSound);
            }
        }

        public void ChangeTextTo(string newText)
        {
            // Only one trailing newline is removed, so that "HENRY\n" still matches its case
            // below.
            if (newText.EndsWith("\n"))
            {
                newText = newText.Remove (newText.Length - 1);
            }

            string localizedText = string.Empty;

            switch (newText)
            {
                case "PLAYER":
                    // The player's name is already display text, not a key, which is why the
                    // branch below excludes "PLAYER".
                    localizedText = Singleton<PlayerController>.Instance.GetPlayerName ();
                    break;

                case "HENRY":
                case "AUGUST":
                case "GILES":
                case "LUCAS":
                case "MYLES":
                case "HARRIET":
                case "GAIL":
                case "FLORENCE":
                case "SERVANT":
                case "MASTER":
                case "CHILDREN1":
                case "CHILDREN2":
                case "CHILD":
                case "WALLACE":
                case "DANA":
                case "DORIS":
                case "EMILY":
                case "JULIET":
                case "LLOYD":
                case "SAUL":
                case "THOMAS":
                case "STRANGER":
                case "CASSILDA":
                case "CAMILLA":
                case "CAMILLADEAD":
                case "CORPORAL":
                case "SOLDIER":
                case "JESTER":
                case "MAID":
                case "THALE":
                case "FOREIGNER":
                case "NAOTALBA":
                case "NAOTALBADEAD":
                case "ALDONES":
                case "ATTENDANT":
                case "BISHOP":
                case "SAILOR":
                case "POLICEMAN":
                case "GUEST":
                case "GRAVEKEEPER":
                case "CLERK":
                case "UNIONIST":

                    // For example "HENRY" becomes the key "GAME_CHARACTER_NAME_HENRY". Strings not
                    // listed are used unchanged, as keys or as literal text.
                    localizedText = "GAME_CHARACTER_NAME_" + newText;
                    break;

                default:
                    localizedText = newText;
                    break;
            }

            // Without localized components the key itself is written as text, so a listed speaker
            // would show its raw key string.
            if (m_localizedOverText != null && newText != "PLAYER")
            {
                m_localizedOverText.Key = localizedText;
                m_localizedShadowText.Key = localizedText;
            }
            else
            {
                m_overText.text = localizedText;
                m_shadowText.text = localizedText;
            }
        }

        public void SetTextAlphaTo(float alphaValue)
        {
            m_overTextMask.SetTextAlphaTo(alphaValue);
            m_shadowTextMask.SetTextAlphaTo(alphaValue);
        }

        public void FadeTextAlphaTo(float alphaValue, float duration, UIExtensions.UIAnimComplete callback = null)
        {
            m_overTextMask.FadeTextAlphaTo(alphaValue, duration);
            // The callback goes only to the shadow fade, so it runs once, not once per layer.
            m_shadowTextMask.FadeTextAlphaTo(alphaValue, duration, callback);
        }

        public void StartTextAnimation(UIExtensions.UIAnimComplete callback, string speakerSound = null)
        {
            m_speakerSound = speakerSound;
            // Hides both layers right away, so during the two-frame wait the new text is not shown
            // unanimated.
            SetTextAlphaTo(0f);
            if (m_waitBeforeStartingAnimation == UIExtensions.WaitForOneFrame.WAITED)
            {
                m_waitBeforeStartingAnimation = UIExtensions.WaitForOneFrame.IDLE;
                m_overTextMask.StartTextAnimation(callback, speakerSound);
                // Only the over layer gets the callback and sound, so a completed animation is
                // reported, and the sound played, once.
                m_shadowTextMask.StartTextAnimation(null);
            }
            else
            {
                // Replaces any callback already stored, so of overlapping deferred requests only
                // the latest callback is used.
                StartTextAnimCallback = callback;
                m_waitBeforeStartingAnimation = UIExtensions.WaitForOneFrame.CHANGE_TO_WAIT_FOR_2_FRAMES;
            }
        }

        public void SetShaderParamsToHideText()
        {
            m_overTextMask.SetShaderParamsToHideText();
            m_shadowTextMask.SetShaderParamsToHideText();
        }

        public void SetShaderParamsToShowText()
        {
            m_overTextMask.SetShaderParamsToShowText();
            m_shadowTextMask.SetShaderParamsToShowText();
        }

        public void HighlightText(bool on)
        {
            if (on)
            {
                // Highlighting swaps the two captured colors between the layers, and passing false
                // puts each layer's own color back.
                m_overTextMask.TextColor = m_shadowTextColor;
                m_shadowTextMask.TextColor = m_overTextColor;
            }
            else
            {
                m_overTextMask.TextColor = m_overTextColor;
                m_shadowTextMask.TextColor = m_shadowTextColor;
            }
        }
    }
}
