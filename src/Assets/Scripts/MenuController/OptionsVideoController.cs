/*
 * Drives the video options menu. It reads the device's resolutions and the current settings into a
 * working copy and hands them to a view for display. Then, on each frame while selecting, it turns
 * directional, confirm and back input into selection moves and value toggles. Every animated
 * action clears m_allowInput and passes AllowInput as the view's completion callback, so input
 * resumes only after the view finishes. Changes stay in the working copy until the Save row writes
 * them to the settings singleton, applies resolution, vsync and frame rate, and saves the config;
 * closing hides the view and returns to the menu manager's options game menu.
 */
using System.Linq;
using UnityEngine;
using FMODUnity;
using SharpConfig;
using Unwilling.UI;

namespace Unwilling.MenuSettings
{
    public class OptionsVideoController : MonoBehaviour
    {
        [SerializeField]
        private Menu.MenuManager m_menumanager;
        [SerializeField]
        private OptionsVideoView m_optionsVideoView;
        
        [Header("Interface SFX")]
        [SerializeField]
        [EventRef]
        private string m_openMainMenuInterfaceSound;
        [SerializeField]
        [EventRef]
        private string m_closeMainMenuInterfaceSound;
        [SerializeField]
        [EventRef]
        private string m_moveSound;
        [SerializeField]
        [EventRef]
        private string m_useSound; 

        private UIExtensions.UIAnimComplete interfaceClosedCallback;
        /// <summary>
        /// Unique width/height pairs built each time the menu opens; m_resolutionIndex points into
        /// this array.
        /// </summary>
        private Resolution[] m_resolutionsSupported;
        /// <summary>
        /// Working copy edited by the toggles; nothing reaches the settings manager until
        /// ApplyChangesToVideoOptions runs.
        /// </summary>
        private OptionsVideoView.VideoSettingsDataView m_runtimeVideoSettings;        
        private OptionsVideoState m_optionsVideoState;
        /// <summary>
        /// The controller's own record of the selected row, 0 to 5. The switch statements below act
        /// on these row numbers.
        /// </summary>
        private int m_selectedOptionIndex;
        private int m_resolutionIndex;        
        /// <summary>
        /// Cleared while any view animation runs and set again by AllowInput, so repeated key
        /// presses during an animation are ignored.
        /// </summary>
        private bool m_allowInput;

        private enum OptionsVideoState
        {
            HIDDEN,
            IN_TRANSITION,
            SELECTING
        }

        private void Update()
        {
            UpdateOptionsMenuState();
        }
        /// <summary>
        /// This is the entry point for the OptionsVideoController
        /// </summary>
        
