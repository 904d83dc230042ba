/*
 * Shows dialogue lines and choice lists on TextWithShadow elements and turns player input into
 * advancing or choosing. ShowNextMainText animates one line and, when it finishes, shows a
 * bouncing arrow and waits for the A button. ShowNextChoicesText animates up to
 * m_choicesText.Count choices and enables up/down highlighting once every choice animation has
 * ended. In both modes Update reacts only while the UI is not paused; it fades the active text out
 * and then runs the callback stored by the last Show call. m_textMode tells HideCurrentActiveText
 * which elements to fade, and ChoiceSelected keeps the highlighted index after a choice.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Polyglot;

using Unwilling.Input;
using Unwilling.Audio;
using Unwilling.Utils;

namespace Unwilling.UI.Dialogue
{
    public class DialogueText : MonoBehaviour
    {
        // CHOICES TEXTS SHOULD BE ALL "TextWithShadow" GAMEOBJECTS OR ALL "TextWithShadowLocalized" GAMEOBJECTS
        // NEVER MIX THEM!!!!!

        UIExtensions.UIAnimComplete textAnimComplete = null;

        [SerializeField] private TextWithShadow m_mainText = null;
        [SerializeField] private List<TextWithShadow> m_choicesText = null;

        [SerializeField] private Image m_arrow = null;
        [SerializeField] private RectTransform m_arrowUpperPos = null;
        [SerializeField] private RectTransform m_arrowLowerPos = null;
        private float m_defaultArrowPosY = 0f;

        private float m_textFadeDuration = 0.3f;
        private float m_arrowFadeDuration = 0.3f;
        private float m_arrowAnimDuration = 0.6f;

        private enum TextMode
        {
            SINGLE,
            MULTIPLE
        }
        private TextMode m_textMode = TextMode.SINGLE;

        /// <summary>
        /// Index of the last valid choice, not the number of choices: 3 choices store 2.
        /// </summary>
        private int m_currentChoiceCount = 0;
        /// <summary>
        /// Counts finished choice animations until they reach m_currentChoiceCount.
        /// </summary>
        private int m_currentChoiceAnimsEnded = 0;
        private int m_currentlyHighlightedChoice = 0;
        public int ChoiceSelected { get { return m_currentlyHighlightedChoice; } }
        
        /// <summary>
        /// Raised by the last choice animation and by the main-text animation respectively; Update
        /// polls both each frame.
        /// </summary>
        private bool m_choicesCanBeHighlighted = false;
        private bool m_waitingForInputToContinue = false;

        [EventRef]
        [SerializeField] private string m_changeChoiceSound = "";

        private void Start()
        {
            Initialize();
        }

        private void Update()
        {
            if( m_choicesCanBeHighlighted )
            {
                CheckForChoiceSelection();
            }

            // The waiting flag is set only after a single line finishes animating, so this branch
            // does not run in choice mode.
            if( m_waitingForInputToContinue && Singleton<InputRewiredManager>.Instance.A_ButtonPressed &&
                Singleton<UIManager>.Instance.State != UIManager.UIState.PAUSE )
            {
                HideArrow();
                HideCurrentActiveText( TextAnimEnded );
            }
        }

        // Called from: DialoguePanelController.cs::DisplayNextPhrase
        public void ShowNextMainText( string nextText, string speakerSound, UIExtensions.UIAnimComplete callback = null )
        {
            m_textMode = TextMode.SINGLE;
            textAnimComplete = callback;
            
            m_mainText.ChangeTextTo(nextText);
            // The arrow and the input wait start only when the text animation calls back, so
            // pressing A mid-animation does nothing here.
            m_mainText.StartTextAnimation(() => {
                m_waitingForInputToContinue = true;
                ShowArrowAnimated();
            }, speakerSound);
        }

        // Called from: DialoguePanelController.cs::DisplayNextPhrase
        public void ShowNextChoicesText( List<string> nextChoices, UIExtensions.UIAnimComplete callback = null )
        {
            m_textMode = TextMode.MULTIPLE;
            textAnimComplete = callback;

            m_currentlyHighlightedChoice = 0;
            m_currentChoiceCount = nextChoices.Count - 1;

            for (int i = 0; i < m_choicesText.Count; ++i)
            {
                if(i < nextChoices.Count )
                {
                    m_choicesText[i].ChangeTextTo(nextChoices[i]);
                    // Each finished animation reports to the counter, and highlighting is enabled
                    // only after the last one.
                    m_choicesText[i].StartTextAnimation(CheckIfAllChoiceAnimsHaveEnded, null);
                    m_choicesText[i].HighlightText(i == 0);
                }
                else
                {
                    // Slots past the new list are blanked so choices from an earlier list do not
                    // remain visible.
                    m_choicesText[i].ChangeTextTo(string.Empty);
                }
            }
        }
        
        // Called from: DialoguePanelController.cs::EndDialogue
        public void ResetAllTexts()
        {
            Initialize();
        }

        // Called from: DialoguePanelController.cs::DisplayNextPhrase
        public void HideCurrentActiveText( UIExtensions.UIAnimComplete callback = null )
        {
            m_waitingForInputToContinue = false;
            switch (m_textMode)
            {
                case TextMode.SINGLE:
                {
                    m_mainText.FadeTextAlphaTo( 0f, m_textFadeDuration, () =>
                    {
                        m_mainText.SetShaderParamsToHideText();
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                }
                break;
                case TextMode.MULTIPLE:
                {
                    // Only the first choice's fade will be watched for callback
                    m_choicesText[ 0 ].FadeTextAlphaTo(0f, m_textFadeDuration, () =>
                    {
                        m_choicesText[ 0 ].SetShaderParamsToHideText();
                        if (callback != null)
                        {
                            callback();
                        }
                    } );
                    // Remaining slots, blank ones included, fade over the same duration but report
                    // nothing.
                    for (int i = 1; i < m_choicesText.Count; ++i)
                    {
                        m_choicesText[ i ].FadeTextAlphaTo(0f, m_textFadeDuration, m_choicesText[ i ].SetShaderParamsToHideText);
                    }
                }
                break;
            default: break;
            }          
        }

        private void TextAnimEnded()
        {
            if (textAnimComplete != null)
            {
                textAnimComplete();
            }
        }
        private void CheckIfAllChoiceAnimsHaveEnded()
        {
            // With 3 choices m_currentChoiceCount is 2: the first two completions raise the
            // counter to 1 and 2, and the third finds 2 >= 2, resets it and enables highlighting.
            if( m_currentChoiceAnimsEnded >= m_currentChoiceCount )
            {                
                m_currentChoiceAnimsEnded = 0;
                m_choicesCanBeHighlighted = true;
            }
            else
            {
                m_currentChoiceAnimsEnded++;
            }
        }

        private void CheckForChoiceSelection()
        {
            // Up takes priority over Down, and Down over A, when several are pressed in the same
            // frame.
            if (Singleton<UIManager>.Instance.State != UIManager.UIState.PAUSE)
            {
                if (Singleton<InputRewiredManager>.Instance.Up_KeyPressed)
                {
                    HighlightUpChoice();
                }
                else if (Singleton<InputRewiredManager>.Instance.Down_KeyPressed)
                {
                    HighlightDownChoice();
                }
                else if (Singleton<InputRewiredManager>.Instance.A_ButtonPressed)
                {
                    ChoiceHasBeenSelected();
                }
            }
        }
        private void HighlightDownChoice()
        {
            m_choicesText[ m_currentlyHighlightedChoice ].HighlightText(false);
            
            // Wraps from the last choice back to the first; with 3 choices, index 2 goes to 0.
            if (m_currentlyHighlightedChoice >= m_currentChoiceCount)
            {
                m_currentlyHighlightedChoice = 0;
            }
            else
            {
                m_currentlyHighlightedChoice++;
            }
            
            m_choicesText[m_currentlyHighlightedChoice].HighlightText(true);
            RuntimeManager.PlayOneShot(m_changeChoiceSound);
        }
        private void HighlightUpChoice()
        {
            m_choicesText[m_currentlyHighlightedChoice].HighlightText(false);
            
            // Wraps from the first choice to the last valid index.
            if (m_currentlyHighlightedChoice <= 0)
            {
                m_currentlyHighlightedChoice = m_currentChoiceCount;
            }
            else
            {
                m_currentlyHighlightedChoice--;
            }
            
            m_choicesText[m_currentlyHighlightedChoice].HighlightText(true);
            RuntimeManager.PlayOneShot(m_changeChoiceSound);
        }
        private void ChoiceHasBeenSelected()
        {
            // Cleared first so further input is ignored while the text fades;
            // m_currentlyHighlightedChoice keeps the chosen index for ChoiceSelected.
            m_choicesCanBeHighlighted = false;

            HideArrow();
            HideCurrentActiveText( TextAnimEnded );
        }    

        private void ShowArrowAnimated()
        {
            // Kills the previous looping move so repeated calls do not stack tweens on the arrow's
            // transform.
            m_arrow.rectTransform.DOKill();
            m_arrow.rectTransform.localPosition = m_arrowLowerPos.localPosition;
            m_arrow.DOFade(1, m_arrowFadeDuration).SetEase(Ease.InOutSine);
            
            // Position animation
            m_arrow.rectTransform.DOLocalMoveY(m_arrowUpperPos.localPosition.y, m_arrowAnimDuration)
                .SetEase( Ease.OutCubic ).SetLoops(-1, LoopType.Yoyo);
        }
        private void HideArrow()
        {
            // The looping move is killed only after the fade ends, so the arrow keeps bouncing
            // while it fades out.
            m_arrow.DOFade(0, m_arrowFadeDuration).SetEase( Ease.InOutSine ).OnComplete( () => m_arrow.rectTransform.DOKill());
        }

        /// <summary>
        /// Runs at Start and from ResetAllTexts: it makes the arrow transparent, then empties every
        /// text and hides it through its shader params.
        /// </summary>
        private void Initialize()
        {  
            m_arrow.color = new Color(1, 1, 1, 0);
            m_defaultArrowPosY = m_arrow.rectTransform.localPosition.y;
            HideArrow();

            m_mainText.ChangeTextTo(string.Empty);
            m_mainText.SetShaderParamsToHideText();
            foreach(TextWithShadow t in m_choicesText)
            {
                t.ChangeTextTo(string.Empty);
                t.SetShaderParamsToHideText();
            }
        }
    }
}
