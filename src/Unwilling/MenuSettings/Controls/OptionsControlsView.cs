/*
 * Animates the controls options panel with DOTween: it slides the panel between two key positions,
 * highlights one row of option texts at a time and pulses the left and right arrows. Each public
 * method takes a UIAnimComplete callback and runs it when the matching tween ends, so a controller
 * can block input until then. Start fills the arrow image lists, so the arrow methods need Start
 * to have run first. Show, hide and the next and previous methods all share the selected row
 * index.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;

namespace Unwilling.MenuSettings
{
    public class OptionsControlsView : MonoBehaviour
    {
        private enum OptionControlViewState
        {
            HIDDEN,
            SHOWN
        }

        /// <summary>
        /// Holds the callback of the latest show or hide. The completion delegates read this field
        /// when they fire, so they run the newest caller's callback.
        /// </summary>
        private UIAnimComplete animComplete;

        [SerializeField] private RectTransform m_baseDocumentsRect;

        /// <summary>
        /// Slide targets: element 0 is the shown position and element 1 is the hidden one. Only
        /// their localPosition is used.
        /// </summary>
        [SerializeField] List<RectTransform> m_animationKeys = new List<RectTransform>();

        [Header("Left texts components and variables")]
        [SerializeField] private List<Text> m_optionTexts = new List<Text>();
        [SerializeField] private Color m_unhighlightedColor;
        [SerializeField] private Color m_highlightedColor;
        [SerializeField] private float m_noHighlightScale = 1;
        [SerializeField] private float m_highlightScale = 1.28f;

        [Header("Arrows and text Options")]
        [SerializeField] private List<Text> m_settingsTexts = new List<Text>();
        /// <summary>
        /// The arrow methods index the arrow lists by the number passed to them, and Init builds
        /// image lists parallel to these.
        /// </summary>
        [SerializeField] private List<RectTransform> m_rightArrowsRect = new List<RectTransform>();
        [SerializeField] private List<RectTransform> m_leftArrowsRect = new List<RectTransform>();
        private List<Image> m_rightArrowsImage = new List<Image>();
        private List<Image> m_leftArrowsImage = new List<Image>();

        [Header("Interface sounds")]
        [FMODUnity.EventRef] [SerializeField] private string m_openNotebookInterfaceSound;
        [FMODUnity.EventRef] [SerializeField] private string m_closeNotebookInterfaceSound;
        [FMODUnity.EventRef] [SerializeField] private string m_moveMarquerNotebookInterfaceSound;

        /// <summary>
        /// Current row, from 0 to m_optionTexts.Count - 1. Every show resets it to 0.
        /// </summary>
        private int m_selectedGameIndex = 0;
        private OptionControlViewState m_optionsVideoViewState;

        private float m_fadeDuration = 0.7f;

        void Start()
        {
            Init();
        }

        public void SetInterfaceSettings(OptionsVideoView.VideoSettingsDataView settingsToLoad)
        {

        }

        #region Entering and exiting animations...

        public void ShowControlOptionsInterface(UIAnimComplete callback)
        {
            animComplete = callback;

            m_selectedGameIndex = 0;

            // Slides to the shown key over 0.4 s. Row 0 is highlighted only after the slide ends,
            // and then the state flips and the callback runs.
            m_baseDocumentsRect.DOLocalMove(m_animationKeys[0].localPosition, 0.4f, false).SetEase(Ease.InOutSine).OnComplete(delegate
            {
                HighlightIndex(0);
                m_optionsVideoViewState = OptionControlViewState.SHOWN;

                animComplete();
            });
        }

        public void HideControlOptionsInterface(UIAnimComplete callback)
        {
            animComplete = callback;

            // Unhighlights first so no row stays lit, since the next show highlights only row 0.
            UnhighlightIndex(m_selectedGameIndex);

            m_baseDocumentsRect.DOLocalMove(m_animationKeys[1].localPosition, 0.4f, false).SetEase(Ease.InOutSine).OnComplete(delegate
            {
                m_optionsVideoViewState = OptionControlViewState.HIDDEN;

                animComplete();
            });
        }

        #endregion

        #region Interface Selection and Input methods

        public void SelectNextOption(UIAnimComplete callback)
        {
            UnhighlightIndex(m_selectedGameIndex);

            m_selectedGameIndex++;
            // Wraps past the last row: with five texts, index 4 becomes 5 and then 0.
            if (m_selectedGameIndex > m_optionTexts.Count - 1)
            {
                m_selectedGameIndex = 0;
            }

            HighlightIndex(m_selectedGameIndex);

            // Waits 0.2 s, just longer than the 0.15 s highlight tweens, before running the
            // callback. A null callback is allowed.
            DOTween.Sequence().AppendInterval(0.2f).AppendCallback(delegate
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        public void SelectPreviousOption(UIAnimComplete callback)
        {
            UnhighlightIndex(m_selectedGameIndex);

            m_selectedGameIndex--;
            // Wraps below zero to the last row: 0 becomes -1 and then Count - 1.
            if (m_selectedGameIndex < 0)
            {
                m_selectedGameIndex = m_optionTexts.Count - 1;
            }

            HighlightIndex(m_selectedGameIndex);

            DOTween.Sequence().AppendInterval(0.2f).AppendCallback(delegate
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        public void ActivateRightArrow(int indexToChange, UIAnimComplete callback)
        {
            // Two yoyo loops of 0.15 s scale up to 1.15 and back to the start scale. The callback
            // waits for this scale tween, while the color pulse runs alongside without one.
            m_rightArrowsRect[indexToChange].DOScale(1.15f, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
            {
                if (callback != null)
                {
                    callback();
                }
            });

            m_rightArrowsImage[indexToChange].DOColor(m_highlightedColor, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }

        public void ActivateLeftArrow(int indexToChange, UIAnimComplete callback)
        {
            m_leftArrowsRect[indexToChange].DOScaleY(1.15f, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
            // X is driven to -1.15 rather than 1.15, so the arrow keeps a negative, flipped X
            // scale through the pulse. Only the X tween carries the callback.
            m_leftArrowsRect[indexToChange].DOScaleX(-1.15f, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
            {
                if (callback != null)
                {
                    callback();
                }
            });

            m_leftArrowsImage[indexToChange].DOColor(m_highlightedColor, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
        }

        void HighlightIndex(int index)
        {
            m_optionTexts[index].DOColor(m_highlightedColor, 0.15f).SetEase(Ease.InOutSine);
            m_optionTexts[index].GetComponent<RectTransform>().DOScale(m_highlightScale, 0.15f).SetEase(Ease.InOutSine);

            // Only the first Count - 3 rows have a value text to recolor. With five option texts,
            // rows 0 and 1 do and rows 2 to 4 do not.
            if (index < m_optionTexts.Count - 3)
            {
                m_settingsTexts[index].DOColor(m_highlightedColor, 0.15f).SetEase(Ease.InOutSine);
            }
        }

        void UnhighlightIndex(int index)
        {
            m_optionTexts[index].DOColor(m_unhighlightedColor, 0.15f).SetEase(Ease.InOutSine);
            m_optionTexts[index].GetComponent<RectTransform>().DOScale(m_noHighlightScale, 0.15f).SetEase(Ease.InOutSine);

            // Uses the same row limit as HighlightIndex, so a highlight and its unhighlight touch
            // the same texts.
            if (index < m_optionTexts.Count - 3)
            {
                m_settingsTexts[index].DOColor(m_unhighlightedColor, 0.15f).SetEase(Ease.InOutSine);
            }
        }

        #endregion

        #region Initialize methods
        private void Init()
        {
            // Fetches each arrow's Image once so the arrow methods can tint it by the same index.
            for (int i = 0; i < m_rightArrowsRect.Count; i++)
            {
                m_rightArrowsImage.Add(m_rightArrowsRect[i].GetComponent<Image>());
            }

            for (int i = 0; i < m_leftArrowsRect.Count; i++)
            {
                m_leftArrowsImage.Add(m_leftArrowsRect[i].GetComponent<Image>());
            }
        }
        #endregion
    }
}
