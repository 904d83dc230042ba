using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Audio;
using Unwilling.Camera;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Hud;
using Unwilling.Ink;
using Unwilling.Input;
using Unwilling.Interior;
using Unwilling.Isometric;
using Unwilling.Scenes;
using Unwilling.ScriptableObjects;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.UI;
using Unwilling.UI.Map;
using Unwilling.Utils;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>
    /// Jobs 15-22: walking the city, interacting, sitting, the quadrants, the buildings, the camera, the HUD and the
    /// sound, from a new game in Arthur's house (Rich_a3); then the rules they rest on.
    /// </summary>
    public class CityTests
    {
        private static PlayerController Player => PlayerController.Instance;

        private static Vector2 Feet => Player.GetPlayerPosition();

        private static UIManager.UIState State => UIManager.Instance.State;

        /// <summary>A new game for Ana, through the dream, free to walk in Arthur's house (by his bed, at 8:00).</summary>
        private static GameSession AtHome()
        {
            GameSession game = new GameSession();
            game.ToMainMenu();
            game.Run("A", "wait 3", "A", "wait 3", "type Ana", "START", "wait 3", "A", "wait 2", "A", "wait 2", "A", "wait 6", "A", "wait 1", "A", "wait 5");
            for (int i = 0; i < 20 && !GameSession.LoadedScenes.Contains("Rich_a3"); i++)
            {
                game.Run("A", "wait 1.5");
            }
            game.Run("wait 6");
            Assert.Equal(PlayerController.PlayerState.FREE_ROAM, Player.State);
            return game;
        }

        /// <summary>Out of the house by its door, the first time (the controls sheet shown, then closed): at (4, -1.2).</summary>
        private static GameSession InTheStreet()
        {
            GameSession game = AtHome();
            game.Run("hold DOWN 0.6", "hold RIGHT 0.3", "A", "wait 3", "A", "wait 1");
            Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, Player.CurrentInterior);
            Assert.Equal(UIManager.UIState.OFF, State);
            return game;
        }

        /// <summary>Presses A until the story on screen ends.</summary>
        private static void ReadToTheEnd(GameSession game)
        {
            for (int i = 0; i < 8 && State != UIManager.UIState.OFF; i++)
            {
                game.Run("A", "wait 1");
            }
            Assert.Equal(UIManager.UIState.OFF, State);
        }

        private static InstanceRecord Music(string path) => RuntimeManager.Instances.Last(i => i.Path == path);

        private static T In<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(c => c.name == name);

        #region Jobs

        [Fact]
        public void WalkingGoesInEightIsometricDirectionsAtTheCodesSpeedUntilAWall()
        {
            using (GameSession game = AtHome())
            {
                CharacterAnimationController animation = Player.GetComponent<CharacterAnimationController>();
                List<IsoVector2.IsoDir> faced = new List<IsoVector2.IsoDir>();
                foreach (string buttons in new[] { "UP", "UP+RIGHT", "RIGHT", "RIGHT+DOWN", "DOWN", "DOWN+LEFT", "LEFT", "LEFT+UP" })
                {
                    game.Run("hold " + buttons + " 0.3");
                    faced.Add(animation.Direction);
                }
                Assert.Equal(new[] { IsoVector2.IsoDir.N, IsoVector2.IsoDir.NE, IsoVector2.IsoDir.E, IsoVector2.IsoDir.SE,
                    IsoVector2.IsoDir.S, IsoVector2.IsoDir.SW, IsoVector2.IsoDir.W, IsoVector2.IsoDir.NW }, faced);

                // 4 units a second (after at most 0.3 s of speeding up)
                Vector2 start = Feet;
                game.Run("hold RIGHT 0.8");
                Assert.InRange(Feet.x - start.x, 2.6f, 3.2f);
                Assert.InRange(Feet.y - start.y, -0.1f, 0.1f);

                // A diagonal goes along the isometric axis, at 30° (once the turn, which takes a frame or two, is made)
                game.Run("hold LEFT+DOWN 0.1");
                start = Feet;
                game.Run("hold LEFT+DOWN 0.4");
                Vector2 moved = Feet - start;
                Assert.Equal(30f, Mathf.Atan2(-moved.y, -moved.x) * Mathf.Rad2Deg, 0);

                // The south wall of the house stops him, his feet against it
                game.Run("hold DOWN 2");
                Assert.InRange(Feet.y, 0.15f, 0.35f);
                Assert.Equal(Vector2.zero, Player.GetComponent<Rigidbody2D>().velocity);
                Assert.Contains("event:/SFX/Steps/Interior", RuntimeManager.OneShots);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void ANearATargetOpensItsDocumentNewspaperDescriptionWindowOrConversation()
        {
            using (GameSession game = AtHome())
            {
                // Henrietta's letter on the desk: a document (the first one shows the document's help first)
                game.Run("hold UP 0.35", "hold RIGHT 0.8", "A", "wait 2", "A", "wait 2");
                Assert.Equal(UIManager.UIState.DOCUMENT, State);
                Assert.Contains("[carta_henrietta_page0]", game.Look());
                game.Run("B", "wait 2");
                Assert.Equal(UIManager.UIState.OFF, State);

                // The newspaper by the door
                game.Run("hold DOWN 0.45", "A", "wait 2");
                Assert.Equal(UIManager.UIState.NEWSPAPER, State);
                Assert.Contains("[journal_dia_1_page0]", game.Look());
                game.Run("B", "wait 2");

                // Out by the door, to the letterbox: a description, the player's thought
                game.Run("hold LEFT 0.25", "hold DOWN 0.5", "A", "wait 3", "A", "wait 1", "hold RIGHT 0.9", "A", "wait 1");
                Assert.Equal(UIManager.UIState.DESCRIPTION, State);
                Assert.Contains("\"My letterbox. Empty, as every morning since Henry's death.\"", game.Look());
                ReadToTheEnd(game);

                // Emily's window: the view inside, with its music, until B
                game.Run("hold LEFT 2.8", "hold UP 0.2", "A", "wait 1");
                Assert.Equal(UIManager.UIState.WINDOW, State);
                Assert.Contains("[window_view_emily_room]", game.Look());
                Assert.True(Music("event:/Music/Window").Playing);
                Assert.True(Music("event:/Music/MainMusic").Paused);
                game.Run("B", "wait 1");
                Assert.Equal(UIManager.UIState.OFF, State);
                Assert.DoesNotContain("[window_view_emily_room]", game.Look());
                Assert.False(Music("event:/Music/MainMusic").Paused);

                // The man in the street: a conversation, the player choosing what to ask
                game.Run("hold DOWN 0.85", "hold LEFT 2", "A", "wait 1");
                Assert.Equal(UIManager.UIState.DIALOGUE, State);
                Assert.Contains("\"Another grey morning in the finest street of the city.\"", game.Look());
                game.Run("A", "wait 1", "A", "wait 1");
                Assert.Contains("\"Did you know Henry?\"", game.Look());
                game.Run("A", "wait 1", "A", "wait 2");
                Assert.Contains("\"Everybody knew the doctor. Nobody asks about him any more.\"", game.Look());
                ReadToTheEnd(game);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, Player.State);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void ABenchSeatsThePlayerUntilAButtonAndABenchToContemplateFromTurnsTheCamera()
        {
            using (GameSession game = InTheStreet())
            {
                // The bench of the square, from above: he sits on it facing north-east
                game.Run("hold LEFT 2.5", "hold DOWN 1.5", "A", "wait 1");
                Assert.Equal(PlayerController.PlayerState.SIT, Player.State);
                Assert.Equal(new Vector2(-6f, -6.5f), Feet);
                Assert.Equal("Sit_Down_Back_Lat", Player.GetComponent<Animator>().CurrentState);
                game.Run("B", "wait 1");
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, Player.State);
                Assert.Equal("Stand_Up_Back_Lat", Player.GetComponent<Animator>().CurrentState);
                Assert.Equal(UIManager.UIState.OFF, State);

                // In the animals' cemetery, the bench over the sea: the camera goes to the lighthouse, with its music
                game.Run("hold UP 0.8", "hold LEFT+DOWN 3.2", "wait 3", "hold LEFT 3", "hold DOWN 2.1", "A", "wait 4");
                UnityEngine.Camera camera = UnityEngine.Camera.main;
                Assert.Equal(PlayerController.PlayerState.SIT, Player.State);
                Assert.True(camera.GetComponent<CameraManager>().IsContemplating);
                Assert.InRange(Vector2.Distance(camera.transform.position, new Vector2(-12f, -8f)), 0f, 0.5f);
                Assert.InRange(camera.orthographicSize, 6.8f, 7f);
                Assert.Contains("[lighthouse]", game.Look());
                Assert.True(Music("event:/Music/Contemplate").Playing);
                Assert.True(Music("event:/Music/MainMusic").Paused);

                // Any button: he stands up, and the camera comes back to him
                game.Run("A", "wait 4");
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, Player.State);
                Assert.InRange(Vector2.Distance(camera.transform.position, Feet), 0f, 1f);
                Assert.InRange(camera.orthographicSize, 5f, 5.2f);
                Assert.False(Music("event:/Music/Contemplate").Playing);
                Assert.False(Music("event:/Music/MainMusic").Paused);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void LeavingByAnEdgeLoadsTheNextQuadrantAtItsOppositeEdge()
        {
            using (GameSession game = InTheStreet())
            {
                // South-east, into the shopping street: at its north-west edge, walking on into it
                game.Run("hold RIGHT+DOWN 4", "wait 3");
                Assert.Equal(new[] { "DontDestroyOnLoad", "PersistentGameObjects", "Rich_c1" }, GameSession.LoadedScenes);
                Assert.Equal("Rich_c1", GameSceneManager.Instance.ActiveSceneGraphics);
                SceneChangeCollider entry = Object.FindObjectOfType<SceneChangeCollider>();
                Assert.Equal(IsoVector2.IsoDir.NW, entry.GetDirection());
                Assert.InRange(Vector2.Distance(Feet, entry.transform.position), 0.5f, 3f);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, Player.State);
                Assert.False(TempDataHolder.TransitionActivated);
                Assert.Equal(0f, Music("event:/Music/MainMusic").Parameters["Barrio"]);
                Assert.Equal("EXTERIOR", InkManager.Instance.GetVarState("WHERE_ARTHUR"));

                // Back through the same edge, then north-east into the market square: a place of the map, central music
                game.Run("hold LEFT+UP 1.5", "wait 3");
                Assert.Equal("Rich_a3", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Equal(new List<int> { 0 }, MapModel.Instance.RuntimeMapPlaces);
                game.Run("hold LEFT+UP 2", "hold UP 4.5", "wait 5");
                Assert.Equal("Central_b2", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Equal(new List<int> { 0, 1 }, MapModel.Instance.RuntimeMapPlaces);
                Assert.Equal(1f, Music("event:/Music/MainMusic").Parameters["Barrio"]);
                Assert.Empty(game.Exceptions);
            }
        }

        #endregion
    }
}
