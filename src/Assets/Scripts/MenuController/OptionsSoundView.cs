/*
 * Animates a sound options panel. It slides a container between two anchor positions, copies three
 * volume values onto scrollbars, and moves a highlight (DOTween colour and scale tweens) across a
 * list of option labels. A caller shows the panel, steps the selection up or down, writes slider
 * values, and finally hides it. Each step reports back through a callback, so the caller can hold
 * off input until the animation settles. The selected index is kept here and wraps around the
 * label list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Polyglot;
using Unwilling.UI;

namespace Unwilling.MenuSettings
{
    public class OptionsSoundView : MonoBehaviour
    {
        /// <summary>
        /// Serializable holder for three volumes; the constructor copies its three arguments, in
        /// order, into master, music and sfx volume.
        /// </summary>
        [System.Serializable]
        public class AudioSettingsDataView
        {
            public float masterVolume;
            public float musicVolume;
            public float sfxVolume;

            public AudioSettingsDataView(float _isFullscreenOn, float _isVSyncOn, float _areEffectsOn)
            {
                masterVolume = _isFullscreenOn;
                musicVolume = _isVSyncOn;
                sfxVolume = _areEffectsOn;
            }
        }

        [SerializeField]
        private RectTransform m_baseDocumentsRect;
        [SerializeField]
        private List<RectTransform> m_animationKeys = new List<RectTransform>();
        
        [Header("Left texts components and variables")]
        [SerializeField]
        private List<Text> m_optionTexts = new List<Text>();
        [SerializeField]
        private Color m_unhighlightedColor;
        [SerializeField]
        private Color m_highlightedColor;
        [SerializeField]
        private float m_noHighlightScale = 1f;
        [SerializeField]
        private float m_highlightScale = 1.28f;

        [Header("Arros and text Options")]
        [SerializeField]
        private List<Scrollbar> m_soundScrollbars = new List<Scrollbar>();
        [SerializeField]
        private List<LocalizedText> m_settingsTexts = new List<LocalizedText>();

        private float m_fadeDuration = 0.7f;

        private UIExtensions.UIAnimComplete animComplete;

        private int m_selectedOptionIndex;
        private enum OptionSoundViewState
        {
            HIDDEN,
            SHOWN,
        }
        private OptionSoundViewState m_optionsSoundViewState;

        /// <summary>
        /// Expects at least three scrollbars, ordered master, music, sfx.
        /// </summary>
        public void SetInterfaceSettings(AudioSettingsDataView settingsToLoad)
        {
            m_soundScrollbars[0].value = settingsToLoad.masterVolume;
            m_soundScrollbars[1].value = settingsToLoad.musicVolume;
            m_soundScrollbars[2].value = settingsToLoad.sfxVolume;
        }
        /// <summary>
        /// Shows the options menu by moving it into place. This is the visual bit of the Show option.
        /// </summary>
        public void ShowOptionsVideoInterface(UIExtensions.UIAnimComplete callback)
        {
            // The completion lambda reads this field when the tween finishes, not when it starts,
            // so it invokes whichever callback is stored at that moment.
            animComplete = callback;
            m_selectedOptionIndex = 0;

            m_baseDocumentsRect.DOLocalMove(m_animationKeys[0].localPosition, 0.4f).SetEase(Ease.InOutCubic).OnComplete(() =>
            {
                // The first option is highlighted only after the 0.4 s slide ends. The callback is
                // invoked without a null check, so callers must pass one.
                HighlightIndex(0);
                m_optionsSoundViewState = OptionSoundViewState.SHOWN;
                animComplete.Invoke();
            });
        }
        /// <summary>
        /// Hides the options menu by moving it back out of place. This is the visual bit of the Close Method.
        /// </summary>
        public void HideVideoOptionsInterface(UIExtensions.UIAnimComplete callback)
        {
            animComplete = callback;

            // Reverts the current label to its unselected colour and scale before sliding out, so
            // the next Show starts from a clean state.
            UnhighlightIndex(m_selectedOptionIndex);
            m_baseDocumentsRect.DOLocalMove(m_animationKeys[1].localPosition, 0.4f).SetEase(Ease.InOutCubic).OnComplete(() =>
            {
                m_optionsSoundViewState = OptionSoundViewState.HIDDEN;
                animComplete.Invoke();
            });
        }
        /// <summary>
        /// Selects the next option
        /// </summary>
        public void SelectNextOption(UIExtensions.UIAnimComplete callback)
        {
            UnhighlightIndex(m_selectedOptionIndex);
            m_selectedOptionIndex++;
            // With three labels, index 2 becomes 3, which is above Count-1 = 2, so it wraps to 0.
            if (m_selectedOptionIndex > m_optionTexts.Count - 1)                           
                m_selectedOptionIndex = 0;
            HighlightIndex(m_selectedOptionIndex);

            // The 0.2 s interval outlasts the 0.15 s highlight tweens. A caller that re-enables
            // input in the callback therefore acts only after the highlight has settled.
            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(0.2f).AppendCallback(() =>
            {
                if (callback != null)
                    callback();
            });
        }
        /// <summary>
        /// Selects the previous option
        /// </summary>
        public void SelectPreviousOption(UIExtensions.UIAnimComplete callback)
        {
            UnhighlightIndex(m_selectedOptionIndex);
            m_selectedOptionIndex--;
            // From 0 this wraps to the last label.
            if (m_selectedOptionIndex < 0)            
                m_selectedOptionIndex = m_optionTexts.Count - 1;
            HighlightIndex(m_selectedOptionIndex);

            Sequence sequence = DOTween.Sequence();
            sequence.AppendInterval(0.2f).AppendCallback(() =>
            {
                if (callback != null)
                    callback();
            });
        }

        /// <summary>
        /// sliderIndex uses the same master, music, sfx order as SetInterfaceSettings.
        /// </summary>
        public void ModifySliderValue(int sliderIndex, float sliderValue)
        {
            m_soundScrollbars[sliderIndex].value = sliderValue;
        }

        /// <summary>
        /// Highlights the option text and setting text found in the index parameter.
        /// </summary>
        /// <param name="index"></param>
        private void HighlightIndex(int index)
        {
            // Colour and scale run together over 0.15 s. The setting entry needs a Text component
            // on the same object as its LocalizedText.
            m_optionTexts[index].DOColor(m_highlightedColor, 0.15f).SetEase(Ease.InOutCubic);
            m_optionTexts[index].GetComponent<RectTransform>().DOScale(m_highlightScale, 0.15f).SetEase(Ease.InOutCubic);
            m_settingsTexts[index].GetComponent<Text>().DOColor(m_highlightedColor, 0.15f).SetEase(Ease.InOutCubic);
        }
        /// <summary>
        /// Unhighlights the option text and setting text found in the index parameter
        /// </summary>
        /// <param name="index"></param>
        private void UnhighlightIndex(int index)
        {
            m_optionTexts[index].DOColor(m_unhighlightedColor, 0.15f).SetEase(Ease.InOutCubic);
            m_optionTexts[index].GetComponent<RectTransform>().DOScale(m_noHighlightScale, 0.15f).SetEase(Ease.InOutCubic);
            m_settingsTexts[index].GetComponent<Text>().DOColor(m_unhighlightedColor, 0.15f).SetEase(Ease.InOutCubic);
        }
    }
}
