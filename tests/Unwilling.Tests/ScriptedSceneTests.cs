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
    /// <summary>Job 28: scenes that the story's variables start (MissionDataManager's events and the scene managers).</summary>
    public class ScriptedSceneTests
    {
        [Fact]
        public void HarrietsRitualDoneWellTakesThePlayerToAbdulsHutAndTheGrimoireHome()
        {
            using (GameSession game = new GameSession())
            {
                StoryTests.NewGameInTheStreet(game);
                GlobalTime.Instance.SetHourAndMinutes(21, 0);
                StoryTests.Travel(game, "Poor_d2", new Vector2(0f, -1f));
                Assert.Contains("[npc_harriet]", game.Look());

                game.Run("hold UP 0.7", "wait 0.5", "A", "wait 3");
                Assert.Contains("\"The last circle. Say the words as I taught you.\"", game.Look());
                game.Run("A", "wait 3", "A", "wait 3", "A", "wait 8");
                Assert.Equal("bien", InkManager.Instance.GetVarState("harriet_ritual_resultado"));
                Assert.Contains("Abdul_Hut", GameSession.LoadedScenes);
                Assert.Equal(InteriorManager.InteriorToTransition.SECRET_HOSPITAL_ROOM, PlayerController.Instance.CurrentInterior);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);

                // The grimoire: taken, it is in the notebook and the night ends at home
                game.Run("A", "wait 3", "A", "wait 3", "A", "wait 3");
                Assert.Contains("*HARRIET_RITUAL_2", NotebookModel.Instance.NotebookMissionData[0].missionDescription);
                game.Run("A", "wait 12");
                Assert.Contains("Rich_a3", GameSession.LoadedScenes);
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
                StoryTests.Travel(game, "Central_a2", new Vector2(0f, 3f));
                game.Run("A", "wait 2", "hold UP 0.7", "wait 0.5", "A", "wait 3");
                Assert.Contains("\"The stairs behind the altar go down, and down.\"", game.Look());
                game.Run("A", "wait 3", "A", "wait 3");
                Assert.Contains("Ancient_Lair", GameSession.LoadedScenes);

                // The elevator's ride, then the servant leads the player to the thing below
                game.Run("wait 36");
                Assert.Contains("\"You came at last. The master waits below. Follow me.\"", game.Look());
                Assert.Equal(true, InkManager.Instance.GetVarState("verdad_sirviente"));
                game.Run("A", "wait 24");
                Assert.Contains("\"Henry came too. He did not understand.\"", game.Look());
                game.Run("A", "wait 3");
                Assert.Equal("start", InkManager.Instance.GetVarState("helper_pause_truth"));
                Assert.Equal(UnityEngine.Playables.PlayState.Playing, GameSession.Find<UnityEngine.Playables.PlayableDirector>().state);
                game.Run("A", "wait 3", "wait 14");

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
                GlobalTime.Instance.DebugAdvanceDay(14);
                GlobalTime.Instance.SetHourAndMinutes(22, 50);
                StoryTests.Travel(game, "Rich_a1", new Vector2(-3f, -1f));
                Assert.DoesNotContain("[theater_fire_crowd]", game.Look());

                // Arthur's tiredness speaks first; at eleven the fire
                for (int i = 0; i < 8 && !game.Look().Contains("The theater is burning!"); i++)
                {
                    game.Run("A", "wait 3");
                }
                Assert.Contains("\"Bells, and a red glow over the rich quarter. The theater is burning!\"", game.Look());
                game.Run("wait 3", "A", "wait 3");
                Assert.Contains("[theater_fire_crowd]", game.Look());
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
                GlobalTime.Instance.SetHourAndMinutes(21, 29);
                game.Run("wait 4");
                Assert.Contains("\"The bells ring all over the city. Everyone is called to the market square.\"", game.Look());
                game.Run("A", "wait 3");

                // Where the game's code puts him: in the square, before Harriet's stall
                Assert.Equal("Central_b2", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.InRange(Vector2.Distance(GameObject.Find("Harriet_Stall").transform.position, PlayerController.Instance.transform.position), 0f, 2f);
                Assert.Contains("[harriet_stall]", game.Look());
                Assert.Equal("fundidoon", InkManager.Instance.GetVarState("sabado_rico_helper"));
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
            }
        }

        [Fact]
        public void DanasPoisonHurtsAfterAnHourAndASipOfThePotionCalmsIt()
        {
            using (GameSession game = new GameSession())
            {
                StoryTests.NewGameInTheStreet(game);
                InkManager.Instance.SetVarState("dana_envenenado", true);
                game.Run("wait 58");
                Assert.DoesNotContain("The pain again", game.Look());
                game.Run("wait 6");
                Assert.Contains("\"The pain again. I need the potion.\"", game.Look());

                game.Run("A", "wait 3", "A", "wait 3");
                Assert.Equal(0, DanaPainManager.Instance.IndexOfRecursiveAdvise);
                Assert.True(DanaPainManager.Instance.SecondsPassed < 600f);
                Assert.Equal(true, InkManager.Instance.GetVarState("dana_envenenado"));
            }
        }
    }
}
