/*
 * Boots the game through a GameSession and checks the scene order from the logos to the title, the
 * options the main menu shows, and how it moves. LoadedScenes is compared as an ordered array. The
 * menu's selected index is read from the private field m_selectedOptionIndex through
 * GameSession.Field. Hidden options keep their index, so the index jumps over them.
 */
using System.Linq;
using UnityEngine.SceneManagement;
using Unwilling.Menu;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>The boot and the logos, the title, the main menu.</summary>
    public class StartTests
    {
        [Fact]
        public void BootGoesThroughTheLogosToTheTitle()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("wait 3");
                // Array equality checks order and count, so any extra scene loaded during boot
                // fails the test.
                Assert.Equal(new[] { "DontDestroyOnLoad", "Logo_Studio" }, GameSession.LoadedScenes);
                Assert.Contains("[cybebex_logo]", game.Look());

                game.Run("wait 12");
                Assert.Equal(new[] { "DontDestroyOnLoad", "PersistentGameObjects", "Start_Menu" }, GameSession.LoadedScenes);
                Assert.Equal("Start_Menu", SceneManager.GetActiveScene().name);
                Assert.Contains("\"Press start\"", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void StartOpensTheMainMenuWithoutContinueOrEndings()
        {
            using (GameSession game = new GameSession())
            {
                // wait 18 gets past the logos, START opens the menu, and wait 2 lets it draw.
                game.Run("wait 18", "START", "wait 2");
                string screen = game.Look();
                Assert.Contains("\"New game\"", screen);
                Assert.Contains("\"Exit\"", screen);
                Assert.DoesNotContain("\"Continue\"", screen);
                Assert.DoesNotContain("\"Endings\"", screen);
                // Index 1 is New game. Continue, which would be 0, is hidden on a fresh install,
                // so the selection starts at 1.
                Assert.Equal(1, GameSession.Field<int>(GameSession.Find<MainMenuController>(), "m_selectedOptionIndex"));
            }
        }

        [Fact]
        public void ExitQuitsTheGame()
        {
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                game.Run("UP", "wait 0.5");
                // UP from New game wraps to the last option, Exit at 5. It skips no other option
                // because Continue is hidden.
                Assert.Equal(5, GameSession.Field<int>(GameSession.Find<MainMenuController>(), "m_selectedOptionIndex"));
                // Run returns the session's output, and the quit message appears in it.
                Assert.Contains("The game has quit.", game.Run("A"));
                Assert.True(game.Finished);
            }
        }

        [Fact]
        public void MenuSkipsWhatIsHiddenAndWrapsAtItsEnds()
        {
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                MainMenuController menu = GameSession.Find<MainMenuController>();
                int[] seen = new int[5];
                // Five DOWN presses, one more than the visible options after New game, so the wrap
                // back to the top is seen.
                for (int i = 0; i < seen.Length; i++)
                {
                    game.Run("DOWN", "wait 0.5");
                    seen[i] = GameSession.Field<int>(menu, "m_selectedOptionIndex");
                }
                // From New game (1): Load, Options, Exit (Endings skipped), then back to New game (no Continue).
                Assert.Equal(new[] { 2, 3, 5, 1, 2 }, seen);
            }
        }
    }
}
