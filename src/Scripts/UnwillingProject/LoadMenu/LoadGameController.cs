/*
 * Runs the load-game menu as a state machine that Update polls each frame unless the UI is paused.
 * ShowLoadGameMenu takes the slot list from the model, passes it to the view and starts the open
 * animation. Most transitions then clear m_allowInput, ask the view to animate, and set the next
 * state and re-enable input in the view's completion callback. Input moves through three
 * interactive states: picking a slot, choosing load or delete for it, and confirming a delete.
 * Loading is handed to the model; deleting removes the file, reloads the list and moves the
 * selection.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using Unwilling.Input;
using Unwilling.Timer;
using Unwilling.UI;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;
using Unwilling.Menu;

namespace Unwilling.LoadMenu
{
    public class LoadGameController : MonoBehaviour
    {
        /// <summary>
        /// Inspector references. The model supplies and changes slot data, the view animates, and
        /// the menu manager shows the main menu once the hide animation finishes.
        /// </summary>
        [SerializeField] private MenuManager m_menuManager = null;
        [SerializeField] private LoadGameView m_loadGameView = null;
        [SerializeField] private LoadGameModel m_loadGameModel = null;

        /// <summary>
        /// FMOD event paths, each played with RuntimeManager.PlayOneShot right after its action is
        /// started. Names don't always match where a sound plays: the open sound plays when a slot
        /// is selected, not in ShowLoadGameMenu.
        /// </summary>
        [Header("Interface SFX")]
        [EventRef] [SerializeField] private string m_openLoadGameInterfaceSound = null;
        [EventRef] [SerializeField] private string m_closeLoadGameInterfaceSound = null;
        [EventRef] [SerializeField] private string m_moveGamesSound = null;
        [EventRef] [SerializeField] private string m_showGameSound = null;
        [EventRef] [SerializeField] private string m_hideGameSound = null;
        [EventRef] [SerializeField] private string m_moveLoadOrDeleteGameSound = null;
        [EventRef] [SerializeField] private string m_openConfirmDeleteGameSound = null;
        [EventRef] [SerializeField] private string m_moveConfirmDeleteGameSound = null;
        [EventRef] [SerializeField] private string m_confirmOptionDeleteGameSound = null;
        [EventRef] [SerializeField] private string m_closeConfirmDeleteGameSound = null;
        [EventRef] [SerializeField] private string m_deleteGameSound = null;
        [EventRef] [SerializeField] private string m_loadGameSound = null;

        /// <summary>
        /// One entry per save slot, empty slots included, in slot order, so m_selectedGameIndex is
        /// both a list index and the file index passed to the model.
        /// </summary>
        private List<LoadGameModel.RuntimeSavedFiles> m_gamesSavedDataView;

        /// <summary>
        /// HIDDEN and IN_TRANSITION read no input; each of the other three has its own input
        /// handler in UpdateLoadGameState.
        /// </summary>
        private enum LoadGameMenuState
        {
            HIDDEN,
            IN_TRANSITION,
            SELECTSAVE,
            SELECTING,
            CONFIRMDELETE
        }
        private LoadGameMenuState m_loadGameMenuState;

        /// <summary>
        /// m_wantsToDeleteGame is true while Delete is highlighted in SELECTING, and
        /// m_isGoingToDeleteGame is true while the confirm option is highlighted in CONFIRMDELETE.
        /// The view keeps its own highlight in its delete button image, and each toggle flips both
        /// sides once, so they stay in step.
        /// </summary>
        [SerializeField] private bool m_wantsToDeleteGame = false;
        [SerializeField] private bool m_isGoingToDeleteGame = false;

        /// <summary>
        /// Kept within 0 to Count - 1 by MoveDown and MoveUp.
        /// </summary>
        [SerializeField] private int m_selectedGameIndex = 0;

        /// <summary>
        /// Input gate. It is cleared before each view animation and set again by that animation's
        /// callback, so key presses made during a transition are ignored.
        /// </summary>
        private bool m_allowInput = false;


        private void Update()
        {
            if (UIManager.Instance.State != UIManager.UIState.PAUSE)
            {
                UpdateLoadGameState();
            }
        }

        /// <summary>
        /// Enters IN_TRANSITION so no input is read until the open animation's callback switches to
        /// SELECTSAVE. The selection and both delete flags are reset, so each opening starts on
        /// slot 0 with Load as the chosen option.
        /// </summary>
        public void ShowLoadGameMenu()
        {
            m_loadGameMenuState = LoadGameMenuState.IN_TRANSITION;
            m_selectedGameIndex = 0;
            m_isGoingToDeleteGame = false;
            m_wantsToDeleteGame = false;

            // The list is loaded before the view is filled because SetGamesSavedPrefabsData sets
            // how many neighbour cards the open animation moves.
            m_gamesSavedDataView = m_loadGameModel.LoadSavedGames();
            m_loadGameView.SetGamesSavedPrefabsData(m_selectedGameIndex, m_gamesSavedDataView);

            m_loadGameView.ShowLoadGameMenuInterface(() =>
            {
                m_loadGameMenuState = LoadGameMenuState.SELECTSAVE;
                m_allowInput = true;
            });
        }
        private void UpdateLoadGameState()
        {
            switch (m_loadGameMenuState)
            {
                case LoadGameMenuState.HIDDEN:
                    break;
                case LoadGameMenuState.IN_TRANSITION:
                    break;
                case LoadGameMenuState.SELECTSAVE:
                    if (m_allowInput)
                        CheckForFileInput();
                    break;
                case LoadGameMenuState.SELECTING:
                    if (m_allowInput)
                        CheckForSelectingInput();
                    break;
                case LoadGameMenuState.CONFIRMDELETE:
                    if (m_allowInput)
                        CheckForConfirmDeleteInput();
                    break;
            }
        }

        /// <summary>
        /// The else-if chain acts on at most one input per frame, in this order: down, up, back,
        /// confirm.
        /// </summary>
        private void CheckForFileInput()
        {
            if (InputRewiredManager.Instance.Down_KeyPressed)
            {
                MoveDown();
                RuntimeManager.PlayOneShot(m_moveGamesSound);
            }
            else if (InputRewiredManager.Instance.Up_KeyPressed)
            {
                MoveUp();
                RuntimeManager.PlayOneShot(m_moveGamesSound);
            }
            else if (InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.ESCAPE_ButtonPressed)
            {
                CloseLoadGameInterface();
                RuntimeManager.PlayOneShot(m_closeLoadGameInterfaceSound);
            }
            else if (InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed
            || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                SelectSaveFile();
                RuntimeManager.PlayOneShot(m_openLoadGameInterfaceSound);
            }

        }

        /// <summary>
        /// There are only two options, so left and right both just toggle between Load and Delete.
        /// </summary>
        private void CheckForSelectingInput()
        {
            if (InputRewiredManager.Instance.Right_KeyPressed)
            {
                MoveToLoadOrDeleteSave();
                RuntimeManager.PlayOneShot(m_moveGamesSound);
            }
            else if (InputRewiredManager.Instance.Left_KeyPressed)
            {
                MoveToLoadOrDeleteSave();
                RuntimeManager.PlayOneShot(m_moveGamesSound);
            }
            else if (InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.ESCAPE_ButtonPressed)
            {
                UnselectSaveFile();
                RuntimeManager.PlayOneShot(m_closeConfirmDeleteGameSound);
            }
            else if (InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed
            || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                // SelectOption plays its own sound, chosen by the branch it takes.
                SelectOption();
            }
        }
        /// <summary>
        /// Up and down both toggle between the two confirm options, as left and right do in
        /// CheckForSelectingInput.
        /// </summary>
        private void CheckForConfirmDeleteInput()
        {
            if (InputRewiredManager.Instance.Down_KeyPressed)
            {
                MoveToConfirmDeleteSave();
                RuntimeManager.PlayOneShot(m_moveGamesSound);
            }
            else if (InputRewiredManager.Instance.Up_KeyPressed)
            {
                MoveToConfirmDeleteSave();
                RuntimeManager.PlayOneShot(m_moveGamesSound);
            }
            else if (InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.ESCAPE_ButtonPressed)
            {
                CloseConfirmDeleteInterface();
                RuntimeManager.PlayOneShot(m_closeConfirmDeleteGameSound);
            }
            else if (InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed
            || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                ConfirmDelete();
            }
        }

        /// <summary>
        /// Example with 3 slots: at index 2 the index becomes 3 and is clamped back to 2, so
        /// nothing animates and input stays enabled; only the move sound plays. Otherwise the cards
        /// are refilled for the new centre, and the view scrolls and calls AllowInput.
        /// </summary>
        private void MoveDown()
        {
            m_selectedGameIndex++;
            if (m_selectedGameIndex >= m_gamesSavedDataView.Count)
            {
                m_selectedGameIndex = m_gamesSavedDataView.Count - 1;
            }
            else
            {
                m_allowInput = false;
                m_loadGameView.SetGamesSavedPrefabsData(m_selectedGameIndex, m_gamesSavedDataView);
                m_loadGameView.SelectNextFile(AllowInput);
            }
        }

        /// <summary>
        /// Mirror of MoveDown. At index 0 the index is clamped back to 0 and no animation starts.
        /// </summary>
        private void MoveUp()
        {
            m_selectedGameIndex--;
            if (m_selectedGameIndex < 0)
            {
                m_selectedGameIndex = 0;
            }
            else
            {
                m_allowInput = false;
                m_loadGameView.SetGamesSavedPrefabsData(m_selectedGameIndex, m_gamesSavedDataView);
                m_loadGameView.SelectPreviousFile(AllowInput);
            }
        }

        /// <summary>
        /// HIDDEN is set only when the hide animation completes, and the main menu is shown from
        /// that same callback.
        /// </summary>
        private void CloseLoadGameInterface()
        {
            m_loadGameMenuState = LoadGameMenuState.IN_TRANSITION;
            m_allowInput = false;
            m_loadGameView.HideMenuInterface(() =>
            {
                m_loadGameMenuState = LoadGameMenuState.HIDDEN;
                m_menuManager.ShowMainMenu();
            });
        }

        /// <summary>
        /// The controller's flag resets to Load, and input stays off until the view finishes moving
        /// into SELECTING.
        /// </summary>
        private void SelectSaveFile()
        {
            m_allowInput = false;
            m_wantsToDeleteGame = false;
            m_loadGameView.SelectSaveFile(() =>
            {
                m_loadGameMenuState = LoadGameMenuState.SELECTING;
                m_allowInput = true;
            });
        }
        private void UnselectSaveFile()
        {
            m_allowInput = false;
            m_loadGameView.UnselectSaveFile(() =>
            {
                m_loadGameMenuState = LoadGameMenuState.SELECTSAVE;
                m_allowInput = true;
            });
        }

        /// <summary>
        /// The view calls AllowInput before ChangeHighlightOption returns, so input is re-enabled
        /// in the same frame.
        /// </summary>
        private void MoveToLoadOrDeleteSave()
        {
            m_allowInput = false;
            m_wantsToDeleteGame = !m_wantsToDeleteGame;
            m_loadGameView.ChangeHighlightOption(AllowInput);
        }

        private void SelectOption()
        {
            if (m_wantsToDeleteGame)
            {
                OpenConfirmDeleteInterface();
                RuntimeManager.PlayOneShot(m_openConfirmDeleteGameSound);
            }
            else
            {
                LoadGame();
                RuntimeManager.PlayOneShot(m_loadGameSound);
            }
        }

        /// <summary>
        /// No hide animation runs here. Moving to HIDDEN is enough to stop input handling, whatever
        /// m_allowInput holds.
        /// </summary>
        private void LoadGame()
        {
            m_loadGameModel.LoadSelectedSaveGame(m_selectedGameIndex);
            m_loadGameMenuState = LoadGameMenuState.HIDDEN;
        }

        private void OpenConfirmDeleteInterface()
        {
            m_allowInput = false;
            m_loadGameView.ShowConfirmDeleteInterface(() =>
            {
                m_loadGameMenuState = LoadGameMenuState.CONFIRMDELETE;
                m_allowInput = true;
            });
        }

        private void CloseConfirmDeleteInterface()
        {
            m_allowInput = false;
            m_loadGameView.HideConfirmDeleteInterface(() =>
            {
                m_loadGameMenuState = LoadGameMenuState.SELECTING;
                m_allowInput = true;
            });
        }

        /// <summary>
        /// Like MoveToLoadOrDeleteSave: the view calls AllowInput right away.
        /// </summary>
        private void MoveToConfirmDeleteSave()
        {
            m_allowInput = false;
            m_isGoingToDeleteGame = !m_isGoingToDeleteGame;
            m_loadGameView.DeleteOrNotDelete(AllowInput);
        }
        /// <summary>
        /// Input stays off for the whole delete sequence. If the cancel option is highlighted, this
        /// is the same as backing out of the confirm popup. Otherwise the popup is hidden first and
        /// then the delete animation runs.
        /// </summary>
        private void ConfirmDelete()
        {
            m_allowInput = false;
            if (!m_isGoingToDeleteGame)
            {
                CloseConfirmDeleteInterface();
                RuntimeManager.PlayOneShot(m_closeConfirmDeleteGameSound);
            }
            else
            {
                m_wantsToDeleteGame = false;
                m_isGoingToDeleteGame = false;
                m_loadGameView.HideConfirmDeleteInterface(() =>
                {
                    RuntimeManager.PlayOneShot(m_deleteGameSound);
                    // When the list has a single entry, there is nothing left to centre after
                    // deleting. The file is deleted and the whole menu closes, and the next
                    // ShowLoadGameMenu reloads the list.
                    if (m_gamesSavedDataView.Count == 1)
                    {
                        m_loadGameView.DeleteOnlySavedFile(() =>
                        {
                            m_loadGameModel.DeleteSaveFile(m_selectedGameIndex);
                            CloseLoadGameInterface();
                        });
                        return;
                    }
                    // With more than one entry, the data is updated after the delete animation,
                    // and control returns to slot picking.
                    m_loadGameView.DeleteTheSaveFile(() =>
                    {
                        DeleteFileData();
                        m_loadGameMenuState = LoadGameMenuState.SELECTSAVE;
                        m_allowInput = true;
                    });
                });
            }
        }

        /// <summary>
        /// The selection is adjusted using the list count from before the reload. Traces: count 5,
        /// index 3 gives 2; count 5, index 2 stays 2; count 3, index 2 gives 1; count 3, index 1
        /// stays 1; count 2, index 0 gives -1, clamped to 0.
        /// </summary>
        private void DeleteFileData()
        {
            m_loadGameModel.DeleteSaveFile(m_selectedGameIndex);

            if (m_selectedGameIndex >= m_gamesSavedDataView.Count - 2 && m_gamesSavedDataView.Count != 3)
            {
                m_selectedGameIndex--;
                if (m_selectedGameIndex < 0)
                {
                    m_selectedGameIndex = 0;
                }
            }
            else if (m_gamesSavedDataView.Count == 3 && m_selectedGameIndex == 2)
            {
                m_selectedGameIndex--;
            }

            // The list is reloaded from the model so the view shows the data as it is after the
            // delete.
            m_gamesSavedDataView = m_loadGameModel.LoadSavedGames();
            m_loadGameView.SetGamesSavedPrefabsData(m_selectedGameIndex, m_gamesSavedDataView);
        }

        /// <summary>
        /// Passed to the view as the completion callback for scroll and toggle animations.
        /// </summary>
        private void AllowInput()
        {
            m_allowInput = true;
        }

    }
}