        public void ShowOptionsVideoMenu()
        {
            // IN_TRANSITION stops Update from reading input while the panel slides in; the
            // completion callback moves to SELECTING and unlocks input.
            m_optionsVideoState = OptionsVideoState.IN_TRANSITION;
            m_selectedOptionIndex = 0;
            GetActualSettingsAndSetValues();

            m_optionsVideoView.ShowOptionsVideoInterface(() =>
            {
                m_optionsVideoState = OptionsVideoState.SELECTING;
                m_allowInput = true;
            });
        }
        /// <summary>
        /// Get supported resolutions from user device and select the current resolution and video settings from game settings file
        /// </summary>
        private void GetActualSettingsAndSetValues()
        {
            // Each entry is rebuilt with only width and height, leaving refresh rate at its
            // default. Modes that differ only in refresh rate therefore compare equal and collapse
            // under Distinct.
            var distinctResolutions = Screen.resolutions.Select(resolution => new Resolution {
                width = resolution.width,
                height = resolution.height
            }).Distinct();

            m_resolutionsSupported = distinctResolutions.ToArray();
            
            // Stays at the first entry when the current screen size is not in the list.
            m_resolutionIndex = 0;
            for (int i = 0; i < m_resolutionsSupported.Length; ++i)
            {
                if (m_resolutionsSupported[i].height == Screen.height)
                {
                    if (m_resolutionsSupported[i].width == Screen.width)
                    {
                        m_resolutionIndex = i;
                        break;
                    }
                }
            }
            
            // The working copy starts from the current screen size and the settings manager's
            // fullscreen, vsync and effects flags.
            m_runtimeVideoSettings = new OptionsVideoView.VideoSettingsDataView(new Resolution { width = Screen.width, height = Screen.height }, Utils.Singleton<Settings.SettingsManager>.Instance.FullScreen, Utils.Singleton<Settings.SettingsManager>.Instance.VSync, Utils.Singleton<Settings.SettingsManager>.Instance.Effects);
            
            m_optionsVideoView.SetInterfaceSettings(m_runtimeVideoSettings);
        }
        /// <summary>
        /// Update the video options menu
        /// </summary>
        private void UpdateOptionsMenuState()
        {
            switch (m_optionsVideoState)
            {
                case OptionsVideoState.HIDDEN:
                    break;
                case OptionsVideoState.IN_TRANSITION:
                    break;
                case OptionsVideoState.SELECTING:
                    if (m_allowInput)
                    {
                        CheckForInput();                     
                    }
                    break;
            }
        }
        /// <summary>
        /// Handles the input of the user
        /// </summary>
        private void CheckForInput()
        {
            // The vertical check and the horizontal/confirm/back check are separate if-chains. A
            // vertical move and one other action can both fire in the same frame. In the second
            // chain, right wins over left, left over confirm, and confirm over back.
            if (Utils.Singleton<Input.InputRewiredManager>.Instance.Down_KeyPressed)
            {
                MoveDown();
                RuntimeManager.PlayOneShot(m_moveSound);
            }
            else if (Utils.Singleton<Input.InputRewiredManager>.Instance.Up_KeyPressed)
            {
                MoveUp();
                RuntimeManager.PlayOneShot(m_moveSound);
            }

            if (Utils.Singleton<Input.InputRewiredManager>.Instance.Right_KeyPressed)
            {
                ChangeOptionToTheRight();
                RuntimeManager.PlayOneShot(m_useSound);
            }
            else if (Utils.Singleton<Input.InputRewiredManager>.Instance.Left_KeyPressed)
            {
                ChangeOptionToTheLeft();
                RuntimeManager.PlayOneShot(m_useSound);
            }
            else if (Utils.Singleton<Input.InputRewiredManager>.Instance.A_ButtonPressed 
                || Utils.Singleton<Input.InputRewiredManager>.Instance.START_ButtonPressed
                || Utils.Singleton<Input.InputRewiredManager>.Instance.ENTER_ButtonPressed)
            {
                UseSelected();
                RuntimeManager.PlayOneShot(m_useSound);
            }
            else if (Utils.Singleton<Input.InputRewiredManager>.Instance.B_ButtonPressed 
                || Utils.Singleton<Input.InputRewiredManager>.Instance.ESCAPE_ButtonDown)
            {
                CloseVideoOptionsInterface();
                RuntimeManager.PlayOneShot(m_closeMainMenuInterfaceSound);
            }
        }
        /// <summary>
        /// Moves the selector Down one space
        /// </summary>
        private void MoveDown()
        {
            // There are six rows, 0 to 5, so from 5 the index wraps to 0. The view gets AllowInput
            // as its callback, so input resumes once its selection delay ends.
            m_allowInput = false;            
            m_selectedOptionIndex++;            
            if (m_selectedOptionIndex > 5)                             
                m_selectedOptionIndex = 0;
            m_optionsVideoView.SelectNextOption(AllowInput);
        }
        /// <summary>
        /// Moves the selector Up one space
        /// </summary>
        private void MoveUp()
        {
            m_allowInput = false;
            m_selectedOptionIndex--;
            if (m_selectedOptionIndex < 0)
                m_selectedOptionIndex = 5;            
            m_optionsVideoView.SelectPreviousOption(AllowInput);
        }
        /// <summary>
        /// Use the current selected option
        /// </summary>
        private void UseSelected()
        {
            // Rows 0 to 3 do nothing on confirm; they change only with left and right.
            switch (m_selectedOptionIndex)
            {
                case 4: //SAVE
                    // Applies first and then closes, so the new settings take effect before the
                    // panel slides out.
                    ApplyChangesToVideoOptions();
                    CloseVideoOptionsInterface();
                    break;
                case 5: //GO BACK
                    CloseVideoOptionsInterface();                    
                    RuntimeManager.PlayOneShot(m_closeMainMenuInterfaceSound);
                    break;
            }
        }
        /// <summary>
        /// Change the value of settings when the user chooses an option to the right
        /// </summary>
        private void ChangeOptionToTheRight()
        {            
            // Left and right both flip the boolean rows, so those rows toggle whichever way is
            // pressed; only resolution has a direction. Rows 4 and 5 match no case and leave
            // m_allowInput untouched.
            switch (m_selectedOptionIndex)
            {
                case 0: //RESOLUTION
                    m_allowInput = false;
                    IncreaseResolution();
                    m_optionsVideoView.ActivateRightArrow(m_selectedOptionIndex, AllowInput);
                    break;
                case 1: //FULLSCREEN
                    m_allowInput = false;
                    ChangeFullscreenMode();
                    m_optionsVideoView.ActivateRightArrow(m_selectedOptionIndex, AllowInput);
                    break;
                case 2: //VSYNC
                    m_allowInput = false;
                    ChangeVerticalSyncMode();
                    m_optionsVideoView.ActivateRightArrow(m_selectedOptionIndex, AllowInput);
                    break;
                case 3:
                    m_allowInput = false;
                    ChangeEffectsOn();
                    m_optionsVideoView.ActivateRightArrow(m_selectedOptionIndex, AllowInput);
                    break;
            }
        }
        /// <summary>
        /// Change the value of settings when the user chooses an option to the left
        /// </summary>
        private void ChangeOptionToTheLeft()
        {            
            switch (m_selectedOptionIndex)
            {
                case 0://RESOLUTION
                    m_allowInput = false;
                    DecreaseResolution();
                    m_optionsVideoView.ActivateLeftArrow(m_selectedOptionIndex, AllowInput);
                    break;
                case 1://FULLSCREEN
                    m_allowInput = false;
                    ChangeFullscreenMode();
                    m_optionsVideoView.ActivateLeftArrow(m_selectedOptionIndex, AllowInput);
                    break;
                case 2://VSYNC
                    m_allowInput = false;
                    ChangeVerticalSyncMode();
                    m_optionsVideoView.ActivateLeftArrow(m_selectedOptionIndex, AllowInput);
                    break;
                case 3:
                    m_allowInput = false;
                    ChangeEffectsOn();
                    m_optionsVideoView.ActivateLeftArrow(m_selectedOptionIndex, AllowInput);
                    break;
            }
        }

