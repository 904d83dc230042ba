/*
 * Runs a pause menu as a state machine that Update polls every frame. In HIDDEN a pause button
 * asks the UI manager to open the pause. IN_TRANSITION ignores input while the view animates.
 * SELECTING moves a wrapping cursor over three options, and HELP waits for a key to dismiss a help
 * screen. The pause menu and tutorial help record whether game time was already paused, pause it,
 * and zero Time.timeScale once the show animation completes; their close paths restore that
 * recorded state and timeScale 1 inside the hide callback before invoking the stored callback.
 */
using UnityEngine;
using Unwilling.Timer;
using Unwilling.Ink;
using Unwilling.UI;
using Unwilling.Utils;
using Unwilling.Input;
using Unwilling.Character;
using UnityEngine.UI;
using Unwilling.UI.Dialogue;
using Unwilling.Save;

namespace Unwilling.UI.Pause {
    public class PauseController : MonoBehaviour {

        /// <summary>
        /// Set by the show methods and invoked when the matching close animation finishes; each
        /// show call overwrites the previous callback.
        /// </summary>
        private UIExtensions.UIAnimComplete pauseClosedCallback;

        /// <summary>
        /// Static, so every live PauseController adds its handlers to the same delegates in Awake
        /// and removes them in OnDestroy.
        /// </summary>
        public static System.Action EvStartGame;
        public static System.Action EvCloseGame;

        // VIEW
        [SerializeField] private PauseView m_pauseView;

        // CONTROLLER INFO
        private enum PauseState { HIDDEN, IN_TRANSITION, SELECTING, HELP };
        /// <summary>
        /// Drives UpdatePauseState; show and hide methods set IN_TRANSITION first and move to the
        /// next state only in the view's completion callback.
        /// </summary>
        private PauseState m_pauseState;
        private int m_selectedOptionIndex;
        /// <summary>
        /// Captured when a screen opens and restored on close, so closing the pause does not
        /// unpause time that something else had already paused.
        /// </summary>
        private bool m_wasTimePaused;
        /// <summary>
        /// Stays false until EvStartGame fires and is cleared again by CloseGame, so the pause
        /// buttons do nothing outside a running game.
        /// </summary>
        private bool m_canPauseGame;
        /// <summary>
        /// Decided once in ShowPause; also passed to the view and checked by the save options.
        /// </summary>
        private bool m_canSaveGame;
        /// <summary>
        /// Cleared while a view animation runs and set again in its completion callback, so one
        /// press cannot trigger a second move or action mid-animation.
        /// </summary>
        private bool m_allowInput;
        /// <summary>
        /// Valid cursor indices are 0 to 2 with this value; MoveDown and MoveUp wrap within that
        /// range.
        /// </summary>
        private int m_optionsToChooseWhenpausing = 3;

        // TUTORIAL
        private bool m_isTutorialShown;
        private bool m_isDocumentTutorialShown;
        /// <summary>
        /// Shared by both tutorial screens and accumulated with unscaled delta time, because
        /// timeScale is 0 while help is shown.
        /// </summary>
        private float m_timerUntilRemoveHelp;

        // SOUNDS
        [FMODUnity.EventRef]
        [SerializeField] private string m_openPauseInterfaceSound;

        [FMODUnity.EventRef]
        [SerializeField] private string m_closePauseInterfaceSound;

        [FMODUnity.EventRef]
        [SerializeField] private string m_movePauseInterfaceSound;

        [FMODUnity.EventRef]
        [SerializeField] private string m_selectPauseInterfaceSound;

        #region MONOBEHAVIOUR
        private void Awake () {
            EvStartGame += GameStarts;
            EvCloseGame += CloseGame;
        }

        private void Update () {
            UpdatePauseState ();
        }

        private void OnDestroy () {
            EvStartGame -= GameStarts;
            EvCloseGame -= CloseGame;
        }

        #endregion

