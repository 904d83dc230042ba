/*
 * Covers Lucas's walk mission from start to finish, the clock-driven switching of missions on and
 * off, the theater play and a text on a knot that does not exist. The tests mix scripted input
 * with direct calls into the ink, the clock and the mission managers. NewGameInTheStreet and
 * Travel are shared helpers that ScriptedSceneTests also calls. Every test starts from the street
 * at 8:06 on day 1.
 */
using System.Collections.Generic;
using System.Linq;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Ink;
using Unwilling.Interior;
using Unwilling.Inventory;
using Unwilling.Missions;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.UI;
using Unwilling.UI.Notebook;
using Unwilling.UI.Pause;
using Unwilling.Utils;
using UnityEngine;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>Conversations with the story's characters, and the missions that change them.</summary>
    public class StoryTests
    {
        [Fact]
        public void AcceptingLucassWalkChangesTheStoryAndWritesTheNotebook()
        {
            using (GameSession game = new GameSession())
            {
                NewGameInTheStreet(game);
                // Nine o'clock is when Lucas's walk switches on, so setting it first gives him the
                // mission's talk.
                GlobalTime.Instance.SetHourAndMinutes(9, 0);
                // A short hold DOWN faces Lucas, who stands just below the door.
                game.Run("wait 0.5", "hold DOWN 0.6", "wait 0.5", "A", "wait 3");
                Assert.Contains("\"There you are. I have been waiting for someone to walk with.\"", game.Look());

                game.Run("A", "wait 3", "A", "wait 3");
                string choices = game.Look();
                Assert.Contains("\"I will walk them for you.\"", choices);
                Assert.Contains("\"Not today, Lucas.\"", choices);

                // A picks the first choice, the acceptance. wait 0.3 catches the notice while it
                // is still showing.
                game.Run("A", "wait 0.3");
                Assert.Contains("\"Notebook updated\"", game.Look());
                Assert.Equal("enproceso", InkManager.Instance.GetVarState("lucas_paseo_rico_progreso"));
                // The count starts at 3, one for each street still to walk.
                Assert.Equal(3, InkManager.Instance.GetVarState("lucas_paseo_rico_conteo"));
                NotebookModel.RuntimeNotebookData entry = NotebookModel.Instance.NotebookMissionData.Single();
                Assert.Equal("lucas_paseo_rico", entry.missionVariable);
                Assert.Equal("*LUCAS_PASEO_RICO_1", entry.missionDescription);
                // CheckNewDayNotes is called directly, so NotesToReadToday fills without waiting
                // for a new day.
                DailyNotesManager.Instance.CheckNewDayNotes();
                Assert.Equal(new List<string> { "Lucas asked me to walk three streets of the rich quarter and tell him what I saw." }, DailyNotesManager.Instance.NotesToReadToday);

                // B while the notice is still opening ends the talk all the same
                game.Run("B", "wait 3");
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);

                // The notebook has the walk, unread
                game.Run("X", "wait 3");
                string notebook = game.Look();
                Assert.Contains("\"Lucas's walk\"", notebook);
                Assert.Contains("\"Lucas asked me to walk three streets of the rich quarter before night.\"", notebook);
                Assert.Contains("[notebook_unread]", notebook);

                // A street of the rich quarter walked: west below Emily's house, north, then north-west into the theater's
                game.Run("B", "wait 2", "hold UP 0.5", "hold LEFT 3.9", "hold UP 2.1", "hold UP+LEFT 1.6", "wait 4");
                Assert.Equal("Rich_a1", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Equal(2, InkManager.Instance.GetVarState("lucas_paseo_rico_conteo"));
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void LucassMissionStartsAtNineAndHeTalksOfHisWalk()
        {
            using (GameSession game = new GameSession())
            {
                NewGameInTheStreet(game);
                // Lucas stops Arthur walking on into him; turned to him, A talks
                game.Run("hold DOWN 2.5", "hold LEFT+DOWN 0.1", "wait 0.5", "A", "wait 3");
                Assert.Equal("off", InkManager.Instance.GetVarState("lucas_paseo_rico"));
                // one of his two chats, at random
                Assert.Contains("\"Morning. ", game.Look());
                // B leaves the chat at once
                game.Run("B", "wait 2");
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
                Assert.DoesNotContain("[dialogue_background]", game.Look());

                // 8:58 followed by wait 90 runs the clock past nine, and the mission switches on
                // during the wait.
                GlobalTime.Instance.SetHourAndMinutes(8, 58);
                game.Run("wait 90");
                Assert.Equal("on", InkManager.Instance.GetVarState("lucas_paseo_rico"));
                Assert.Equal("LUCAS_PASEO_RICO", InkDataManager.Instance.GetCharacterActiveInk("LUCAS"));
                game.Run("A", "wait 3");
                Assert.Contains("\"There you are. I have been waiting for someone to walk with.\"", game.Look());
            }
        }

        [Fact]
        public void MissionsSwitchOnAtTheirStartFailAfterTheirEndAndWaitWhileTheGameIsClosed()
        {
            using (GameSession game = new GameSession())
            {
                NewGameInTheStreet(game);
                Assert.Equal("off", InkManager.Instance.GetVarState("lucas_paseo_rico"));
                Assert.Equal("LUCAS_DEFAULT", InkDataManager.Instance.GetCharacterActiveInk("LUCAS"));

                // An interface closes the game (PauseController.EvCloseGame): the missions wait for it to start again
                PauseController.EvCloseGame();
                // With the game closed, reaching nine leaves the mission "off". EvStartGame lets
                // the pending switch happen on the next update.
                GlobalTime.Instance.SetHourAndMinutes(9, 0);
                game.Run("wait 0.5");
                Assert.Equal("off", InkManager.Instance.GetVarState("lucas_paseo_rico"));
                PauseController.EvStartGame();
                game.Run("wait 0.5");
                Assert.Equal("on", InkManager.Instance.GetVarState("lucas_paseo_rico"));
                Assert.Equal("LUCAS_PASEO_RICO", InkDataManager.Instance.GetCharacterActiveInk("LUCAS"));

                // 19:59 is still "on" and 21:00 is "failed", so the end falls in between.
                GlobalTime.Instance.SetHourAndMinutes(19, 59);
                game.Run("wait 0.5");
                Assert.Equal("on", InkManager.Instance.GetVarState("lucas_paseo_rico"));
                GlobalTime.Instance.SetHourAndMinutes(21, 0);
                game.Run("wait 0.5");
                Assert.Equal("failed", InkManager.Instance.GetVarState("lucas_paseo_rico"));
                Assert.Equal("LUCAS_DEFAULT", InkDataManager.Instance.GetCharacterActiveInk("LUCAS"));
                // The same update switches Harriet's ritual on, both in ink and as an object
                // state.
                Assert.Equal("on", InkManager.Instance.GetVarState("harriet_ritual"));
                Assert.Equal("on", ObjectDataManager.Instance.GetObjectActiveStateData("HARRIET_RITUAL"));

                // A day later, the ritual left undone fails and its object state is cleared to
                // null.
                GlobalTime.Instance.AdvanceOneDay();
                game.Run("wait 0.5");
                Assert.Equal("failed", InkManager.Instance.GetVarState("harriet_ritual"));
                Assert.Null(ObjectDataManager.Instance.GetObjectActiveStateData("HARRIET_RITUAL"));
            }
        }

        [Fact]
        public void AMissionCompletedByTheStoryIsMarkedInTheNotebookAndUndoneWhenTheDayEnds()
        {
            using (GameSession game = new GameSession())
            {
                NewGameInTheStreet(game);
                GlobalTime.Instance.SetHourAndMinutes(9, 0);
                game.Run("wait 0.5");
                // GetFirstStringFromKnot runs the knot's ink for its variable changes without any
                // dialogue UI.
                InkManager.Instance.GetFirstStringFromKnot("LUCAS_PASEO_RICO_ACEPTAR");
                Assert.False(NotebookModel.Instance.NotebookMissionData.Single().isMissionFinished);

                // The third street walked (MissionDataManager's text at its end)
                InkManager.Instance.GetFirstStringFromKnot("LUCAS_PASEO_RICO_COMPLETADO");
                Assert.Equal("completado", InkManager.Instance.GetVarState("lucas_paseo_rico"));
                Assert.True(NotebookModel.Instance.NotebookMissionData.Single().isMissionFinished);
                // The completed mission is queued for the end of the day, so Lucas keeps the
                // mission's ink until then.
                Assert.Equal("lucas_paseo_rico", MissionDataManager.Instance.MissionsToDeactivateAtTheEndOfTheDay.Single().missionData.name);
                Assert.Equal("LUCAS_PASEO_RICO", InkDataManager.Instance.GetCharacterActiveInk("LUCAS"));

                // Told of the walk, Lucas gives his magnifying glass: four notes, the notebook's second page
                game.Run("hold DOWN 0.6", "wait 0.5", "A", "wait 3");
                Assert.Contains("\"Back already? Well, what did you see?\"", game.Look());
                // Up to eight presses of A advance the talk until the UI closes. If it never
                // closes, the later asserts fail.
                for (int i = 0; i < 8 && UIManager.Instance.State != UIManager.UIState.OFF; i++)
                {
                    game.Run("A", "wait 3");
                }
                Assert.Equal("*LUCAS_PASEO_RICO_1*LUCAS_PASEO_RICO_2*LUCAS_PASEO_RICO_3*LUCAS_PASEO_RICO_4", NotebookModel.Instance.NotebookMissionData.Single().missionDescription);
                Assert.Contains("lupa", InventoryModel.Instance.ObjectNames);
                game.Run("wait 2", "X", "wait 3");
                string notebook = game.Look();
                // The notebook opens on its last page. LEFT then shows page 1 with the earlier
                // note.
                Assert.Contains("\"2 / 2\"", notebook);
                Assert.Contains("\"Lucas gave me his magnifying glass. This city hides in plain sight, he says.\"", notebook);
                game.Run("LEFT", "wait 2");
                Assert.Contains("\"1 / 2\"", game.Look());
                Assert.Contains("\"I told Lucas what I saw. He listened with his eyes closed, as if he walked with me.\"", game.Look());
                game.Run("B", "wait 3");

                // Past its end it is not failed: it was done
                GlobalTime.Instance.SetHourAndMinutes(21, 0);
                // At the end hour a mission marked "completado" is left as it is, not set to
                // "failed".
                game.Run("wait 0.5");
                Assert.Equal("completado", InkManager.Instance.GetVarState("lucas_paseo_rico"));

                // DeactivateCompletedMissions empties the queue and gives Lucas his default ink
                // back.
                MissionDataManager.Instance.DeactivateCompletedMissions();
                Assert.Equal("LUCAS_DEFAULT", InkDataManager.Instance.GetCharacterActiveInk("LUCAS"));
                Assert.Empty(MissionDataManager.Instance.MissionsToDeactivateAtTheEndOfTheDay);
            }
        }

        [Fact]
        public void ThePlayOfTheNightLightsTheTheatersEntranceWhileThePlayerIsThere()
        {
            using (GameSession game = new GameSession())
            {
                NewGameInTheStreet(game);
                GlobalTime.Instance.SetHourAndMinutes(17, 50);
                // 17:50 followed by wait 8 crosses the play's start while the player stands at the
                // entrance.
                Travel(game, "Rich_a1", new Vector2(-3f, 0f));
                Assert.DoesNotContain("[theater_entrance_lit]", game.Look());
                game.Run("wait 8");
                Assert.Equal("on", InkManager.Instance.GetVarState("theater_play"));
                Assert.Contains("[theater_entrance_lit]", game.Look());
            }
        }

        [Fact]
        public void ATextOnAKnotThatTheStoryLacksEndsAsATalkEndsAndItsEventRunsOnce()
        {
            using (GameSession game = new GameSession())
            {
                NewGameInTheStreet(game);
                int runs = 0;
                // The event runs on the next update and starts a text on a missing knot, to test
                // the end-of-text path.
                TimedEventsManager.Instance.AddEvent(() =>
                {
                    // A second run would be the text's end calling the event again from within it
                    if (++runs == 1)
                    {
                        UIManager.Instance.StartJustText("NO_SUCH_KNOT");
                    }
                });
                game.Run("wait 3");
                // Exactly one run shows that ending the missing text does not run the event again.
                // The UI must be OFF and the player free.
                Assert.Equal(1, runs);
                Assert.Equal(UIManager.UIState.OFF, UIManager.Instance.State);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
            }
        }

        /// <summary>A new game, woken in Arthur's bed, then out by his house's door into the street at 8:06 on day 1.</summary>
        internal static void NewGameInTheStreet(GameSession game)
        {
            // The input script goes through the menu, types the name, and clears the intro and the
            // waking lines.
            game.ToMainMenu();
            game.Run("A", "wait 3", "A", "wait 3", "type Arthur", "START", "wait 3", "A", "wait 2", "A", "wait 2",
                "A", "wait 6", "A", "wait 1", "A", "wait 5");
            for (int i = 0; i < 20 && !GameSession.LoadedScenes.Contains("Rich_a3"); i++)
            {
                // Up to twenty A presses with short waits clear any remaining lines until Rich_a3,
                // the street outside the house, is loaded.
                game.Run("A", "wait 1.5");
            }
            // To the door and out (A), then A closes the controls' sheet shown the first time
            game.Run("wait 6", "hold DOWN 0.6", "hold RIGHT 0.3", "A", "wait 4", "A", "wait 1");
            // EXTERIOR shows Arthur is outside. Every caller relies on this start.
            Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, PlayerController.Instance.CurrentInterior);
        }

        /// <summary>
        /// To another quadrant as the carriage of the map takes the player (the streets between are the city's):
        /// the fade, the scene, the player at the place given, free to walk.
        /// </summary>
        internal static void Travel(GameSession game, string scene, Vector2 place)
        {
            // The player is frozen and reset so that no input or movement carries over into the
            // new scene.
            PlayerController.Instance.FreezePlayerPosition();
            PlayerController.Instance.ResetVariables();
            // The TeleportActivated flag marks this scene change as a teleport for the code that
            // handles the load.
            TempDataHolder.TeleportActivated = true;
            // The inner callback runs after the scene change. Only then is free roam turned back
            // on and the player moved, so the new scene does not override the position.
            TransitionManager.ChangeSceneWithAnimAndSounds(scene, () => TransitionManager.ChangeScene(() =>
            {
                PlayerController.Instance.EnablePlayerFreeRoam();
                PlayerController.Instance.transform.position = place;
            }));
            // wait 4 lets the fade and the load finish before the caller's next step.
            game.Run("wait 4");
        }
    }
}