        /// <summary>
        /// Moves to the next supported resolution, wrapping around to the first one
        /// </summary>
        private void IncreaseResolution()
        {
            // With three resolutions, index 2 becomes 3, which is above Length-1 = 2, so it wraps
            // to 0. The view receives row 0 and the new index, with false in the bool argument.
            m_resolutionIndex++;
            if (m_resolutionIndex > m_resolutionsSupported.Length - 1)            
                m_resolutionIndex = 0;            
            
            m_optionsVideoView.ChangeTextValue(0 , false, m_resolutionIndex);
        }
        /// <summary>
        /// Moves to the previous supported resolution, wrapping around to the last one
        /// </summary>
        private void DecreaseResolution()
        {
            m_resolutionIndex--;
            // From 0 this wraps to Length-1. With a single resolution, the index stays at 0 in
            // both directions.
            if (m_resolutionIndex < 0)            
                m_resolutionIndex = m_resolutionsSupported.Length - 1;

            m_optionsVideoView.ChangeTextValue(0, false, m_resolutionIndex);
        }
        /// <summary>
        /// Change the Fullscreen bool to the opposite, and update the rendering text
        /// </summary>
        private void ChangeFullscreenMode()
        {
            // The resolution index is passed here too, because the view's text update takes it on
            // every call.
            m_runtimeVideoSettings.isFullscreenOn = !m_runtimeVideoSettings.isFullscreenOn;
            m_optionsVideoView.ChangeTextValue(1, m_runtimeVideoSettings.isFullscreenOn, m_resolutionIndex);
        }
        /// <summary>
        /// Change the vSync bool to the opposite, and update the rendering text
        /// </summary>
        private void ChangeVerticalSyncMode()
        {
            m_runtimeVideoSettings.isVSyncOn = !m_runtimeVideoSettings.isVSyncOn;
            m_optionsVideoView.ChangeTextValue(2, m_runtimeVideoSettings.isVSyncOn, m_resolutionIndex);
        }

