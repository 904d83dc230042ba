/*
 * Runs the sound options menu. Each frame it polls input, moves a five-row selection, and turns
 * left and right presses into volume steps. Each step is written to SettingsManager and applied to
 * the FMOD Music and SFX VCAs at once. A small state machine gates input: ShowOptionsSoundMenu
 * enters IN_TRANSITION, the view's show callback switches to SELECTING, and
 * CloseSoundOptionsInterface passes through IN_TRANSITION to HIDDEN before handing control to
 * MenuManager. m_allowInput is cleared while a row change animates and set again by the view's
 * callback. Settings are saved when defaults are restored and when the menu closes.
 */
using UnityEngine;
using Unwilling.Utils;
using static Unwilling.UI.UIExtensions;
using Unwilling.Input;
using Unwilling.Menu;
using FMODUnity;
using Unwilling.Settings;

namespace Unwilling.MenuSettings
{
    public class OptionsSoundController : MonoBehaviour
    {
        private UIAnimComplete interfaceClosedCallback;

        [SerializeField]
        private MenuManager m_menumanager;
        [SerializeField]
        private OptionsSoundView m_optionsSoundView;

        [Header("Interface SFX")]
        [SerializeField, EventRef]
        private string m_openMainMenuInterfaceSound;
        [SerializeField, EventRef]
        private string m_closeMainMenuInterfaceSound;
        [SerializeField, EventRef]
        private string m_moveSound;
        [SerializeField, EventRef]
        private string m_useSound;

        private float m_currentMasterVolume;
        private float m_currentMusicVolume;
        private float m_currentSFXVolume;

        /// <summary>
        /// Working copy of the three volumes, kept in the 0 to 1 range by the step methods. It is
        /// rebuilt from SettingsManager each time the menu opens, so any Inspector value is
        /// replaced.
        /// </summary>
        [SerializeField]
        private OptionsSoundView.AudioSettingsDataView m_audioSettingsDataView;

        private OptionsSoundState m_optionsSoundState;
        private enum OptionsSoundState
        {
            HIDDEN,
            IN_TRANSITION,
            SELECTING
        }

        /// <summary>
        /// The rows are 0 master, 1 music, 2 SFX, 3 restore defaults and 4 back. The wrap limits in
        /// MoveDown and MoveUp hard-code this count of five.
        /// </summary>
        private int m_selectedOptionIndex = 0;

        /// <summary>
        /// Cleared before each row move and set again when the view reports completion. Update
        /// reads input only while this is true and the state is SELECTING.
        /// </summary>
        private bool m_allowInput = false;

        void Update()
        {
            UpdateOptionsMenuState();
        }

        /// <summary>
        /// Entry point from the menu. It resets the selection to row 0 and loads the current
        /// volumes into the view before the show animation, and input stays off until that
        /// animation reports back.
        /// </summary>
        public void ShowOptionsSoundMenu()
        {
            m_optionsSoundState = OptionsSoundState.IN_TRANSITION;
            m_selectedOptionIndex = 0;

            GetActualSettingsAndSetValues();

            m_optionsSoundView.ShowOptionsVideoInterface(() =>
            {
                m_optionsSoundState = OptionsSoundState.SELECTING;
                m_allowInput = true;
            });
        }

        /// <summary>
        /// Copies SettingsManager's master, music and SFX volumes into a new data view and hands it
        /// to the view, so the sliders start at the stored values.
        /// </summary>
        private void GetActualSettingsAndSetValues()
        {
            m_currentMasterVolume = SettingsManager.Instance.MasterVolume;
            m_currentMusicVolume = SettingsManager.Instance.MusicVolume;
            m_currentSFXVolume = SettingsManager.Instance.SFXVolume;

            m_audioSettingsDataView = new OptionsSoundView.AudioSettingsDataView(SettingsManager.Instance.MasterVolume,
                                                                                 SettingsManager.Instance.MusicVolume,
                                                                                 SettingsManager.Instance.SFXVolume);

            m_optionsSoundView.SetInterfaceSettings(m_audioSettingsDataView);
        }

        /// <summary>
        /// HIDDEN and IN_TRANSITION ignore input; only SELECTING polls, and only while m_allowInput
        /// is set.
        /// </summary>
        private void UpdateOptionsMenuState()
        {
            switch (m_optionsSoundState)
            {
                case OptionsSoundState.HIDDEN:
                    break;
                case OptionsSoundState.IN_TRANSITION:
                    break;
                case OptionsSoundState.SELECTING:
                    if (m_allowInput)
                        CheckForInput();
                    break;
            }
        }

        /// <summary>
        /// Vertical movement and the horizontal, confirm and back group are two separate if chains,
        /// so one frame can both change row and step a slider. In the second chain, right wins over
        /// left and both win over confirm or back. The move sound plays on any left or right press,
        /// even on rows 3 and 4, where the slider methods do nothing.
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

