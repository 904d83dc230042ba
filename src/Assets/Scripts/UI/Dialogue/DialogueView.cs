/*
 * Drives the dialogue screen: it fades a background image, opens a panel, shows up to two speaker
 * portraits and sends either a single line or a list of choices to a text component. A caller
 * first sets the story type and speakers with SetInitSpeakers, then opens the interface, stores
 * text with SetNextText before each ShowNextText, switches which speaker is highlighted, and
 * finally hides everything. The story type and the stored speaker names are shared state that
 * every method checks: JUST_TEXT shows no speakers, DESCRIPTION shows only the left one, and an
 * empty right-speaker name skips every right-speaker call. Opening and closing chain animations
 * through completion callbacks, and the caller's callback is handed to a late step of each chain.
 */
using DG.Tweening;
using FMODUnity;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Unwilling.Save;
using Unwilling.ScriptableObjects;
using Unwilling.Utils;

namespace Unwilling.UI.Dialogue
{
    public class DialogueView : MonoBehaviour 
    {
        #region Events
        private UIExtensions.UIAnimComplete DialogueControllerCallback;
        #endregion Events

        #region Variables
        // References to other UI elements
        [SerializeField]
        private Image m_bgImage;
        [SerializeField] DialogueNotification m_notebookNotification;
        [SerializeField] DialogueNotification m_notebookSideNotification;
        [SerializeField] DialogueExitLabel m_closeDialogueImage;
        [SerializeField] DialoguePanel m_dialoguePanel;
        [SerializeField] DialogueText m_dialogueText;
        [SerializeField] SpeakerL m_speakerL;
        [SerializeField] SpeakerR m_speakerR;

        // Data
        [SerializeField]
        private float m_proportionTransitionsSpeed = 1f;
        /// <summary>
        /// Multiplied by m_proportionTransitionsSpeed for every background fade, so the defaults
        /// give 0.5 * 1 = 0.5 seconds, and a factor of 2 gives a 1 second fade.
        /// </summary>
        private float m_bgImageFadeDuration = 0.5f;

        /// <summary>
        /// An empty right name means there is no right speaker, and the show, hide, highlight and
        /// swap methods all test for it.
        /// </summary>
        private string m_leftSpeakerName = string.Empty;
        private string m_rightSpeakerName = string.Empty;

        /// <summary>
        /// Lines for the next ShowNextText call. One entry is shown as a main line unless choosing
        /// is allowed, and one to four entries are shown as choices.
        /// </summary>
        private List<string> m_nextDialogueText = new List<string>();

        /// <summary>
        /// Set only by SetInitSpeakers. It decides whether speakers appear at all (not for
        /// JUST_TEXT) and whether the right one can (not for DESCRIPTION).
        /// </summary>
        private DialogueManager.StoryType m_storyType;
        #endregion Variables

        #region Setup

        [SerializeField]
        private DialogueViewDataSO m_dialogueViewData;

        [EventRef, SerializeField] private string m_openDialogueInterfaceSound;
        [EventRef, SerializeField] private string m_closeDialogueInterfaceSound;

        /// <summary>
        /// True while the left speaker, the right speaker or the panel is still animating.
        /// </summary>
        public bool IsInAnimation { get { return m_speakerL.IsInAnimation || m_speakerR.IsInAnimation || m_dialoguePanel.IsInAnimation; } }

        #endregion Setup



        /// <summary>
        /// Awake runs when the object loads, so the overlay starts hidden before any dialogue
        /// method is called.
        /// </summary>
        void Awake()
        {
            Init();
        }