        private void ChangeEffectsOn()
        {
            m_runtimeVideoSettings.areEffectsOn = !m_runtimeVideoSettings.areEffectsOn;
            m_optionsVideoView.ChangeTextValue(3, m_runtimeVideoSettings.areEffectsOn, m_resolutionIndex);
        }

        /// <summary>
        /// Using the options selected, update the video settings, set vSync and framerate, and save a new configuration file to apply changes at game start
        /// </summary>
        private void ApplyChangesToVideoOptions()
        {
            // Width and height come from the supported list at the chosen index, not from the
            // working copy.
            Utils.Singleton<Settings.SettingsManager>.Instance.ResolutionHeight = m_resolutionsSupported[m_resolutionIndex].height;
            Utils.Singleton<Settings.SettingsManager>.Instance.ResolutionWidth = m_resolutionsSupported[m_resolutionIndex].width;
            Utils.Singleton<Settings.SettingsManager>.Instance.FullScreen = m_runtimeVideoSettings.isFullscreenOn;
            Utils.Singleton<Settings.SettingsManager>.Instance.VSync = m_runtimeVideoSettings.isVSyncOn;
            Utils.Singleton<Settings.SettingsManager>.Instance.Effects = m_runtimeVideoSettings.areEffectsOn;

            // Applied to the screen immediately, using the working copy's fullscreen flag.
            Screen.SetResolution(m_resolutionsSupported[m_resolutionIndex].width, m_resolutionsSupported[m_resolutionIndex].height, m_runtimeVideoSettings.isFullscreenOn);

            // With vsync off, the frame rate is capped at 60 instead. With vsync on,
            // targetFrameRate is left alone, since Unity ignores it while vSyncCount is above 0.
            if (m_runtimeVideoSettings.isVSyncOn)
                QualitySettings.vSyncCount = 1; //uses VSync (falls on distinct FPS intervals if it can't reach the desire value)
            else
            {
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = 60; //60 fps
            }

            // Saving comes last, so the file holds every value just written to the manager.
            Utils.Singleton<Settings.SettingsManager>.Instance.SaveConfig();
        }
        /// <summary>
        /// Closes the video options interface and returns input control
        /// </summary>
        private void CloseVideoOptionsInterface()
        {
            //Closes the interface
            m_allowInput = false;
            // IN_TRANSITION, together with m_allowInput being false, keeps CheckForInput from
            // running until the hide animation finishes. Only then is control handed to the menu
            // manager.
            m_optionsVideoState = OptionsVideoState.IN_TRANSITION;
            m_optionsVideoView.HideVideoOptionsInterface(() =>
            {
                m_optionsVideoState = OptionsVideoState.HIDDEN;
                m_menumanager.ShowOptionsGameMenu();
            });
        }
        /// <summary>
        /// Unlocks input control on UIAnim callback 
        /// </summary>
        private void AllowInput()
        {
            // Passed to the view as its completion callback, so input unlocks only when each
            // animation ends.
            m_allowInput = true;            
        }
    }
}
