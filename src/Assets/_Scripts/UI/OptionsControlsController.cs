/*
 * Runs the input side of a six-entry controls options menu whose visuals live in
 * OptionsControlsView. Showing sets IN_TRANSITION until the view's show animation calls back, then
 * SELECTING with input allowed. Update reads input only in SELECTING and while m_allowInput is
 * set. Each up or down move clears m_allowInput and the view's selection animation restores it
 * through AllowInput, so moves cannot overlap. Closing returns to IN_TRANSITION, hides the view
 * and, when that ends, sets HIDDEN and asks MenuManager for the game options menu.
 */
using UnityEngine;
using Rewired;
using FMODUnity;
using Unwilling.Utils;
using Unwilling.Input;
using Unwilling.Audio;
using Unwilling.Menu;
using static Unwilling.UI.UIExtensions;

namespace Unwilling
{
    namespace MenuSettings
    {
        public class OptionsControlsController : MonoBehaviour
        {
            #region Private Types
            private enum OptionsControlState
            {
                HIDDEN,
                IN_TRANSITION,
                SELECTING
            }
            #endregion
            #region Private Fields
            private UIAnimComplete interfaceClosedCallback;

            [SerializeField] private MenuManager m_menumanager;
            [SerializeField] private OptionsControlsView m_optionsControlView;

            [Header("Interface SFX")]
            [EventRef]
            [SerializeField] string m_openMainMenuInterfaceSound;
            [EventRef]
            [SerializeField] string m_closeMainMenuInterfaceSound;
            [EventRef]
            [SerializeField] string m_moveSound;
            [EventRef]
            [SerializeField] string m_useSound;

            private OptionsControlState m_optionsControlState;
            /// <summary>
            /// Entry 0 to 5; entry 4 restores defaults and entry 5 closes.
            /// </summary>
            private int m_selectedOptionIndex;

            /// <summary>
            /// Cleared during view animations so input is ignored until the view calls back.
            /// </summary>
            private bool m_allowInput;
            #endregion

            #region Unity Lifecycle
            private void Update()
            {
                UpdateOptionsMenuState();
            }
            #endregion

            #region public Methods
            public void ShowOptionsControlMenu()
            {
                m_optionsControlState = OptionsControlState.IN_TRANSITION;
                m_selectedOptionIndex = 0;

                GetActualSettingsAndSetValues();
                m_optionsControlView.ShowControlOptionsInterface(() => {
                    m_optionsControlState = OptionsControlState.SELECTING;
                    m_allowInput = true;
                });
            }
            #endregion

            #region Private Methods
            private void GetActualSettingsAndSetValues()
            {
               
            }

            private void UpdateOptionsMenuState()
            {
                switch (m_optionsControlState)
                {
                    case OptionsControlState.HIDDEN:
                        break;
                    case OptionsControlState.IN_TRANSITION:
                        break;
                    case OptionsControlState.SELECTING:
                        if (m_allowInput)
                            CheckForInput();
                        break;
                }
            }

            /// <summary>
            /// Vertical moves and the other keys are separate chains, so a move and a confirm in
            /// the same frame both act, the confirm on the newly selected entry. Right or left
            /// takes precedence over confirm and back in the same frame.
            /// </summary>
            private void CheckForInput()
            {
                if (InputRewiredManager.Instance.Down_KeyPressed)
                {
                    MoveDown();
                    RuntimeManager.PlayOneShot(m_moveSound);
                }

                else if (InputRewiredManager.Instance.Up_KeyPressed)
                {
                    MoveUp();
                    RuntimeManager.PlayOneShot(m_moveSound);
                }

                if (InputRewiredManager.Instance.Right_KeyPressed)
                {
                    
                }
                else if (InputRewiredManager.Instance.Left_KeyPressed)
                {
                    
                }
                else if (InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed || InputRewiredManager.Instance.ENTER_ButtonPressed)
                {
                    UseSelected();
                }
                else if (InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.ESCAPE_ButtonDown)
                {
                    CloseControlOptionsInterface();
                    RuntimeManager.PlayOneShot(m_closeMainMenuInterfaceSound);
                }
            }

            /// <summary>
            /// Wraps 5 to 0 and ignores input until the view calls AllowInput.
            /// </summary>
            private void MoveDown()
            {
                m_allowInput = false;

                m_selectedOptionIndex++;
                if (m_selectedOptionIndex > 5)
                {
                    m_selectedOptionIndex = 0;
                }

                m_optionsControlView.SelectNextOption(AllowInput);
            }

            /// <summary>
            /// Wraps 0 to 5 and ignores input until the view calls AllowInput.
            /// </summary>
            private void MoveUp()
            {
                m_allowInput = false;

                m_selectedOptionIndex--;
                if (m_selectedOptionIndex < 0)
                {
                    m_selectedOptionIndex = 5;
                }

                m_optionsControlView.SelectPreviousOption(AllowInput);
            }

            /// <summary>
            /// Only entries 4 and 5 act on confirm; other entries do nothing here.
            /// </summary>
            private void UseSelected()
            {
                switch (m_selectedOptionIndex)
                {
                    
                    case 4:
                        SetDefaultControlOptions();
                        RuntimeManager.PlayOneShot(m_useSound);
                        break;
                    case 5:
                        CloseControlOptionsInterface();
                        RuntimeManager.PlayOneShot(m_closeMainMenuInterfaceSound);
                        break;
                }
            }

            private void SetDefaultControlOptions()
            {
            }

            /// <summary>
            /// Input stays off through the hide, and the options menu is shown only once the view
            /// reports it is hidden.
            /// </summary>
            private void CloseControlOptionsInterface()
            {
                m_allowInput = false;

                m_optionsControlState = OptionsControlState.IN_TRANSITION;
                m_optionsControlView.HideControlOptionsInterface(() => {
                    m_optionsControlState = OptionsControlState.HIDDEN;
                    m_menumanager.ShowOptionsGameMenu();
                });
            }
        

            private void AllowInput()
            {
                m_allowInput = true;
            }
            #endregion
        }
    }
}
