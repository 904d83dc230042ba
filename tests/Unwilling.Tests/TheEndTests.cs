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
    /// <summary>Job 30: the endings, stored for the gallery as the credits roll.</summary>
    public class TheEndTests
    {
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
                Day.ReadUntil(game, "\"Wait for Juliet\"");
                game.Run("A", "wait 4");
                Assert.Equal("juliet", Day.Ink("ending"));
                Day.See(game, "[calamity]");

                // The cinematic's end stores the ending in the first free page of the gallery, and the credits roll
                game.Run("wait 12");
                Assert.Equal(UIManager.UIState.CREDITS, Day.UI);
                Assert.Contains("Credits", GameSession.LoadedScenes);
                Assert.Equal("juliet", PlayerPrefs.GetString("Ending1"));
                Assert.Equal("Ana", PlayerPrefs.GetString("EndingName1"));

                for (int i = 0; i < 20 && !GameSession.LoadedScenes.Contains("Start_Menu"); i++)
                {
                    game.Run("wait 3");
                }
                game.Run("wait 6", "A", "wait 3", "UP", "wait 0.5", "UP", "wait 0.5", "A", "wait 3", "RIGHT", "wait 2");
                Assert.True(game.Look().Contains("\"Ana / Arthur and Juliet left the city together.\""), game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void TheCityExitTurnsArthurBackUntilTheStoryGivesHimAWayOut()
        {
            using (GameSession game = Day.AtHome())
            {
                PlayerPrefs.SetString("Ending0", "carromato");
                PlayerPrefs.SetString("EndingName0", "Bob");

                // To the city's edge, as a carriage leaves him there
                TempDataHolder.TeleportActivated = true;
                GameSceneManager.Instance.LoadSceneGraphics("Poor_h4");
                game.Run("wait 1");
                PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.EXTERIOR);
                PlayerController.Instance.transform.position = new Vector3(-8f, -84.5f, 0f);
                UnityEngine.Camera camera = UnityEngine.Camera.main;
                float zoom = camera.orthographicSize;
                game.Run("wait 2", "hold DOWN 1");
                Assert.True(camera.orthographicSize > zoom);
                Day.See(game, "\"The road out of the city. I can't leave yet, not like this.\"");
                Day.Read(game);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
                Assert.True(PlayerController.Instance.GetPlayerPosition().y > -86f);

                // With the caravan waiting the ending comes at once: the credits, and no second page for an ending reached before
                InkManager.Instance.SetVarState("ending", "carromato");
                game.Run("hold DOWN 1");
                Day.See(game, "\"The caravan waits at the gate. This time I'm leaving.\"");
                Day.ReadUntil(game, "[credits_background]");
                Assert.Equal(UIManager.UIState.CREDITS, Day.UI);
                Assert.Equal("carromato", PlayerPrefs.GetString("Ending0"));
                Assert.False(PlayerPrefs.HasKey("Ending1"));
                Assert.Empty(game.Exceptions);
            }
        }
    }
}
