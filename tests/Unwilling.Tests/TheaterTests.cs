using UnityEngine;
using UnityEngine.Playables;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Interior;
using Unwilling.Timer;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>Job 29: the theater's night, from the ticket to the play.</summary>
    public class TheaterTests
    {
        [Fact]
        public void WithATicketTheUsherLetsThePlayerInAndTheAttendantCallsThePlay()
        {
            using (GameSession game = new GameSession())
            {
                StoryTests.NewGameInTheStreet(game);
                GlobalTime.Instance.SetHourAndMinutes(18, 0);
                StoryTests.Travel(game, "Rich_a1", new Vector2(-3f, 0f));
                Assert.Contains("[theater_entrance_lit]", game.Look());

                // The booth sells the ticket; the usher takes it at the door
                game.Run("hold UP 0.5", "wait 0.5", "A", "wait 3", "A", "wait 3", "A", "wait 3");
                Assert.Equal(true, InkManager.Instance.GetVarState("entrada_teatro"));
                game.Run("hold RIGHT 0.9", "hold UP 0.3", "wait 0.5", "A", "wait 3");
                Assert.Contains("\"Good evening. Your ticket, please.\"", game.Look());
                game.Run("A", "wait 3", "A", "wait 3", "A", "wait 3");
                Assert.Equal(InteriorManager.InteriorToTransition.OPERA_THEATER, PlayerController.Instance.CurrentInterior);
                Assert.Contains("[interior_theater_lobby]", game.Look());

                // The attendant's calls at half past seven, a quarter to eight and five to eight, then the play
                GlobalTime.Instance.SetHourAndMinutes(19, 29);
                game.Run("wait 5");
                Assert.Contains("\"Ladies and gentlemen, the play begins in half an hour.\"", game.Look());
                game.Run("A", "wait 15");
                Assert.Contains("\"A quarter of an hour, ladies and gentlemen.\"", game.Look());
                game.Run("A", "wait 10");
                Assert.Contains("\"Five minutes. Please make your way to the stalls.\"", game.Look());
                game.Run("A", "wait 5");
                Assert.Contains("\"To your seats, please. The curtain rises.\"", game.Look());
                game.Run("A", "wait 5");

                Assert.Contains("Theater_Play", GameSession.LoadedScenes);
                PlayableDirector director = GameSession.Find<PlayableDirector>();
                Assert.Equal("First_Act", director.playableAsset.name);
                Assert.Equal(PlayState.Playing, director.state);
                Assert.Equal(PlayerController.PlayerState.STOP, PlayerController.Instance.State);
                Assert.True(GlobalTime.Instance.IsTimePaused);
            }
        }
    }
}