        /// <summary>
        /// Pushes the current game hours and minutes into the Ink variables before the menu opens.
        /// </summary>
        public void ShowPause (UIExtensions.UIAnimComplete callback = null) {
            Singleton<Ink.InkManager>.Instance.SetVarState<int> ("tiempo_horas", Singleton<GlobalTime>.Instance.GameHours);
            Singleton<Ink.InkManager>.Instance.SetVarState<int> ("tiempo_minutos", Singleton<GlobalTime>.Instance.GameMinutes);

            m_wasTimePaused = Singleton<GlobalTime>.Instance.IsTimePaused;

            FMODUnity.RuntimeManager.PlayOneShot (m_openPauseInterfaceSound, Vector3.zero);

            // CHECK IF WE CAN SAVE THE GAME
            if (Singleton<UIManager>.Instance.PreviousState == UIManager.UIState.OFF && !Singleton<TimedEventsManager>.Instance.WillEventsBeCalledAfterDialogue) {
                m_canSaveGame = true;
            } else {
                m_canSaveGame = false;
            }

            // PAUSE THE TIME
            if (!m_wasTimePaused) {
                Singleton<GlobalTime>.Instance.SetTimePaused (true);
            }

            // The cursor always starts on option 0, which closes the menu.
            m_selectedOptionIndex = 0;
            pauseClosedCallback = callback;
            m_pauseState = PauseState.IN_TRANSITION;
            // timeScale is zeroed only once the show animation has completed, and input is
            // accepted from then on.
            m_pauseView.ShowPauseInterface (m_canSaveGame, () => {
                m_pauseState = PauseState.SELECTING;
                m_allowInput = true;
                Time.timeScale = 0.0f;
            });
        }

        /// <summary>
        /// Opens tutorial help directly rather than from the menu; the m_isTutorialShown flag makes
        /// CheckForHelpInput close it with RemoveHelpInterface instead of returning to the menu.
        /// </summary>
        public void ShowHelpInterface (UIExtensions.UIAnimComplete callback = null) {
            m_wasTimePaused = Singleton<GlobalTime>.Instance.IsTimePaused;
            m_isTutorialShown = true;

            Singleton<Ink.InkManager>.Instance.SetVarState<int>("tiempo_horas", Singleton<GlobalTime>.Instance.GameHours);
            Singleton<Ink.InkManager>.Instance.SetVarState<int>("tiempo_minutos", Singleton<GlobalTime>.Instance.GameMinutes);

            // PAUSE THE TIME
            if (!m_wasTimePaused) {
                Singleton<GlobalTime>.Instance.SetTimePaused (true);
            }

            pauseClosedCallback = callback;
            m_pauseState = PauseState.IN_TRANSITION;
            m_pauseView.ShowHelp (() => {
                m_pauseState = PauseState.HELP;
                m_allowInput = true;
                Time.timeScale = 0.0f;
            });
        }

        /// <summary>
        /// Keeps game time paused during the hide animation, then restores the recorded pause
        /// state, resumes timeScale and invokes the callback stored by ShowHelpInterface.
        /// </summary>
        public void RemoveHelpInterface () {
            if (!m_wasTimePaused) {
                Singleton<GlobalTime>.Instance.SetTimePaused(true);
            }
            m_pauseState = PauseState.IN_TRANSITION;
            m_allowInput = false;
            FMODUnity.RuntimeManager.PlayOneShot (m_closePauseInterfaceSound, Vector3.zero);
            m_pauseView.RemoveHelpInterface(() => {
                Singleton<GlobalTime>.Instance.SetTimePaused(m_wasTimePaused);
                Time.timeScale = 1.0f;
                m_pauseState = PauseState.HIDDEN;
                if (pauseClosedCallback != null) pauseClosedCallback();
            });
        }

        /// <summary>
        /// Unlike the other show methods, this one leaves the GlobalTime pause alone and only
        /// zeroes timeScale after the animation.
        /// </summary>
        public void ShowDocumentHelpInterface (UIExtensions.UIAnimComplete callback = null) {
            m_isDocumentTutorialShown = true;

            pauseClosedCallback = callback;
            m_pauseState = PauseState.IN_TRANSITION;
            m_pauseView.ShowDocumentHelp (() => {
                m_pauseState = PauseState.HELP;
                m_allowInput = true;
                Time.timeScale = 0.0f;
            });
        }

        public void RemoveDocumentHelpInterface () {
            m_pauseState = PauseState.IN_TRANSITION;
            m_allowInput = false;
            FMODUnity.RuntimeManager.PlayOneShot (m_closePauseInterfaceSound, Vector3.zero);
            m_pauseView.RemoveDocumentHelpInterface (() => {
                Time.timeScale = 1.0f;
                m_pauseState = PauseState.HIDDEN;
                if (pauseClosedCallback != null) pauseClosedCallback ();
            });
        }

