/*
 * Animates one menu option made of two stacked Text components, an over text and a shadow text,
 * and keeps their content and fades in step. Fades, scaling and shaking are DOTween tweens updated
 * independently of Time.timeScale, so they still play while the game is paused. Scaling and
 * shaking act on the shadow text's RectTransform, which is cached in Start.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Polyglot;
using Unwilling.UI;
using Unwilling.Utils;
using Unwilling.Input;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.Menu
{
    public class MenuText : MonoBehaviour
    {
        [SerializeField] private Text m_overText;
        [SerializeField] private Text m_shadowText;
        [SerializeField] private LocalizedText m_overLocalizedText;
        [SerializeField] private LocalizedText m_shadowLocalizedText;
        
        /// <summary>
        /// Null until Start runs, so TweenSize, TweenSizeLoop and ShakeText need Start to have
        /// happened first.
        /// </summary>
        private RectTransform m_shadowTrans;

        private UIAnimComplete StartTextAnimCallback;
        private UIAnimComplete OnCompleteAnim;
        
        public RectTransform TextRectTransform { get { return m_shadowText.rectTransform; } }
        
        private void Start()
        {
            m_shadowTrans = m_shadowText.GetComponent<RectTransform>();
        }

        /// <summary>
        /// A 0.1-second fade with no ease, used to reset alpha, for example to 0 when the main menu
        /// view initializes.
        /// </summary>
        public void SetTextAlphaTo(float alphaValue)
        {
            m_overText.DOFade(alphaValue, 0.1f).SetUpdate(UpdateType.Normal, true);
            m_shadowText.DOFade(alphaValue, 0.1f).SetUpdate(UpdateType.Normal, true);
        }

        /// <summary>
        /// Both texts fade together. The callback is attached to the shadow tween's completion, so
        /// it fires only after the full duration.
        /// </summary>
        public void FadeTextAlphaTo(float alphaValue, float duration, UIAnimComplete callback = null)
        {
            m_overText.DOFade(alphaValue, duration).SetEase(Ease.InOutSine).SetUpdate(UpdateType.Normal, true);
            m_shadowText.DOFade(alphaValue, duration).SetEase(Ease.InOutSine).SetUpdate(UpdateType.Normal, true).OnComplete(delegate {
                    if (callback != null)
                        callback.Invoke();
            });
        }

        /// <summary>
        /// Only the over text is recolored, so the shadow keeps its color. The target color's alpha
        /// is tweened as well.
        /// </summary>
        public void SetTextColor(Color colorValue, float duration)
        {
            m_overText.DOColor(colorValue, duration).SetEase(Ease.InOutSine).SetUpdate(UpdateType.Normal, true);
        }

        // Used for NORMAL - ENLARGE the text
        public void TweenSize(float sizeValue, float duration)
        {
            m_shadowTrans.DOScale(sizeValue,duration).SetEase(Ease.InOutSine).SetUpdate(UpdateType.Normal, true);
        }

        // Shakes the text
        public void ShakeText(float shakeLengthX, float shakeLengthY, float duration, UIAnimComplete callback = null)
        {
            // Punches the shadow's anchored position by the given offset with 10 vibrations and
            // elasticity 1, then returns it to where it started.
            m_shadowTrans.DOPunchAnchorPos(new Vector2(shakeLengthX, shakeLengthY), duration, 10, 1, false).SetEase(Ease.InOutSine).SetUpdate(UpdateType.Normal, true).OnComplete(delegate
            {
                if (callback != null)
                    callback.Invoke();
            });
        }

        // Used for HIGHLIGHT - ENLARGEDS the text in a Loop
        public void TweenSizeLoop(float sizeValue, float duration)
        {
            // Loops forever in Yoyo mode, scaling back and forth between the current scale and
            // sizeValue; it never completes on its own.
            m_shadowTrans.DOScale(sizeValue, duration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo).SetUpdate(UpdateType.Normal, true);
        }
        
        /// <summary>
        /// Sets the localization key on both LocalizedText components, while SetText writes raw
        /// text straight into both Text components.
        /// </summary>
        public void SetTextLocalizedString(string newString)
        {
            m_overLocalizedText.Key = newString;
            m_shadowLocalizedText.Key = newString;
        }

        public void SetText(string newString)
        {
            m_overText.text = newString;
            m_shadowText.text = newString;
        }

    }
}
