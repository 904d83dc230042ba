/*
 * Each public method is one view step that takes a callback, run when its tween ends, so a caller
 * can chain steps. Every tween uses unscaled time, so it still plays with the game's time stopped.
 * FadeIn activates a panel's GameObject before fading it in, and FadeOut deactivates it only after
 * it reaches zero. The selection index wraps at both ends, and option 2 is drawn in the disabled
 * colour when saving is not allowed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Transitions;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.UI.Pause
{
    /// <summary>
    /// The pause panel with its options (resume, help, save and exit), the controls sheet and the document help.
    /// The game's time is stopped while it shows, so its animations run on unscaled time.
    /// </summary>
    public class PauseView : MonoBehaviour
    {
        [Header("Pause panel")]
        [SerializeField]
        private CanvasGroup m_pauseCanvasGroup;
        [SerializeField]
        private List<Text> m_optionTexts = new List<Text>();
        /// <summary>
        /// Option colours; for option 2 without saving, m_disabledColor replaces both this and the
        /// highlighted colour.
        /// </summary>
        [SerializeField]
        private Color m_unhighlightedColor = new Color(0.55f, 0.5f, 0.45f, 1f);
        [SerializeField]
        private Color m_highlightedColor = Color.white;
        [SerializeField]
        private Color m_disabledColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        /// <summary>
        /// The highlighted option is scaled to m_highlightScale and the others to this.
        /// </summary>
        [SerializeField]
        private float m_noHighlightScale = 1f;
        [SerializeField]
        private float m_highlightScale = 1.2f;

        [Header("Help")]
        [SerializeField]
        private CanvasGroup m_helpCanvasGroup;
        [SerializeField]
        private CanvasGroup m_documentHelpCanvasGroup;

        [SerializeField]
        private float m_fadeDuration = 0.3f;

        /// <summary>
        /// Index into m_optionTexts; reset to 0 on each ShowPauseInterface.
        /// </summary>
        private int m_selectedOptionIndex;
        /// <summary>
        /// Decides whether option 2 is greyed out, set per showing.
        /// </summary>
        private bool m_canSaveGame;

        #region Pause panel

        public void ShowPauseInterface(bool canSaveGame, UIAnimComplete callback = null)
        {
            m_canSaveGame = canSaveGame;
            m_selectedOptionIndex = 0;

            // Every option is reset first, so colour and scale left from the last showing are
            // cleared.
            for (int i = 0; i < m_optionTexts.Count; i++)
            {
                UnhighlightIndex(i);
            }
            HighlightIndex(m_selectedOptionIndex);

            FadeIn(m_pauseCanvasGroup, callback);
        }

        public void HidePauseInterface(UIAnimComplete callback = null)
        {
            FadeOut(m_pauseCanvasGroup, callback);
        }

        public void SelectNextMenu(UIAnimComplete callback = null)
        {
            UnhighlightIndex(m_selectedOptionIndex);
            // Wraps around: with four options, going past index 3 gives 0.
            m_selectedOptionIndex++;
            if (m_selectedOptionIndex > m_optionTexts.Count - 1)
            {
                m_selectedOptionIndex = 0;
            }
            HighlightIndex(m_selectedOptionIndex);
            // The highlight changes at once, but the callback fires 0.15 s of unscaled time later.
            WaitAndCall(0.15f, callback);
        }

        public void SelectPreviousMenu(UIAnimComplete callback = null)
        {
            UnhighlightIndex(m_selectedOptionIndex);
            m_selectedOptionIndex--;
            if (m_selectedOptionIndex < 0)
            {
                // Wraps backwards: from 0 to the last option.
                m_selectedOptionIndex = m_optionTexts.Count - 1;
            }
            HighlightIndex(m_selectedOptionIndex);
            WaitAndCall(0.15f, callback);
        }

        /// <summary>
        /// Shakes the highlighted option to tell that it can't be used now.
        /// </summary>
        public void ShakeHighlightedOption(UIAnimComplete callback = null)
        {
            // A horizontal punch of 10 units for 0.4 s, with 10 vibrations, on unscaled time.
            m_optionTexts[m_selectedOptionIndex].rectTransform.DOPunchAnchorPos(new Vector2(10f, 0f), 0.4f, 10, 1f, false)
                .SetUpdate(UpdateType.Normal, true)
                .OnComplete(() =>
                {
                    callback?.Invoke();
                });
        }

        /// <summary>
        /// Fades the whole screen to black before the game goes back to the main menu.
        /// </summary>
        public void TransitionToBlack(UIAnimComplete callback = null)
        {
            FadeTransition.FadeToBlackCallback(callback);
        }

        #endregion

        #region Help

        public void ShowHelp(UIAnimComplete callback = null)
        {
            // Both fades run together, and only the help's completion reports.
            FadeOut(m_pauseCanvasGroup, null);
            FadeIn(m_helpCanvasGroup, callback);
        }

        public void HideHelp(UIAnimComplete callback = null)
        {
            FadeOut(m_helpCanvasGroup, callback);
        }

        public void RemoveHelpInterface(UIAnimComplete callback = null)
        {
            // Both panels fade out together; the callback follows the help's fade.
            FadeOut(m_pauseCanvasGroup, null);
            FadeOut(m_helpCanvasGroup, callback);
        }

        public void ShowDocumentHelp(UIAnimComplete callback = null)
        {
            // Only the document help fades in; the pause panel is left as it is.
            FadeIn(m_documentHelpCanvasGroup, callback);
        }

        public void RemoveDocumentHelpInterface(UIAnimComplete callback = null)
        {
            FadeOut(m_documentHelpCanvasGroup, callback);
        }

        #endregion

        #region Private Functions

        private void HighlightIndex(int index)
        {
            Text option = m_optionTexts[index];
            // Option 2 keeps the disabled colour whether highlighted or not when saving is off;
            // only its scale changes.
            option.color = index == 2 && !m_canSaveGame ? m_disabledColor : m_highlightedColor;
            option.rectTransform.localScale = Vector3.one * m_highlightScale;
        }

        private void UnhighlightIndex(int index)
        {
            Text option = m_optionTexts[index];
            option.color = index == 2 && !m_canSaveGame ? m_disabledColor : m_unhighlightedColor;
            option.rectTransform.localScale = Vector3.one * m_noHighlightScale;
        }

        private void FadeIn(CanvasGroup canvasGroup, UIAnimComplete callback)
        {
            // The panel is activated before the fade so it is visible; the fade starts from its
            // current alpha.
            canvasGroup.gameObject.SetActive(true);
            canvasGroup.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine).SetUpdate(UpdateType.Normal, true).OnComplete(() =>
            {
                callback?.Invoke();
            });
        }

        private void FadeOut(CanvasGroup canvasGroup, UIAnimComplete callback)
        {
            canvasGroup.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutSine).SetUpdate(UpdateType.Normal, true).OnComplete(() =>
            {
                // The panel is deactivated only once fully transparent, then the callback runs.
                canvasGroup.gameObject.SetActive(false);
                callback?.Invoke();
            });
        }

        private void WaitAndCall(float seconds, UIAnimComplete callback)
        {
            // A sequence holding only an interval, on unscaled time so that it ends while the game
            // is paused.
            DOTween.Sequence().AppendInterval(seconds).AppendCallback(() =>
            {
                callback?.Invoke();
            }).SetUpdate(UpdateType.Normal, true);
        }

        #endregion
    }
}