            if (InputRewiredManager.Instance.Right_KeyDown)
            {
                ChangeSliderToTheRight();
                RuntimeManager.PlayOneShot(m_moveSound);
            }
            else if (InputRewiredManager.Instance.Left_KeyDown)
            {
                ChangeSliderToTheLeft();
                RuntimeManager.PlayOneShot(m_moveSound);
            }
            else if (InputRewiredManager.Instance.A_ButtonPressed || InputRewiredManager.Instance.START_ButtonPressed || InputRewiredManager.Instance.ENTER_ButtonPressed)
            {
                UseSelected();
            }
            else if (InputRewiredManager.Instance.B_ButtonPressed || InputRewiredManager.Instance.ESCAPE_ButtonDown)
            {
                CloseSoundOptionsInterface();
                RuntimeManager.PlayOneShot(m_closeMainMenuInterfaceSound);
            }
        }

        /// <summary>
        /// Locks input, steps the index with a wrap from 4 back to 0, and lets the view's
        /// SelectNextOption callback unlock input again.
        /// </summary>
        private void MoveDown()
        {
            m_allowInput = false;

            m_selectedOptionIndex++;
            if (m_selectedOptionIndex > 4)
            {
                m_selectedOptionIndex = 0;
            }

            m_optionsSoundView.SelectNextOption(() => 
            {
                AllowInput();
            });
        }

        /// <summary>
        /// Same as MoveDown in the other direction; stepping up from row 0 wraps to row 4.
        /// </summary>
        private void MoveUp()
        {
            m_allowInput = false;

            m_selectedOptionIndex--;
            if (m_selectedOptionIndex < 0)
            {
                m_selectedOptionIndex = 4;
            }

            m_optionsSoundView.SelectPreviousOption(() =>
            {
                AllowInput();
            });
        }

