/*
 * Drives the top options menu. Update polls input only while the state is SELECTING and input is
 * allowed. Each action starts an OptionsMenuView animation and passes AllowInput or a closing
 * delegate as its callback. The controller keeps its own row index from 0 to 4: row 0 is the
 * language row, changed with left and right; rows 1 to 3 open video, sound and credits; row 4
 * closes back to the main menu through MenuManager. The state starts HIDDEN, so nothing is read
 * until ShowOptionsMenu runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using static Unwilling.UI.UIExtensions;
using Polyglot;
using Unwilling.Utils;
using Unwilling.Input;
using Unwilling.Menu;
using Unwilling.Transitions;
using DG.Tweening;
using Unwilling.Scenes;

namespace Unwilling.MenuSettings
{
    public class OptionsMenuController : MonoBehaviour
    {
        private enum OptionsMenuState
        {
            HIDDEN,
            IN_TRANSITION,
            SELECTING
        }

        private UIAnimComplete interfaceClosedCallback;

        [SerializeField] private MenuManager m_menumanager;

        [SerializeField] private OptionsMenuView m_optionsMenuView;

        [Header("Interface SFX")]
        [EventRef] [SerializeField] private string m_openMainMenuInterfaceSound;
        [EventRef] [SerializeField] private string m_closeMainMenuInterfaceSound;
        [EventRef] [SerializeField] private string m_moveSound;
        [EventRef] [SerializeField] private string m_useSound;

        private OptionsMenuView.OptionsDataView m_optionsDataView;

        private OptionsMenuState m_optionsMenuState;

        private List<string> m_avaiableLanguages = new List<string>();
        private Language m_currentLanguage;

        private int m_selectedOptionIndex;

        /// <summary>
        /// Cleared before each view animation and set again when it completes, so one press cannot
        /// start a second animation mid-tween.
        /// </summary>
        private bool m_allowInput;

        void Update()
        {
            UpdateOptionsMenuState();
        }

        public void ShowOptionsMenu()
        {
            m_optionsMenuState = OptionsMenuState.IN_TRANSITION;

            // Every open starts on row 0.
            m_selectedOptionIndex = 0;

            m_avaiableLanguages = Localization.Instance.LocalizedLanguageNames;
            m_currentLanguage = Localization.Instance.SelectedLanguage;

            m_optionsMenuView.LoadOptionsInfo();
            // Input opens only when the view's show animation finishes.
            m_optionsMenuView.ShowOptionsMenuInterface(delegate
            {
                m_optionsMenuState = OptionsMenuState.SELECTING;
                m_allowInput = true;
            });
        }

        void UpdateOptionsMenuState()
        {
            switch (m_optionsMenuState)
            {
                case OptionsMenuState.HIDDEN:

                    break;

                case OptionsMenuState.IN_TRANSITION:

                    break;

                case OptionsMenuState.SELECTING:
                    if (m_allowInput)
                    {
                        CheckForInput();
                    }
                    break;
            }
        }

        #region Interface Input methods...
        void CheckForInput()
        {
            // Up/down and left/right are two separate chains, so one of each can act in the same
            // frame. Confirm and back are checked only when neither left nor right is pressed.
            if (InputRewiredManager.Instance.Down_KeyPressed)
            {
                MoveDown();
                RuntimeManager.PlayOneShot(m_moveSound, default(Vector3));
            }
            else if (InputRewiredManager.Instance.Up_KeyPressed)
            {
                MoveUp();
                RuntimeManager.PlayOneShot(m_moveSound, default(Vector3));
            }
            if (InputRewiredManager.Instance.Right_KeyPressed)
            {
                ChangeLanguageRight();
                // The use sound plays on any right or left press, even off the language row where
                // nothing changes.
                RuntimeManager.PlayOneShot(m_useSound, default(Vector3));
            }
            else if (InputRewiredManager.Instance.Left_KeyPressed)
            {
                ChangeLanguageLeft();
                RuntimeManager.PlayOneShot(m_useSound, default(Vector3));
            }

            else if (InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                // UseSelected plays its own sound for each row.
                UseSelected();
            }
            else if (InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.ESCAPE_ButtonDown)
            {
                CloseOptionsInterface();
                RuntimeManager.PlayOneShot(m_closeMainMenuInterfaceSound, default(Vector3));
            }
        }

        void MoveDown()
        {
            m_selectedOptionIndex++;
            // Five rows: from 4 the index wraps to 0, and MoveUp wraps 0 to 4.
            if (m_selectedOptionIndex > 4)
            {
                m_selectedOptionIndex = 0;
            }

            // Input stays off until the view's selection tween calls AllowInput.
            m_allowInput = false;
            m_optionsMenuView.SelectNextOption(AllowInput);
        }

        void MoveUp()
        {
            m_selectedOptionIndex--;
            if (m_selectedOptionIndex < 0)
            {
                m_selectedOptionIndex = 4;
            }

            m_allowInput = false;
            m_optionsMenuView.SelectPreviousOption(AllowInput);
        }

        void ChangeLanguageRight()
        {
            // Only the language row reacts to left and right.
            if (m_selectedOptionIndex == 0)
            {
                m_allowInput = false;
                m_optionsMenuView.ChangeLanguageRight(AllowInput);
            }
        }

        void ChangeLanguageLeft()
        {
            if (m_selectedOptionIndex == 0)
            {
                m_allowInput = false;
                m_optionsMenuView.ChangeLanguageLeft(AllowInput);
            }
        }

        void UseSelected()
        {
            // Row 0 does nothing on confirm. Rows 1 to 3 set HIDDEN right after starting their
            // transition, which stops input polling at once instead of after the animation.
            switch (m_selectedOptionIndex)
            {
                case 0:
                    break;

                case 1:
                    OpenVideoOptions();
                    m_optionsMenuState = OptionsMenuState.HIDDEN;
                    RuntimeManager.PlayOneShot(m_useSound, default(Vector3));
                    break;

                case 2:
                    OpenSoundOptions();
                    m_optionsMenuState = OptionsMenuState.HIDDEN;
                    RuntimeManager.PlayOneShot(m_useSound, default(Vector3));
                    break;

                case 3:
                    // LoadCredits leaves m_allowInput untouched, so the HIDDEN state set next is
                    // what stops further input.
                    LoadCredits();
                    m_optionsMenuState = OptionsMenuState.HIDDEN;
                    RuntimeManager.PlayOneShot(m_useSound, default(Vector3));
                    break;

                case 4:
                    CloseOptionsInterface();
                    RuntimeManager.PlayOneShot(m_closeMainMenuInterfaceSound, default(Vector3));
                    break;
            }
        }

        void CloseOptionsInterface()
        {
            // IN_TRANSITION keeps Update from polling until the hide animation ends.
            m_optionsMenuState = OptionsMenuState.IN_TRANSITION;
            m_allowInput = false;

            m_optionsMenuView.HideOptionsInterface(delegate
            {
                // MenuManager takes over only after the hide finishes.
                m_optionsMenuState = OptionsMenuState.HIDDEN;

                m_menumanager.ShowMainMenu();
            });
        }

        void OpenVideoOptions()
        {
            m_optionsMenuState = OptionsMenuState.IN_TRANSITION;
            m_allowInput = false;

            m_optionsMenuView.OpenOtherOptionsInterface(delegate
            {
                m_optionsMenuState = OptionsMenuState.HIDDEN;

                m_menumanager.ShowOptionsVideoMenu();
            });
        }

        void OpenSoundOptions()
        {
            m_optionsMenuState = OptionsMenuState.IN_TRANSITION;
            m_allowInput = false;

            m_optionsMenuView.OpenOtherOptionsInterface(delegate
            {
                m_optionsMenuState = OptionsMenuState.HIDDEN;

                m_menumanager.ShowOptionsSoundMenu();
            });
        }

        void OpenControlOptions()
        {
            m_optionsMenuState = OptionsMenuState.IN_TRANSITION;
            m_allowInput = false;

            m_optionsMenuView.OpenOtherOptionsInterface(delegate
            {
                m_optionsMenuState = OptionsMenuState.HIDDEN;

                m_menumanager.ShowOptionsControlMenu();
            });
        }

        void LoadCredits()
        {
            // Silences the logo sound and fades to black. Only once the fade completes does it set
            // the active scene graphics to the start menu and load Credits with no callback.
            IntroLogoCanvas.EvShutUpLogoSound();
            FadeTransition.FadeToBlackCallback(() =>
            {
                GameSceneManager.Instance.ActiveSceneGraphics = "Start_Menu";
                GameSceneManager.Instance.LoadSceneGraphics("Credits", null);
            });
        }

        /// <summary>
        /// The completion callback for the view's selection and language animations, which reopens
        /// polling while the state is SELECTING.
        /// </summary>
        void AllowInput()
        {
            m_allowInput = true;
        }
        #endregion
    }
}
