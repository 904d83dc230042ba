/*
 * Tracks which menu screen is active and opens each one. Every Show method records the matching
 * MenuState and then hands off to that screen's controller, which runs its own animation and
 * input. MainMenuController calls these methods from a hide-animation callback, so the state
 * changes as the new screen starts to appear.
 */
using UnityEngine;
using Unwilling.UI;
using Unwilling.Input;
using Unwilling.Utils;
using Unwilling.LoadMenu;
using Unwilling.MenuSettings;
using Unwilling.UI.Ending;

namespace Unwilling.Menu
{
    
    public class MenuManager : MonoBehaviour
    {
        /// <summary>
        /// The screens the menu can be on. INTRO has no Show method here, so in this class it is
        /// reached only through the serialized field's starting value.
        /// </summary>
        public enum MenuState
        {
            INTRO,
            MENU,
            NEWGAME,
            LOADGAME,
            OPTIONS,
            AUDIO,
            VIDEO,
            CONTROL,
            ENDINGS
        }

        [SerializeField] private MainMenuController m_mainMenuController;
        [SerializeField] private NewGameController m_newGameController;
        [SerializeField] private LoadGameController m_loadGameController;
        [SerializeField] private OptionsMenuController m_optionsMenuController;
        [SerializeField] private OptionsVideoController m_optionsVideoController;
        [SerializeField] private OptionsSoundController m_optionsSoundController;
        [SerializeField] private OptionsControlsController m_optionsControlController;
        [SerializeField] private EndingManagerCanvas m_endingGameController;

        /// <summary>
        /// Serialized so its starting value comes from the scene. After that only the Show methods
        /// below change it, and State exposes it read-only.
        /// </summary>
        [SerializeField] private MenuState m_menuState;
        private MenuState m_previousState;

        public MenuState State { get { return m_menuState; } }

        /// <summary>
        /// Sets the state before calling the controller, so anything that reads State during the
        /// controller's show call already sees the new screen.
        /// </summary>
        public void ShowMainMenu()
        {
            m_menuState = MenuState.MENU;
            m_mainMenuController.ShowMainMenu();
        }

        public void ShowNewGameMenu()
        {
            m_menuState = MenuState.NEWGAME;
            m_newGameController.ShowNewGameMenu();
        }

        public void ShowLoadGameMenu()
        {
            m_menuState = MenuState.LOADGAME;
            m_loadGameController.ShowLoadGameMenu();
        }

        public void ShowOptionsGameMenu()
        {
            m_menuState = MenuState.OPTIONS;
            m_optionsMenuController.ShowOptionsMenu();
        }

        public void ShowOptionsVideoMenu()
        {
            m_menuState = MenuState.VIDEO;
            m_optionsVideoController.ShowOptionsVideoMenu();
        }

        public void ShowOptionsSoundMenu()
        {
            m_menuState = MenuState.AUDIO;
            m_optionsSoundController.ShowOptionsSoundMenu();
        }

        public void ShowOptionsControlMenu()
        {
            m_menuState = MenuState.CONTROL;
            m_optionsControlController.ShowOptionsControlMenu();
        }

        public void ShowEndingsMenu()
        {
            m_menuState = MenuState.ENDINGS;
            m_endingGameController.ShowEndingsMenu();
        }
    }
}
