/*
 * Animates the main menu for MainMenuController: it fades the option texts and side arrows in and
 * out, dissolves the background material, and moves the highlight between options.
 * ShowMenuInterface runs ShowMenuItems, then HighlightCurrentText, then marks the view shown and
 * calls back. The selection methods keep their own index under the same wrap and skip rules as the
 * controller, so the two must change together. Texts, arrow rects and arrow images are parallel
 * lists indexed by option.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using Unwilling.UI;
using Unwilling.Utils;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.Menu
{
    public class MainMenuView : MonoBehaviour
    {

        private enum MainMenuViewState
        {
            HIDDEN,
            SHOWN
        }

        // Mainmenu State
        private MainMenuViewState m_mainMenuViewState;
        private UIAnimComplete animComplete;

        [SerializeField] private Image m_bgImage;
        private Material m_bgMaterial;

        // Vertical layout group
        private VerticalLayoutGroup m_verticalLayoutGroup;

        // Menu Options Text
        [SerializeField] List<MenuText> m_menuTexts = new List<MenuText>();

        /// <summary>
        /// Arrow transforms per option, in the same order as m_menuTexts. Every loop over the texts
        /// also indexes these lists, so each list needs at least as many entries as there are
        /// texts.
        /// </summary>
        [SerializeField] List<RectTransform> m_rightArrowsRect = new List<RectTransform>();
        [SerializeField] List<RectTransform> m_leftArrowsRect = new List<RectTransform>();

        private List<Image> m_rightArrowsImage = new List<Image>();
        private List<Image> m_leftArrowsImage = new List<Image>();
        
        // Scale Options
        [SerializeField] private float m_noHighlightScale = 1f;
        [SerializeField] private float m_highlightScale = 1.28f;

        private float m_fadeDuration = 0.7f;

        /// <summary>
        /// Option index: 0 continue, 1 new game, 2 load, 3 options, 4 endings, 5 exit, matching the
        /// controller's UseSelected cases.
        /// </summary>
        private int m_seletedOptionIndex;

        private bool m_canContinuePlay;

        private bool m_hasPlayerReachAnEnding;

        /// <summary>
        /// Init runs before the background material is cached. ShowMenuInterface relies on both
        /// having happened, so it must not be called before this Start.
        /// </summary>
        private void Start()
        {
            Init();

            m_bgMaterial = m_bgImage.material;
        }

        /// <summary>
        /// The start index is 0 when a game can be continued and 1 otherwise, because ShowMenuItems
        /// leaves the continue text faded out in that case. The background dissolve and the text
        /// fades run in parallel.
        /// </summary>
        public void ShowMenuInterface(bool canContinue, bool arefilesSaved, bool hasPlayerReachAnEnding, UIAnimComplete callback)
        {
            animComplete = callback;

            m_canContinuePlay = canContinue;
            if (canContinue == true)
            {
                m_seletedOptionIndex = 0;
            }
            else
            {
                m_seletedOptionIndex = 1;
            }
            
            if (hasPlayerReachAnEnding == true)
            {
                // Activates the parent of the endings text at index 4 so the whole row appears;
                // TextRectTransform is the shadow text's transform.
                m_menuTexts[4].TextRectTransform.parent.gameObject.SetActive(true);
            }

            m_hasPlayerReachAnEnding = hasPlayerReachAnEnding;

            // Tweens the _Threshold and _DissolveFadeWidth shader floats to fixed targets over 0.9
            // seconds.
            m_bgMaterial.DOFloat(0.422f, "_Threshold", 0.9f).SetEase(Ease.InOutSine);
            m_bgMaterial.DOFloat(0.502f, "_DissolveFadeWidth", 0.9f).SetEase(Ease.InOutSine);

            ShowMenuItems(canContinue, arefilesSaved, delegate 
            {
                   HighlightCurrentText(m_seletedOptionIndex, delegate
                {
                    m_mainMenuViewState = MainMenuViewState.SHOWN;
                    animComplete.Invoke();
                });
            });
        }

        /// <summary>
        /// Fades every text and its arrows out over m_fadeDuration while shrinking the arrows to
        /// 0.6 width; the left arrow uses a negative scale so it stays mirrored.
        /// </summary>
        public void HideMenuInterface(UIAnimComplete callback)
        {
            for (int i = 0; i < m_menuTexts.Count; i++)
            {
                m_menuTexts[i].FadeTextAlphaTo(0, m_fadeDuration);
                m_rightArrowsImage[i].DOFade(0, m_fadeDuration).SetEase(Ease.InOutSine);
                m_rightArrowsRect[i].DOScaleX(0.6f, 0.25f).SetEase(Ease.InOutSine);
                m_leftArrowsImage[i].DOFade(0, m_fadeDuration).SetEase(Ease.InOutSine);
                m_leftArrowsRect[i].DOScaleX(-0.6f, 0.25f).SetEase(Ease.InOutSine);

                // The callback fires synchronously once the last item's tweens have started, so
                // the next screen opens while this one is still fading.
                if(i ==m_menuTexts.Count-1 && callback != null)
                {
                    callback.Invoke();
                }
            }
        }

        /// <summary>
        /// Example with six options, continue allowed and no ending reached: from 3 the index
        /// becomes 4 and is skipped to 5; from 5 it becomes 6 and wraps to 0.
        /// </summary>
        public void SelectNextMenu(UIAnimComplete callback = null)
        {
            m_seletedOptionIndex++;
            // Saltando el Menu de Final
            if (!m_hasPlayerReachAnEnding && m_seletedOptionIndex == 4)
            {
                m_seletedOptionIndex++;
            }

            if (m_seletedOptionIndex >= m_menuTexts.Count)
            {
                if (m_canContinuePlay)
                {
                    m_seletedOptionIndex = 0;
                }
                else
                {
                    m_seletedOptionIndex = 1;
                }
            }
            HighlightCurrentText(m_seletedOptionIndex, callback);
        }
        
        /// <summary>
        /// Example without continue: from 1 the index drops to 0, which is not selectable, so it
        /// wraps to 5. Without an ending, moving up from 5 gives 4, which steps back to 3.
        /// </summary>
        public void SelectPreviousMenu(UIAnimComplete callback = null)
        {
            m_seletedOptionIndex--;
            if ((m_seletedOptionIndex == 0 && !m_canContinuePlay) || m_seletedOptionIndex < 0)
            {
                m_seletedOptionIndex = 5;
            }
            // Saltando el Menu de Final
            if (!m_hasPlayerReachAnEnding && m_seletedOptionIndex == 4)
            {
                m_seletedOptionIndex--;
            }
            HighlightCurrentText(m_seletedOptionIndex, callback);
        }
        
        /// <summary>
        /// Fades in every text starting at index 0 when continue is possible, otherwise starting at
        /// index 1. The load option at index 2 is then tinted white or grey to show whether any
        /// save exists; the controller ignores selecting it when there are none.
        /// </summary>
        private void ShowMenuItems(bool canContinue, bool areFilesSaved, UIAnimComplete callback = null)
        {
            // If player can continue the game
            if (canContinue)
            {
                for (int i = 0; i < m_menuTexts.Count; i++)
                {
                    m_menuTexts[i].FadeTextAlphaTo(1, m_fadeDuration);
                    if (i == m_menuTexts.Count - 1 && callback != null)
                    {
                        callback.Invoke();
                    }
                }
            }
            // If player can't continue the game
            else
            {
                for (int i = 1; i < m_menuTexts.Count; i++)
                {                    
                    m_menuTexts[i].FadeTextAlphaTo(1, m_fadeDuration);
                    if (i == m_menuTexts.Count - 1 && callback != null)
                    {
                        callback.Invoke();
                    }
                }
            }

            // Check if saved games
            if (areFilesSaved == true)
            {
                m_menuTexts[2].SetTextColor(Color.white, m_fadeDuration);
            }
            else
            {
                m_menuTexts[2].SetTextColor(Color.grey, m_fadeDuration);
            }
        }

        /// <summary>
        /// Enlarges the text at index to m_highlightScale and shows its arrows at full width and
        /// opacity. Every other option returns to m_noHighlightScale with its arrows shrunk to 0.6
        /// width and faded out. All of these tweens take 0.25 seconds.
        /// </summary>
        private void HighlightCurrentText(int index, UIAnimComplete callback = null)
        {
            for (int i = 0; i < m_menuTexts.Count; i++)
            {
                if (i == index)
                {                    
                    // Set current text size
                    m_menuTexts[i].TweenSize(m_highlightScale, 0.25f);    

                    // Show Right arrow
                    m_rightArrowsRect[i].DOScaleX(1, 0.25f).SetEase(Ease.InOutSine);
                    m_rightArrowsImage[i].DOFade(1, 0.25f).SetEase(Ease.InOutSine);
                    // Show Left arrow
                    m_leftArrowsRect[i].DOScaleX(-1, 0.25f).SetEase(Ease.InOutSine);
                    m_leftArrowsImage[i].DOFade(1, 0.25f).SetEase(Ease.InOutSine);
                }
                else
                {
                    // Reset size
                    m_menuTexts[i].TweenSize(m_noHighlightScale, 0.25f);

                    // Remove Right arrow
                    m_rightArrowsRect[i].DOScaleX(0.6f, 0.25f).SetEase(Ease.InOutSine);
                    m_rightArrowsImage[i].DOFade(0, 0.25f).SetEase(Ease.InOutSine);
                    // Remove Left arrow
                    m_leftArrowsRect[i].DOScaleX(-0.6f, 0.25f).SetEase(Ease.InOutSine);
                    m_leftArrowsImage[i].DOFade(0, 0.25f).SetEase(Ease.InOutSine);
                }
                // The callback runs as soon as the last item's tweens have started, so the
                // controller's AllowInput fires before the 0.25-second animation ends.
                if (i == m_menuTexts.Count - 1 && callback != null)
                {
                    callback.Invoke();
                }
            }
        }

        private void Init()
        {
            // Get Components
            m_verticalLayoutGroup = GetComponentInChildren<VerticalLayoutGroup>();

            // Clear text alphas
            foreach (MenuText menu in m_menuTexts)
            {
                menu.SetTextAlphaTo(0);
            }

            for (int i = 0; i < m_rightArrowsRect.Count; i++)
            {
                m_rightArrowsImage.Add(m_rightArrowsRect[i].GetComponent<Image>());
                m_leftArrowsImage.Add(m_leftArrowsRect[i].GetComponent<Image>());
            }

            for (int i = 0; i < m_rightArrowsRect.Count; i++)
            {
                // Only alpha is set to 0. The arrow's RGB from the scene is kept, so later DOFade
                // calls bring back its original color.
                m_rightArrowsImage[i].color = new Color(m_rightArrowsImage[i].color.r,
                    m_rightArrowsImage[i].color.g, m_rightArrowsImage[i].color.b, 0);
                m_leftArrowsImage[i].color = new Color(m_leftArrowsImage[i].color.r,
                    m_leftArrowsImage[i].color.g, m_leftArrowsImage[i].color.b, 0);
            }
        }
    }
}
