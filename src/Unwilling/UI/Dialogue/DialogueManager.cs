using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Input;
using Unwilling.Hud;
using Unwilling.ScriptableObjects;
using Unwilling.Utils;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.UI.Dialogue
{
    /// <summary>
    /// Runs the Ink story in the dialogue interface: conversations with NPCs, descriptions of objects (the
    /// player's thoughts) and just-texts (narration without speakers). The story goes to the knot, shows its
    /// lines one by one (the player presses A to go on), offers its choices (Up/Down and A) and, when the flow
    /// ends, hides the interface and calls the callback. Conversations that allow it are left at once with B.
    /// <para>Lines of the story: "NAME: text" is said by NAME, a charName of the DialogueViewDataSO ("PLAYER"
    /// is the player); a line without a known name keeps the last speaker (at first the NPC, in a description
    /// the player). In a conversation the player speaks on the left and the NPC on the right; another
    /// character who speaks takes the right place; a character whose Ink SOMBRA_NAME is true shows as its
    /// charShadowName. In an overheard conversation the NPC is on the left and its helper (or a second NPC)
    /// on the right. Choices may carry the name too ("* [PLAYER: Hello]"); it is not shown.
    /// Two lines are orders, not text: "SHOP: shopName" opens that shop and "DOCUMENT: documentName" that
    /// document, and the story goes on when they close.</para>
    /// </summary>
    public class DialogueManager : Singleton<DialogueManager>
    {
        public enum StoryType
        {
            DIALOGUE,
            DESCRIPTION,
            JUST_TEXT
        }

        private enum SpeakerSide
        {
            NONE,
            LEFT,
            RIGHT
        }

        private const string PlayerName = "PLAYER";
        private const string ShopOrder = "SHOP";
        private const string DocumentOrder = "DOCUMENT";

        #region Events

        public static Action EvNotebookUpdated;
        public static Action EvItemObtained;
        public static Action EvFixDialogue;

        private UIAnimComplete m_storyEndedCallback;

        #endregion

        #region Variables

        [SerializeField]
        private DialogueView m_dialogueView;

        [SerializeField]
        private DialogueViewDataSO m_dialogueViewData;

        private StoryType m_storyType;
        private bool m_isStoryRunning;
        /// <summary>
        /// Raised at every start and every end. Each callback compares the id it captured, so a
        /// late animation from a story that has ended or been replaced does nothing.
        /// </summary>
        private int m_storyId;
        private bool m_allowInstantExit;
        /// <summary>
        /// Frame from which B may end the story; int.MaxValue means B is ignored. It is set one
        /// frame after the interface or an order returns, so a B press read in that same frame does
        /// not also end the story.
        /// </summary>
        private int m_exitAllowedFrame = int.MaxValue;
        private bool m_canChoose;

        private string m_leftSpeaker = string.Empty;
        private string m_rightSpeaker = string.Empty;
        private string m_currentSpeaker = string.Empty;
        private SpeakerSide m_activeSide;

        #endregion

        protected DialogueManager() { }

        #region Properties

        /// <summary>True while the story offers choices: a single one is shown as a choice, not as a line.</summary>
        public bool BoolCanChoose => m_canChoose;

        /// <summary>The character in the right place of the conversation.</summary>
        public string SecondSpeaker => m_rightSpeaker;

        #endregion

        private void Awake()
        {
            // These are static events; OnDestroy removes the handlers so that a destroyed manager
            // is not called.
            EvNotebookUpdated += ShowNotebookNotification;
            EvItemObtained += ShowItemNotification;
            EvFixDialogue += FixDialogue;
        }

        private void Update()
        {
            // B is ignored while the game is paused, so pressing it in the pause menu does not
            // also close the story.
            if (m_isStoryRunning && m_allowInstantExit && Time.frameCount >= m_exitAllowedFrame
                && Singleton<UIManager>.Instance.State != UIManager.UIState.PAUSE
                && Singleton<InputRewiredManager>.Instance.B_ButtonPressed)
            {
                EndStory();
            }
        }

        protected override void OnDestroy()
        {
            EvNotebookUpdated -= ShowNotebookNotification;
            EvItemObtained -= ShowItemNotification;
            EvFixDialogue -= FixDialogue;
            base.OnDestroy();
        }

        #region Public Functions

        /// <summary>
        /// A conversation with the NPCs: the custom knot, else the first NPC's active knot.
        /// </summary>
        public void StartDialogue(PlayerController playerController, List<NpcController> npcControllers, string customKnot,
            bool overhearConversation, UIAnimComplete callback, bool allowInstantExit)
        {
            NpcController npc = npcControllers?.FirstOrDefault();
            // The custom knot wins. With no NPC and no custom knot the knot is null, and the story
            // goes on from where it is.
            string knot = !string.IsNullOrEmpty(customKnot) ? customKnot : npc != null ? npc.GetNpcInkKnot() : null;

            if (npc == null)
            {
                m_leftSpeaker = PlayerName;
                m_rightSpeaker = string.Empty;
            }
            else if (overhearConversation)
            {
                m_leftSpeaker = npc.GetNpcName();
                m_rightSpeaker = npc.GetOverheardNPCHelperName();
                // Without a helper the second NPC, if there is one, takes the right place;
                // otherwise there is no right place.
                if (m_rightSpeaker == string.Empty && npcControllers.Count > 1)
                {
                    m_rightSpeaker = npcControllers[1].GetNpcName();
                }
            }
            else
            {
                m_leftSpeaker = PlayerName;
                m_rightSpeaker = npc.GetNpcName();
            }

            StartStory(StoryType.DIALOGUE, knot, callback, allowInstantExit);
        }

        /// <summary>
        /// The player's thoughts about an object: the knot named as the object.
        /// </summary>
        public void StartDescription(PlayerController playerController, string objectName, UIAnimComplete callback)
        {
            m_leftSpeaker = PlayerName;
            m_rightSpeaker = string.Empty;
            StartStory(StoryType.DESCRIPTION, objectName, callback, false);
        }

        /// <summary>
        /// Narration without speakers: the knot's lines, or the story where it is when no knot is given.
        /// </summary>
        public void StartJustText(string textKnot, UIAnimComplete callback)
        {
            m_leftSpeaker = string.Empty;
            m_rightSpeaker = string.Empty;
            StartStory(StoryType.JUST_TEXT, textKnot, callback, false);
        }

        /// <summary>
        /// The name to show for a character: its shadow name while Ink SOMBRA_NAME is true.
        /// </summary>
        public string ReturnNameCheckCharacterIsInShadowForm(string characterName)
        {
            if (Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("SOMBRA_" + characterName)))
            {
                DialogueViewDataSO.CharacterData charData = m_dialogueViewData.CharData.FirstOrDefault(x => x.charName == characterName);
                if (charData != null && charData.charShadowName != string.Empty)
                {
                    return charData.charShadowName;
                }
            }
            return characterName;
        }

        #endregion

        #region Private Functions

        private void StartStory(StoryType storyType, string knot, UIAnimComplete callback, bool allowInstantExit)
        {
            // Raised first so that callbacks still pending from the previous story are invalidated
            // before any state is reset.
            m_storyId++;
            m_storyType = storyType;
            m_storyEndedCallback = callback;
            m_allowInstantExit = allowInstantExit;
            m_exitAllowedFrame = int.MaxValue;
            m_canChoose = false;
            m_activeSide = SpeakerSide.NONE;
            // The first speaker is the left one in a description, when there is no right place, or
            // when the left is not the player (in an overheard conversation the NPC opens).
            // Otherwise it is the right one: with left "PLAYER" and right an NPC, the NPC speaks
            // first.
            m_currentSpeaker = storyType == StoryType.DESCRIPTION || m_rightSpeaker == string.Empty || m_leftSpeaker != PlayerName ? m_leftSpeaker : m_rightSpeaker;

            // An empty or null knot leaves the story where it is, so it counts as found.
            bool hasKnot = string.IsNullOrEmpty(knot) || Singleton<InkManager>.Instance.GoToKnot(knot);
            m_isStoryRunning = true;
            int storyId = m_storyId;

            m_dialogueView.ResetAllTexts();
            m_dialogueView.SetInitSpeakers(storyType, ReturnNameCheckCharacterIsInShadowForm(m_leftSpeaker),
                m_rightSpeaker == string.Empty ? string.Empty : ReturnNameCheckCharacterIsInShadowForm(m_rightSpeaker));
            m_dialogueView.ShowDialogueInterface(() =>
            {
                // The show animation may finish after this story has been ended or replaced by B,
                // FixDialogue or a new start, and then it must not continue.
                if (storyId != m_storyId)
                {
                    return;
                }
                if (!hasKnot)
                {
                    // A knot that the story lacks: the talk ends as one without lines does
                    EndStory();
                    return;
                }
                if (m_allowInstantExit)
                {
                    m_dialogueView.ShowCloseButton();
                    // The close button and B are armed only once the interface is up.
                    m_exitAllowedFrame = Time.frameCount + 1;
                }
                ContinueStory();
            });
        }

        /// <summary>
        /// Shows the next line, else the choices, else ends the story.
        /// </summary>
        private void ContinueStory()
        {
            InkManager inkManager = Singleton<InkManager>.Instance;
            int storyId = m_storyId;
            m_canChoose = false;

            // At most one line is shown per call, and the loop then returns. The next line comes
            // through OnTextShown after the view has shown this one.
            while (inkManager.CanContinueStory())
            {
                string speaker = SplitSpeaker(inkManager.GetNextStoryText().Trim(), out string text);
                // Empty lines are skipped, and so is "NAME:" with nothing after it.
                if (text == string.Empty)
                {
                    continue;
                }

                switch (speaker)
                {
                    case ShopOrder:
                        // The text after the colon is the shop's name. The story resumes only
                        // through RunOrder's callback.
                        RunOrder(storyId, done => Singleton<UIManager>.Instance.ShowCommerceFromDialogue(text, done));
                        return;
                    case DocumentOrder:
                        // The document reads its pages from the story: the story's place is kept for after it
                        string storyState = inkManager.SaveStoryState();
                        RunOrder(storyId, done => Singleton<UIManager>.Instance.ShowDocumentFromDialogue(text, () =>
                        {
                            // Restored before the story continues, or it would go on from wherever
                            // the document left it.
                            inkManager.LoadStoryState(storyState);
                            done();
                        }));
                        return;
                }

                // Only conversations change speaker, so descriptions keep the player and
                // just-texts have none. A line without a known name keeps the last speaker.
                if (speaker != null && m_storyType == StoryType.DIALOGUE)
                {
                    m_currentSpeaker = speaker;
                }
                SetSpeakerActive(m_currentSpeaker, () =>
                {
                    if (storyId != m_storyId)
                    {
                        return;
                    }
                    m_dialogueView.SetNextText(new List<string> { text });
                    m_dialogueView.ShowNextText(TalkSoundSpeaker(), () => OnTextShown(storyId));
                });
                return;
            }

            if (inkManager.GetAmountOfChoices() > 0)
            {
                // Set before the view shows them, so BoolCanChoose is already true while a single
                // choice is on screen.
                m_canChoose = true;
                List<string> choices = inkManager.GetChoices().Select(choice =>
                {
                    SplitSpeaker(choice.Trim(), out string choiceText);
                    return choiceText;
                }).ToList();

                // Choices are always shown in the left place.
                SetSpeakerActive(m_leftSpeaker, () =>
                {
                    if (storyId != m_storyId)
                    {
                        return;
                    }
                    m_dialogueView.SetNextText(choices);
                    m_dialogueView.ShowNextText(TalkSoundSpeaker(), () =>
                    {
                        if (storyId == m_storyId && m_isStoryRunning)
                        {
                            // Cleared before the choice is taken, so the next lines are not
                            // treated as choices.
                            m_canChoose = false;
                            inkManager.SelectChoice(m_dialogueView.GetSelectedChoice());
                            ContinueStory();
                        }
                    });
                });
                return;
            }

            EndStory();
        }

        private void OnTextShown(int storyId)
        {
            if (storyId == m_storyId && m_isStoryRunning)
            {
                ContinueStory();
            }
        }

        /// <summary>
        /// Opens another interface from the story; the story goes on when it closes.
        /// </summary>
        private void RunOrder(int storyId, Action<UIAnimComplete> order)
        {
            // B is disarmed while the shop or document is open, so pressing it there does not end
            // the story underneath.
            m_exitAllowedFrame = int.MaxValue;
            order(() =>
            {
                if (storyId == m_storyId && m_isStoryRunning)
                {
                    HudButtons.EvHideHud?.Invoke();
                    if (m_allowInstantExit)
                    {
                        m_exitAllowedFrame = Time.frameCount + 1;
                    }
                    ContinueStory();
                }
            });
        }

        private void EndStory()
        {
            m_isStoryRunning = false;
            m_canChoose = false;
            m_exitAllowedFrame = int.MaxValue;
            // Raising the id here drops every callback still pending from this story, so a late
            // animation cannot continue it once it has ended.
            m_storyId++;

            // The callback is taken and cleared before hiding, so a second EndStory (for example B
            // and then FixDialogue) hides with nothing to invoke.
            UIAnimComplete callback = m_storyEndedCallback;
            m_storyEndedCallback = null;

            m_dialogueView.HideDialogueInterface(() =>
            {
                m_dialogueView.ResetAllTexts();
                callback?.Invoke();
            });
        }

        /// <summary>
        /// Brings the speaker's place forward (the right one takes the speaker first when another stands there).
        /// </summary>
        private void SetSpeakerActive(string speaker, UIAnimComplete callback)
        {
            if (m_storyType == StoryType.JUST_TEXT)
            {
                callback();
                return;
            }

            // The right place exists only in a conversation with a right speaker. Without one,
            // every line goes to the left place whoever says it.
            bool hasRightPlace = m_storyType == StoryType.DIALOGUE && m_rightSpeaker != string.Empty;
            if (speaker == m_leftSpeaker || !hasRightPlace)
            {
                // The place is already active, so the callback runs at once without an animation.
                if (m_activeSide == SpeakerSide.LEFT)
                {
                    callback();
                    return;
                }
                m_activeSide = SpeakerSide.LEFT;
                m_dialogueView.SetLeftSpeakerActive(callback);
                return;
            }

            UIAnimComplete setRightActive = () =>
            {
                if (m_activeSide == SpeakerSide.RIGHT)
                {
                    callback();
                    return;
                }
                m_activeSide = SpeakerSide.RIGHT;
                m_dialogueView.SetRightSpeakerActive(callback);
            };

            // Another character takes the right place: its portrait is swapped first and then made
            // active. From then on SecondSpeaker returns the newcomer.
            if (speaker != m_rightSpeaker)
            {
                m_rightSpeaker = speaker;
                m_dialogueView.SwapRightSpeaker(speaker, setRightActive);
                return;
            }
            setRightActive();
        }

        /// <summary>
        /// Splits "NAME: text" when NAME is a character of the data or an order; else the whole line is text.
        /// </summary>
        private string SplitSpeaker(string line, out string text)
        {
            // The name must come before a colon that is not the first character. "PLAYER: Hello"
            // gives "PLAYER" and "Hello"; ": Hello" or "Note: x", where Note is no character,
            // stays whole and returns null.
            int colon = line.IndexOf(':');
            if (colon > 0)
            {
                string name = line.Substring(0, colon).Trim();
                if (name == PlayerName || name == ShopOrder || name == DocumentOrder || m_dialogueViewData.CharData.Any(x => x.charName == name))
                {
                    text = line.Substring(colon + 1).Trim();
                    return name;
                }
            }
            text = line;
            return null;
        }

        /// <summary>
        /// The character whose voice the text plays: the speaker when the data has it, else the player.
        /// </summary>
        private string TalkSoundSpeaker()
        {
            // Outside conversations the voice is always the player's.
            string speaker = m_storyType == StoryType.DIALOGUE ? m_currentSpeaker : PlayerName;
            return m_dialogueViewData.CharData.Any(x => x.charName == speaker) ? speaker : PlayerName;
        }

        private void ShowNotebookNotification()
        {
            if (m_dialogueView != null)
            {
                m_dialogueView.ShowNotebookNotification();
            }
        }

        private void ShowItemNotification()
        {
            if (m_dialogueView != null)
            {
                m_dialogueView.ShowItemNotification();
            }
        }

        /// <summary>
        /// Closes a story that is stuck, as its end does.
        /// </summary>
        private void FixDialogue()
        {
            if (m_isStoryRunning)
            {
                EndStory();
            }
        }

        #endregion
    }
}