        #region Public Functions
        /// <summary>
        /// For JUST_TEXT only the story type is stored, and the speaker names and portraits keep
        /// their earlier values. Otherwise the left name is stored as given, which may be null, and
        /// a null right speaker is treated as empty.
        /// </summary>
        public void SetInitSpeakers(DialogueManager.StoryType storyType, string leftSpeaker = null, string rightSpeaker = null)
        {
            m_storyType = storyType;

            if (m_storyType != DialogueManager.StoryType.JUST_TEXT)
            {
                // Left speaker
                m_leftSpeakerName = leftSpeaker;

                // Right speaker
                if (rightSpeaker == null)
                    rightSpeaker = string.Empty;

                // The right name is stored only when one is given and the story type is not
                // DESCRIPTION.
                if (rightSpeaker != string.Empty && m_storyType != DialogueManager.StoryType.DESCRIPTION)
                {
                    m_rightSpeakerName = rightSpeaker;
                }

                m_speakerL.SetText(m_leftSpeakerName);

                if (rightSpeaker != string.Empty && m_storyType != DialogueManager.StoryType.DESCRIPTION)
                {
                    m_speakerR.SetText(m_rightSpeakerName);
                }
                else if (rightSpeaker == string.Empty)
                {
                    // Clearing the stored right name makes the later right-speaker checks in this
                    // class skip the right slot.
                    m_rightSpeakerName = string.Empty;
                }

                // Check speakers images
                Sprite strangerSprite = m_dialogueViewData.CharData.First(x => x.charName == "STRANGER").charPortraitSprite;

                // The STRANGER portrait fetched just above uses First, which throws when the data
                // has no such entry. It stands in for any speaker whose name matches a character's
                // shadow name. The loop does not stop at a match, so a later matching entry
                // overwrites portraits set by an earlier one.
                foreach (var p in m_dialogueViewData.CharData)
                {
                    // Left side
                    if (p.charName == m_leftSpeakerName || (m_leftSpeakerName == "PLAYER" && p.charName == "HENRIETTA"))
                    {
                        // "PLAYER" resolves by the saved gender: the PLAYER entry if male, the
                        // HENRIETTA entry otherwise. Example: a female save with left speaker
                        // "PLAYER" matches the PLAYER entry in the outer test, but none of these
                        // branches take it, so only the HENRIETTA entry sets the portraits.
                        if (m_leftSpeakerName == "PLAYER" && SaveGameManager.Instance.IsPlayerMale && p.charName == "PLAYER")
                        {
                            m_speakerL.SetImgPortrait(p.charPortraitSprite);
                            m_speakerL.SetImgClosedEyesPortrait(p.charPortraitClosedEyesSprite);
                        }
                        else if (m_leftSpeakerName == "PLAYER" && !SaveGameManager.Instance.IsPlayerMale && p.charName == "HENRIETTA")
                        {
                            m_speakerL.SetImgPortrait(p.charPortraitSprite);
                            m_speakerL.SetImgClosedEyesPortrait(p.charPortraitClosedEyesSprite);
                        }
                        else if (m_leftSpeakerName != "PLAYER")
                        {
                            m_speakerL.SetImgPortrait(p.charPortraitSprite);
                            m_speakerL.SetImgClosedEyesPortrait(p.charPortraitClosedEyesSprite);
                        }
                    }
                    else if (p.charShadowName == m_leftSpeakerName)
                    {
                        // Shadow-name speakers get the stranger portrait and no closed-eyes
                        // portrait.
                        m_speakerL.SetImgPortrait(strangerSprite);
                        m_speakerL.SetImgClosedEyesPortrait(null);
                    }

                    // The right side uses the same name and shadow-name matching, without the
                    // player gender special case.
                    if (rightSpeaker != string.Empty && m_storyType != DialogueManager.StoryType.DESCRIPTION)
                    {
                        if (p.charName == m_rightSpeakerName)
                        {
                            m_speakerR.SetImgPortrait(p.charPortraitSprite);
                            m_speakerR.SetImgClosedEyesPortrait(p.charPortraitClosedEyesSprite);
                        }
                        else if (p.charShadowName == m_rightSpeakerName)
                        {
                            m_speakerR.SetImgPortrait(strangerSprite);
                            m_speakerR.SetImgClosedEyesPortrait(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The background fade and the open sound start at once. The speakers wait until the panel
        /// has finished opening.
        /// </summary>
        public void ShowDialogueInterface(UIExtensions.UIAnimComplete callback = null)
        {
            m_bgImage.DOFade(1f, m_bgImageFadeDuration * m_proportionTransitionsSpeed).SetEase(Ease.OutFlash);
            
            RuntimeManager.PlayOneShot(m_openDialogueInterfaceSound);

            m_dialoguePanel.Show(m_proportionTransitionsSpeed, () =>
            {
                if (m_storyType != DialogueManager.StoryType.JUST_TEXT)
                {
                    // The caller's callback is tied to the left speaker only, because the right
                    // speaker is shown without one.
                    m_speakerL.Show(Speaker.SpeakerState.ACTIVE, m_proportionTransitionsSpeed, callback);

                    if (m_rightSpeakerName != string.Empty && m_storyType != DialogueManager.StoryType.DESCRIPTION)
                        m_speakerR.Show(Speaker.SpeakerState.ACTIVE, m_proportionTransitionsSpeed);
                }
                else if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// The right speaker and the close button start hiding at once without being waited for.
        /// The rest waits for the notebook notification to close if it is visible, and otherwise
        /// runs immediately. In both paths, hiding the left speaker (when not JUST_TEXT) comes
        /// before the close sound, the panel hide and the background fade, and the caller's
        /// callback runs when the panel has hidden.
        /// </summary>
        public void HideDialogueInterface(UIExtensions.UIAnimComplete callback = null)
        {
            // Right speaker
            if (m_rightSpeakerName != string.Empty && m_storyType != DialogueManager.StoryType.DESCRIPTION)
            {
                m_speakerR.Hide();
            }

            // Close button
            if (m_closeDialogueImage.gameObject.activeInHierarchy)
                m_closeDialogueImage.CloseButton(() =>
                {
                    // Deactivating after the close animation keeps the activeInHierarchy checks
                    // here and in later hides accurate.
                    m_closeDialogueImage.gameObject.SetActive(false);
                });

            // New notification
            if (m_notebookNotification.gameObject.activeInHierarchy)
                m_notebookNotification.CloseNotification(() =>
                {
                    // Deactivated before the rest of the closing steps run, so a later hide does
                    // not try to close it again.
                    m_notebookNotification.gameObject.SetActive(false);

                    if (m_storyType != DialogueManager.StoryType.JUST_TEXT)
                    {
                        // Speaker L
                        m_speakerL.Hide(() =>
                        {
                            // Dialogue panel
                            RuntimeManager.PlayOneShot(m_closeDialogueInterfaceSound);

                            m_dialoguePanel.Hide(m_proportionTransitionsSpeed, callback);

                            // Background image
                            m_bgImage.DOFade(0f, m_bgImageFadeDuration * m_proportionTransitionsSpeed).SetEase(Ease.OutFlash);
                        });
                    }
                    else
                    {
                        // Dialogue panel
                        RuntimeManager.PlayOneShot(m_closeDialogueInterfaceSound);

                        m_dialoguePanel.Hide(m_proportionTransitionsSpeed, callback);

                        // Background image
                        m_bgImage.DOFade(0f, m_bgImageFadeDuration * m_proportionTransitionsSpeed).SetEase(Ease.OutFlash);
                    }
                });
            else
            {
                if (m_storyType != DialogueManager.StoryType.JUST_TEXT)
                {
                    // Speaker L
                    m_speakerL.Hide(() =>
                    {
                        // Dialogue panel
                        RuntimeManager.PlayOneShot(m_closeDialogueInterfaceSound);

                        m_dialoguePanel.Hide(m_proportionTransitionsSpeed, callback);

                        // Background image
                        m_bgImage.DOFade(0f, m_bgImageFadeDuration * m_proportionTransitionsSpeed).SetEase(Ease.OutFlash);
                    });
                }
                else
                {
                    // Dialogue panel
                    RuntimeManager.PlayOneShot(m_closeDialogueInterfaceSound);

                    m_dialoguePanel.Hide(m_proportionTransitionsSpeed, callback);

                    // Background image
                    m_bgImage.DOFade(0f, m_bgImageFadeDuration * m_proportionTransitionsSpeed).SetEase(Ease.OutFlash);
                }
            }
        }

        public void ShowCloseButton()
        {
            // Activated before OpenButton so the label is visible while it animates in.
            // HideCloseButton reverses the order and deactivates it only once the animation
            // finishes.
            m_closeDialogueImage.gameObject.SetActive(true);
            m_closeDialogueImage.OpenButton();
        }

        public void HideCloseButton()
        {
            m_closeDialogueImage.CloseButton(() =>
            {
                m_closeDialogueImage.gameObject.SetActive(false);
            });
        }

        public void ResetAllTexts()
        {
            m_dialogueText.ResetAllTexts();
        }

        /// <summary>
        /// Stores the caller's list itself, so later changes to that list change what ShowNextText
        /// displays.
        /// </summary>
        public void SetNextText(List<string> newText)
        {
            m_nextDialogueText = newText;
        }

        /// <summary>
        /// The talk sound comes from the current speaker's entry, and First throws if no entry has
        /// that name. JUST_TEXT ignores currentSpeaker and uses PLAYER's sound.
        /// </summary>
        public void ShowNextText(string currentSpeaker, UIExtensions.UIAnimComplete callback = null)
        {
            string talkSFX;

            if (m_storyType != DialogueManager.StoryType.JUST_TEXT)
            {
                talkSFX = m_dialogueViewData.CharData.First(x => x.charName == currentSpeaker).characterTalkSound;
            }
            else // For unwanted thoughts, use Player's sound
                talkSFX = m_dialogueViewData.CharData.First(x => x.charName == "PLAYER").characterTalkSound;

            // Example: one line with choosing disabled gives a main line, and one line with
            // choosing enabled gives a single choice. Three lines give choices. Zero or five lines
            // only log an error, and the callback is then never called.
            if (m_nextDialogueText.Count == 1 && !DialogueManager.Instance.BoolCanChoose)
            {
                m_dialogueText.ShowNextMainText(m_nextDialogueText[0], talkSFX, callback);
            }
            else if (m_nextDialogueText.Count >= 1 && m_nextDialogueText.Count <= 4)
            {
                m_dialogueText.ShowNextChoicesText(m_nextDialogueText, callback);
            }
            else
            {
                Debug.LogError("ERROR. ShowNextText -> newText.Count = " + m_nextDialogueText.Count);
            }
        }

        /// <summary>
        /// The right speaker is dimmed only if one exists. The callback follows the left speaker's
        /// activation.
        /// </summary>
        public void SetLeftSpeakerActive(UIExtensions.UIAnimComplete callback = null)
        {
            if (m_rightSpeakerName != string.Empty && m_storyType != DialogueManager.StoryType.DESCRIPTION)
            {
                m_speakerR.SetInactive(m_proportionTransitionsSpeed);
            }

            m_speakerL.SetActive(m_proportionTransitionsSpeed, callback);
        }

        /// <summary>
        /// Without a right speaker the callback is never invoked, since only the right speaker's
        /// activation receives it. The left speaker is dimmed in both cases.
        /// </summary>
        public void SetRightSpeakerActive(UIExtensions.UIAnimComplete callback = null)
        {
            if (m_rightSpeakerName != string.Empty && m_storyType != DialogueManager.StoryType.DESCRIPTION)
            {
                m_speakerR.SetActive(m_proportionTransitionsSpeed, callback);

            }
            m_speakerL.SetInactive(m_proportionTransitionsSpeed);
        }

        /// <summary>
        /// The swap uses the first entry named newSpeakerName. DialogueManager returns either that
        /// entry's real name, which gives its own portraits, or its shadow name, which gives the
        /// stranger portrait. If no entry matches, or the returned name is neither, nothing is
        /// swapped and the callback is not called.
        /// </summary>
        public void SwapRightSpeaker(string newSpeakerName, UIExtensions.UIAnimComplete callback = null)
        {
            Sprite strangerSprite = m_dialogueViewData.CharData.First(x => x.charName == "STRANGER").charPortraitSprite;

            if (m_rightSpeakerName != string.Empty && m_storyType != DialogueManager.StoryType.DESCRIPTION)
            {
                foreach (var p in m_dialogueViewData.CharData)
                {
                    if (p.charName == newSpeakerName)
                    {
                        string speakerName = DialogueManager.Instance.ReturnNameCheckCharacterIsInShadowForm(p.charName);

                        if (p.charName == speakerName)
                            m_speakerR.Swap(speakerName, m_proportionTransitionsSpeed, p.charPortraitSprite, p.charPortraitClosedEyesSprite, callback);
                        else if (p.charShadowName == speakerName)
                            m_speakerR.Swap(speakerName, m_proportionTransitionsSpeed, strangerSprite, null, callback);
                        // Stops at the first entry with the requested name.
                        break;
                    }
                }
            }
            else
            {
                // This is also logged when a non-DESCRIPTION story simply has no right speaker.
                Debug.LogError("Trying to swap right speaker when in a DESCRIPTION");
            }
        }

        public int GetSelectedChoice()
        {
            // Returns the choice index held by the text component after a choice list is shown.
            return m_dialogueText.ChoiceSelected;
        }

        public void ShowNotebookNotification()
        {
            // In the DIALOGUE or DESCRIPTION UI states the notice appears inside the dialogue
            // interface, where HideDialogueInterface waits for it. In any other state the side
            // notification is used.
            if (UIManager.Instance.State == UIManager.UIState.DIALOGUE
                || UIManager.Instance.State == UIManager.UIState.DESCRIPTION)
            {
                m_notebookNotification.gameObject.SetActive(true);
                m_notebookNotification.OpenNotification(false);
            }
            else
            {
                m_notebookSideNotification.gameObject.SetActive(true);
                m_notebookSideNotification.OpenNotification(false);
            }
        }

        public void ShowItemNotification()
        {
            if (UIManager.Instance.State == UIManager.UIState.DIALOGUE
                || UIManager.Instance.State == UIManager.UIState.DESCRIPTION)
            {
                m_notebookNotification.gameObject.SetActive(true);
                // Same placement rule as ShowNotebookNotification. Passing true instead of false
                // to OpenNotification separates an item notice from a notebook notice.
                m_notebookNotification.OpenNotification(true);
            }
            else
            {
                m_notebookSideNotification.gameObject.SetActive(true);
                m_notebookSideNotification.OpenNotification(true);
            }
        }

        #endregion Public Functions

        #region Private Functions



        /// <summary>
        /// Sets the starting state that the activeInHierarchy checks in HideDialogueInterface
        /// depend on: a transparent background, and an inactive close button and notifications.
        /// </summary>
        private void Init()
        {
            m_bgImage.SetAlpha(0f);

            m_closeDialogueImage.gameObject.SetActive(false);
            
            m_notebookNotification.gameObject.SetActive(false);
            m_notebookSideNotification.gameObject.SetActive(false);
        }

        #endregion Private Functions
    }
}
