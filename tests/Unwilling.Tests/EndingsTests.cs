using UnityEngine;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>The endings gallery of the main menu.</summary>
    public class EndingsTests
    {
        /// <summary>Two endings stored, as the end of a game stores them; then from the main menu to its Endings (option 4).</summary>
        private static void ToGallery(GameSession game)
        {
            PlayerPrefs.SetString("Ending0", "doris");
            PlayerPrefs.SetString("EndingName0", "Ana");
            PlayerPrefs.SetString("Ending1", "saul");
            PlayerPrefs.SetString("EndingName1", "Ana");
            game.ToMainMenu();
            game.Run("UP", "wait 0.5", "UP", "wait 0.5", "A", "wait 3");
        }

        [Fact]
        public void GalleryShowsTheStoredEndingsPageByPageAndBGoesBack()
        {
            using (GameSession game = new GameSession())
            {
                ToGallery(game);
                string screen = game.Look();
                Assert.Contains("\"1\"\n  \"Ana / Doris had the last word.\"\n  [ending_doris]\n  \"Doris\"\n  \"2\"", screen);

                game.Run("RIGHT", "wait 2");
                screen = game.Look();
                Assert.Contains("\"Ana / Arthur followed Saul.\"", screen);
                Assert.Contains("\"4\"", screen);
                Assert.DoesNotContain("Doris", screen);

                game.Run("B", "wait 2");
                Assert.Contains("\"Endings\"", game.Look());
                Assert.DoesNotContain("[ending_saul]", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void PagesAfterTheStoredEndingsAreBlockedAndThePagesStopAtBothEnds()
        {
            using (GameSession game = new GameSession())
            {
                ToGallery(game);
                game.Run("LEFT", "wait 2");
                Assert.Contains("[ending_doris]", game.Look());

                game.Run("RIGHT", "wait 2", "RIGHT", "wait 2");
                string screen = game.Look();
                Assert.Contains("\"5\"\n  [ending_blocked_page]\n  \"6\"", screen);
                Assert.DoesNotContain("Ana", screen);

                for (int i = 0; i < 9; i++)
                {
                    game.Run("RIGHT", "wait 2");
                }
                Assert.Contains("\"19\"\n  [ending_blocked_page]\n  \"20\"", game.Look());
            }
        }
    }
}
