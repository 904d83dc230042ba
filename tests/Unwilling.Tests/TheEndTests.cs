using System.Linq;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Interior;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.UI;
using Unwilling.Utils;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>The endings, stored for the gallery as the credits roll.</summary>
    public class TheEndTests
    {
        /// <summary>Waits out the credits to the main menu, opens Endings and turns to its second page.</summary>
        private static string GallerySecondPageAfterTheCredits(GameSession game)
        {
            // Up to 20 waits of 3 seconds, about a minute, for the credits to give way to the main
            // menu.
            for (int i = 0; i < 20 && !GameSession.LoadedScenes.Contains("Start_Menu"); i++)
            {
                game.Run("wait 3");
            }
            // From the menu: A, two UPs to Endings, A to open the gallery, RIGHT to its second
            // page.
            game.Run("wait 6", "A", "wait 3", "UP", "wait 0.5", "UP", "wait 0.5", "A", "wait 3", "RIGHT", "wait 2");
            return game.Look();
        }

        [Fact]
        public void OnTheLastDaysBenchTheStoryEndsAndTheGalleryShowsTheEnding()
        {
            using (GameSession game = Day.AtHome())
            {
                // An ending of an earlier game is in the gallery already
                PlayerPrefs.SetString("Ending0", "doris");
                PlayerPrefs.SetString("EndingName0", "Bob");

                // The twentieth night (Saturday's gathering over): Arthur wakes in the square of the last day
                GlobalTime.Instance.DebugAdvanceDay(20);
                InkManager.Instance.SetVarState("sabado_rico_helper", "fundidooff");
                Day.At(game, 22);
                Day.Read(game);
                Assert.Contains("\"Sunday 21\"", Day.SleepInBed(game));
                Assert.Equal("Last_day", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, PlayerController.Instance.CurrentInterior);

                // He sits on the bench and waits for Juliet
                game.Run("hold RIGHT 0.1", "wait 0.5", "A", "wait 2");
                Assert.Equal(PlayerController.PlayerState.SIT, PlayerController.Instance.State);
                // Read on until the choice of waiting for Juliet; A takes it.
                Day.ReadUntil(game, "\"Wait for Juliet\"");
                game.Run("A", "wait 4");
                Assert.Equal("juliet", Day.Ink("ending"));
                Day.See(game, "[calamity]");

                // The cinematic's end stores the ending in the first free page of the gallery, and the credits roll
                game.Run("wait 12");
                Assert.Equal(UIManager.UIState.CREDITS, Day.UI);
                Assert.Contains("Credits", GameSession.LoadedScenes);
                // The stored name is the one this game was started with, Ana, not Arthur.
                Assert.Equal("juliet", PlayerPrefs.GetString("Ending1"));
                Assert.Equal("Ana", PlayerPrefs.GetString("EndingName1"));

                string gallery = GallerySecondPageAfterTheCredits(game);
                // The gallery's text is the message, so a failure shows what the page held.
                Assert.True(gallery.Contains("\"Ana / Arthur and Juliet left the city together.\""), gallery);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void TheCityExitTurnsArthurBackUntilTheStoryGivesHimAWayOut()
        {
            using (GameSession game = new GameSession())
            {
                // An earlier ending fills page 0 here too, so this ending is stored as page 1.
                PlayerPrefs.SetString("Ending0", "doris");
                PlayerPrefs.SetString("EndingName0", "Bob");

                // From the park's end (Poor_g4) east into its street at the south-east, and into the city's edge (Arthur
                // comes in at the side of the street, against the edge's wall)
                StoryTests.NewGameInTheStreet(game);
                // Placed against the edge's wall, so walking east goes straight into Poor_h4.
                StoryTests.Travel(game, "Poor_g4", new Vector2(4f, -5.5f));
                game.Run("hold RIGHT 4", "wait 6");
                Assert.Equal("Poor_h4", GameSceneManager.Instance.ActiveSceneGraphics);

                // On to the road out: the camera opens, he is told that he can't leave yet, and is pushed back
                UnityEngine.Camera camera = UnityEngine.Camera.main;
                // The zoom before the road, to show the camera opens out on it.
                float zoom = camera.orthographicSize;
                game.Run("hold RIGHT+DOWN 6.5", "hold DOWN 1");
                Assert.True(camera.orthographicSize > zoom);
                Day.See(game, "\"The road out of the city. I can't leave yet, not like this.\"");
                Vector3 road = PlayerController.Instance.transform.position;
                Day.Read(game);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
                // Pushed back more than 1.9 units from where the message showed.
                Assert.True(Vector3.Distance(PlayerController.Instance.transform.position, road) > 1.9f);

                // Saturday night: the crowd carries him to the market square, and the caravan waits at the city's edge
                GlobalTime.Instance.DebugAdvanceDay(20);
                GlobalTime.Instance.SetHourAndMinutes(21, 29);
                Day.See(game, "\"The crowd of the poor quarter carries Arthur along to the market square.\"");
                Day.Read(game);
                Assert.Equal("carromato", Day.Ink("ending"));

                // Back to the city's edge by the map's carriage (a place of the map since he walked into it), and to the road
                game.Run("B", "wait 3", "Y", "wait 2", "DOWN", "wait 2");
                Assert.Contains("\"The city's edge\"", game.Look());
                game.Run("A", "wait 10");
                Assert.Equal("Poor_h4", GameSceneManager.Instance.ActiveSceneGraphics);
                game.Run("hold RIGHT+DOWN 3.5");
                Day.See(game, "\"The caravan waits at the gate. This time I'm leaving.\"");
                Day.ReadUntil(game, "[credits_background]");
                Assert.Equal(UIManager.UIState.CREDITS, Day.UI);
                Assert.Equal("carromato", PlayerPrefs.GetString("Ending1"));
                // This game was named Arthur in NewGameInTheStreet, so that name is stored with
                // the ending.
                Assert.Equal("Arthur", PlayerPrefs.GetString("EndingName1"));

                // Back in the main menu, the gallery's second page is the caravan's
                string gallery = GallerySecondPageAfterTheCredits(game);
                Assert.True(gallery.Contains("\"Arthur / Arthur left the city in the caravan.\""), gallery);
                Assert.Empty(game.Exceptions);
            }
        }
    }
}
