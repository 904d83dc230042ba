/*
 * Checks the street simulation of Rich_a3 after a new game. NPC routines enter, wait, go indoors
 * and leave by exit nodes on the clock; shadows take their form; the tests also cover the city
 * pathfinder, the routine index and the debug overlays. The helpers read the street's
 * AreaRoamManager and its private NPC list by reflection. They measure an NPC's feet (transform
 * plus collider offset) against named nodes, and advance play in half-second steps until the game
 * clock reaches a time. The debug tests set UNWILLING_DEBUG around their session and clear it in
 * finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Ink;
using Unwilling.Interior;
using Unwilling.Pathfinder;
using Unwilling.ScriptableObjects;
using Unwilling.Timer;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>The NPCs' routines and the shadows, the city's pathfinding, shadows until met, the debug overlays.</summary>
    public class RoamingTests
    {
        /// <summary>A new game for Ana, through Henry's dream, until she wakes in Arthur's house at eight.</summary>
        private static void WakeInRichA3(GameSession game)
        {
            // This is the same input script as the new-game path into the dream, then up to twelve
            // A presses until Rich_a3 loads, then five seconds for the player to wake there.
            game.ToMainMenu();
            game.Run("A", "wait 3", "A", "wait 2", "type Ana", "ENTER", "wait 2", "A", "wait 2", "A", "wait 2", "A", "wait 4", "A", "wait 1", "A", "wait 6");
            for (int i = 0; i < 12 && !GameSession.LoadedScenes.Contains("Rich_a3"); i++)
            {
                game.Run("A", "wait 2");
            }
            game.Run("wait 5");
        }

        /// <summary>To the door of Arthur's house and out (A), then A to close the help that shows the first time.</summary>
        private static void StepOutside(GameSession game)
        {
            // Short holds walk to the door; the first A goes out, and the second closes the help
            // sheet shown on that first exit.
            game.Run("hold RIGHT 0.22", "hold DOWN 0.6", "A", "wait 3", "A", "wait 1");
            Assert.Equal("EXTERIOR", PlayerController.Instance.InteriorName);
        }

        /// <summary>The NPC of the routines that the street's AreaRoamManager has brought in (null before it comes).</summary>
        private static NpcRoaming Npc(string name)
        {
            // The result is null while the NPC has not been brought in, which is how Giles is seen
            // to be absent before his routine starts.
            List<NpcRoaming> characters = GameSession.Field<List<NpcRoaming>>(GameSession.Find<AreaRoamManager>(), "m_npcCharacters");
            return characters.FirstOrDefault(n => n.GetComponent<NpcController>().GetNpcName() == name);
        }

        private static Vector2 Node(string name) => GameObject.Find(name).transform.position;

        /// <summary>
        /// Routines put an NPC's feet, not its pivot, on nodes, so distances are measured from
        /// position plus collider offset.
        /// </summary>
        private static Vector2 Feet(NpcRoaming npc) => (Vector2)npc.transform.position + npc.GetColliderOffset();

        /// <summary>Runs the game until the clock shows that time.</summary>
        private static void WaitUntil(GameSession game, int hour, int minute)
        {
            // Times are compared as minutes since midnight, so 8:13 is 493; each pass plays half a
            // second, so the clock can end a little past the target.
            while (GlobalTime.Instance.GameHours * 60 + GlobalTime.Instance.GameMinutes < hour * 60 + minute)
            {
                game.Run("wait 0.5");
            }
        }

        [Fact]
        public void NpcsKeepTheirRoutinesInRichA3()
        {
            using (GameSession game = new GameSession())
            {
                WakeInRichA3(game);
                // Saul waits at the fountain until half past eight: he is there when the street loads
                NpcRoaming saul = Npc("SAUL");
                // Saul's feet sit exactly on the fountain node, so his transform is the node minus
                // the collider offset.
                Assert.Equal(Node("Node_FOUNTAIN") - saul.GetColliderOffset(), (Vector2)saul.transform.position);
                Assert.Equal(NpcRoaming.RoamState.STANDING, saul.GetRoamState());
                Assert.Null(Npc("GILES"));

                // Giles comes from his shop in Rich_c1 to the corner at 8:20: he enters by the south-east at 8:14, even
                // while someone stands on its only exit node
                WaitUntil(game, 8, 13);
                // Marking the south-east exit node occupied a minute before Giles's entry checks
                // that his entry is not held back by it.
                GameObject.Find("Node_Exit_SE").GetComponent<AreaNode>().IsNodeOccupied = true;
                WaitUntil(game, 8, 15);
                NpcRoaming giles = Npc("GILES");
                Assert.True(Vector2.Distance(Node("Node_Exit_SE"), Feet(giles)) < 2.5f);
                Assert.Equal(NpcRoaming.RoamState.ENTERING_TO_POINT, giles.GetRoamState());
                WaitUntil(game, 8, 23);
                // By 8:23, three minutes after his 8:20 time, he is within half a unit of the
                // corner and stopped.
                Assert.True(Vector2.Distance(Node("Node_CORNER"), Feet(giles)) < 0.5f);
                Assert.Equal(NpcController.NpcState.STOP, giles.GetComponent<NpcController>().GetNpcState());

                // Saul leaves at 8:24 for Emily's house, and goes in: from behind it, he goes round it to its door
                saul.SetCharacterPosition(Node("Node_House_EMILY_DOOR") + new Vector2(0f, 6.2f) - saul.GetColliderOffset());
                WaitUntil(game, 8, 33);
                Assert.False(saul.gameObject.activeSelf);
                Assert.True(Vector2.Distance(Node("Node_House_EMILY_DOOR"), Feet(saul)) < 1.5f);

                // He comes out at 8:34 for Rich_a1, and goes round the house to the north-west exit behind it
                WaitUntil(game, 8, 35);
                Assert.True(saul.gameObject.activeSelf);
                // Ten minutes after he reappears, he is inactive within a unit of the north-west
                // exit.
                WaitUntil(game, 8, 45);
                Assert.False(saul.gameObject.activeSelf);
                Assert.True(Vector2.Distance(Node("Node_Exit_NW"), Feet(saul)) < 1f);

                // Giles goes back to his shop at 8:49, by the south-east
                WaitUntil(game, 8, 58);
                Assert.False(giles.gameObject.activeSelf);
                Assert.True(Vector2.Distance(Node("Node_Exit_SE"), Feet(giles)) < 1f);
                Assert.Empty(game.Exceptions);
            }
        }
        [Fact]
        public void AnNpcCrossingTheStreetGoesFromTheQuadrantItLeftToTheNextOnItsWay()
        {
            using (GameSession game = new GameSession())
            {
                WakeInRichA3(game);
                // Lloyd goes from Rich_a1 to Rich_a4 by 8:20: the city's route crosses Rich_a3, where he has five minutes
                WaitUntil(game, 8, 10);
                // At 8:10 Lloyd is near the north-west exit in the EXITING_TO_POINT state; by 8:32
                // he is inactive at the south-west exit.
                NpcRoaming lloyd = Npc("LLOYD");
                Assert.True(Vector2.Distance(Node("Node_Exit_NW"), Feet(lloyd)) < 3f);
                Assert.Equal(NpcRoaming.RoamState.EXITING_TO_POINT, lloyd.GetRoamState());
                WaitUntil(game, 8, 32);
                Assert.False(lloyd.gameObject.activeSelf);
                Assert.True(Vector2.Distance(Node("Node_Exit_SW"), Feet(lloyd)) < 1f);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void AShadowTakesItsFormWhenThePlayerWhoKnowsItComesNear()
        {
            using (GameSession game = new GameSession())
            {
                WakeInRichA3(game);
                StepOutside(game);
                NpcController saul = Npc("SAUL").GetComponent<NpcController>();
                // Saul starts as a shadow sprite. The neighbour's dialogue then sets
                // DESCRIPCION_SAUL, yet he stays a shadow while Ana is away from him.
                Assert.Contains("[npc_saul_shadow]", game.Look());

                // The neighbour by the door tells Ana about old Saul, the shadow by the fountain
                game.Run("hold RIGHT 0.6", "A", "wait 1");
                Assert.Contains("\"Old Saul? The sailor with the grey beard. He feeds the pigeons at the fountain every morning.\"", game.Look());
                game.Run("A", "wait 1", "A", "wait 1");
                Assert.Equal(true, InkManager.Instance.GetVarState("DESCRIPCION_SAUL"));
                Assert.True(saul.IsInShadowForm());

                // Walking left for 1.6 s brings Ana near Saul. Because she knows his description,
                // he takes his form, SOMBRA_SAUL turns false and the transformation sound and
                // effect play. A second later only his own sprite remains.
                game.Run("hold LEFT 1.6");
                Assert.False(saul.IsInShadowForm());
                Assert.Equal(false, InkManager.Instance.GetVarState("SOMBRA_SAUL"));
                Assert.Contains("event:/SFX/Shadow/Transformation", FMODUnity.RuntimeManager.OneShots);
                Assert.Contains("[shadow_transformation]", game.Look());
                game.Run("wait 1");
                Assert.Contains("[npc_saul]", game.Look());
                Assert.DoesNotContain("[shadow_transformation]", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void AShadowStaysOneUntilThePlayerKnowsItAndSeesItOrTheStoryNamesIt()
        {
            using (GameSession game = new GameSession())
            {
                WakeInRichA3(game);
                StepOutside(game);
                NpcController saul = Npc("SAUL").GetComponent<NpcController>();
                // Near him, but not described: still a shadow
                game.Run("hold LEFT 1");
                Assert.True(saul.IsInShadowForm());
                Assert.Equal(true, InkManager.Instance.GetVarState("SOMBRA_SAUL"));

                // Described, near him, but in another place (inside a house): still a shadow
                PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.EMILY_HOUSE, "Interior_EMILY_HOUSE");
                InkManager.Instance.SetVarState("DESCRIPCION_SAUL", true);
                game.Run("wait 1");
                Assert.True(saul.IsInShadowForm());

                // The story names him (SOMBRA_SAUL false): he takes his form wherever the player is
                InkManager.Instance.SetVarState("SOMBRA_SAUL", false);
                game.Run("wait 2");
                // Two seconds after SOMBRA_SAUL is cleared, his sprite is npc_saul although the
                // player is still indoors.
                Assert.False(saul.IsInShadowForm());
                Assert.Equal("npc_saul", saul.GetComponent<SpriteRenderer>().sprite.name);
            }
        }

        [Fact]
        public void ShadowsWalkTheStreetAndPolicemenOnlyOnceWallaceHasAskedForThem()
        {
            using (GameSession game = new GameSession())
            {
                WakeInRichA3(game);
                Assert.Contains(Shadows(), s => s.GetNpcName() == "STRANGER");
                Assert.DoesNotContain(Shadows(), s => s.GetNpcName() == "POLICEMAN");
            }
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                // Set on the main menu before the new game, this story value must make the street
                // load policemen among the shadows, each fixed in shadow form.
                InkManager.Instance.SetVarState("wallace_mejorar", "policia");
                WakeInRichA3(game);
                Assert.Contains(Shadows(), s => s.GetNpcName() == "POLICEMAN");
                Assert.All(Shadows(), s => Assert.True(s.IsAlwaysInShadowForm()));
            }
        }

        /// <summary>
        /// Shadows are the NpcControllers parented to Roaming_Shadows, and FindObjectsOfType
        /// returns only active objects.
        /// </summary>
        private static NpcController[] Shadows() => UnityEngine.Object.FindObjectsOfType<NpcController>().Where(n => n.transform.parent.name == "Roaming_Shadows").ToArray();

        [Fact]
        public void CityRoutesGoThroughTheNeighboursAndAPlaceThatCantBeReachedIsAnError()
        {
            using (GameSession game = new GameSession())
            {
                List<CityNodesDataSO.CityNode> city = Unwilling.Example.Assets.Load<CityNodesDataSO>("City_Nodes_Data").CityNodes;
                // An Island node with no neighbours is added to the loaded list so that one place
                // is unreachable.
                city.Add(new CityNodesDataSO.CityNode { quadrantName = "Island" });
                CityPathfinder pathfinder = CityPathfinder.Instance;
                // Routing uses only the part before the first asterisk. The path lists quadrants
                // from start to end inclusive, so a route inside one quadrant is that quadrant
                // alone.
                Assert.Equal(new[] { "Rich_a4", "Rich_a3", "Rich_c1", "Central_a2" }, pathfinder.SearchAndReturnPath(city, "Rich_a4", "Central_a2*INTERIOR*0*ROAM"));
                Assert.Equal(new[] { "Rich_a3" }, pathfinder.SearchAndReturnPath(city, "Rich_a3*FOUNTAIN", "Rich_a3*HOUSE*EMILY_DOOR"));
                // An unreachable quadrant throws a plain Exception naming both keys.
                Exception error = Assert.Throws<Exception>(() => pathfinder.SearchAndReturnPath(city, "Island*DOCK", "Rich_a3"));
                Assert.Equal("A path couldn't be found in CityPathfinder from:Island*DOCK to: Rich_a3", error.Message);
            }
        }

        [Fact]
        public void TheRoutineIndexIsTheFirstPlaceWhoseHourHasNotCome()
        {
            using (GameSession game = new GameSession())
            {
                WakeInRichA3(game);
                RoamingNPCDataSO.RoamingNPCData routine = Unwilling.Example.Assets.Load<RoamingNPCDataSO>("Roaming_NPC_Data").GetRoamingDataFromName("GILES_DEFAULT");
                // The private method is called by reflection right after the clock is set to the
                // same time, so the arguments and GlobalTime agree.
                MethodInfo index = typeof(AreaRoamManager).GetMethod("CharacterTimeTableIndex", BindingFlags.Instance | BindingFlags.NonPublic);
                int At(int hour, int minute)
                {
                    GlobalTime.Instance.SetHourAndMinutes(hour, minute);
                    return (int)index.Invoke(GameSession.Find<AreaRoamManager>(), new object[] { routine, hour, minute });
                }
                // 0:00 Rich_c1, 8:20 the corner, 9:00 Rich_c1, 23:59 Rich_c1
                Assert.Equal(1, At(0, 0));
                // An entry whose time equals the clock counts as come. At 0:00 the index is 1 and
                // at 8:19 still 1; at 8:20 it moves to 2, at 9:00 to 3, and at 23:59 it is 4, one
                // past the last entry.
                Assert.Equal(1, At(8, 19));
                Assert.Equal(2, At(8, 20));
                Assert.Equal(3, At(9, 0));
                Assert.Equal(4, At(23, 59));
            }
        }

        [Fact]
        public void DebugOverlaysOpenWithTheirKeysInADevelopmentRun()
        {
            // The variable is set before the session is created, and finally clears it even when
            // an assert fails, so later tests start without it.
            System.Environment.SetEnvironmentVariable("UNWILLING_DEBUG", "1");
            try
            {
                using (GameSession game = new GameSession())
                {
                    game.ToMainMenu();
                    Assert.DoesNotContain("\"Day: 1\"", game.Look());
                    // F1 shows the day, hour and a bracketed value, F2 lists the missions, and
                    // pressing both again hides both overlays.
                    game.Run("key F1", "wait 1");
                    string screen = game.Look();
                    Assert.Contains("\"Day: 1\"", screen);
                    Assert.Contains("\"8\"", screen);
                    Assert.Contains("\"[30]\"", screen);

                    game.Run("key F2", "wait 0.5");
                    Assert.Contains("\"D1 08:10 Saul at the fountain\"", game.Look());
                    game.Run("key F1", "key F2", "wait 0.5");
                    Assert.DoesNotContain("\"Day: 1\"", game.Look());
                    Assert.DoesNotContain("\"Load\"", game.Look());
                }
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("UNWILLING_DEBUG", null);
            }
        }

        [Fact]
        public void TheMissionLoaderChosenWithTheMouseLoadsItsDayHourStoryAndQuadrant()
        {
            System.Environment.SetEnvironmentVariable("UNWILLING_DEBUG", "1");
            try
            {
                using (GameSession game = new GameSession())
                {
                    WakeInRichA3(game);
                    // The clicks pick missions by their labels and press Load, and four seconds
                    // later the day, hour and story variable match the chosen D5 mission.
                    game.Run("key F2", "wait 0.5", "click D1 08:10 Saul at the fountain", "click D5 08:00 Police in the streets", "click Load", "wait 4");
                    Assert.Equal(5, GlobalTime.Instance.GameDay);
                    Assert.Equal(8, GlobalTime.Instance.GameHours);
                    Assert.Equal("policia", InkManager.Instance.GetVarState("wallace_mejorar"));
                    // The old Rich_a3 unloaded, the new one loaded with its policemen
                    Assert.Equal(new[] { "Rich_a3" }, GameSession.LoadedScenes.Where(s => s == "Rich_a3"));
                    Assert.Contains(Shadows(), s => s.GetNpcName() == "POLICEMAN");
                }
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("UNWILLING_DEBUG", null);
            }
        }

        [Fact]
        public void DebugKeysDoNothingWhereTheDebugManagerDoesNotAllowThem()
        {
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                // Without UNWILLING_DEBUG, the same keys open neither overlay.
                game.Run("key F1", "key F2", "wait 1");
                Assert.DoesNotContain("\"Day: 1\"", game.Look());
                Assert.DoesNotContain("\"Load\"", game.Look());
            }
        }
    }
}
