/*
 * Plays a new game into Henry's dream and checks the in-game pause menu, the help sheets, save and
 * exit, and the reset that reloads from the first scene. The helpers leave a session either in the
 * dream's dialogue or in free roam in Rich_a3. PauseShown detects the pause menu by its Save and
 * exit text. Asserts combine what the screen shows with Time.timeScale, the GlobalTime clock,
 * UIManager's state and the loaded scene list.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Timer;
using Unwilling.UI;
using Unwilling.UI.Pause;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>The pause menu in a game (resume, help, save and exit), the help overlays, the hard reset.</summary>
    public class PauseTests
    {
        /// <summary>A new game for Ana (saving each morning), up to Henry's dream.</summary>
        private static void NewGameToTheDream(GameSession game)
        {
            game.ToMainMenu();
            game.Run("A", "wait 3", "A", "wait 2", "type Ana", "ENTER", "wait 2", "A", "wait 2", "A", "wait 2", "A", "wait 4", "A", "wait 1", "A", "wait 6");
        }

        /// <summary>Through the dream's dialogue to Arthur's house, free to walk.</summary>
        private static void ToFreeRoam(GameSession game)
        {
            // A is pressed at most twelve times, and the loop stops early once Rich_a3 has loaded;
            // the last wait lets the player take control.
            for (int i = 0; i < 12 && !GameSession.LoadedScenes.Contains("Rich_a3"); i++)
            {
                game.Run("A", "wait 2");
            }
            game.Run("wait 5");
        }

        private static bool PauseShown(GameSession game) => game.Look().Contains("\"Save and exit\"");

        [Fact]
        public void PauseStopsTheGameHelpShowsTheControlsAndSaveAndExitGoesBackToTheMenu()
        {
            using (GameSession game = new GameSession())
            {
                NewGameToTheDream(game);
                ToFreeRoam(game);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);

                // While paused, timeScale is 0 and the Ink variable tiempo_horas already holds the
                // clock's hour, and five more seconds must not move the minutes.
                game.Run("START", "wait 1");
                Assert.True(PauseShown(game));
                Assert.True(GlobalTime.Instance.IsTimePaused);
                Assert.Equal(0f, Time.timeScale);
                Assert.Equal(GlobalTime.Instance.GameHours, InkManager.Instance.GetVarState("tiempo_horas"));
                int minutes = GlobalTime.Instance.GameMinutes;
                game.Run("wait 5");
                Assert.Equal(minutes, GlobalTime.Instance.GameMinutes);

                // The second option replaces the pause menu with the controls sheet, and A on the
                // sheet returns to the pause.
                game.Run("DOWN", "wait 0.5", "A", "wait 1");
                Assert.Contains("[controls_sheet]", game.Look());
                Assert.False(PauseShown(game));
                game.Run("A", "wait 1");
                Assert.True(PauseShown(game));

                // A on the first option resumes: the clock runs, timeScale is back to 1 and the UI
                // state is OFF.
                game.Run("A", "wait 1");
                Assert.False(PauseShown(game));
                Assert.False(GlobalTime.Instance.IsTimePaused);
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(UIManager.UIState.OFF, UIManager.Instance.State);

                // ESC opens the pause too, and the third option saves and exits, leaving only the
                // persistent scenes and Start_Menu loaded.
                game.Run("ESC", "wait 1", "DOWN", "wait 0.5", "DOWN", "wait 0.5", "A", "wait 8");
                Assert.Equal(new[] { "DontDestroyOnLoad", "PersistentGameObjects", "Start_Menu" }, GameSession.LoadedScenes);
                Assert.Contains("\"Press start\"", game.Look());

                // Continue on the main menu shows a save was written, and the pause state must not
                // carry over into the menu.
                game.Run("START", "wait 2");
                Assert.Contains("\"Continue\"", game.Look());
                Assert.NotEqual(UIManager.UIState.PAUSE, UIManager.Instance.State);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void SaveAndExitIsRefusedWhenPausedInADialogueTheOptionShakesAndThePauseStays()
        {
            using (GameSession game = new GameSession())
            {
                NewGameToTheDream(game);
                Assert.Equal(UIManager.UIState.DIALOGUE, UIManager.Instance.State);

                game.Run("START", "wait 1", "DOWN", "wait 0.5", "DOWN", "wait 0.5", "A");
                // The third option is index 2 in the view's private text list. Right after the
                // refused A its x is off zero while it shakes, and two seconds later it is back at
                // 0 to three places.
                Text saveAndExit = GameSession.Field<System.Collections.Generic.List<Text>>(GameSession.Find<PauseView>(), "m_optionTexts")[2];
                Assert.NotEqual(0f, saveAndExit.rectTransform.anchoredPosition.x);
                game.Run("wait 2");
                Assert.Equal(0f, saveAndExit.rectTransform.anchoredPosition.x, 3);
                Assert.True(PauseShown(game));
                Assert.Contains("Intro_Dream", GameSession.LoadedScenes);

                // ESC closes the pause and returns the UI to the dialogue it interrupted.
                game.Run("ESC", "wait 1");
                Assert.False(PauseShown(game));
                Assert.Equal(UIManager.UIState.DIALOGUE, UIManager.Instance.State);
                // The dream's clock stays stopped
                Assert.True(GlobalTime.Instance.IsTimePaused);
            }
        }

        [Fact]
        public void HelpOverlaysHoldTheGameUntilAKeyAfterTheirDelay()
        {
            using (GameSession game = new GameSession())
            {
                NewGameToTheDream(game);
                ToFreeRoam(game);

                // As the first exit from Arthur's house shows it
                UIManager.Instance.ShowHelp(PlayerController.Instance);
                // An A pressed one second in is ignored and the sheet stays; an A one second later
                // closes it and restores the clock and timeScale.
                game.Run("wait 1");
                Assert.Contains("[controls_sheet]", game.Look());
                Assert.Equal(0f, Time.timeScale);
                game.Run("A", "wait 1");
                Assert.Contains("[controls_sheet]", game.Look());
                game.Run("wait 1", "A", "wait 1");
                Assert.DoesNotContain("[controls_sheet]", game.Look());
                Assert.Equal(UIManager.UIState.OFF, UIManager.Instance.State);
                Assert.False(GlobalTime.Instance.IsTimePaused);
                Assert.Equal(1f, Time.timeScale);

                // As the first document read shows it
                UIManager.Instance.ShowDocumentHelp(PlayerController.Instance);
                // The document sheet holds the PAUSE state while shown, and it closes on an A
                // pressed one second in.
                game.Run("wait 1");
                Assert.Contains("[document_help_sheet]", game.Look());
                Assert.Equal(UIManager.UIState.PAUSE, UIManager.Instance.State);
                game.Run("A", "wait 1");
                Assert.DoesNotContain("[document_help_sheet]", game.Look());
                Assert.Equal(UIManager.UIState.OFF, UIManager.Instance.State);
                Assert.Equal(1f, Time.timeScale);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void HoldingTheSixButtonsInThePauseReloadsTheGameFromItsFirstScene()
        {
            using (GameSession game = new GameSession())
            {
                NewGameToTheDream(game);
                // The six buttons are held together for 0.2 s during the pause. The scene list
                // then holds only DontDestroyOnLoad and Logo_Studio, and the title shows 18 s
                // later.
                game.Run("START", "wait 1", "hold LB+RB+START+SELECT+L3+R3 0.2", "wait 1");
                Assert.Equal(new[] { "DontDestroyOnLoad", "Logo_Studio" }, GameSession.LoadedScenes);
                game.Run("wait 18");
                Assert.Contains("\"Press start\"", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }
    }
}
