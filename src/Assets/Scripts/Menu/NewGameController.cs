/*
 * Runs a new-game menu as a sequence of steps: pick a portrait, type a name, choose a pronoun,
 * pick a save mode, sign, then watch an intro video that can be skipped. Each frame, Update calls
 * UpdatNewGameMenuState, which sends input to the handler for the current state, but only while
 * m_allowInput is true. Every step change sets IN_TRANSITION, clears m_allowInput and asks
 * NewGameView to animate. It passes a local callback that sets the next state and turns input back
 * on when the animation ends. Keyboard maps in Rewired's "Default" category are switched off while
 * the name step is active. StartGame pushes the gathered choices into the player, Ink, save and
 * analytics systems, writes a save and fades to the intro scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using Unwilling.Character;
using Unwilling.Scenes;
using Unwilling.Transitions;
using Unwilling.Save;
using Unwilling.UI.Pause;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;
using Unwilling.Ink;
using Unwilling.Inventory;
using Unwilling.Input;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.Analytics;

namespace Unwilling.Menu
{
    public class NewGameController : MonoBehaviour
    {
        /// <summary>
        /// HIDDEN and IN_TRANSITION take no input. Each other state maps to exactly one input
        /// handler in UpdatNewGameMenuState, and their order follows the forward flow of the menu.
        /// </summary>
        private enum NewGameMenuState { HIDDEN, IN_TRANSITION, CHOOSEGENDER, CHOOSENAME, CHOOSEPRONOUN, CHOOSESAVE, CONFIRM, VIDEO }

        /// <summary>
        /// Length of the window, in seconds, during which a second confirm press stops the intro
        /// video. Update counts m_timerCanSkipIntro up to this value. At 60 frames per second that
        /// is about 141 frames before the window closes.
        /// </summary>
        private const float SecondsToSkipIntro = 2.35f;
        
        //Others
        private UIAnimComplete interfaceClosedCallback;
        /// <summary>
        /// Set from the view's text in ConfirmName. Cleared when entering or leaving the name step
        /// and when the menu closes. StartGame passes it to the player.
        /// </summary>
        private string m_playerName = string.Empty;
        /// <summary>
        /// Receives the enum name of the chosen pronoun in ConfirmPronoun. StartGame reads
        /// m_playerPronounChoosen instead of this string.
        /// </summary>
        private string m_playerPronoun = string.Empty;
        
        [SerializeField] private MenuManager m_menuManager;
        [SerializeField] private NewGameView m_newGameMenuView;
        
        [Header("Interface SFX")]
        [FMODUnity.EventRef][SerializeField] private string m_openNewGameInterfaceSound;
        [FMODUnity.EventRef][SerializeField] private string m_closeNewGameInterfaceSound;
        [FMODUnity.EventRef][SerializeField] private string m_movePhotographSound; 
        [FMODUnity.EventRef][SerializeField] private string m_pickPhotoSound; 
        [FMODUnity.EventRef][SerializeField] private string m_writeNameSound;
        [FMODUnity.EventRef][SerializeField] private string m_choosePronounNameSound;
        [FMODUnity.EventRef][SerializeField] private string m_moveSaveMethodSound;
        [FMODUnity.EventRef][SerializeField] private string m_pickSaveMethodSound;

        //State
        private NewGameMenuState m_newGameMenuState = NewGameMenuState.HIDDEN;
        /// <summary>
        /// Current pronoun highlight, cycled with wraparound by left and right. It is reset to
        /// WOMAN when the pronoun step is entered from the name step, when backing out to the name
        /// step, and when the menu closes.
        /// </summary>
        private NewGameView.PlayerPronoun m_playerPronounChoosen = NewGameView.PlayerPronoun.WOMAN;

        //Parameters
        [SerializeField] private int m_selectedOptionIndex = 0;
        /// <summary>
        /// Flipped by every left or right press on the gender step, since there are only two
        /// portraits. StartGame passes it to SetPlayerAnimator and stores it as IsPlayerMale.
        /// </summary>
        private bool m_maleGenderSelected = false;
        /// <summary>
        /// Flipped by up or down on the save step and reset to false whenever that step is entered.
        /// Analytics reports its inverse as default_save.
        /// </summary>
        private bool m_canSaveAnywhere = false;
        /// <summary>
        /// Gate for all input handling. It is cleared before each view animation and set again by
        /// that animation's completion callback, so presses during an animation are ignored and one
        /// press cannot start two transitions.
        /// </summary>
        private bool m_allowInput = false;
        /// <summary>
        /// True only while the skip prompt is showing. A confirm press in that state stops the
        /// video instead of showing the prompt again.
        /// </summary>
        private bool m_canSkipIntro = false;
        /// <summary>
        /// Seconds elapsed since the skip prompt finished appearing. It is reset to zero when the
        /// window closes.
        /// </summary>
        private float m_timerCanSkipIntro = 0.0f;

        
        // Rewired Variables
        private Player m_player;
        
        /// <summary>
        /// Player 0 is the Rewired player whose keyboard maps are switched on and off around the
        /// name step.
        /// </summary>
        private void Start()
        {
            // Get the Rewired Player object for this player.
            m_player = ReInput.players.GetPlayer(0);
        }

        /// <summary>
        /// State polling runs before the skip timer. The timer only advances while m_canSkipIntro
        /// is true, which is set by the ShowSkipVideo callback.
        /// </summary>
        private void Update() 
        {
            UpdatNewGameMenuState();

            //For skipping the intro
            if(m_canSkipIntro)
            {
                // When the window expires, the prompt is considered closed and input stays on. The
                // next confirm press in VIDEO then shows the prompt again instead of skipping.
                if(m_timerCanSkipIntro > SecondsToSkipIntro)
                {
                    m_timerCanSkipIntro = 0.0f;
                    m_canSkipIntro = false;
                    m_allowInput = true;
                }
                else
                {
                    m_timerCanSkipIntro += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// Entry point for opening the menu. Input stays off until the view's open animation calls
        /// back, and only then does gender selection begin.
        /// </summary>
        public void ShowNewGameMenu()
        {
            m_newGameMenuState = NewGameMenuState.IN_TRANSITION;
            m_newGameMenuView.ShowMenuInterface(ChoosePhotography);

            
            void ChoosePhotography()
            {
                m_newGameMenuState = NewGameMenuState.CHOOSEGENDER;
                m_allowInput = true;
            }
        }
        
        /// <summary>
        /// HIDDEN and IN_TRANSITION do nothing here. Every other state checks m_allowInput before
        /// calling its handler, so handlers never run mid-animation.
        /// </summary>
        void UpdatNewGameMenuState()
        {
            switch(m_newGameMenuState)
            {
                case NewGameMenuState.HIDDEN:
                break;

                case NewGameMenuState.IN_TRANSITION:
                break;

                case NewGameMenuState.CHOOSEGENDER:
                {
                    if(m_allowInput)
                    {
                        CheckForGenderInput();
                    }
                }
                break;

                case NewGameMenuState.CHOOSENAME:
                {
                    if(m_allowInput)
                    {
                        CheckForNameInput();
                    }
                }
                break;

                case NewGameMenuState.CHOOSEPRONOUN:
                {
                    if(m_allowInput)
                    {
                        CheckForPronounInput();
                    }
                }
                break;

                case NewGameMenuState.CHOOSESAVE:
                {
                    if(m_allowInput)
                    {
                        CheckForSaveInput();
                    }
                }
                break;

                case NewGameMenuState.CONFIRM:
                {
                    if(m_allowInput)
                    {
                        CheckForConfirmInput();
                    }
                }
                break;

                case NewGameMenuState.VIDEO:
                {
                    if(m_allowInput)
                    {
                        CheckToSkipIntro();
                    }
                }
                break;
            }
        }
 
        /// <summary>
        /// Resets every collected choice so that reopening the menu starts fresh. The state only
        /// becomes HIDDEN, and the main menu only appears, after the hide animation calls back.
        /// </summary>
        private void CloseNewGameMenu()
        {
            m_newGameMenuState = NewGameMenuState.IN_TRANSITION;

            m_maleGenderSelected = false;
            m_playerName = string.Empty;
            m_playerPronoun = string.Empty;
            m_playerPronounChoosen = NewGameView.PlayerPronoun.WOMAN;
            m_canSaveAnywhere = false;

            m_newGameMenuView.HideNewGameInterface(CallbackAfterClose);

            void CallbackAfterClose()
            {
                m_newGameMenuState = NewGameMenuState.HIDDEN;
                m_menuManager.ShowMainMenu();
            }
        }

        /// <summary>
        /// The branches are chained with else-if, so at most one action runs per frame. The
        /// priority is right, then left, then confirm, then back.
        /// </summary>
        private void CheckForGenderInput()
        {
            if(InputRewiredManager.Instance.Right_KeyPressed)
            {
                SwapGenderRight();
                FMODUnity.RuntimeManager.PlayOneShot(m_movePhotographSound);
            }

            else if(InputRewiredManager.Instance.Left_KeyPressed)
            {
                SwapGenderLeft();
                FMODUnity.RuntimeManager.PlayOneShot(m_movePhotographSound);
            }

            else if(InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                ConfirmGenderRepresentation();
                FMODUnity.RuntimeManager.PlayOneShot(m_pickPhotoSound);
            }

            else if(InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.ESCAPE_ButtonDown)
            {
                GoBackToMainMenu();
                FMODUnity.RuntimeManager.PlayOneShot(m_closeNewGameInterfaceSound);
            }
        }

        /// <summary>
        /// Right and left both flip the same bool because there are only two portraits; only the
        /// animation direction differs. The state stays CHOOSEGENDER, and AllowInput re-enables
        /// input when the slide ends.
        /// </summary>
        private void SwapGenderRight()
        {
            m_allowInput = false;
            m_maleGenderSelected = !m_maleGenderSelected;
            m_newGameMenuView.SelectOtherGenderRight(AllowInput);
        }

        private void SwapGenderLeft()
        {
            m_allowInput = false;
            m_maleGenderSelected = !m_maleGenderSelected;
            m_newGameMenuView.SelectOtherGenderLeft(AllowInput);
        }

        /// <summary>
        /// Clears input first so nothing else is polled while CloseNewGameMenu runs its hide
        /// animation.
        /// </summary>
        private void GoBackToMainMenu()
        {
            m_allowInput = false;
            CloseNewGameMenu();
        }

        /// <summary>
        /// Clears the previously typed name and hands control to the name step once the view's
        /// confirm animation ends.
        /// </summary>
        private void ConfirmGenderRepresentation()
        {
            m_allowInput = false;
            m_newGameMenuState = NewGameMenuState.IN_TRANSITION;
            m_playerName = string.Empty;

            // Turns off every keyboard map in player 0's "Default" category for the duration of
            // the name step. ConfirmName and GoBackToGenderSelection turn them back on.
            foreach(ControllerMap map in m_player.controllers.maps.GetAllMapsInCategory("Default"))
            {
                if(map.controllerType == ControllerType.Keyboard)
                {
                    map.enabled = false;
                }
            }

            m_newGameMenuView.ConfirmRepresentation(ChooseName);

            void ChooseName() 
            {
                m_newGameMenuState = NewGameMenuState.CHOOSENAME;
                m_allowInput = true;
            }
            
        }

        /// <summary>
        /// Only confirm and back are handled on this step; there is no left/right handling here.
        /// </summary>
        private void CheckForNameInput()
        {
            if(InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                ConfirmName();
                FMODUnity.RuntimeManager.PlayOneShot(m_choosePronounNameSound);

            }

            else if (InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.ESCAPE_ButtonPressed)
            {
                GoBackToGenderSelection();
                FMODUnity.RuntimeManager.PlayOneShot(m_closeNewGameInterfaceSound);
            }
        }

        /// <summary>
        /// Re-enables the keyboard maps that ConfirmGenderRepresentation turned off and resets the
        /// portrait choice to false before the view returns to the portrait step.
        /// </summary>
        private void GoBackToGenderSelection()
        {
            m_allowInput = false;
            m_newGameMenuState = NewGameMenuState.IN_TRANSITION;
            
            foreach(ControllerMap map in m_player.controllers.maps.GetAllMapsInCategory("Default"))
            {
                if(map.controllerType == ControllerType.Keyboard)
                {
                    map.enabled = true;
                }
            }

            m_maleGenderSelected = false;
            m_newGameMenuView.BackToChooseRepresentation(CallbackAfterClose);
            
            void CallbackAfterClose() 
            {
                m_newGameMenuState = NewGameMenuState.CHOOSEGENDER;
                m_allowInput = true;
            }
        }

        /// <summary>
        /// Reads the typed name from the view and resets the pronoun to WOMAN so the pronoun step
        /// starts at that value. Keyboard maps are turned back on before the animation starts.
        /// </summary>
        private void ConfirmName()
        {
            m_playerName = m_newGameMenuView.PlayerNameText;
            m_allowInput = false;
            m_playerPronoun = string.Empty;
            m_playerPronounChoosen = NewGameView.PlayerPronoun.WOMAN;

            foreach(ControllerMap map in m_player.controllers.maps.GetAllMapsInCategory("Default"))
            {
                if(map.controllerType == ControllerType.Keyboard)
                {
                    map.enabled = true;
                }
            }


            m_newGameMenuState = NewGameMenuState.IN_TRANSITION;
            m_newGameMenuView.ConfirmNameWritten(ChoosePronoun);
            
            void ChoosePronoun() 
            {
                m_newGameMenuState = NewGameMenuState.CHOOSEPRONOUN;
                m_allowInput = true;
            }
        }

        private void CheckForPronounInput()
        {
            if(InputRewiredManager.Instance.Right_KeyPressed)
            {
                ChangePronounToTheRight();
                FMODUnity.RuntimeManager.PlayOneShot(m_movePhotographSound);

            }

            else if(InputRewiredManager.Instance.Left_KeyPressed)
            {
                ChangePronounToTheLeft();
                FMODUnity.RuntimeManager.PlayOneShot(m_movePhotographSound);
            }

            else if(InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                ConfirmPronoun();
                FMODUnity.RuntimeManager.PlayOneShot(m_choosePronounNameSound);
            }

            else if(InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.ESCAPE_ButtonDown)
            {
                GoBackToNameSelection();
                FMODUnity.RuntimeManager.PlayOneShot(m_closeNewGameInterfaceSound);
            }
        }

        /// <summary>
        /// Steps forward with wraparound. This relies on the enum values running contiguously from
        /// 0. For example, with three names, index 2 + 1 = 3 equals the name count and wraps to
        /// WOMAN.
        /// </summary>
        private void ChangePronounToTheRight()
        {
            m_allowInput = false;            

            m_playerPronounChoosen = (NewGameView.PlayerPronoun) ((int)(m_playerPronounChoosen + 1));

            if((int)m_playerPronounChoosen == System.Enum.GetNames(typeof(NewGameView.PlayerPronoun)).Length)
            {
                m_playerPronounChoosen = NewGameView.PlayerPronoun.WOMAN;
            }
            
            m_newGameMenuView.MovePronounToTheLeft(AllowInput);
        }

        /// <summary>
        /// Steps backward with wraparound. For example, with three names, 0 - 1 = -1 wraps to 3 - 1
        /// = 2, the last value.
        /// </summary>
        private void ChangePronounToTheLeft()
        {
            m_allowInput = false;
            m_playerPronounChoosen = (NewGameView.PlayerPronoun) ((int)m_playerPronounChoosen - 1);

            if((int)m_playerPronounChoosen == -1)
            {
                m_playerPronounChoosen = (NewGameView.PlayerPronoun) ((System.Enum.GetNames(typeof(NewGameView.PlayerPronoun)).Length -1));
            }
            
            m_newGameMenuView.MovePronounToTheRight(AllowInput);
        }

        /// <summary>
        /// Leaving the pronoun step discards both the name and the pronoun. Keyboard maps are
        /// switched off again, as they are on entering the name step.
        /// </summary>
        private void GoBackToNameSelection()
        {
            m_allowInput = false;
            m_newGameMenuState = NewGameMenuState.IN_TRANSITION;

            m_playerName = string.Empty;
            m_playerPronoun = string.Empty;
            m_playerPronounChoosen = NewGameView.PlayerPronoun.WOMAN;

            foreach(ControllerMap map in m_player.controllers.maps.GetAllMapsInCategory("Default"))
            {
                if(map.controllerType == ControllerType.Keyboard)
                {
                    map.enabled = false;
                }
            }

            m_newGameMenuView.BackToWriteName(CallbackAfterClose);

            void CallbackAfterClose()
            {
                m_newGameMenuState = NewGameMenuState.CHOOSENAME;
                m_allowInput = true;
            }
        }

        /// <summary>
        /// Stores the pronoun's enum name and resets the save choice so the save step always starts
        /// from false.
        /// </summary>
        private void ConfirmPronoun()
        {
            m_newGameMenuState = NewGameMenuState.IN_TRANSITION;
            m_allowInput = false;
            m_canSaveAnywhere = false;
            m_playerPronoun = m_playerPronounChoosen.ToString();


            m_newGameMenuView.ConfirmPronoun(ChooseSave);
            
            void ChooseSave()
            {
                m_newGameMenuState = NewGameMenuState.CHOOSESAVE;
                m_allowInput = true;
            }
        }

        /// <summary>
        /// Up and down both just flip the choice, because there are only two save modes.
        /// </summary>
        private void CheckForSaveInput()
        {
            if(InputRewiredManager.Instance.Up_KeyPressed || InputRewiredManager.Instance.Down_KeyPressed)
            {
                ChooseOtherSaveMethod();
                FMODUnity.RuntimeManager.PlayOneShot(m_moveSaveMethodSound);
            }

            else if(InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                ConfirmSaveMethod();
                FMODUnity.RuntimeManager.PlayOneShot(m_pickSaveMethodSound);

            }

            else if(InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.ESCAPE_ButtonDown)
            {
                GoBackToPronounSelection();
                FMODUnity.RuntimeManager.PlayOneShot(m_closeNewGameInterfaceSound);
            }
        }

        /// <summary>
        /// The state stays CHOOSESAVE; AllowInput re-enables input once the highlight has moved.
        /// </summary>
        private void ChooseOtherSaveMethod()
        {
            m_allowInput = false;
            m_canSaveAnywhere = !m_canSaveAnywhere;

            m_newGameMenuView.SelectOtherSaveSystem(AllowInput);

        }

        /// <summary>
        /// Keeps m_playerPronounChoosen, so the previously highlighted pronoun is still selected
        /// when the pronoun step reappears.
        /// </summary>
        private void GoBackToPronounSelection()
        {
            m_allowInput = false;
            m_newGameMenuState = NewGameMenuState.IN_TRANSITION;
            m_playerPronoun = string.Empty;

            m_newGameMenuView.BackToChoosePronoun(CallbackAfterClose);

            m_allowInput = false;

            void CallbackAfterClose()
            {
                m_newGameMenuState = NewGameMenuState.CHOOSEPRONOUN;
                m_allowInput = true;
            }
        }

        /// <summary>
        /// Moves to the signing step. The save choice is kept until StartGame reads it.
        /// </summary>
        private void ConfirmSaveMethod()
        {
            m_newGameMenuState = NewGameMenuState.IN_TRANSITION;
            m_allowInput = false;

            m_newGameMenuView.ConfirmSaveMethod(ChooseSign);

            void ChooseSign()
            {
                m_newGameMenuState = NewGameMenuState.CONFIRM;
                m_allowInput = true;
            }
        }

        /// <summary>
        /// A confirm press starts two independent timelines. A 4-second sequence switches to VIDEO
        /// and enables input so the skip prompt can be used. When the view's signing animation
        /// ends, input is cleared and StartGame runs 2 seconds later. For example, if signing ends
        /// at 3 s, input goes off at 3 s, comes back on in VIDEO at 4 s, and StartGame runs at 5 s.
        /// </summary>
        private void CheckForConfirmInput()
        {
            if(InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                m_allowInput = false;
                FMODUnity.RuntimeManager.PlayOneShot(m_pickPhotoSound);

                DOTween.Sequence()
                .AppendInterval(4.0f)
                .AppendCallback(() =>
                {
                    m_newGameMenuState = NewGameMenuState.VIDEO;
                    m_allowInput = true;
                });
            
                m_newGameMenuView.SignAndStartGame(()=>
                {
                    m_allowInput = false;

                    DOTween.Sequence()
                    .AppendInterval(2.0f)
                    .AppendCallback(() =>
                    {
                        StartGame();
                    });
                });
            }

            else if(InputRewiredManager.Instance.B_ButtonPressed)
            {
                GoBackToSaveSelection();
            }
        }

        /// <summary>
        /// Sets the daily-notes and dreaming flags, then applies the name and portrait to the
        /// player. It also writes the Ink pronoun variable according to the enum value; a value
        /// with no case here leaves that variable unchanged.
        /// </summary>
        private void StartGame()
        {
            Singleton<DailyNotesManager>.Instance.HasNotesToRead = true;
            TempDataHolder.IsPlayerDreaming = true;

            Singleton<PlayerController>.Instance.SetPlayerName(m_playerName);
            Singleton<PlayerController>.Instance.SetPlayerAnimator(m_maleGenderSelected);

            //Ink State Player Pronoun
            switch(m_playerPronounChoosen)
            {
                case NewGameView.PlayerPronoun.WOMAN:
                {
                    Ink.InkManager.Instance.SetVarState<string>("pronombre", "ella");
                }
                break;

                case NewGameView.PlayerPronoun.MAN:
                {
                    Ink.InkManager.Instance.SetVarState<string>("pronombre", "el");
                }
                break;

                case NewGameView.PlayerPronoun.NOGENDER:
                {
                    Ink.InkManager.Instance.SetVarState<string>("pronombre", "elle");
                }
                break;
            }
            

            //Save implementation
            SaveGameManager.Instance.CanSaveAnywhere = m_canSaveAnywhere;
            // These fields are set before SaveGame so that the first save already contains them.
            SaveGameManager.Instance.IsPlayerMale = m_maleGenderSelected;
            SaveGameManager.Instance.PlayerPronoun = m_playerPronounChoosen.ToString();
            SaveGameManager.Instance.HasLeftHouse = false;

            
            // default_save is true when save-anywhere was not chosen.
            AnalyticsEvent.Custom("new_game_started", new Dictionary<string, object>
            {
                { "default_save", !m_canSaveAnywhere }
            });

            AnalyticsEvent.Custom("new_day_started", new Dictionary<string, object>
            {
                { "day", 1 }
            });


            // The save name is the player name plus a counter stored in PlayerPrefs. The counter
            // is read before it is incremented. For example, the name "Hero" with counter 0 saves
            // as "Hero0" and leaves the counter at 1, so the next new game named "Hero" saves as
            // "Hero1".
            SaveGameManager.Instance.SaveGame(Singleton<PlayerController>.Instance.GetPlayerName() + PlayerPrefs.GetInt("SaveIndexAux",0));
            PlayerPrefs.SetInt("SaveIndexAux", PlayerPrefs.GetInt("SaveIndexAux", 0) + 1);

            // The scene switch waits for the fade to black. After the fade, the start-game event
            // fires, the active graphics are set to the start menu, the intro scene is loaded, and
            // the tutorial document flag is reset to 0.
            FadeTransition.FadeToBlackCallback(ActivateTutorialDocument);

            void ActivateTutorialDocument() { 
                PauseController.EvStartGame.Invoke();
                GameSceneManager.Instance.ActiveSceneGraphics = "Start_Menu";
                GameSceneManager.Instance.LoadSceneGraphics("Intro_Dream", null);
                PlayerPrefs.SetInt("DocumentTutorial", 0);
            }

        }

        /// <summary>
        /// Resets the save choice to false before the view returns to the save step.
        /// </summary>
        void GoBackToSaveSelection()
        {
            m_allowInput = false;
            m_newGameMenuState = NewGameMenuState.IN_TRANSITION;
            m_canSaveAnywhere = false;

            m_newGameMenuView.BackToChooseSaveMode(CallbackAfterClose);

            void CallbackAfterClose()
            {
                m_newGameMenuState = NewGameMenuState.CHOOSESAVE;
                m_allowInput = true;
            }
            
        }

        /// <summary>
        /// The first confirm press shows the skip prompt and re-enables input once it is visible. A
        /// press within SecondsToSkipIntro after that stops the video. Otherwise, Update closes the
        /// window and the next press shows the prompt again.
        /// </summary>
        void CheckToSkipIntro()
        {
            if(InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                m_allowInput = false;

                if(!m_canSkipIntro)
                {
                    m_newGameMenuView.ShowSkipVideo(() =>
                    {
                        m_canSkipIntro = true;
                        m_allowInput = true;
                    });
                }
                else
                {
                    m_newGameMenuView.StopAndSkipIntroVideo();
                }
    

            }
        }

        /// <summary>
        /// Plays the pick sound and repeats the sign-and-start path of CheckForConfirmInput,
        /// without the timed switch to VIDEO.
        /// </summary>
        void CheckToConfirmSkipIntro()
        {
            if(InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                FMODUnity.RuntimeManager.PlayOneShot(m_pickPhotoSound);

                m_newGameMenuView.SignAndStartGame(()=>
                {
                    m_allowInput = false;

                    DOTween.Sequence()
                    .AppendInterval(2.0f)
                    .AppendCallback(() =>
                    {
                        StartGame();
                    });
                });
            }
        }

        /// <summary>
        /// Shared completion callback for animations that stay in the same state. It only re-opens
        /// input and does not change m_newGameMenuState.
        /// </summary>
        void AllowInput()
        {
            m_allowInput = true;
        }

    }
}
