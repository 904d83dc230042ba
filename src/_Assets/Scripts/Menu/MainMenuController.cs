/*
 * Runs the main menu's input loop and decides what each option does, while MainMenuView only
 * animates. ShowMainMenu reads save and ending data, picks the default option and asks the view to
 * show itself; input is accepted once the view's callback switches to SELECTING. Up and down move
 * a local index that mirrors the view's index, and input is blocked until the view reports back. A
 * confirm press dispatches on that index. Leaving the menu hides the view first, then opens the
 * next screen through MenuManager from the hide callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Save;
using Unwilling.UI;
using Unwilling.Utils;
using Unwilling.Audio;
using Unwilling.Scenes;
using Unwilling.Input;
using Unwilling.LoadMenu;
using Unwilling.MenuSettings;
using Unwilling.Transitions;
using Unwilling.UI.Pause;
using Unwilling.UI.Ending;
using FMODUnity;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.Menu
{
    public class MainMenuController : MonoBehaviour 
    {
        /// <summary>
        /// HIDDEN and IN_TRANSITION ignore input. Only SELECTING, together with m_allowInput, lets
        /// CheckForInput run.
        /// </summary>
        private enum MainMenuState
        {
            HIDDEN,
            IN_TRANSITION,
            SELECTING
        }

        [SerializeField] private MenuManager m_menumanager;
        [SerializeField] private MainMenuView m_mainMenuView;

        private UIAnimComplete interfaceClosedCallback;

        [HeaderAttribute("Interface SFX")]
        [SerializeField][EventRef] private string m_moveSound;
        [SerializeField][EventRef] private string m_selectSound;
        [SerializeField][EventRef] private string m_continueGameSound;

        // Main Menu State
        private MainMenuState m_mainMenuState;

        /// <summary>
        /// 0 continue, 1 new game, 2 load, 3 options, 4 endings, 5 exit, as dispatched by
        /// UseSelected. MoveDown and MoveUp must keep it equal to the view's own index.
        /// </summary>
        private int m_selectedOptionIndex;

        private bool m_canContinue;
        private bool m_areFilesSaved;
        private bool m_hasPlayerReachAnEnding;

        /// <summary>
        /// Cleared while a move is handed to the view and set again by AllowInput, so a new move
        /// cannot start during the view's highlight call.
        /// </summary>
        private bool m_allowInput;

        private List<LoadGameModel.RuntimeSavedFiles> m_listOfSavedGames = new List<LoadGameModel.RuntimeSavedFiles>();

        /// <summary>
        /// While the UI manager is in its PAUSE state the menu does not poll at all, so pause input
        /// cannot also move the selection.
        /// </summary>
        private void Update()
        {
            if (Singleton<UIManager>.Instance.State != UIManager.UIState.PAUSE)
            {
                UpdateMainMenuState();
            }
        }

        /// <summary>
        /// Continue depends on whether the save named by the CurrentSave PlayerPref exists. Load
        /// depends on whether at least one save file is present.
        /// </summary>
        public void ShowMainMenu()
        {
            m_mainMenuState = MainMenuState.IN_TRANSITION;

            // Comprobamos si existe la partida actual
            if (Singleton<SaveGameManager>.Instance.DoesSaveGameExist(PlayerPrefs.GetString("CurrentSave")))
            {
                m_canContinue = true;
            }
            else
            {
                m_canContinue = false;
            }

            // Comprobemos si hay alguna partida guardada
            string[] saveFiles = Singleton<SaveGameManager>.Instance.GetAllSaveFileNames();

            if (saveFiles.Length != 0)
            {
                m_areFilesSaved = true;
            }
            else
            {
                m_areFilesSaved = false;
            }

            // Comprobamos si el jugador ha llegado a un final
            if (!PlayerPrefs.GetString("Ending0", "null").Equals("null"))
            {
                // Ending0 is read with the literal text null as its default, so any other stored
                // value counts as an ending reached.
                m_hasPlayerReachAnEnding = true;
            }

            // Si puede continuar, la opcion por defecto debe ser continuar
            if (m_canContinue)
            {
                m_selectedOptionIndex = 0;
            }
            // Si no puede, debe ser empezar partida nueva
            else
            {
                m_selectedOptionIndex = 1;
            }
            // Mostramos la interfaz
            m_mainMenuView.ShowMenuInterface(m_canContinue, m_areFilesSaved, m_hasPlayerReachAnEnding, delegate 
            {
                // Input opens only once the view has started the highlight for the default option.
                m_mainMenuState = MainMenuState.SELECTING;

                m_allowInput = true;
            });
        }

        // Se actualiza el estado del Main Menu y pregunta por los inputs del jugador
        private void UpdateMainMenuState()
        {
            switch (m_mainMenuState)
            {
                case MainMenuState.HIDDEN:
                    break;
                case MainMenuState.IN_TRANSITION:
                    break;
                case MainMenuState.SELECTING:
                    if(m_allowInput == true)
                    {
                        CheckForInput();  
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Checks down, then up, then the confirm buttons, so at most one action is taken per
        /// frame. A, START and ENTER all confirm.
        /// </summary>
        private void CheckForInput()
        {
            // Move Down
            if (Singleton<InputRewiredManager>.Instance.Down_KeyPressed)
            {
                MoveDown();
                RuntimeManager.PlayOneShot(m_moveSound);
            }
            // Move Up
            else if (Singleton<InputRewiredManager>.Instance.Up_KeyPressed)
            {
                MoveUp();
                RuntimeManager.PlayOneShot(m_moveSound);
            }
            // Select Button
            else if (Singleton<InputRewiredManager>.Instance.A_ButtonPressed ||
                Singleton<InputRewiredManager>.Instance.START_ButtonPressed ||
                Singleton<InputRewiredManager>.Instance.ENTER_ButtonPressed)
            {
                UseSelected();
            }
        }

        /// <summary>
        /// Example without continue and with an ending: from 5 the index becomes 6 and wraps to 1.
        /// Without an ending, from 3 it becomes 4 and is bumped to 5.
        /// </summary>
        private void MoveDown()
        {
            m_selectedOptionIndex++;
            // Loop the Menu Options
            if (m_selectedOptionIndex >= 6)
            {
                // Continue Selected
                if(m_canContinue)
                {
                    m_selectedOptionIndex = 0;
                }
                // Continue is not selected
                else
                {
                    // New Game Selected
                    m_selectedOptionIndex = 1;
                }
            }
            // Si no tiene el final, hay que saltarlo
            if (!m_hasPlayerReachAnEnding && m_selectedOptionIndex == 4)
            {
                m_selectedOptionIndex++;
            }

            // Input stays blocked until the view's highlight call invokes AllowInput, which
            // happens as soon as the highlight tweens have started.
            m_allowInput = false;

            m_mainMenuView.SelectNextMenu(AllowInput);
        }
        
        /// <summary>
        /// Example with continue: from 1 the index becomes 0 and stays there; from 0 it becomes -1
        /// and wraps to 5. Without continue, 0 also wraps to 5, so the hidden continue option is
        /// skipped.
        /// </summary>
        private void MoveUp()
        {
            m_selectedOptionIndex--;
            // Loop the Menu Options
            if (m_selectedOptionIndex <= 0)
            {
                // Continue Selected
                if (m_canContinue && m_selectedOptionIndex == 0)
                {
                    m_selectedOptionIndex = 0;
                }   
                // Continue is not selected
                else
                {
                    // Exit Selected
                    m_selectedOptionIndex = 5;
                }
            } 
            // Si no tiene el final, hay que saltarlo
            if (!m_hasPlayerReachAnEnding && m_selectedOptionIndex == 4)
            {
                m_selectedOptionIndex--;
            }

            m_allowInput = false;

            m_mainMenuView.SelectPreviousMenu(AllowInput);
        }
        
        /// <summary>
        /// Each option that leaves the menu sets HIDDEN so no more input is polled. Selecting load
        /// with no save files plays no sound and keeps the menu in SELECTING.
        /// </summary>
        private void UseSelected()
        {
            switch(m_selectedOptionIndex)
            {
                case 0:
                LoadLastSavedGame();
                RuntimeManager.PlayOneShot(m_continueGameSound);
                m_mainMenuState = MainMenuState.HIDDEN;
                break;
                case 1:
                StartNewGame();
                RuntimeManager.PlayOneShot(m_selectSound);
                m_mainMenuState = MainMenuState.HIDDEN;
                break;
                case 2:
                // Hay partidas guardadas
                if (m_areFilesSaved == true)
                {
                    OpenLoadGameMenus();
                    RuntimeManager.PlayOneShot(m_selectSound);
                    m_mainMenuState = MainMenuState.HIDDEN;
                }
                // No hay partidas guardadas
                else
                {
                    m_mainMenuState = MainMenuState.SELECTING;
                }
                break;
                case 3:
                // Opciones
                OpenOptionsMenus();
                RuntimeManager.PlayOneShot(m_selectSound);
                m_mainMenuState = MainMenuState.HIDDEN;
                break;
                case 4:
                // Finales
                OpenEndingsMenu();
                RuntimeManager.PlayOneShot(m_selectSound);
                m_mainMenuState = MainMenuState.HIDDEN;
                break;
                case 5:
                // Exit Game
                RuntimeManager.PlayOneShot(m_selectSound);
                // Application.Quit has no effect inside the Unity editor, and here the state stays
                // SELECTING.
                Application.Quit();
                break;
            }
        }

        /// <summary>
        /// Passed to the view as the highlight callback so input reopens after a move.
        /// </summary>
        private void AllowInput()
        {
            m_allowInput = true;
        }

        /* ---------------------------------------------------------------------
            NEW GAME 
        --------------------------------------------------------------------- */
        private void StartNewGame()
        {
            IntroLogoCanvas.EvShutUpLogoSound.Invoke();
            // Silences the intro logo sound, then opens the new game screen from the hide
            // callback.
            m_mainMenuView.HideMenuInterface(delegate 
            {
                m_menumanager.ShowNewGameMenu();
            });
        }

       /* ---------------------------------------------------------------------
            LOAD GAME 
        --------------------------------------------------------------------- */
        private void OpenLoadGameMenus()
        {
            m_mainMenuView.HideMenuInterface(delegate 
            {
                m_menumanager.ShowLoadGameMenu();
            });
        }

        /* ---------------------------------------------------------------------
            LOAD LAST SAVED GAME 
        --------------------------------------------------------------------- */
        private void LoadLastSavedGame()
        {
            // Continues the save named by the CurrentSave PlayerPref. The intro logo sound is
            // silenced, and once the screen has faded to black the game start event fires, the
            // active scene graphics name is set and the save is loaded.
            SaveGameData data = Singleton<SaveGameManager>.Instance.DeserializeGameFile(PlayerPrefs.GetString("CurrentSave"));
            
            IntroLogoCanvas.EvShutUpLogoSound.Invoke();
            FadeTransition.FadeToBlackCallback(delegate
            {
                PauseController.EvStartGame.Invoke();
                
                Singleton<GameSceneManager>.Instance.ActiveSceneGraphics = "Start_Menu";
                Singleton<SaveGameManager>.Instance.LoadGame(PlayerPrefs.GetString("CurrentSave"));
                
            });
        }
        /* ---------------------------------------------------------------------
            INGAME OPTIONS 
        --------------------------------------------------------------------- */
        private void OpenOptionsMenus()
        {
            m_mainMenuView.HideMenuInterface(delegate
            {
                m_menumanager.ShowOptionsGameMenu();
            });
        }

        private void OpenEndingsMenu()
        {
            m_mainMenuView.HideMenuInterface(delegate
            {
                m_menumanager.ShowEndingsMenu();
            });
        }

        /// <summary>
        /// Fades to black and sets the active scene graphics name, without firing the start event
        /// or loading a save.
        /// </summary>
        private void LoadCredits()
        {
            IntroLogoCanvas.EvShutUpLogoSound.Invoke();
            FadeTransition.FadeToBlackCallback(delegate
            {
                Singleton<GameSceneManager>.Instance.ActiveSceneGraphics = "Start_Menu";
            });
        }

    }
}