        /// <summary>
        /// Only rows 3 and 4 react to confirm: row 3 restores the default volumes and row 4 closes
        /// the menu. The slider rows ignore it.
        /// </summary>
        private void UseSelected()
        {
            switch (m_selectedOptionIndex)
            {
                case 3:
                    ChangeSoundToDefault();
                    RuntimeManager.PlayOneShot(m_useSound);
                    break;
                case 4:
                    CloseSoundOptionsInterface();
                    RuntimeManager.PlayOneShot(m_closeMainMenuInterfaceSound);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each slider row raises its own volume, then passes the new value to the view, using the
        /// row index as the slider index.
        /// </summary>
        private void ChangeSliderToTheRight()
        {
            switch (m_selectedOptionIndex)
            {
                case 0:
                    IncreaseMasterVolume();
                    m_optionsSoundView.ModifySliderValue(m_selectedOptionIndex, m_audioSettingsDataView.masterVolume);
                    break;
                case 1:
                    IncreaseMusicVolume();
                    m_optionsSoundView.ModifySliderValue(m_selectedOptionIndex, m_audioSettingsDataView.musicVolume);
                    break;
                case 2:
                    IncreaseSFXVolume();
                    m_optionsSoundView.ModifySliderValue(m_selectedOptionIndex, m_audioSettingsDataView.sfxVolume);
                    break;
                default:
                    break;
            }
        }

        private void ChangeSliderToTheLeft()
        {
            switch (m_selectedOptionIndex)
            {
                case 0:
                    DecreaseMasterVolume();
                    m_optionsSoundView.ModifySliderValue(m_selectedOptionIndex, m_audioSettingsDataView.masterVolume);
                    break;
                case 1:
                    DecreaseMusicVolume();
                    m_optionsSoundView.ModifySliderValue(m_selectedOptionIndex, m_audioSettingsDataView.musicVolume);
                    break;
                case 2:
                    DecreaseSFXVolume();
                    m_optionsSoundView.ModifySliderValue(m_selectedOptionIndex, m_audioSettingsDataView.sfxVolume);
                    break;
                default:
                    break;
            }
        }

        #region Sound Options

        /// <summary>
        /// The bound is checked before the 0.005 step, so a value that is not an exact multiple can
        /// pass 1.0 by less than one step, e.g. 0.998 becomes 1.003. Master scales both VCAs: with
        /// master 0.5 and music 0.8, the Music VCA is set to 0.4.
        /// </summary>
        private void IncreaseMasterVolume()
        {
            if (m_audioSettingsDataView.masterVolume < 1.0f)
            {
                m_audioSettingsDataView.masterVolume += 0.005f;
            }

            SettingsManager.Instance.MasterVolume = m_audioSettingsDataView.masterVolume;

            RuntimeManager.GetVCA("vca:/Music").setVolume(m_audioSettingsDataView.masterVolume * m_audioSettingsDataView.musicVolume);
            RuntimeManager.GetVCA("vca:/SFX").setVolume(m_audioSettingsDataView.masterVolume * m_audioSettingsDataView.sfxVolume);
        }

        /// <summary>
        /// Mirror of IncreaseMasterVolume; because the check comes before the step, 0.003 becomes
        /// -0.002.
        /// </summary>
        private void DecreaseMasterVolume()
        {
            if (m_audioSettingsDataView.masterVolume > 0)
            {
                m_audioSettingsDataView.masterVolume -= 0.005f;
            }

            SettingsManager.Instance.MasterVolume = m_audioSettingsDataView.masterVolume;

            RuntimeManager.GetVCA("vca:/Music").setVolume(m_audioSettingsDataView.masterVolume * m_audioSettingsDataView.musicVolume);
            RuntimeManager.GetVCA("vca:/SFX").setVolume(m_audioSettingsDataView.masterVolume * m_audioSettingsDataView.sfxVolume);
        }

        /// <summary>
        /// Music changes only the Music VCA, still multiplied by master. The new value goes into
        /// SettingsManager but is saved only on defaults or close.
        /// </summary>
        private void IncreaseMusicVolume()
        {
            if (m_audioSettingsDataView.musicVolume < 1.0f)
            {
                m_audioSettingsDataView.musicVolume += 0.005f;
            }

            SettingsManager.Instance.MusicVolume = m_audioSettingsDataView.musicVolume;

            RuntimeManager.GetVCA("vca:/Music").setVolume(m_audioSettingsDataView.masterVolume * m_audioSettingsDataView.musicVolume);
        }

        private void DecreaseMusicVolume()
        {
            if (m_audioSettingsDataView.musicVolume > 0)
            {
                m_audioSettingsDataView.musicVolume -= 0.005f;
            }

            SettingsManager.Instance.MusicVolume = m_audioSettingsDataView.musicVolume;

            RuntimeManager.GetVCA("vca:/Music").setVolume(m_audioSettingsDataView.masterVolume * m_audioSettingsDataView.musicVolume);
        }

        /// <summary>
        /// Same as the music steps, but for the SFX VCA.
        /// </summary>
        private void IncreaseSFXVolume()
        {
            if (m_audioSettingsDataView.sfxVolume < 1.0f)
            {
                m_audioSettingsDataView.sfxVolume += 0.005f;
            }

            SettingsManager.Instance.SFXVolume = m_audioSettingsDataView.sfxVolume;

            RuntimeManager.GetVCA("vca:/SFX").setVolume(m_audioSettingsDataView.masterVolume * m_audioSettingsDataView.sfxVolume);
        }

        private void DecreaseSFXVolume()
        {
            if (m_audioSettingsDataView.sfxVolume > 0)
            {
                m_audioSettingsDataView.sfxVolume -= 0.005f;
            }

            SettingsManager.Instance.SFXVolume = m_audioSettingsDataView.sfxVolume;

            RuntimeManager.GetVCA("vca:/SFX").setVolume(m_audioSettingsDataView.masterVolume * m_audioSettingsDataView.sfxVolume);
        }

        /// <summary>
        /// Sets all three volumes to 1.0 in both SettingsManager and the working copy and reapplies
        /// the VCAs, each ending at 1.0 * 1.0. It then moves the three sliders and saves.
        /// </summary>
        private void ChangeSoundToDefault()
        {
            //Set Default Values
            SettingsManager.Instance.MasterVolume = 1.0f;
            m_audioSettingsDataView.masterVolume = 1.0f;

            SettingsManager.Instance.MusicVolume = 1.0f;
            m_audioSettingsDataView.musicVolume = 1.0f;

            SettingsManager.Instance.SFXVolume = 1.0f;
            m_audioSettingsDataView.sfxVolume = 1.0f;

            RuntimeManager.GetVCA("vca:/Music").setVolume(m_audioSettingsDataView.masterVolume * m_audioSettingsDataView.musicVolume);
            RuntimeManager.GetVCA("vca:/SFX").setVolume(m_audioSettingsDataView.masterVolume * m_audioSettingsDataView.sfxVolume);

            //Update UI
            m_optionsSoundView.ModifySliderValue(0, m_audioSettingsDataView.masterVolume);
            m_optionsSoundView.ModifySliderValue(1, m_audioSettingsDataView.musicVolume);
            m_optionsSoundView.ModifySliderValue(2, m_audioSettingsDataView.sfxVolume);

            SettingsManager.Instance.SaveConfig();
        }

        #endregion

        /// <summary>
        /// Input is blocked and the config saved before the hide animation starts. The view's
        /// completion sets HIDDEN and only then asks MenuManager to show the options game menu.
        /// </summary>
        private void CloseSoundOptionsInterface()
        {
            m_allowInput = false;
            SettingsManager.Instance.SaveConfig();

            m_optionsSoundState = OptionsSoundState.IN_TRANSITION;

            m_optionsSoundView.HideVideoOptionsInterface(() =>
            {
                m_optionsSoundState = OptionsSoundState.HIDDEN;
                m_menumanager.ShowOptionsGameMenu();
            });
        }

        /// <summary>
        /// Used as the completion callback of row moves to let input through again.
        /// </summary>
        private void AllowInput()
        {
            m_allowInput = true;
        }
    }
}
