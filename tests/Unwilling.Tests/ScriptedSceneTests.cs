/*
 * Each test plays one scripted story scene through a GameSession from start to finish. It starts a
 * new game with StoryTests.NewGameInTheStreet, then sets the clock, the day or ink variables
 * directly and moves with StoryTests.Travel. After that it feeds timed input scripts and checks
 * the screen text from Look, the ink variables, the loaded scenes, the interior and the player
 * state. The waits are tuned so that dialogues, fades and timelines have finished before each
 * assert. A shorter wait makes a later assert see an earlier stage of the scene.
 */
using UnityEngine;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Interior;
using Unwilling.Missions;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.UI.Notebook;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>Scenes that the story's variables start (MissionDataManager's events and the scene managers).</summary>
    public class ScriptedSceneTests
    {
        [Fact]
        public void HarrietsRitualDoneWellTakesThePlayerToAbdulsHutAndTheGrimoireHome()
        {
            using (GameSession game = new GameSession())
            {
                StoryTests.NewGameInTheStreet(game);
                // The clock is set before Travel, so Poor_d2 is entered already at night, with
                // Harriet present.
                GlobalTime.Instance.SetHourAndMinutes(21, 0);
                StoryTests.Travel(game, "Poor_d2", new Vector2(0f, -1f));
                Assert.Contains("[npc_harriet]", game.Look());

                // A short hold UP walks the player up to Harriet so that A starts her talk, and
                // the wait lets the first line appear.
                game.Run("hold UP 0.7", "wait 0.5", "A", "wait 3");
                Assert.Contains("\"The last circle. Say the words as I taught you.\"", game.Look());
                // Each A advances one line. The final wait 8 gives the ritual time to finish and
                // the scene time to change to Abdul_Hut.
                game.Run("A", "wait 3", "A", "wait 3", "A", "wait 8");
                // GetVarState returns the ink value as an object, so Assert.Equal compares it with
                // the string as an object.
                Assert.Equal("bien", InkManager.Instance.GetVarState("harriet_ritual_resultado"));
                Assert.Contains("Abdul_Hut", GameSession.LoadedScenes);
                // The interior and FREE_ROAM are checked together with the loaded scene, to show
                // that the transition has finished and not just begun.
                Assert.Equal(InteriorManager.InteriorToTransition.SECRET_HOSPITAL_ROOM, PlayerController.Instance.CurrentInterior);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);

                // The grimoire: taken, it is in the notebook and the night ends at home
                game.Run("A", "wait 3", "A", "wait 3", "A", "wait 3");
                // Index 0 relies on the ritual being the first notebook entry of this fresh game.
                // Contains is used because a description joins several "*KEY" pages, as the Lucas
                // test shows.
                Assert.Contains("*HARRIET_RITUAL_2", NotebookModel.Instance.NotebookMissionData[0].missionDescription);
                game.Run("A", "wait 12");
                Assert.Contains("Rich_a3", GameSession.LoadedScenes);
                // NewGameInTheStreet leaves the game on day 1, so GameDay 2 shows that ending the
                // night advanced the day.
                Assert.Equal(2, GlobalTime.Instance.GameDay);
                Assert.Equal(InteriorManager.InteriorToTransition.ARTHUR_HOME, PlayerController.Instance.CurrentInterior);
            }
        }

        [Fact]
        public void GoingDownBehindTheAltarRevealsTheTruthAndBringsThePlayerBackToTheChurch()
        {
            using (GameSession game = new GameSession())
            {
                StoryTests.NewGameInTheStreet(game);
                // Central_a2 at (0, 3) is the church. The script presses A, walks up behind the
                // altar and talks.
                StoryTests.Travel(game, "Central_a2", new Vector2(0f, 3f));
                game.Run("A", "wait 2", "hold UP 0.8", "wait 0.5", "A", "wait 3");
                Assert.Contains("\"The stairs behind the altar go down, and down.\"", game.Look());
                game.Run("A", "wait 3", "A", "wait 3");
                Assert.Contains("Ancient_Lair", GameSession.LoadedScenes);

                // The elevator's ride, then the servant leads the player to the thing below
                game.Run("wait 36");
                Assert.Contains("\"You came at last. The master waits below. Follow me.\"", game.Look());
                // true is boxed and compared as an object with the value GetVarState returns.
                Assert.Equal(true, InkManager.Instance.GetVarState("verdad_sirviente"));
                game.Run("A", "wait 24");
                Assert.Contains("\"Henry came too. He did not understand.\"", game.Look());
                game.Run("A", "wait 3");
                // The ink helper variable at "start" and a PlayableDirector in the Playing state
                // together show that the truth sequence's timeline is running.
                Assert.Equal("start", InkManager.Instance.GetVarState("helper_pause_truth"));
                Assert.Equal(UnityEngine.Playables.PlayState.Playing, GameSession.Find<UnityEngine.Playables.PlayableDirector>().state);
                // The trailing wait 14 lets the timeline finish and carry the player back up
                // before the scene checks.
                game.Run("A", "wait 3", "wait 14");

                // The church must be loaded again and Ancient_Lair unloaded. Either alone would
                // pass halfway through the transition.
                Assert.Contains("Central_a2", GameSession.LoadedScenes);
                Assert.DoesNotContain("Ancient_Lair", GameSession.LoadedScenes);
                Assert.Equal(InteriorManager.InteriorToTransition.CHURCH, PlayerController.Instance.CurrentInterior);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
            }
        }

        [Fact]
        public void OnTheFourteenthNightTheTheaterBurnsBeforeThePlayersEyes()
        {
            using (GameSession game = new GameSession())
            {
                StoryTests.NewGameInTheStreet(game);
                // DebugAdvanceDay(14) followed by 22:50 places the player ten game minutes before
                // the fire, on the fourteenth night.
                GlobalTime.Instance.DebugAdvanceDay(14);
                GlobalTime.Instance.SetHourAndMinutes(22, 50);
                StoryTests.Travel(game, "Rich_a1", new Vector2(-3f, -1f));
                // No crowd yet confirms that the fire has not started before the clock reaches it.
                Assert.DoesNotContain("[theater_fire_crowd]", game.Look());

                // Arthur's tiredness speaks first; at eleven the fire
                for (int i = 0; i < 8 && !game.Look().Contains("The theater is burning!"); i++)
                {
                    // Up to eight A presses clear Arthur's tiredness lines while the clock runs on
                    // to eleven. The bound ends the loop if the fire line never shows, and the
                    // next assert then fails.
                    game.Run("A", "wait 3");
                }
                Assert.Contains("\"Bells, and a red glow over the rich quarter. The theater is burning!\"", game.Look());
                game.Run("wait 3", "A", "wait 3");
                Assert.Contains("[theater_fire_crowd]", game.Look());
                // theater_transition turning true is the ink side of the same fire event, checked
                // alongside what is on screen.
                Assert.Equal(true, InkManager.Instance.GetVarState("theater_transition"));
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
            }
        }

        [Fact]
        public void OnTheTwentiethNightTheBellsCallArthurToTheMarketSquare()
        {
            using (GameSession game = new GameSession())
            {
                StoryTests.NewGameInTheStreet(game);
                GlobalTime.Instance.DebugAdvanceDay(20);
                // The player is not moved. The wait 4 lets the clock run into the bells' event
                // wherever Arthur stands.
                GlobalTime.Instance.SetHourAndMinutes(21, 29);
                game.Run("wait 4");
                Assert.Contains("\"The bells ring all over the city. Everyone is called to the market square.\"", game.Look());
                game.Run("A", "wait 3");

                // Where the game's code puts him: in the square, before Harriet's stall
                Assert.Equal("Central_b2", GameSceneManager.Instance.ActiveSceneGraphics);
                // Within 2 units of Harriet_Stall shows the scene placed him at the stall and not
                // just in the quadrant.
                Assert.InRange(Vector2.Distance(GameObject.Find("Harriet_Stall").transform.position, PlayerController.Instance.transform.position), 0f, 2f);
                Assert.Contains("[harriet_stall]", game.Look());
                Assert.Equal("fundidoon", InkManager.Instance.GetVarState("sabado_rico_helper"));
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
            }
        }

        [Fact]
        public void SaulsBurialHarrietsDustAndArrestAndTheMayorsSaturdayPlayWhereTheStoryBringsThePlayer()
        {
            using (GameSession game = new GameSession())
            {
                StoryTests.NewGameInTheStreet(game);

                // Saul's burial, the second morning: the church plays it with the player in a pew, then the grave
                GlobalTime.Instance.DebugAdvanceDay(2);
                // DebugAdvanceDay(2) with 10:00 gives the morning the burial is tied to.
                GlobalTime.Instance.SetHourAndMinutes(10, 0);
                StoryTests.Travel(game, "Central_a2", new Vector2(0f, 3f));
                game.Run("A", "wait 2");
                string church = game.Look();
                // The seated-front tag shows the church put the player into a pew instead of
                // leaving him free.
                Assert.Contains("[arthur_seated_front]", church);
                Assert.Contains("[npc_bishop]", church);
                // wait 35 covers the service and the move to the cemetery, whose quadrant is
                // Rich_a4.
                game.Run("wait 35");
                Assert.Equal("Rich_a4", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Contains("\"Saul, sailor of this city, rest in the ground you crossed the sea to reach.\"", game.Look());
                // The burial timeline is found by its object's name as it stands in the scene.
                Assert.Equal(UnityEngine.Playables.PlayState.Playing, GameObject.Find("CEMENTERY_BURIAL_CEREMONY").GetComponent<UnityEngine.Playables.PlayableDirector>().state);
                // The gravekeeper must stand within 1.5 units of the ceremony object, which shows
                // the timeline placed him.
                Assert.InRange(Vector2.Distance(GameObject.Find("NPC_GRAVEKEEPER").transform.position, GameObject.Find("CEMENTERY_BURIAL_CEREMONY").transform.position), 0f, 1.5f);
                // Three lines advanced, then a long wait 20 while the burial ends and the bishop
                // leaves, leaving only the tomb.
                game.Run("A", "wait 3", "A", "wait 3", "A", "wait 3", "A", "wait 20");
                Assert.Contains("[saul_tomb]", game.Look());
                Assert.DoesNotContain("[npc_bishop]", game.Look());
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);

                // Harriet's dust, wiped off at her stall while her mission is on
                StoryTests.Travel(game, "Central_b2", new Vector2(76.2f, 150.3f));
                // A hold of 0.05 barely moves the player. It turns him to face the crates so that
                // A interacts with them.
                game.Run("hold UP 0.05", "A", "wait 3", "A", "wait 3");
                string crates = game.Look();
                Assert.Contains("\"Wipe the dust off.\"", crates);
                Assert.Contains("[crates_dust]", crates);
                game.Run("A", "wait 3", "A", "wait 2");
                // Once the dusting line is done, the dust tag must be gone from the screen.
                Assert.DoesNotContain("[crates_dust]", game.Look());

                // Who saw Harriet's ritual reports it at the police station: the police take her, and the player as a witness
                InkManager.Instance.SetVarState("harriet_ritual_lugar3", "completado");
                // harriet_ritual_lugar3 is set to "completado" beforehand, so the policeman at the
                // station has the report line to give.
                StoryTests.Travel(game, "Central_d3", new Vector2(126.1f, 104.6f));
                game.Run("hold UP 0.05", "A", "wait 3", "A", "wait 3");
                Assert.Contains("\"Harriet does rituals at night in the poor quarter.\"", game.Look());
                game.Run("A", "wait 3", "A", "wait 3");
                // policia_comisaria_hablado turns true once the report is made, before the scene
                // moves to the station.
                Assert.Equal(true, InkManager.Instance.GetVarState("policia_comisaria_hablado"));
                game.Run("A", "wait 10");
                Assert.Equal(InteriorManager.InteriorToTransition.POLICE_STATION, PlayerController.Instance.CurrentInterior);
                string station = game.Look();
                Assert.Contains("\"You! You brought them to me.\"", station);
                Assert.Contains("[interior_police_station_office]", station);
                // The policeman is absent from the office, because the police have taken the scene
                // over.
                Assert.DoesNotContain("[npc_policeman]", station);
                game.Run("A", "wait 3", "A", "wait 3", "A", "wait 5");
                // After the last lines Harriet is gone from the station, which is her arrest.
                Assert.DoesNotContain("[npc_harriet]", game.Look());

                // The rich Saturday: a policeman takes the player from his door into the mayor's office
                GlobalTime.Instance.DebugAdvanceDay(20);
                // Both Saturday variables are set directly to "rico", the state the mayor's event
                // checks.
                InkManager.Instance.SetVarState("sabado", "rico");
                InkManager.Instance.SetVarState("sabado_rico_helper", "rico");
                StoryTests.Travel(game, "Rich_a3", new Vector2(-61f, -34.2f));
                // Travel puts Arthur in the street without passing through his door, so the check
                // that leaving the house runs is called by hand here.
                MissionDataManager.Instance.CheckEventsWhenExitingFromArthurHouse();
                game.Run("wait 6");
                Assert.Contains("\"Good morning. The mayor sends for you; today is the day he spoke of.\"", game.Look());
                // The final wait 10 covers the walk to the townhall. The quadrant and the interior
                // are both checked after it.
                game.Run("A", "wait 3", "A", "wait 3", "A", "wait 10");
                Assert.Equal("Central_e5", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Equal(InteriorManager.InteriorToTransition.TOWNHALL, PlayerController.Instance.CurrentInterior);
                string office = game.Look();
                Assert.Contains("\"There you are. Tonight the whole city gathers in the market square.\"", office);
                Assert.Contains("[npc_wallace]", office);
                // All four scenes in one session must leave no exception logged.
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void DanasPoisonHurtsAfterAnHourAndASipOfThePotionCalmsIt()
        {
            using (GameSession game = new GameSession())
            {
                StoryTests.NewGameInTheStreet(game);
                // Setting dana_envenenado directly starts the pain timer without playing the
                // poisoning.
                InkManager.Instance.SetVarState("dana_envenenado", true);
                // wait 58 stays just under the first pain. The following wait 6 crosses it, which
                // brackets when the pain fires.
                game.Run("wait 58");
                Assert.DoesNotContain("The pain again", game.Look());
                game.Run("wait 6");
                Assert.Contains("\"The pain again. I need the potion.\"", game.Look());

                game.Run("A", "wait 3", "A", "wait 3");
                // An index of 0 and fewer than 600 seconds show that the potion reset the pain
                // counter. The poison variable stays true, so the pain will come back.
                Assert.Equal(0, DanaPainManager.Instance.IndexOfRecursiveAdvise);
                Assert.True(DanaPainManager.Instance.SecondsPassed < 600f);
                Assert.Equal(true, InkManager.Instance.GetVarState("dana_envenenado"));
            }
        }
    }
}
