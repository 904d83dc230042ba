/*
 * Drives the animated options panel with DOTween. It moves the documents and the two folder halves
 * between marker positions, highlights one option row at a time, and cycles the game language
 * through Localization's supported list. Start calls Init, which caches the arrow Images and the
 * language lists that every other method reads. Each public method takes a UIAnimComplete callback
 * and runs it when the matching tween ends, so a controller can hold input while an animation
 * plays. Row 0 of m_optionTexts is the language row and owns the two arrows.
 */
using DG.Tweening;
using Polyglot;
using System;
using System.Collections.Generic;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;
using Unwilling.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.MenuSettings
{
    public class OptionsMenuView : MonoBehaviour
    {

        // -- UI ANIMATION --
        private UIAnimComplete animComplete;

        /// <summary>
        /// Marker transforms whose localPosition values are the tween targets. 0 and 1 are the
        /// documents shown and hidden, 2 and 3 the back and front folder hidden, and 4 and 5 the
        /// back and front folder shown, so at least six entries are needed.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_animationKeys = new List<RectTransform>();

        [SerializeField]
        private RectTransform m_baseDocumentsRect;
        [SerializeField]
        private RectTransform m_folder_front_Rect;
        [SerializeField]
        private RectTransform m_folder_back_Rect;
        [SerializeField]
        private CanvasGroup m_baseFolderCanvasGroup;

        [SerializeField]
        private Color m_unhighlightedColor = new Color();
        [SerializeField]
        private Color m_highlightedColor = new Color();

        [SerializeField]
        private RectTransform m_rightArrowRect;
        private Image m_rightArrowImage;

        /// <summary>
        /// The left arrow is mirrored by a negative X scale, so every scale tween on it sets X to
        /// the negative of the Y value.
        /// </summary>
        [SerializeField]
        private RectTransform m_leftArrowRect;
        private Image m_leftArrowImage;

        /// <summary>
        /// One Text per selectable row. The selection wraps over this list's Count, and entry 0
        /// shows the current language name.
        /// </summary>
        [SerializeField]
        private List<Text> m_optionTexts = new List<Text>();
        [SerializeField]
        private float m_noHighlightScale = 1.0f;
        [SerializeField]
        private float m_highlightScale = 1.28f;

        /// <summary>
        /// Data
        /// </summary>
        private int m_indexOfLanguage;
        /// <summary>
        /// Index into m_optionTexts of the highlighted row; it is reset to 0 each time the panel is
        /// shown.
        /// </summary>
        private int m_selectedGameIndex = 0;

        private List<string> m_allLanguagesAvaiable = new List<string>();
        private List<Language> m_supportedLanguages = new List<Language>();

        private OptionMenuViewState m_optionsMenuViewState;

        // -- -- -- -- -- -- --
        public class OptionsDataView
        {
            public Language currentLanguage;

            public OptionsDataView(Language _currentLanguage = Language.English)
            {
                this.currentLanguage = _currentLanguage;
            }
        }

        private float m_fadeDuration = 0.7f;

        private void Start()
        {
            Init();
        }

        /// <summary>
        /// Copies Localization's current selection into the local index and writes that language's
        /// display name into row 0.
        /// </summary>
        public void LoadOptionsInfo()
        {
            m_indexOfLanguage = Localization.Instance.SelectedLanguageIndex;
            m_optionTexts[0].text = m_allLanguagesAvaiable[m_indexOfLanguage].ToString();
        }

        #region Animation

        public void ShowOptionsMenuInterface(UIAnimComplete callback)
        {
            this.animComplete = callback;
            m_selectedGameIndex = 0;

            // All three tweens last 0.4 s, but only the documents tween carries the completion, so
            // the row-0 highlight and the callback fire when it ends.
            m_folder_front_Rect.DOLocalMove(m_animationKeys[5].localPosition, 0.4f).SetEase(Ease.OutCubic);
            m_folder_back_Rect.DOLocalMove(m_animationKeys[4].localPosition, 0.4f).SetEase(Ease.OutCubic);

            m_baseDocumentsRect.DOLocalMove(m_animationKeys[0].localPosition, 0.4f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                HighlightIndex(0);
                m_optionsMenuViewState = OptionMenuViewState.SHOWN;
                animComplete();
            });
        }

        /// <summary>
        /// Reverse of ShowOptionsMenuInterface: unhighlights the current row and sends every part
        /// to its hidden marker, with completion reported from the back folder tween.
        /// </summary>
        public void HideOptionsInterface(UIAnimComplete callback)
        {
            this.animComplete = callback;
            UnhighlightIndex(m_selectedGameIndex);

            m_baseDocumentsRect.DOLocalMove(m_animationKeys[1].localPosition, 0.4f).SetEase(Ease.OutCubic);
            m_folder_front_Rect.DOLocalMove(m_animationKeys[3].localPosition, 0.4f).SetEase(Ease.OutCubic);

            m_folder_back_Rect.DOLocalMove(m_animationKeys[2].localPosition, 0.4f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                m_optionsMenuViewState = OptionMenuViewState.HIDDEN;
                animComplete();
            });
        }

        /// <summary>
        /// Moves only the documents out and leaves the folder in place; a null callback is skipped
        /// here.
        /// </summary>
        public void OpenOtherOptionsInterface(UIAnimComplete callback)
        {
            UnhighlightIndex(m_selectedGameIndex);

            m_baseDocumentsRect.DOLocalMove(m_animationKeys[1].localPosition, 0.4f).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                m_optionsMenuViewState = OptionMenuViewState.HIDDEN;

                if (callback != null)
                {
                    callback();
                }
            });
        }

        #endregion

        #region UI CONTROL

        /// <summary>
        /// Moves the highlight down one row and wraps. With three rows, index 2 becomes 3, which is
        /// above Count-1 = 2, so it returns to 0.
        /// </summary>
        public void SelectNextOption(UIAnimComplete callback)
        {
            UnhighlightIndex(m_selectedGameIndex);

            m_selectedGameIndex++;
            if (m_selectedGameIndex > m_optionTexts.Count-1)
            {
                m_selectedGameIndex = 0;
            }

            HighlightIndex(m_selectedGameIndex);

            // The 0.15 s delay matches the highlight tweens, so the callback runs once the new row
            // has finished growing.
            DOTween.Sequence().AppendInterval(0.15f).AppendCallback(() =>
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
            if (m_selectedGameIndex < 0)
            {
                m_selectedGameIndex = m_optionTexts.Count-1;
            }

            HighlightIndex(m_selectedGameIndex);

            DOTween.Sequence().AppendInterval(0.15f).AppendCallback(() =>
            {
                if (callback != null)
                {
                    callback();
                }

            });
        }

        public void ChangeLanguageRight(UIAnimComplete callback)
        {
            // Yoyo with two loops grows the arrow to 1.15 over 0.15 s and shrinks it back, so the
            // callback arrives after about 0.3 s.
            m_rightArrowRect.DOScale(1.15f, 0.15f).SetEase(Ease.OutCubic).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }

            });
            m_rightArrowImage.DOColor(m_highlightedColor, 0.15f).SetEase(Ease.OutCubic).SetLoops(2, LoopType.Yoyo);

            m_indexOfLanguage++;
            // Wraps from the last supported language to the first; with 4 languages, index 3
            // becomes 4 and resets to 0.
            if (m_indexOfLanguage >= m_supportedLanguages.Count)
            {
                m_indexOfLanguage = 0;
            }

            SettingsManager.Instance.ChangeLanguageTo(m_supportedLanguages[m_indexOfLanguage].ToString());

            // The label is read through Localization's SelectedLanguageIndex after the change, so
            // it shows the language Localization actually selected.
            m_optionTexts[0].text = m_allLanguagesAvaiable[Localization.Instance.SelectedLanguageIndex].ToString();
        }

        public void ChangeLanguageLeft(UIAnimComplete callback)
        {
            // Scaling Y to 1.15 and X to -1.15 pulses the mirrored arrow without flipping it. Only
            // the X tween carries the callback, and both tweens end together.
            m_leftArrowRect.DOScaleY(1.15f, 0.15f).SetEase(Ease.OutCubic).SetLoops(2, LoopType.Yoyo);
            m_leftArrowRect.DOScaleX(-1.15f, 0.15f).SetEase(Ease.OutCubic).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }

            });
            m_leftArrowImage.DOColor(m_highlightedColor, 0.15f).SetEase(Ease.OutCubic).SetLoops(2, LoopType.Yoyo);

            m_indexOfLanguage--;
            if (m_indexOfLanguage < 0)
            {
                m_indexOfLanguage = m_supportedLanguages.Count - 1;
            }

            m_optionTexts[0].text = m_allLanguagesAvaiable[m_indexOfLanguage];

            SettingsManager.Instance.ChangeLanguageTo(m_supportedLanguages[m_indexOfLanguage].ToString());

            // This assignment replaces the label set above with the name at Localization's own
            // index after the change.
            m_optionTexts[0].text = m_allLanguagesAvaiable[Localization.Instance.SelectedLanguageIndex].ToString();
        }

        /// <summary>
        /// For row 0 this first restores both arrows to full size from the 0.8 they shrink to when
        /// unhighlighted. Every row then tweens its text to the highlight colour and
        /// m_highlightScale over 0.15 s.
        /// </summary>
        private void HighlightIndex(int index)
        {
            if (index == 0)
            {
                m_rightArrowRect.DOScale(1.0f, 0.15f).SetEase(Ease.OutCubic);
                m_leftArrowRect.DOScaleX(-1.0f, 0.15f).SetEase(Ease.OutCubic);
                m_leftArrowRect.DOScaleY(1.0f, 0.15f).SetEase(Ease.OutCubic);
            }
            m_optionTexts[index].DOColor(m_highlightedColor, 0.15f).SetEase(Ease.OutCubic);
            m_optionTexts[index].GetComponent<RectTransform>().DOScale(m_highlightScale, 0.15f).SetEase(Ease.OutCubic);
        }

        /// <summary>
        /// Counterpart of HighlightIndex: row 0 shrinks the arrows to 0.8 and keeps the left one
        /// mirrored, and the text returns to the plain colour and m_noHighlightScale.
        /// </summary>
        private void UnhighlightIndex(int index)
        {
            if (index == 0)
            {
                m_rightArrowRect.DOScale(0.8f, 0.15f).SetEase(Ease.OutCubic);
                m_leftArrowRect.DOScaleX(-0.8f, 0.15f).SetEase(Ease.OutCubic);
                m_leftArrowRect.DOScaleY(0.8f, 0.15f).SetEase(Ease.OutCubic);
            }
            m_optionTexts[index].DOColor(m_unhighlightedColor, 0.15f).SetEase(Ease.OutCubic);
            m_optionTexts[index].GetComponent<RectTransform>().DOScale(m_noHighlightScale, 0.15f).SetEase(Ease.OutCubic);
        }

        #endregion

        /// <summary>
        /// Caches the arrow Images and Localization's name and language lists, which the other
        /// methods index into.
        /// </summary>
        private void Init()
        {
            m_rightArrowImage = m_rightArrowRect.GetComponent<Image>();
            m_leftArrowImage = m_leftArrowRect.GetComponent<Image>();
            m_allLanguagesAvaiable = Localization.Instance.LocalizedLanguageNames;
            m_supportedLanguages = Localization.Instance.SupportedLanguages;
        }

        private enum OptionMenuViewState
        {
            HIDDEN,
            SHOWN
        }
    }
}
