/*
 * Drives a book-style menu that shows one ending per spread, with two numbered pages per spread.
 * ShowEndingsMenu rebuilds the unlocked list from PlayerPrefs, fills the first spread and opens
 * the book. A small state machine, polled in Update, then accepts right, left and back input only
 * in AWAITINPUT while m_allowInput is set. Each page turn clears m_allowInput, fades the content
 * out, swaps the sprite and Ink text, plays an animator trigger and fades back in, and only then
 * re-enables input. Closing fades everything out and hands control back to the menu manager after
 * half a second.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FMODUnity;
using Unwilling.Input;
using Unwilling.Ink;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.UI.Ending
{
    public class EndingManagerCanvas : MonoBehaviour
    {
        [SerializeField]
        private Unwilling.Menu.MenuManager m_menuManager;

        [SerializeField]
        private Animator m_endingBookAnimator;

        [SerializeField]
        private Image m_fadeImage;
        [SerializeField]
        private Image m_bookImage;

        [SerializeField]
        private Image m_rightEndingImage;

        [SerializeField]
        private Text m_endingRightText;
        [SerializeField]
        private Text m_endingLeftText;
        [SerializeField]
        private Text m_rightNumberPageText;
        [SerializeField]
        private Text m_lefttNumberPageText;

        [SerializeField]
        private Sprite m_blockedPage;

        [Header("UI SFX")]
        [EventRef, SerializeField]
        private string m_closeMainMenuInterfaceSound;
        [EventRef, SerializeField]
        private string m_moveSound;

        /// <summary>
        /// Zero-based spread index, kept between 0 and 9 by the page-turn methods; it is also the
        /// position read in m_endingsUnlockedList.
        /// </summary>
        private int m_indexToShow;

        private float m_timerToEndCredits;

        /// <summary>
        /// Only AWAITINPUT does anything in Update; HIDDEN and ANIMATION just let the tweens and
        /// animator run.
        /// </summary>
        private enum EndingState
        {
            HIDDEN,
            ANIMATION,
            AWAITINPUT
        }

        private EndingState m_endingState;

        /// <summary>
        /// Set only when a fade-in completes and cleared at the start of every page turn or close,
        /// so input pressed mid-tween is ignored.
        /// </summary>
        private bool m_allowInput;

        /// <summary>
        /// Indexed by the position j found in m_endingVariablesToChek, so this list and the knot
        /// list need an entry for each of its ten names.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_listOfAllEndingSprites = new List<Sprite>();
        [SerializeField]
        private List<string> m_listOfAllEndingKnots = new List<string>();

        /// <summary>
        /// Holds indices into the sprite and knot lists, in the order of the save slots that hold
        /// them; it is rebuilt on every ShowEndingsMenu call.
        /// </summary>
        private List<int> m_endingsUnlockedList = new List<int>();

        /// <summary>
        /// A saved ending string counts only if it equals one of these names exactly, and its
        /// position here becomes the sprite and knot index.
        /// </summary>
        private string[] m_endingVariablesToChek = new string[] { "juliet", "julietf", "carromato", "doris", "secreto", "secretof", "harriet", "harrietf", "cthulhu", "saul" };

        #region UNITY EVENTS
        void Awake()
        {
            // Hides all graphics before the first frame, so the book opens from transparent.
            Init();
        }

        void Update()
        {
            UpdateEndingState();
        }
        #endregion

        #region PUBLIC METHODS
        public void ShowEndingsMenu()
        {
            // Must run first, because every lookup below reads the freshly built list.
            CheckEndingsFinished();

            // Always reopens at the first spread, which holds pages 1 and 2.
            m_indexToShow = 0;
            if (m_endingsUnlockedList.Count > m_indexToShow)
            {
                m_rightEndingImage.sprite = m_listOfAllEndingSprites[m_endingsUnlockedList[m_indexToShow]];
                // GoToKnot must come before GetNextStoryText, which reads from the knot just
                // selected; the left text is fetched separately and then has its first line
                // replaced.
                Singleton<InkManager>.Instance.GoToKnot(m_listOfAllEndingKnots[m_endingsUnlockedList[m_indexToShow]]);
                m_endingRightText.text = Singleton<InkManager>.Instance.GetNextStoryText();
                m_endingLeftText.text = Singleton<InkManager>.Instance.GetFirstStringFromKnot(m_listOfAllEndingKnots[m_endingsUnlockedList[m_indexToShow]]);
                RemoveFirstLineInString();
            }
            else
            {
                // With no unlocked endings, only the blocked sprite is set and the texts keep
                // whatever they already held.
                m_rightEndingImage.sprite = m_blockedPage;
            }
            m_lefttNumberPageText.text = 1.ToString();
            m_rightNumberPageText.text = 2.ToString();
            m_endingState = EndingState.ANIMATION;
            m_endingBookAnimator.SetTrigger("OpenBook");
            // The 1.5 s wait lets the OpenBook animation play before the content fades in over 0.3
            // s; input opens only when the image fade completes.
            DOTween.Sequence().AppendInterval(1.5f).AppendCallback(() =>
            {
                m_endingRightText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                m_endingLeftText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                m_rightNumberPageText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                m_lefttNumberPageText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                m_rightEndingImage.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    m_allowInput = true;
                    m_endingState = EndingState.AWAITINPUT;

                });
            });
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Polled every frame; input is checked only while waiting with m_allowInput set.
        /// </summary>
        private void UpdateEndingState()
        {
            switch (m_endingState)
            {
                case EndingState.HIDDEN:

                    break;
                case EndingState.ANIMATION:

                    break;
                case EndingState.AWAITINPUT:
                    if (m_allowInput)
                    {
                        CheckForInput();
                    }

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Checked in the order right, left, back, so at most one action runs per frame. The move
        /// sound plays even when the page is already at its limit and nothing turns.
        /// </summary>
        private void CheckForInput()
        {
            if (Singleton<InputRewiredManager>.Instance.Right_KeyPressed)
            {
                MoveNextPage();
                RuntimeManager.PlayOneShot(m_moveSound);
            }
            else if (Singleton<InputRewiredManager>.Instance.Left_KeyPressed)
            {
                MovePreviousPage();
                RuntimeManager.PlayOneShot(m_moveSound);
                
            }
            else if (Singleton<InputRewiredManager>.Instance.B_ButtonPressed || Singleton<InputRewiredManager>.Instance.ESCAPE_ButtonDown)
            {
                CloseLoadGameInterface();
                RuntimeManager.PlayOneShot(m_closeMainMenuInterfaceSound);
            }
        }

        private void MoveNextPage()
        {
            // The limit of 9 gives ten spreads, one per ending name; at index 9 the call does
            // nothing.
            if (m_indexToShow < 9)
            {
                m_allowInput = false;
                // The index advances before the fade-out so that the completion callback fills the
                // new spread.
                m_indexToShow++;

                m_endingRightText.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_endingLeftText.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_rightEndingImage.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_rightNumberPageText.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_lefttNumberPageText.DOFade(0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    if (m_endingsUnlockedList.Count > m_indexToShow)
                    {
                        m_rightEndingImage.sprite = m_listOfAllEndingSprites[m_endingsUnlockedList[m_indexToShow]];
                        Singleton<InkManager>.Instance.GoToKnot(m_listOfAllEndingKnots[m_endingsUnlockedList[m_indexToShow]]);
                        m_endingRightText.text = Singleton<InkManager>.Instance.GetNextStoryText();
                        m_endingLeftText.text = Singleton<InkManager>.Instance.GetFirstStringFromKnot(m_listOfAllEndingKnots[m_endingsUnlockedList[m_indexToShow]]);
                        RemoveFirstLineInString();
                    }
                    else
                    {
                        // A spread past the unlocked count shows the blocked sprite, and its texts
                        // stay faded out below.
                        m_rightEndingImage.sprite = m_blockedPage;
                    }

                    // Spread n shows pages 2n+1 and 2n+2; for example, index 3 gives 7 on the left
                    // and 8 on the right.
                    m_rightNumberPageText.text = ((m_indexToShow * 2) + 2).ToString();
                    m_lefttNumberPageText.text = ((m_indexToShow * 2) + 1).ToString();
                    m_endingBookAnimator.SetTrigger("NextPage");

                    // The 0.3 s gap lets the NextPage animation start before the content returns;
                    // completion of the right page-number fade re-enables input.
                    DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
                    {
                        if (m_endingsUnlockedList.Count > m_indexToShow)
                        {
                            m_endingRightText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                            m_endingLeftText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                        }

                        m_rightEndingImage.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                        m_lefttNumberPageText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                        m_rightNumberPageText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
                        {
                            m_allowInput = true;
                            m_endingState = EndingState.AWAITINPUT;

                        });
                    });
                });
            }
        }

        private void MovePreviousPage()
        {
            // Mirrors MoveNextPage, with a lower limit of 0 and the PreviousPage trigger.
            if (m_indexToShow > 0)
            {
                m_allowInput = false;
                m_indexToShow--;

                m_endingRightText.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_endingLeftText.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_rightEndingImage.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_rightNumberPageText.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_lefttNumberPageText.DOFade(0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    if (m_endingsUnlockedList.Count > m_indexToShow)
                    {
                        m_rightEndingImage.sprite = m_listOfAllEndingSprites[m_endingsUnlockedList[m_indexToShow]];
                        Singleton<InkManager>.Instance.GoToKnot(m_listOfAllEndingKnots[m_endingsUnlockedList[m_indexToShow]]);
                        m_endingRightText.text = Singleton<InkManager>.Instance.GetNextStoryText();
                        m_endingLeftText.text = Singleton<InkManager>.Instance.GetFirstStringFromKnot(m_listOfAllEndingKnots[m_endingsUnlockedList[m_indexToShow]]);
                        RemoveFirstLineInString();
                    }
                    else
                    {
                        m_rightEndingImage.sprite = m_blockedPage;
                    }


                    m_rightNumberPageText.text = ((m_indexToShow * 2) + 2).ToString();
                    m_lefttNumberPageText.text = ((m_indexToShow * 2) + 1).ToString();
                    m_endingBookAnimator.SetTrigger("PreviousPage");
                    DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
                    {
                        if (m_endingsUnlockedList.Count > m_indexToShow)
                        {
                            m_endingLeftText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                            m_endingRightText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                        }

                        m_rightEndingImage.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                        m_lefttNumberPageText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine);
                        m_rightNumberPageText.DOFade(1.0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(() =>
                        {
                            m_allowInput = true;
                            m_endingState = EndingState.AWAITINPUT;
                        });
                    });
                });
            }
        }

        private void CloseLoadGameInterface()
        {
            // Clearing input and setting ANIMATION first stops any page turn from starting during
            // the close; after 0.5 s the state becomes HIDDEN and the main menu is shown.
            m_allowInput = false;
            m_endingState = EndingState.ANIMATION;
            m_endingBookAnimator.SetTrigger("CloseBook");
            m_rightNumberPageText.DOFade(0, 0.3f).SetEase(Ease.InOutSine);
            m_lefttNumberPageText.DOFade(0, 0.3f).SetEase(Ease.InOutSine);
            m_endingRightText.DOFade(0, 0.3f).SetEase(Ease.InOutSine);
            m_endingLeftText.DOFade(0, 0.3f).SetEase(Ease.InOutSine);
            m_rightEndingImage.DOFade(0, 0.3f).SetEase(Ease.InOutSine);
            DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
            {
                m_endingState = EndingState.HIDDEN;
                m_menuManager.ShowMainMenu();

            });
        }

        private void CheckEndingsFinished()
        {
            // Reads keys Ending0 to Ending9, because the loop bound is the name array's length,
            // and skips the default "null". Each stored name is matched against the array and its
            // position is added. For example, if Ending0 holds "doris" and Ending1 holds "juliet",
            // the list becomes [3, 0]. Unknown names add nothing, and a name stored in two slots
            // is added twice.
            m_endingsUnlockedList.Clear();
            for (int i = 0; i < m_endingVariablesToChek.Length; i++)
            {

                if (!PlayerPrefs.GetString("Ending" + i, "null").Equals("null"))
                {

                    for (int j = 0; j < m_endingVariablesToChek.Length; j++)
                    {
                        if (m_endingVariablesToChek[j].Equals(PlayerPrefs.GetString("Ending" + i, "null")))
                        {
                            m_endingsUnlockedList.Add(j);
                            break;
                        }
                    }
                }
            }
        }

        private void RemoveFirstLineInString()
        {
            // Splits on every character of Environment.NewLine separately, then drops the first
            // piece.
            var str = (from l in m_endingLeftText.text.Split(System.Environment.NewLine.ToCharArray()) select l).Skip(1).ToArray();
            // The first line is replaced by the EndingName value for the current spread index, or
            // "null" when that key is missing; the key uses the spread index, not the ending index
            // from m_endingsUnlockedList.
            m_endingLeftText.text = (PlayerPrefs.GetString("EndingName" + m_indexToShow, "null")) + System.Environment.NewLine + string.Join(System.Environment.NewLine, str);
        }

        private void Init()
        {
            //INIT TEXTS VARIABLES TO HIDDEN STATE
            m_bookImage.color = new Color(m_bookImage.color.r, m_bookImage.color.g, m_bookImage.color.b, 0);
            // Only alpha is zeroed, so each element keeps its color; the fade-ins of the texts and
            // ending image restore it to 1.
            m_rightEndingImage.color = new Color(m_rightEndingImage.color.r, m_rightEndingImage.color.g, m_rightEndingImage.color.b, 0);
            m_endingRightText.color = new Color(m_endingRightText.color.r, m_endingRightText.color.g, m_endingRightText.color.b, 0);
            m_endingLeftText.color = new Color(m_endingLeftText.color.r, m_endingLeftText.color.g, m_endingLeftText.color.b, 0);
            m_rightNumberPageText.color = new Color(m_rightNumberPageText.color.r, m_rightNumberPageText.color.g, m_rightNumberPageText.color.b, 0);
            m_lefttNumberPageText.color = new Color(m_lefttNumberPageText.color.r, m_lefttNumberPageText.color.g, m_lefttNumberPageText.color.b, 0);
            m_fadeImage.color = new Color(m_fadeImage.color.r, m_fadeImage.color.g, m_fadeImage.color.b, 0);
        }
        #endregion
    }

}
