/*
 * Drives a new game through scripted input to check the theater's night. ToTheSeat buys the
 * ticket, hands it to the usher, waits out the attendant's calls and leaves Arthur seated while
 * the First_Act timeline plays. Each test goes on from there. One dozes through both acts and the
 * intermission, wakes in the hospital on day two, then finds the entrance dark. The other disturbs
 * the play, is thrown out without the ticket and is then refused at the door.
 */
using UnityEngine;
using UnityEngine.Playables;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Interior;
using Unwilling.Inventory;
using Unwilling.Timer;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>The theater's night, from the ticket to the play and its acts.</summary>
    public class TheaterTests
    {
        [Fact]
        public void WithATicketThePlayerIsSeatedDozesThroughTheFirstActAndWakesInTheHospitalAfterTheSecond()
        {
            // The using block disposes the session even when an assertion throws midway.
            using (GameSession game = new GameSession())
            {
                ToTheSeat(game);

                // The first act: Arthur dozes off; at its end the intermission, back in the lobby at nine
                game.Run("wait 25", "A", "wait 3", "A", "wait 3");
                Assert.Contains("\"Let them close.\"", game.Look());
                game.Run("A", "wait 3", "A", "wait 5");
                // The pause_helper ink variable reads parto once the dozing dialogue is done,
                // before the long wait that runs the first act to its intermission.
                Assert.Equal("parto", InkManager.Instance.GetVarState("pause_helper"));
                game.Run("wait 40");
                Assert.Contains("\"Intermission. The second act begins at half past nine.\"", game.Look());
                game.Run("A", "wait 8");
                Assert.Contains("Rich_a1", GameSession.LoadedScenes);
                // Hour 21 shows the intermission puts the clock at nine, even though the play
                // started just before eight.
                Assert.Equal(21, GlobalTime.Instance.GameHours);
                Assert.Equal(InteriorManager.InteriorToTransition.OPERA_THEATER, PlayerController.Instance.CurrentInterior);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);

                // The calls at a quarter past and twenty-five past nine, then the second act
                GlobalTime.Instance.SetHourAndMinutes(21, 14);
                // The clock was set to 21:14, one minute before the quarter-past call, so a
                // five-second wait reaches it without living through the whole intermission.
                game.Run("wait 5");
                Assert.Contains("\"The intermission is ending, ladies and gentlemen.\"", game.Look());
                game.Run("A", "wait 10", "A", "wait 5");
                Assert.Contains("\"The second act begins. To your seats, please.\"", game.Look());
                game.Run("A", "wait 5");
                // The director's bound asset name tells the second act from the first, since both
                // play through the same PlayableDirector.
                Assert.Equal("Second_Act", GameSession.Find<PlayableDirector>().playableAsset.name);
                game.Run("wait 25", "A", "wait 3", "A", "wait 3", "wait 45");
                Assert.Contains("\"The curtain falls on Carcosa. Arthur's head is heavy; the applause sounds far away.\"", game.Look());
                game.Run("A", "wait 10");
                Assert.Contains("Hospital_Room", GameSession.LoadedScenes);
                // GameDay 2 shows that the hospital comes on the day after the play.
                Assert.Equal(2, GlobalTime.Instance.GameDay);

                // The next night has no play: the theater's entrance is dark
                GlobalTime.Instance.SetHourAndMinutes(21, 0);
                // This is the same spot where ToTheSeat found [theater_entrance_lit], so the
                // missing marker compares like with like.
                StoryTests.Travel(game, "Rich_a1", new Vector2(-3f, 0f));
                Assert.DoesNotContain("[theater_entrance_lit]", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void InterruptingThePlayGetsThePlayerThrownOutWithoutHisTicket()
        {
            using (GameSession game = new GameSession())
            {
                ToTheSeat(game);

                // The first act: Arthur shouts at the actors; the attendant throws him out, at eight, without the ticket
                game.Run("wait 25", "A", "wait 3", "A", "wait 3", "DOWN", "wait 0.5", "A", "wait 3");
                Assert.Contains("\"Sir! You are disturbing the play. Out, at once.\"", game.Look());
                game.Run("A", "wait 10");
                Assert.Contains("Rich_a1", GameSession.LoadedScenes);
                // Hour 20 and the unpaused clock show he left during the first act, which
                // ToTheSeat had started with time paused.
                Assert.Equal(20, GlobalTime.Instance.GameHours);
                Assert.False(GlobalTime.Instance.IsTimePaused);
                Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, PlayerController.Instance.CurrentInterior);
                // The ticket is taken back in the ink variable as well as the inventory, which are
                // the two places ToTheSeat checked it was given.
                Assert.Equal(false, InkManager.Instance.GetVarState("entrada_teatro"));
                // The Y view still lists [item_pipa], so only the ticket was removed; B closes the
                // view again.
                game.Run("Y", "wait 2");
                Assert.Contains("[item_pipa]", game.Look());
                Assert.DoesNotContain("[item_entrada_teatro]", game.Look());
                game.Run("B", "wait 3");
                game.Run("hold UP 0.3", "wait 0.5", "A", "wait 3");
                // The refusal line shows the door now turns him away because he has no ticket.
                Assert.Contains("\"No ticket, no play. The booth is to your left.\"", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        /// <summary>The ticket, the usher, the attendant's calls and the seat: the first act's timeline plays.</summary>
        private static void ToTheSeat(GameSession game)
        {
            StoryTests.NewGameInTheStreet(game);
            // At 18:00 the entrance is lit, which the assertion after the travel relies on.
            GlobalTime.Instance.SetHourAndMinutes(18, 0);
            StoryTests.Travel(game, "Rich_a1", new Vector2(-3f, 0f));
            Assert.Contains("[theater_entrance_lit]", game.Look());

            // The booth sells the ticket; the usher takes it at the door
            game.Run("hold UP 0.6", "wait 0.5", "A", "wait 3", "A", "wait 3", "A", "wait 3");
            // Buying the ticket sets the entrada_teatro ink variable and adds the item to the
            // inventory.
            Assert.Equal(true, InkManager.Instance.GetVarState("entrada_teatro"));
            Assert.Contains("entrada_teatro", InventoryModel.Instance.ObjectNames);
            game.Run("hold RIGHT 1", "hold UP 0.4", "wait 0.5", "A", "wait 3");
            Assert.Contains("\"Good evening. Your ticket, please.\"", game.Look());
            game.Run("A", "wait 3", "A", "wait 3", "A", "wait 3");
            Assert.Equal(InteriorManager.InteriorToTransition.OPERA_THEATER, PlayerController.Instance.CurrentInterior);
            Assert.Contains("[interior_theater_lobby]", game.Look());

            // The attendant's calls at half past seven, a quarter to eight and five to eight, then the play
            GlobalTime.Instance.SetHourAndMinutes(19, 29);
            // The clock was set to 19:29, one minute before the half-past-seven call. The later
            // waits then step from one call to the next.
            game.Run("wait 5");
            Assert.Contains("\"Ladies and gentlemen, the play begins in half an hour.\"", game.Look());
            game.Run("A", "wait 15");
            Assert.Contains("\"A quarter of an hour, ladies and gentlemen.\"", game.Look());
            game.Run("A", "wait 10");
            Assert.Contains("\"Five minutes. Please make your way to the stalls.\"", game.Look());
            game.Run("A", "wait 5");
            Assert.Contains("\"To your seats, please. The curtain rises.\"", game.Look());
            game.Run("A", "wait 5");

            // Both tests start from this state: the play scene is loaded, First_Act is playing,
            // the player is stopped and time is paused.
            Assert.Contains("Theater_Play", GameSession.LoadedScenes);
            PlayableDirector director = GameSession.Find<PlayableDirector>();
            Assert.Equal("First_Act", director.playableAsset.name);
            Assert.Equal(PlayState.Playing, director.state);
            Assert.Equal(PlayerController.PlayerState.STOP, PlayerController.Instance.State);
            Assert.True(GlobalTime.Instance.IsTimePaused);
        }
    }
}