        /// <summary>
        /// Passing false for callUIManager skips the stored pause callback; callbackAnimComplete
        /// runs after it, once the hide animation is done.
        /// </summary>
        private void HidePause (bool callUIManager = true, UIExtensions.UIAnimComplete callbackAnimComplete = null) {
            if (!m_wasTimePaused) {
                Singleton<GlobalTime>.Instance.SetTimePaused(true);
            }
            m_pauseState = PauseState.IN_TRANSITION;
            m_allowInput = false;
            FMODUnity.RuntimeManager.PlayOneShot (m_closePauseInterfaceSound, Vector3.zero);
            m_pauseView.HidePauseInterface (() => {
                Singleton<GlobalTime>.Instance.SetTimePaused(m_wasTimePaused);
                Time.timeScale = 1.0f;
                m_pauseState = PauseState.HIDDEN;
                if (callUIManager && pauseClosedCallback != null) {
                    pauseClosedCallback ();
                }
                if (callbackAnimComplete != null) {
                    callbackAnimComplete ();
                }
            });
        }

        #region INPUT CONTROLLING
        /// <summary>
        /// Polled from Update; input is read only in states and moments where m_allowInput permits
        /// it.
        /// </summary>
        private void UpdatePauseState () {
            switch (m_pauseState) {
                case PauseState.HIDDEN:
                    if (m_canPauseGame) {
                        // Routes through the UI manager instead of calling ShowPause directly.
                        if (Singleton<InputRewiredManager>.Instance.START_ButtonPressed || Singleton<InputRewiredManager>.Instance.ENTER_ButtonPressed || Singleton<InputRewiredManager>.Instance.ESCAPE_ButtonPressed) {
                            Singleton<UIManager>.Instance.ShowPause(Singleton<PlayerController>.Instance);
                        }
                    }
                    break;
                case PauseState.IN_TRANSITION:
                    // NO INPUT ALLOWED
                    break;
                case PauseState.SELECTING:
                    if (m_allowInput) {
                        // Back buttons close the menu and take priority over cursor input on the
                        // same frame.
                        if (Singleton<InputRewiredManager>.Instance.ESCAPE_ButtonPressed || Singleton<InputRewiredManager>.Instance.START_ButtonPressed || Singleton<InputRewiredManager>.Instance.B_ButtonPressed) {
                            Close();
                        }
                        else {
                            CheckForInput();
                        }
                    }
                    break;
                case PauseState.HELP:
                    if (m_allowInput) {
                        CheckForHelpInput();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// At most one action per frame, checked in order: down, then up, then confirm.
        /// </summary>
        private void CheckForInput () {
            if (Singleton <InputRewiredManager>.Instance.Down_KeyPressed) {
                MoveDown();
            } else if (Singleton <InputRewiredManager>.Instance.Up_KeyPressed) {
                MoveUp();
            } else if (Singleton <InputRewiredManager>.Instance.A_ButtonPressed || Singleton <InputRewiredManager>.Instance.ENTER_ButtonPressed) {
                UseSelected();
            }
        }

        /// <summary>
        /// Help opened from the menu leaves both tutorial flags false, so any key returns to the
        /// menu. A tutorial closes only after its timer reaches 1 second, and a document tutorial
        /// after 0.7 seconds, so the key press that opened it cannot dismiss it at once. At 60 fps
        /// the tutorial needs about 60 frames before a key counts.
        /// </summary>
        private void CheckForHelpInput () {
            if (UnityEngine.Input.anyKeyDown && !m_isTutorialShown && !m_isDocumentTutorialShown) {
                HideHelp();
            }
            else if (UnityEngine.Input.anyKeyDown && m_isTutorialShown && m_timerUntilRemoveHelp >= 1.0f) {
                m_timerUntilRemoveHelp = 0.0f;
                m_isTutorialShown = false;
                RemoveHelpInterface();
            }
            else if (m_isTutorialShown && m_timerUntilRemoveHelp < 1.0f) {
                m_timerUntilRemoveHelp += Time.unscaledDeltaTime;
            }

            if (UnityEngine.Input.anyKeyDown && m_isDocumentTutorialShown && m_timerUntilRemoveHelp >= 0.7f) {
                m_timerUntilRemoveHelp = 0.0f;
                m_isDocumentTutorialShown = false;
                RemoveDocumentHelpInterface();
            } else if (m_isDocumentTutorialShown && m_timerUntilRemoveHelp < 1.0f) {
                m_timerUntilRemoveHelp += Time.unscaledDeltaTime;
            }
        }

        /// <summary>
        /// With three options the index goes 2, then 3, and wraps to 0; input stays blocked until
        /// the view's selection animation calls AllowInput.
        /// </summary>
        private void MoveDown () {
            m_selectedOptionIndex++;
            if (m_selectedOptionIndex > m_optionsToChooseWhenpausing - 1) {
                m_selectedOptionIndex = 0;
            }
            FMODUnity.RuntimeManager.PlayOneShot (m_movePauseInterfaceSound, Vector3.zero);
            m_allowInput = false;
            m_pauseView.SelectNextMenu (AllowInput);
        }

        /// <summary>
        /// Going up from 0 gives -1, which wraps to the last option, index 2.
        /// </summary>
        private void MoveUp () {
            m_selectedOptionIndex--;
            if (m_selectedOptionIndex < 0) {
                m_selectedOptionIndex = m_optionsToChooseWhenpausing - 1;
            }
            FMODUnity.RuntimeManager.PlayOneShot (m_movePauseInterfaceSound, Vector3.zero);
            m_allowInput = false;
            m_pauseView.SelectPreviousMenu (AllowInput);
        }

        /// <summary>
        /// Maps the cursor to actions: 0 closes, 1 shows help, 2 saves and exits; any other index
        /// does nothing.
        /// </summary>
        private void UseSelected () {
            FMODUnity.RuntimeManager.PlayOneShot (m_selectPauseInterfaceSound, Vector3.zero);
            switch (m_selectedOptionIndex) {
                case 0:
                    Close();
                    break;

                case 1:
                    ShowHelp();
                    break;

                case 2:
                    SaveAndExit ();
                    break;

                case 3:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Passed to the view as the completion callback of selection animations.
        /// </summary>
        private void AllowInput () {
            m_allowInput = true;
        }
        #endregion

        private void Close () {
            
            HidePause ();
        }

        private void FixDialogueInterface () {
            DialogueManager.EvFixDialogue();
        }

        /// <summary>
        /// Saves to the slot name stored under the CurrentSave PlayerPrefs key, and only when
        /// saving was allowed at pause time.
        /// </summary>
        private void SaveGame () {
            if (m_canSaveGame) {
                m_allowInput = false;
                Singleton<SaveGameManager>.Instance.SaveGame (PlayerPrefs.GetString ("CurrentSave"));
            }
        }

        /// <summary>
        /// CloseGame runs first so pausing is disabled during the exit. The game is written only if
        /// the save manager allows saving anywhere. After the pause hides and the screen fades to
        /// black, the player is moved to the origin and the reset events fire before loading
        /// Start_Menu. When saving is not allowed, the highlighted option shakes and input comes
        /// back afterwards.
        /// </summary>
        private void SaveAndExit () {
            if (m_canSaveGame) {
                m_allowInput = false;
                CloseGame();
                if (Singleton <SaveGameManager>.Instance.CanSaveAnywhere) {
                    Singleton <SaveGameManager>.Instance.SaveGame (PlayerPrefs.GetString ("CurrentSave"));
                }
                HidePause(true, () => {
                    m_pauseView.TransitionToBlack (() => {
                        Singleton <PlayerController>.Instance.transform.position = Vector3.zero;
                        ResetGame.EvResetGame();
                        ResetGame.EvInitGame();
                        ResetGame.EvResetWithString("Start_Menu", null);
                    });
                });
            } else {
                m_allowInput = false;
                m_pauseView.ShakeHighlightedOption (() => {
                    m_allowInput = true;
                });
            }
        }

        /// <summary>
        /// Opened from the menu while time is already paused, so game time and timeScale are left
        /// as they are.
        /// </summary>
        private void ShowHelp () {
            m_pauseState = PauseState.IN_TRANSITION;
            m_allowInput = false;
            m_pauseView.ShowHelp (() => {
                m_pauseState = PauseState.HELP;
                m_allowInput = true;
            });
        }

        /// <summary>
        /// Chains two animations: help hides, then the menu shows again with the cursor back on
        /// option 0, and input is re-enabled only at the end.
        /// </summary>
        private void HideHelp () {
            m_selectedOptionIndex = 0;
            m_pauseState = PauseState.IN_TRANSITION;
            m_allowInput = false;
            m_pauseView.HideHelp (() => {
                m_pauseView.ShowPauseInterface(m_canSaveGame, () => {
                    m_pauseState = PauseState.SELECTING;
                    m_allowInput = true;
                });
            });
        }

        /// <summary>
        /// Handler for EvStartGame.
        /// </summary>
        private void GameStarts () {
            m_canPauseGame = true;
        }

        /// <summary>
        /// Handler for EvCloseGame; also called directly from SaveAndExit.
        /// </summary>
        private void CloseGame () {
            m_canPauseGame = false;
        }

    }

}
