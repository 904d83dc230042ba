/*
 * Drives the video settings panel. It slides the panel between two keyed positions, keeps one
 * option row highlighted and moves that highlight with wrap-around, pulses the arrows beside a
 * row, and writes setting values as text. Row 0 is the resolution, rows 1 to 3 map to
 * m_settingsTexts[row - 1] shown as YES/NO localization keys, and rows 4 and up have no arrows or
 * value text. Init, run from Start, builds image lists parallel to the arrow rects, and
 * SetInterfaceSettings builds the resolution list. Both must run before arrows are pulsed or a
 * resolution is shown by index.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.MenuSettings
{
	public class OptionsVideoView : MonoBehaviour
	{
        /// <summary>
        /// Callback anim complete
        /// </summary>
        UIAnimComplete animComplete;

        /// <summary>Settings canvas</summary>
        [SerializeField]
        RectTransform m_baseDocumentsRect;

        /// <summary>
        /// Index 0 is the shown position and index 1 the hidden position, used as local-position
        /// targets for the panel.
        /// </summary>
        [SerializeField]
        List<RectTransform> m_animationKeys = new List<RectTransform>();

        /// <summary>
        /// One Text per row; the count sets where the selection wraps.
        /// </summary>
        [Header("Left texts components and variables")]
        [SerializeField]
        List<Text> m_optionTexts = new List<Text>();

        /// <summary>Unhighlighted color</summary>
        [SerializeField]
        Color m_unhighlightedColor;

        /// <summary>Highlighted color</summary>
        [SerializeField]
        Color m_highlightedColor;

        /// <summary>No highlight scale</summary>
        [SerializeField]
        float m_noHighlightScale = 1.0f;

        /// <summary>Highlight scale</summary>
        [SerializeField]
        float m_highlightScale = 1.28f;

        /// <summary>
        /// Value texts for rows 1 to 3, read at row - 1; each needs a Text on the same object for
        /// the highlight colour tweens.
        /// </summary>
        [Header("Arros and text Options")]
        [SerializeField]
        List<LocalizedText> m_settingsTexts = new List<LocalizedText>();

        /// <summary>
        /// Indexed by row; Init caches each rect's Image in m_rightArrowsImage at the same index.
        /// </summary>
        [SerializeField]
        List<RectTransform> m_rightArrowsRect = new List<RectTransform>();
        List<Image> m_rightArrowsImage = new List<Image>();

        /// <summary>
        /// Left arrows are mirrored with a negative X scale, which every scale tween below keeps.
        /// </summary>
        [SerializeField]
        List<RectTransform> m_leftArrowsRect = new List<RectTransform>();
        List<Image> m_leftArrowsImage = new List<Image>();

        /// <summary> The choiced Resolution</summary>
        Resolution[] m_possibleScreenResolutions;
        /// <summary>
        /// Shows the resolution as width x height, e.g. 1920x1080.
        /// </summary>
        [SerializeField]
        Text m_resolutionsText;

        /// <summary>Color fade duration</summary>
        float m_fadeDuration = 0.7f;

        /// <summary>The other index</summary>
        int m_selectedGameIndex;
        
        /// <summary>
        /// Available options video view enum
        /// </summary>
        enum OptionVideoViewState { HIDDEN = 0, SHOWN = 1, };

        OptionVideoViewState m_optionsVideoViewState;

        /// <summary>
        /// Video settings data view class
        /// </summary>
        public class VideoSettingsDataView
        {
            /// <summary>
            /// Current Game Resolution
            /// </summary>
            public Resolution resolutionChoosen;

            /// <summary>
            /// The fullscreen option
            /// </summary>
            public bool isFullscreenOn;

            /// <summary>
            /// The vsync option
            /// </summary>
            public bool isVSyncOn;

            /// <summary>
            /// The effects option
            /// </summary>
            public bool areEffectsOn;

            /// <summary>
            /// Video settings data view constructor
            /// </summary>
            /// <param name="_resolutionChoosen">Current resolution</param>
            /// <param name="_isFullscreenOn">The fullscreen option</param>
            /// <param name="_isVSyncOn">The Vsync option</param>
            /// <param name="_areEffectsOn">The effects option</param>
            public VideoSettingsDataView(Resolution _resolutionChoosen, bool _isFullscreenOn, bool _isVSyncOn, bool _areEffectsOn)
            {
                // Plain holder for the values SetInterfaceSettings displays; the constructor only
                // copies them.
                resolutionChoosen = _resolutionChoosen;
                isFullscreenOn = _isFullscreenOn;
                isVSyncOn = _isVSyncOn;
                areEffectsOn = _areEffectsOn;
            }
        }

        private void Start()
        {
            Init();
        }

        public void SetInterfaceSettings(VideoSettingsDataView settingsToLoad)
        {
            // Only width and height are copied, so the refresh rate stays at its default and modes
            // that differ only by refresh rate compare equal. Distinct then keeps one of them:
            // 1920x1080 at 60 and at 144 become one entry.
            m_possibleScreenResolutions = Screen.resolutions.Select(resolution => new Resolution { width = resolution.width, height = resolution.height }).Distinct().ToArray();
            // The chosen resolution is printed straight from the settings and need not be in the
            // list built above.
            m_resolutionsText.text = settingsToLoad.resolutionChoosen.width.ToString() + "x" + settingsToLoad.resolutionChoosen.height.ToString();
            // Rows 1 to 3 are fullscreen, vsync and effects, in that order; the resolution index
            // argument is ignored for them.
            ChangeTextValue(1, settingsToLoad.isFullscreenOn, 0);
            ChangeTextValue(2, settingsToLoad.isVSyncOn, 0);
            ChangeTextValue(3, settingsToLoad.areEffectsOn, 0);
        }
        public void ShowOptionsVideoInterface(UIAnimComplete callback)
        {
            // Show and hide share this field, so starting one before the other's tween ends
            // replaces the pending callback.
            animComplete = callback;

            m_selectedGameIndex = 0;

            // The row highlight and the SHOWN state wait until the 0.4 second slide ends. The
            // callback is called without a null check, so callers must pass one.
            m_baseDocumentsRect.DOLocalMove(m_animationKeys[0].localPosition, 0.4f).SetEase(Ease.OutExpo)
            .OnComplete(() =>
            {
                HighlightIndex(0);
                m_optionsVideoViewState = OptionVideoViewState.SHOWN;
                /// Call animation complete callback
                animComplete();
            });
        }

        public void HideVideoOptionsInterface(UIAnimComplete callback)
        {
            animComplete = callback;

            // The current row is unhighlighted before sliding out so the panel does not reopen
            // with a leftover highlight; Show highlights row 0 again.
            UnhighlightIndex(m_selectedGameIndex);

            m_baseDocumentsRect.DOLocalMove(m_animationKeys[1].localPosition, 0.4f).SetEase(Ease.OutExpo)
            .OnComplete(() =>
            {
                m_optionsVideoViewState = OptionVideoViewState.HIDDEN;
                /// Call animation complete callback
                animComplete();
            });
        }

        public void SelectNextOption(UIAnimComplete callback)
        {
            UnhighlightIndex(m_selectedGameIndex);

            // Wraps to 0 past the last row: with 5 rows, index 4 goes to 0.
            m_selectedGameIndex++;

            if (m_selectedGameIndex > m_optionTexts.Count - 1)
            {
                m_selectedGameIndex = 0;
            }

            HighlightIndex(m_selectedGameIndex);

            // The callback waits 0.2 seconds, slightly longer than the 0.15 second highlight
            // tweens, whatever state those tweens are in.
            DOTween.Sequence().AppendInterval(0.2f).AppendCallback(()=> 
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

            // Wraps to the last row below 0: with 5 rows, index 0 goes to 4.
            if (m_selectedGameIndex < 0)
            {
                m_selectedGameIndex = m_optionTexts.Count - 1;
            }

            HighlightIndex(m_selectedGameIndex);

            DOTween.Sequence().AppendInterval(0.2f).AppendCallback(()=> 
            {
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>Activate the Right arrow</summary>
        /// <param name="indexToChange">Index to the Button</param>
        public void ActivateRightArrow(int indexToChange, UIAnimComplete callback)
        {
            // Yoyo with 2 loops scales up to 1.15 and back to the starting scale over 0.3 seconds
            // in total; the callback fires after the return leg.
            m_rightArrowsRect[indexToChange].DOScale(1.15f, 0.15f).SetEase(Ease.OutExpo).
            SetLoops(2, LoopType.Yoyo).OnComplete(() => 
            {
                if (callback != null)
                {
                    callback();
                }
            });

            // The colour pulses to the highlighted colour and back to the arrow's previous colour
            // over the same 0.3 seconds.
            m_rightArrowsImage[indexToChange].DOColor(m_highlightedColor, 0.15f).SetEase(Ease.OutExpo).
            SetLoops(2, LoopType.Yoyo);
        }

        /// <summary>Activate the Left arrow</summary>
        /// <param name="indexToChange">Index to the Button</param>
        public void ActivateLeftArrow(int indexToChange, UIAnimComplete callback)
        {
            // X and Y are tweened separately so X can pulse to -1.15 and keep the mirror; the
            // callback hangs on the X tween.
            m_leftArrowsRect[indexToChange].DOScaleY(1.15f, 0.15f).SetEase(Ease.OutExpo).SetLoops(2, LoopType.Yoyo);
            m_leftArrowsRect[indexToChange].DOScaleX(-1.15f, 0.15f).SetEase(Ease.OutExpo).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
            m_leftArrowsImage[indexToChange].DOColor(m_highlightedColor, 0.15f).SetEase(Ease.OutExpo).
            SetLoops(2, LoopType.Yoyo);
        }

        /// <summary>Change the text value</summary>
        /// <param name="indexToChange">Index to the desired Text</param>
        /// <param name="indexForResolution">Index of the resolution to show</param>
        public void ChangeTextValue(int indexToChange, bool newValueToChange, int indexForResolution)
        {
            // indexToChange 0 is the resolution row and uses indexForResolution; other rows use
            // newValueToChange and m_settingsTexts[indexToChange - 1].
            if (indexToChange != 0)
            {
                if(newValueToChange) 
                {
                    // Sets a localization key, so the visible word comes from the localization
                    // tables.
                    m_settingsTexts[indexToChange - 1].Key = "MENU_LABEL_YES";
                }
                else
                {
                    m_settingsTexts[indexToChange - 1].Key = "MENU_LABEL_NO";
                }
        
            }
            else
            {
                // Needs m_possibleScreenResolutions from SetInterfaceSettings and an index inside
                // it.
                m_resolutionsText.text = m_possibleScreenResolutions[indexForResolution].width.ToString() + "x" + 
                                        m_possibleScreenResolutions[indexForResolution].height.ToString();
            }
        }

        /// <summary>Highlight the given index</summary>
        /// <param name="index">Index to the button that is going to receive the highlight effect</param>
        void HighlightIndex(int index)
        {
            /// Change color and animate current selected option
            m_optionTexts[index].DOColor(m_highlightedColor, 0.15f).SetEase(Ease.OutExpo);
            // Scales the whole row label to m_highlightScale, 1.28 by default.
            m_optionTexts[index].GetComponent<RectTransform>().DOScale(m_highlightScale, 0.15f).SetEase(Ease.OutExpo);
            
            // Only rows 0 to 3 have arrows and a value text; higher rows change only their label.
            if(index < 4)
            {
                // The selected row's arrows grow to scale 1, while unselected ones sit at 0.9 from
                // UnhighlightIndex; the left arrow keeps its negative X.
                m_rightArrowsRect[index].DOScale(1f, 0.15f).SetEase(Ease.OutExpo);
                m_leftArrowsRect[index].DOScaleX(-1f, 0.15f).SetEase(Ease.OutExpo);
                m_leftArrowsRect[index].DOScaleY(1f, 0.15f).SetEase(Ease.OutExpo);
                if(index == 0)
                {
                    m_resolutionsText.DOColor(m_highlightedColor, 0.15f).SetEase(Ease.OutExpo);
                }
                else
                {
                    // Rows 1 to 3 colour their value text at row - 1, while row 0 colours the
                    // resolution text.
                    m_settingsTexts[index - 1].GetComponent<Text>().DOColor(m_highlightedColor, 0.15f).SetEase(Ease.OutExpo);
                }   
            }
        }
        
        /// <summary>Unhighlight the given index</summary>
        /// <param name="index">Index to the button that is going to lose the highlight effect</param>
        void UnhighlightIndex(int index)
        {   
            /// Change color and animate previous selected option
            m_optionTexts[index].DOColor(m_unhighlightedColor, 0.15f).SetEase(Ease.OutExpo);
            m_optionTexts[index].GetComponent<RectTransform>().DOScale(m_noHighlightScale, 0.15f).SetEase(Ease.OutExpo);
         
            // Mirrors HighlightIndex with the same row rules, shrinking the arrows to 0.9.
            if(index < 4)
            {
                m_rightArrowsRect[index].DOScale(0.9f, 0.15f).SetEase(Ease.OutExpo);
                m_leftArrowsRect[index].DOScaleX(-0.9f, 0.15f).SetEase(Ease.OutExpo);
                m_leftArrowsRect[index].DOScaleY(0.9f, 0.15f).SetEase(Ease.OutExpo);
                if(index == 0)
                {
                    m_resolutionsText.DOColor(m_unhighlightedColor, 0.15f).SetEase(Ease.OutExpo);
                }
                else
                {
                    m_settingsTexts[index - 1].GetComponent<Text>().DOColor(m_unhighlightedColor, 0.15f).SetEase(Ease.OutExpo);
                }
            }
        }

        /// <summary>Collect the images of the left and right arrows</summary>
        void Init()
        {
            for (int i = 0; i < m_rightArrowsRect.Count; i++)
            {
                // Inserting at i appends, so each image sits at the index of its rect. Left arrows
                // are read at the same i, so the left list must be at least as long as the right
                // one.
                m_rightArrowsImage.Insert(i, m_rightArrowsRect[i].GetComponent<Image>());
                m_leftArrowsImage.Insert(i, m_leftArrowsRect[i].GetComponent<Image>());
            }
        }
    }
}
