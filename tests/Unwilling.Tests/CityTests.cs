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
using Unwilling.Interior;
using Unwilling.Inventory;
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
    /// Walking the city, interacting, sitting, the quadrants, the buildings, the camera, the HUD and the
    /// sound, from a new game in Arthur's house (Rich_a3); then the rules they rest on.
    /// </summary>
    public class CityTests
    {
        private static PlayerController Player => PlayerController.Instance;

        private static Vector2 Feet => Player.GetPlayerPosition();

        /// <summary>Where Rich_a3 stands (where its bed is where the game's code wakes Arthur): its places are from there.</summary>
        private static Vector2 Origin => GameObject.Find("Rich_a3").transform.position;

        private static UIManager.UIState State => UIManager.Instance.State;

        /// <summary>Out of the house by its door, the first time (the controls sheet shown, then closed): at (4, -1.2).</summary>
        private static GameSession InTheStreet()
        {
            GameSession game = Day.AtHome();
            // The second A closes the controls sheet that the first exit shows. Without it, State
            // would not be OFF.
            game.Run("hold DOWN 0.6", "hold RIGHT 0.3", "A", "wait 4", "A", "wait 1");
            Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, Player.CurrentInterior);
            Assert.Equal(UIManager.UIState.OFF, State);
            return game;
        }

        /// <summary>Presses A until the story on screen ends.</summary>
        private static void ReadToTheEnd(GameSession game)
        {
            // At most 8 pages, so a story that never ends fails at the assert below instead of
            // looping.
            for (int i = 0; i < 8 && State != UIManager.UIState.OFF; i++)
            {
                game.Run("A", "wait 1");
            }
            Assert.Equal(UIManager.UIState.OFF, State);
        }

        /// <summary>
        /// Last, because the same path can be started more than once and the newest instance is the
        /// live one. It throws if the path was never started.
        /// </summary>
        private static InstanceRecord Music(string path) => RuntimeManager.Instances.Last(i => i.Path == path);

        /// <summary>
        /// First throws if no component of that type has the name, so a renamed object fails here.
        /// </summary>
        private static T In<T>(string name) where T : Component => Object.FindObjectsOfType<T>().First(c => c.name == name);

        #region Jobs

        [Fact]
        public void WalkingGoesInEightIsometricDirectionsAtTheCodesSpeedUntilAWall()
        {
            using (GameSession game = Day.AtHome())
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
                // 0.8 s at 4 units a second is 3.2; a linear ramp over 0.3 s loses at most 0.15 s
                // of full speed (0.6), hence the 2.6 floor.
                Assert.InRange(Feet.x - start.x, 2.6f, 3.2f);
                Assert.InRange(Feet.y - start.y, -0.1f, 0.1f);

                // A diagonal goes along the isometric axis, at 30° (once the turn, which takes a frame or two, is made)
                game.Run("hold LEFT+DOWN 0.1");
                start = Feet;
                game.Run("hold LEFT+DOWN 0.4");
                Vector2 moved = Feet - start;
                // Both components are negative when walking left-down, so negating them puts the
                // angle in the first quadrant. Precision 0 compares whole degrees.
                Assert.Equal(30f, Mathf.Atan2(-moved.y, -moved.x) * Mathf.Rad2Deg, 0);

                // The south wall of the house stops him, his feet against it
                game.Run("hold DOWN 2");
                // 0.15 to 0.35 above the room's origin is where the south wall's collider leaves
                // his feet. A wider band would miss him passing through it.
                Assert.InRange(Feet.y - Origin.y, 0.15f, 0.35f);
                // The velocity must be exactly zero when blocked, not merely small.
                Assert.Equal(Vector2.zero, Player.GetComponent<Rigidbody2D>().velocity);
                Assert.Contains("event:/SFX/Steps/Interior", RuntimeManager.OneShots);
                // Every job ends here: a caught exception anywhere in the run fails the test even
                // if the asserts held.
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void ANearATargetOpensItsDocumentNewspaperDescriptionWindowOrConversation()
        {
            using (GameSession game = Day.AtHome())
            {
                // Henrietta's letter on the desk: a document (the first one shows the document's help first)
                game.Run("hold UP 0.35", "hold RIGHT 0.9", "A", "wait 2", "A", "wait 2");
                Assert.Equal(UIManager.UIState.DOCUMENT, State);
                Assert.Contains("[carta_henrietta_page0]", game.Look());
                game.Run("B", "wait 2");
                Assert.Equal(UIManager.UIState.OFF, State);

                // The newspaper by the door
                game.Run("hold DOWN 0.55", "A", "wait 2");
                Assert.Equal(UIManager.UIState.NEWSPAPER, State);
                Assert.Contains("[journal_dia_1_page0]", game.Look());
                game.Run("B", "wait 2");

                // Out by the door, to the letterbox: a description, the player's thought
                game.Run("hold LEFT 0.35", "hold DOWN 0.6", "A", "wait 4", "A", "wait 1", "hold LEFT 0.5", "hold UP 0.3", "A", "wait 1");
                Assert.Equal(UIManager.UIState.DESCRIPTION, State);
                Assert.Contains("\"My letterbox. Empty, as every morning since Henry's death.\"", game.Look());
                ReadToTheEnd(game);

                // Emily's window: the view inside, with its music, until B
                game.Run("hold LEFT 1.65", "hold UP 0.3", "A", "wait 1");
                Assert.Equal(UIManager.UIState.WINDOW, State);
                Assert.Contains("[window_view_emily_room]", game.Look());
                Assert.True(Music("event:/Music/Window").Playing);
                // The district's music is paused, not stopped; at 480 it resumes rather than
                // restarting.
                Assert.True(Music("event:/Music/MainMusic").Paused);
                game.Run("B", "wait 1");
                Assert.Equal(UIManager.UIState.OFF, State);
                Assert.DoesNotContain("[window_view_emily_room]", game.Look());
                Assert.False(Music("event:/Music/MainMusic").Paused);

                // The man in the street: a conversation, the player choosing what to ask
                game.Run("hold DOWN 0.95", "hold LEFT 2.1", "A", "wait 1");
                Assert.Equal(UIManager.UIState.DIALOGUE, State);
                string talk = game.Look();
                Assert.Contains("\"Another grey morning in the finest street of the city.\"", talk);
                Assert.Contains("[button_b_0]", talk);
                // The first A moves past the greeting and the second picks the question, so the
                // order of presses matters.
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
                game.Run("hold LEFT 2.6", "hold DOWN 1.6", "A", "wait 1");
                Assert.Equal(PlayerController.PlayerState.SIT, Player.State);
                // Sitting snaps his feet onto the seat point, so the distance allows only
                // rounding.
                Assert.InRange(Vector2.Distance(Origin + new Vector2(-6f, -6.5f), Feet), 0f, 0.001f);
                Assert.Equal("Sit_Down_Back_Lat", Player.GetComponent<Animator>().CurrentState);
                Assert.Contains("[arthur_seated_back]", game.Look());
                game.Run("B", "wait 1");
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, Player.State);
                Assert.Equal("Stand_Up_Back_Lat", Player.GetComponent<Animator>().CurrentState);
                Assert.Equal(UIManager.UIState.OFF, State);
                // A again: he sits on the same bench again
                game.Run("A", "wait 1");
                Assert.Equal(PlayerController.PlayerState.SIT, Player.State);
                game.Run("B", "wait 1");

                // In the animals' cemetery, the bench over the sea: the camera goes to the lighthouse, with its music
                game.Run("hold UP 0.9", "hold LEFT+DOWN 3.3", "wait 3", "hold LEFT 3.1", "hold DOWN 2.2", "A", "wait 4");
                UnityEngine.Camera camera = UnityEngine.Camera.main;
                Assert.Equal(PlayerController.PlayerState.SIT, Player.State);
                Assert.True(camera.GetComponent<CameraManager>().IsContemplating);
                Assert.InRange(Vector2.Distance(camera.transform.position, GameObject.Find("Lighthouse").transform.position), 0f, 0.5f);
                // 6.8 to 7 is the zoomed-out view while contemplating. At 533 it is back near 5,
                // the size the camera bounds below are computed with.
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

                // Down to the cliff's edge: he thinks better of it and steps back, free to go on
                game.Run("hold LEFT 0.6", "hold DOWN 1.9", "wait 1");
                Assert.Contains("\"The cliff drops straight into the sea. Better not to go any closer.\"", game.Look());
                ReadToTheEnd(game);
                game.Run("wait 1");
                // Relative to Rich_a4, the quadrant now shown, because he has left Rich_a3. A y
                // between -6.8 and -5 means he was set back from the edge.
                Assert.InRange(Feet.y - GameObject.Find("Rich_a4").transform.position.y, -6.8f, -5f);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, Player.State);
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
                // Only these three scenes: Rich_a3 must have been unloaded when Rich_c1 came in.
                Assert.Equal(new[] { "DontDestroyOnLoad", "PersistentGameObjects", "Rich_c1" }, GameSession.LoadedScenes);
                Assert.Equal("Rich_c1", GameSceneManager.Instance.ActiveSceneGraphics);
                SceneChangeCollider entry = Object.FindObjectOfType<SceneChangeCollider>();
                Assert.Equal(IsoVector2.IsoDir.NW, entry.GetDirection());
                Assert.InRange(Vector2.Distance(Feet, entry.transform.position), 0.5f, 3f);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, Player.State);
                // The flag that carries him across is cleared once he is placed, so a later scene
                // load does not move him again.
                Assert.False(TempDataHolder.TransitionActivated);
                Assert.Equal(0f, Music("event:/Music/MainMusic").Parameters["Barrio"]);
                Assert.Equal("EXTERIOR", InkManager.Instance.GetVarState("WHERE_ARTHUR"));

                // Back through the same edge (the shopping street a place of the map now), then north-east into the market
                // square: the next place of the map, central music
                game.Run("hold LEFT+UP 1.5", "wait 3");
                Assert.Equal("Rich_a3", GameSceneManager.Instance.ActiveSceneGraphics);
                // Places are appended in the order they become known. 572 adds the market square
                // at the end, not sorted.
                Assert.Equal(new List<int> { 0, 4 }, MapModel.Instance.RuntimeMapPlaces);
                game.Run("hold LEFT+UP 2", "hold UP 4.5", "wait 5");
                Assert.Equal("Central_b2", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Equal(new List<int> { 0, 4, 1 }, MapModel.Instance.RuntimeMapPlaces);
                Assert.Equal(1f, Music("event:/Music/MainMusic").Parameters["Barrio"]);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void BuildingsLetThePlayerInByTheirKeysAndHoursAndSendHimOutWhenTheyClose()
        {
            using (GameSession game = InTheStreet())
            {
                // Emily's door: locked without her key, open with it
                game.Run("hold LEFT 2.7", "hold UP 0.3", "A", "wait 1");
                Assert.Contains("\"Locked. Emily doesn't open to strangers.\"", game.Look());
                ReadToTheEnd(game);
                // Saul, at the fountain, gives her key
                InkManager.Instance.GetFirstStringFromKnot("SAUL_DEFAULT");
                game.Run("hold DOWN 0.3", "hold UP 0.4", "A", "wait 2");
                Assert.Equal(InteriorManager.InteriorToTransition.EMILY_HOUSE, Player.CurrentInterior);
                Assert.Equal("Interior_EMILY_HOUSE", InkManager.Instance.GetVarState("WHERE_ARTHUR"));
                Assert.Contains("[emily_house_floor]", game.Look());
                game.Run("hold DOWN 0.4", "A", "wait 2");
                Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, Player.CurrentInterior);
                Assert.DoesNotContain("[emily_house_floor]", game.Look());

                // In the shopping street at a quarter past eight: Thomas's shop opens at half past nine...
                game.Run("hold DOWN 0.4", "hold RIGHT 2.65", "hold RIGHT+DOWN 4.1", "wait 3", "hold DOWN 2", "hold RIGHT 3.75", "hold UP 0.3", "A", "wait 1");
                Assert.Equal("Rich_c1", GameSceneManager.Instance.ActiveSceneGraphics);
                // Still before the shop's opening, so the closed sign must show.
                Assert.Equal(8, GlobalTime.Instance.GameHours);
                Assert.Contains("\"Closed. The sign on the door says it opens at half past nine.\"", game.Look());
                Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, Player.CurrentInterior);
                ReadToTheEnd(game);

                // At half past nine it is open; his club, at its back, wants Thomas's card
                GlobalTime.Instance.SetHourAndMinutes(9f, 30f);
                game.Run("hold DOWN 0.3", "hold UP 0.4", "A", "wait 2", "hold UP 2.1", "A", "wait 1");
                Assert.Equal(InteriorManager.InteriorToTransition.THOMAS_SHOP, Player.CurrentInterior);
                Assert.Equal(UIManager.UIState.DIALOGUE, State);
                Assert.Contains("\"Members only. No card, no club.\"", game.Look());
                ReadToTheEnd(game);
                // On a night of the club the doorman lets him in, and gives him Thomas's card
                InkManager.Instance.SetVarState("thomas_club", "on");
                game.Run("hold DOWN 0.3", "hold UP 0.4", "A", "wait 2");
                Assert.Contains("\"A night of the club. Mr Thomas lets everyone in tonight.\"", game.Look());
                ReadToTheEnd(game);
                // The card must be in the inventory before the wait that takes him inside.
                Assert.Contains("thomas_club_tarjeta", InventoryModel.Instance.ObjectNames);
                game.Run("wait 2");
                Assert.Equal(InteriorManager.InteriorToTransition.TOPHATS_CLUB, Player.CurrentInterior);
                Assert.Equal("Interior_TOPHATS_CLUB", InkManager.Instance.GetVarState("WHERE_ARTHUR"));
                Assert.Contains("[tophats_club_floor]", game.Look());
                game.Run("hold UP 0.6", "A", "wait 2", "hold DOWN 1.1", "A", "wait 2");
                Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, Player.CurrentInterior);

                // Gail's antiques are open from eight: in, with its customers and its music
                game.Run("hold LEFT 2.6", "hold UP 0.6", "A", "wait 2");
                Assert.Equal(InteriorManager.InteriorToTransition.GAIL_ANTIQUES, Player.CurrentInterior);
                string inside = game.Look();
                Assert.Contains("[gail_antiques_floor]", inside);
                // A prefix only, since there may be several customers with their own suffixes.
                Assert.Contains("[shadow_customer_", inside);
                Assert.True(Music("event:/Music/Interior/Antiques").Playing);
                Assert.True(Music("event:/Music/MainMusic").Paused);

                // At eight in the evening Gail closes, and sends him out
                GlobalTime.Instance.SetHourAndMinutes(19f, 59.9f);
                game.Run("wait 2");
                Assert.Equal(UIManager.UIState.JUST_TEXT, State);
                Assert.Contains("\"We are closing, dear. Come back tomorrow.\"", game.Look());
                ReadToTheEnd(game);
                game.Run("wait 1");
                Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, Player.CurrentInterior);
                Assert.True(Feet.y < 1f);
                Assert.DoesNotContain("[gail_antiques_floor]", game.Look());
                Assert.False(Music("event:/Music/Interior/Antiques").Playing);
                Assert.False(Music("event:/Music/MainMusic").Paused);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, Player.State);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void TheCameraFollowsThePlayerWithinTheInteriorsAndTheExteriorsBounds()
        {
            using (GameSession game = InTheStreet())
            {
                Transform camera = UnityEngine.Camera.main.transform;

                // Back into the house: the camera keeps within the interior's bounds (center (4, 2), ±10 by ±6, less
                // the 8.9 by 5 of its half view) as the player goes from wall to wall
                game.Run("hold UP 0.3", "A", "wait 2", "hold RIGHT 1.1", "wait 2");
                Assert.Equal(InteriorManager.InteriorToTransition.ARTHUR_HOME, Player.CurrentInterior);
                Assert.Equal(6.5f, Feet.x - Origin.x, 1);
                // Worked number: the interior's right edge is 4 + 10 = 14; half the view width at
                // size 5 and 16:9 is 5 × 16 / 9 ≈ 8.89; so the camera stops at about 5.11.
                Assert.Equal(4f + 10f - 5f * 16f / 9f, camera.position.x - Origin.x, 2);
                game.Run("hold LEFT 2.1", "wait 2");
                Assert.Equal(1.5f, Feet.x - Origin.x, 1);
                // Mirror of the above: 4 − 10 + 8.89 ≈ 2.89 at the left wall.
                Assert.Equal(4f - 10f + 5f * 16f / 9f, camera.position.x - Origin.x, 2);
                Assert.InRange(camera.position.y - Origin.y, 1f, 3f);

                // Out again: it follows him in the street, a step ahead, and stops at the quadrant's bounds (±30)
                game.Run("hold RIGHT 0.7", "hold DOWN 1.1", "A", "wait 2");
                Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, Player.CurrentInterior);
                Assert.InRange(Vector2.Distance(camera.position, Feet), 0f, 1.2f);
                game.Run("hold DOWN 0.5", "hold RIGHT 6.1", "wait 2");
                Assert.True(Feet.x - Origin.x > 25f);
                // 30 − 8.89 ≈ 21.11: the quadrant's edge less half the view. z stays at -10 so the
                // orthographic camera keeps the sprites in front of it.
                Assert.Equal(30f - 5f * 16f / 9f, camera.position.x - Origin.x, 2);
                Assert.Equal(-10f, camera.position.z);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void TheHudShowsTheControllersButtonsAndLightsAWhenSomethingIsAtHand()
        {
            using (GameSession game = Day.AtHome())
            {
                HudButtons hud = GameSession.Find<HudButtons>();
                // Private fields read by reflection; renaming them in HudButtons breaks this test,
                // not the build.
                Image a = GameSession.Field<Image>(hud, "m_A_ButtonSelectedOverlay"), b = GameSession.Field<Image>(hud, "m_B_Button");
                // The keyboard's buttons with their keys (X = A, A = S, B = D, Y = W); B (the map) dimmed indoors
                string screen = game.Look();
                foreach (string button in new[] { "x", "a", "b", "y" })
                {
                    Assert.Contains("[button_keyboard_" + button + "]", screen);
                }
                // X, A, B and Y show the keys A, S, D and W, the keyboard map's Notebook,
                // Interact, Cancel and Inventory keys. The \r is stripped so the check does not
                // depend on line endings.
                Assert.Contains("\"A\"\n  \"S\"\n  \"D\"\n  \"W\"", screen.Replace("\r", ""));
                // Alpha 0.3 is the dimmed map button indoors; 714 expects full alpha outside.
                Assert.Equal(0.3f, b.color.a, 2);

                // Facing the letter on the desk, A lights up; it goes out away from it
                game.Run("hold UP 0.35", "hold RIGHT 0.8", "wait 0.5");
                // Alpha 1 while something is at hand; 702 expects 0 once he steps away.
                Assert.Equal(1f, a.color.a, 2);
                Assert.Contains("[button_selected]", game.Look());
                game.Run("hold DOWN 0.3", "wait 0.5");
                Assert.Equal(0f, a.color.a, 2);

                // Reading the letter: Y reads it, B closes it; back to the coat and the map after
                game.Run("hold UP 0.3", "hold RIGHT 0.1", "A", "wait 2", "A", "wait 2");
                Assert.Equal(UIManager.UIState.DOCUMENT, State);
                screen = game.Look();
                Assert.Contains("[button_keyboard_y_document]", screen);
                Assert.Contains("[button_keyboard_b_close]", screen);
                game.Run("B", "wait 2");
                Assert.Contains("[button_keyboard_y]", game.Look());
                game.Run("hold DOWN 0.8", "hold LEFT 0.3", "hold DOWN 0.3", "A", "wait 4", "A", "wait 2");
                Assert.Equal(InteriorManager.InteriorToTransition.EXTERIOR, Player.CurrentInterior);
                Assert.Equal(1f, b.color.a, 2);

                // A pad plugged in shows its icons, no keys; a key of the keyboard brings them back, a button of the pad its own
                game.Run("pad sony", "wait 0.5");
                screen = game.Look();
                Assert.Contains("[button_sony_a]", screen);
                // After a pad is plugged in, neither the keyboard icons nor the key letters may
                // remain.
                Assert.DoesNotContain("[button_keyboard_a]", screen);
                Assert.DoesNotContain("\"S\"", screen);
                // The icons follow the device last used, in both directions.
                game.Run("X", "wait 0.5");
                Assert.Contains("[button_keyboard_a]", game.Look());
                game.Run("pad X", "wait 0.5");
                Assert.Contains("[button_sony_x]", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void TheMusicFollowsThePlayerAndTheStreetReactsToHim()
        {
            using (GameSession game = Day.AtHome())
            {
                // The district's music starts at the door the first time out, on the day's number
                Assert.DoesNotContain(RuntimeManager.Instances, i => i.Path == "event:/Music/MainMusic");
                game.Run("hold DOWN 0.6", "hold RIGHT 0.3", "A", "wait 4", "A", "wait 1");
                InstanceRecord main = Music("event:/Music/MainMusic");
                Assert.True(main.Playing);
                Assert.Equal(1f, main.Parameters["Day"]);
                Assert.Contains("event:/SFX/Steps/Exterior", RuntimeManager.OneShots);

                // The rat runs and the pigeons fly off when he comes near, and are gone
                game.Run("hold RIGHT+DOWN 2.8");
                Assert.Equal("Run_34f", In<RatController>("Rat").GetComponent<Animator>().CurrentState);
                Assert.All(Object.FindObjectsOfType<PidgeonController>(), p => Assert.Equal("Start_Flight_34_f", p.GetComponent<Animator>().CurrentState));
                game.Run("wait 1.5");
                // The pigeons are destroyed after their flight, not just hidden.
                Assert.Empty(Object.FindObjectsOfType<PidgeonController>());

                // In the shopping street, Thomas's windows light up as his shop opens (Gail's already are)
                game.Run("hold RIGHT+DOWN 1.2", "wait 3");
                Assert.Equal("Rich_c1", GameSceneManager.Instance.ActiveSceneGraphics);
                // ToList keeps the same renderers, so the check at 759 sees these lights after the
                // clock moves.
                List<SpriteRenderer> thomas = In<TurnLightsOnAndOff>("THOMAS_SHOP").GetComponentsInChildren<SpriteRenderer>().Where(r => r.name.StartsWith("Shop_Window_Light")).ToList();
                Assert.All(thomas, light => Assert.Equal(0f, light.color.a));
                Assert.All(In<TurnLightsOnAndOff>("GAIL_ANTIQUES").GetComponentsInChildren<SpriteRenderer>().Where(r => r.name.StartsWith("Shop_Window_Light")),
                    light => Assert.Equal(1f, light.color.a));
                // 1.1 minutes before 9:30; the wait carries the clock past the opening.
                GlobalTime.Instance.SetHourAndMinutes(9f, 28.9f);
                game.Run("wait 4");
                Assert.All(thomas, light => Assert.Equal(1f, light.color.a));

                // When Gail's alley is lit (some nights, as the grille tells the story), Arthur notices it going by
                Assert.Equal(false, InkManager.Instance.GetVarState("gail_seguir_iluminado"));
                InkManager.Instance.SetVarState("gail_seguir_iluminado", true);
                game.Run("hold DOWN 1.9", "wait 1");
                Assert.Contains("\"There is a light in Gail's alley, at this hour.\"", game.Look());
                ReadToTheEnd(game);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, Player.State);
                Assert.Empty(game.Exceptions);
            }
        }

        #endregion

        #region Rules

        [Fact]
        public void IsoVector2TurnsVectorsIntoTheEightDirectionsAndBack()
        {
            IsoVector2.IsoDir[] directions = { IsoVector2.IsoDir.N, IsoVector2.IsoDir.NE, IsoVector2.IsoDir.E, IsoVector2.IsoDir.SE,
                IsoVector2.IsoDir.S, IsoVector2.IsoDir.SW, IsoVector2.IsoDir.W, IsoVector2.IsoDir.NW };
            foreach (IsoVector2.IsoDir direction in directions)
            {
                Vector2 iso = IsoVector2.GetVectorFromDirection(direction);
                Assert.Equal(direction, IsoVector2.GetDirectionFromVector(iso));
                Assert.Equal(direction, IsoVector2.GetEuclideanDirectionFromVector(IsoVector2.GetEuclideanVectorFromDirection(direction)));
                Assert.Equal(direction, IsoVector2.GetDirectionFromString(direction.ToString()));
                Assert.Equal(direction, IsoVector2.GetOppositeDir(IsoVector2.GetOppositeDir(direction)));
                // Opposite directions give exact negatives, to 5 decimals.
                Assert.Equal(0f, (iso + IsoVector2.GetVectorFromDirection(IsoVector2.GetOppositeDir(direction))).magnitude, 5);
            }
            // The isometric diagonals lie at 30° from the horizontal
            Assert.Equal(30f, Vector2.Angle(Vector2.right, IsoVector2.NE), 3);
            // Any vector: the nearest of the eight isometric ones; of the sixteen euclidean ones, the in-betweens
            // (north-north-east...) counted as the main direction next to them
            Assert.Equal(IsoVector2.IsoDir.NE, IsoVector2.GetDirectionFromVector(new Vector2(1f, 1f).normalized));
            // (0.1, 1) lies at about 84°, nearer N (90°) than NE (30°).
            Assert.Equal(IsoVector2.IsoDir.N, IsoVector2.GetDirectionFromVector(new Vector2(0.1f, 1f).normalized));
            // (0.4, 1) lies at about 68°, next to north-north-east (67.5°), which counts as N.
            Assert.Equal(IsoVector2.IsoDir.N, IsoVector2.GetEuclideanDirectionFromVector(new Vector2(0.4f, 1f).normalized));
            // (1, −0.35) lies at about −19°, next to east-south-east (−22.5°), which counts as E.
            Assert.Equal(IsoVector2.IsoDir.E, IsoVector2.GetEuclideanDirectionFromVector(new Vector2(1f, -0.35f).normalized));
            Assert.Equal(IsoVector2.IsoDir.SW, IsoVector2.GetAnimationDirectionFromVector(new Vector2(-1f, -1f).normalized));
            // No vector, no name: no direction
            Assert.Equal(IsoVector2.IsoDir.Zero, IsoVector2.GetDirectionFromVector(Vector2.zero));
            Assert.Equal(IsoVector2.IsoDir.Zero, IsoVector2.GetDirectionFromString("north"));
            Assert.Equal(Vector2.zero, IsoVector2.GetVectorFromDirection(IsoVector2.IsoDir.Zero));
        }

        [Fact]
        public void APlaceIsOpenByItsDaysHoursUnlessTheMarketOrTheStoryClosesIt()
        {
            // A bare session from the main menu: the scene is loaded directly, without the story
            // of a new game.
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                GameSceneManager.Instance.LoadSceneGraphics("Rich_c1");
                game.Run("wait 1");
                InteriorChangeCollider door = In<InteriorChangeCollider>("Door_THOMAS_SHOP");
                InteriorManager shop = In<InteriorManager>("THOMAS_SHOP");
                // The check is private and reached by reflection. If it is renamed, GetMethod
                // gives null and Invoke throws.
                MethodInfo isOpen = typeof(InteriorChangeCollider).GetMethod("IsInteriorOpen", BindingFlags.Instance | BindingFlags.NonPublic);
                bool OpenAt(int day, int hours, float minutes)
                {
                    // Each call sets day and time afresh, so the results do not depend on the
                    // calls before.
                    GlobalTime.Instance.DebugAdvanceDay(day);
                    GlobalTime.Instance.SetHourAndMinutes(hours, minutes);
                    return (bool)isOpen.Invoke(door, null);
                }

                // Thomas's shop: from half past nine to seven
                Assert.False(OpenAt(1, 9, 29));
                Assert.True(OpenAt(1, 9, 30));
                Assert.True(OpenAt(1, 18, 59));
                Assert.False(OpenAt(1, 19, 0));
                // When it opens again later at night (his club's timetable): from ten on
                shop.TimetableOfThePlace = Unwilling.Example.Assets.Load<InteriorTimetableDataSO>("Interior_Timetable_Thomas_Shop_Club");
                Assert.False(OpenAt(1, 21, 59));
                Assert.True(OpenAt(1, 22, 0));
                // Gail's antiques: not on Sundays; nor the week's market closure from Wednesday, while Wallace closes it
                shop.TimetableOfThePlace = Unwilling.Example.Assets.Load<InteriorTimetableDataSO>("Interior_Timetable_Gail_Antiques");
                Assert.True(OpenAt(6, 12, 0));
                Assert.False(OpenAt(7, 12, 0));
                // "cerrado1" closes day 17 only; "cerradosemana" closes day 18 as well.
                InkManager.Instance.SetVarState("wallace_mercado", "cerrado1");
                Assert.False(OpenAt(17, 12, 0));
                Assert.True(OpenAt(18, 12, 0));
                InkManager.Instance.SetVarState("wallace_mercado", "cerradosemana");
                Assert.False(OpenAt(18, 12, 0));
                // Cleared so that the market closure does not leak into the checks below.
                InkManager.Instance.SetVarState("wallace_mercado", "");
                // Harriet's shop: closed when the bloody week is stopped; open at night on day 13 once her hen is found
                InteriorTimetableDataSO harriet = ScriptableObject.CreateInstance<InteriorTimetableDataSO>();
                harriet.InitList();
                // Unity serializes an enum field as its integer, so the cast sets the private
                // m_interiorName without a setter.
                JsonUtility.FromJsonOverwrite("{\"m_interiorName\":" + (int)InteriorManager.InteriorToTransition.HARRIET_SHOP + "}", harriet);
                shop.TimetableOfThePlace = harriet;
                Assert.False(OpenAt(13, 23, 0));
                InkManager.Instance.SetVarState("harriet_gallina", "completado");
                Assert.True(OpenAt(13, 23, 0));
                // The story variable overrides the timetable: noon on day 2 is closed.
                InkManager.Instance.SetVarState("semana_sangre_progreso", "detenida");
                Assert.False(OpenAt(2, 12, 0));
                // A place without a timetable is always open
                shop.TimetableOfThePlace = null;
                Assert.True(OpenAt(2, 3, 0));
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void TheNextQuadrantPlacesThePlayerAtTheOppositeEdgeAtTheSameOffsetElseAtItsFirstExit()
        {
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                // The music is started first, so the Barrio parameter exists on an instance.
                // Music() throws when no instance of the path has been made.
                AudioController.Instance.ChangeMusicTo("event:/Music/MainMusic", AudioController.MusicState.RICHMUSIC);
                // Where he was along the edge he left by, from -1 to 1, with the exits' entry distance of 2: in the
                // isometric axes, he comes out at the same point along the opposite edge
                foreach (float offset in new[] { -0.75f, 0.5f })
                {
                    Enter("Rich_c1", IsoVector2.IsoDir.SE, 0, offset);
                    // Single throws unless the scene has exactly one exit.
                    SceneChangeCollider exit = Object.FindObjectsOfType<SceneChangeCollider>().Single();
                    Assert.Equal(IsoVector2.IsoDir.NW, exit.GetDirection());
                    Vector2 moved = Feet - (Vector2)exit.transform.position;
                    // Splits the move into the NE and NW isometric axes and keeps the NE part. A
                    // point d along NE gives d/2 + d/2 = d; one along NW gives −d/2 + d/2 = 0.
                    float along = moved.x / (2f * Mathf.Cos(30f * Mathf.Deg2Rad)) + moved.y;
                    // Offset times the entry distance of 2: −0.75 gives −1.5 and 0.5 gives 1.0.
                    Assert.Equal(2f * offset, along, 1);
                    Assert.False(TempDataHolder.TransitionActivated);
                }
                Assert.Equal("EXTERIOR", InkManager.Instance.GetVarState("WHERE_ARTHUR"));

                // No exit of that index: the first one of the scene (Rich_a3's south-west exit)
                Enter("Rich_a3", IsoVector2.IsoDir.NW, 1, 0f);
                // The private exit list is read by reflection; index 0 is the fallback used when
                // the requested index has none.
                SceneChangeCollider first = GameSession.Field<List<SceneChangeCollider>>(Object.FindObjectOfType<TransitionManager>(), "m_sceneChangeColliders")[0];
                Assert.Equal(IsoVector2.IsoDir.SW, first.GetDirection());
                Assert.InRange(Vector2.Distance(Feet, first.transform.position), 0.5f, 1.5f);

                // The district's music and where Arthur is, for the story
                Enter("Rich_a4", IsoVector2.IsoDir.SW, 0, 0f);
                Assert.Equal("Exterior_Cemetery", InkManager.Instance.GetVarState("WHERE_ARTHUR"));
                Assert.Equal(0f, Music("event:/Music/MainMusic").Parameters["Barrio"]);
                Enter("Central_b2", IsoVector2.IsoDir.NE, 0, 0f);
                Assert.Equal(1f, Music("event:/Music/MainMusic").Parameters["Barrio"]);
                Assert.Contains(1, MapModel.Instance.RuntimeMapPlaces);
                Assert.Empty(game.Exceptions);

                void Enter(string scene, IsoVector2.IsoDir leftBy, int index, float offset)
                {
                    // The four values are set before the load, because the new scene places him
                    // from them as it loads.
                    TempDataHolder.TransitionActivated = true;
                    TempDataHolder.TransitionDirection = leftBy;
                    TempDataHolder.TransitionDirectionIndex = index;
                    TempDataHolder.PlayerPosOffsetTransition = offset;
                    GameSceneManager.Instance.LoadSceneGraphics(scene);
                    game.Run("wait 4");
                    Assert.Equal(scene, GameSceneManager.Instance.ActiveSceneGraphics);
                }
            }
        }

        [Fact]
        public void TheMusicGoesFromTheDistrictToInteriorsDialoguesAndEventsAndBack()
        {
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                AudioController audio = AudioController.Instance;
                audio.ChangeMusicTo("event:/Music/MainMusic", AudioController.MusicState.RICHMUSIC);
                InstanceRecord main = Music("event:/Music/MainMusic");
                Assert.True(main.Playing);

                // An interior pauses the district's music and plays its own; a conversation in it pauses that one
                audio.ChangeMusicTo("event:/Music/Interior/Antiques", AudioController.MusicState.INTERIORMUSIC);
                InstanceRecord antiques = Music("event:/Music/Interior/Antiques");
                Assert.True(main.Paused);
                Assert.True(antiques.Playing);
                audio.ChangeMusicTo("event:/Music/Dialogue", AudioController.MusicState.DIALOGUE);
                Assert.True(antiques.Paused);
                Assert.True(Music("event:/Music/Dialogue").Playing);

                // After the conversation, indoors, the interior's music again
                PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.GAIL_ANTIQUES, "Interior_GAIL_ANTIQUES");
                // He is set indoors first; the test expects the return from a dialogue to pick the
                // music by where he is.
                audio.ChangeToPreviousMusicFromDialogue();
                Assert.False(Music("event:/Music/Dialogue").Playing);
                Assert.False(antiques.Paused);
                Assert.True(main.Paused);

                // The same state again changes nothing (another interior's music waits for the street between them)
                int instances = RuntimeManager.Instances.Count;
                audio.ChangeMusicTo("event:/Music/Interior/Thomas", AudioController.MusicState.INTERIORMUSIC);
                Assert.Equal(instances, RuntimeManager.Instances.Count);
                Assert.True(antiques.Playing);

                // Back in the street: the district's music goes on where it was
                audio.ReturnToMainMusic();
                Assert.False(antiques.Playing);
                Assert.True(main.Playing);
                Assert.False(main.Paused);

                // An event's music (a window, a bench) over it, then back; a path that names no event changes nothing
                audio.ChangeMusicTo("event:/Music/Window", AudioController.MusicState.EVENTMUSIC);
                Assert.True(main.Paused);
                audio.ReturnToMainMusic();
                Assert.False(Music("event:/Music/Window").Playing);
                Assert.False(main.Paused);
                instances = RuntimeManager.Instances.Count;
                // An empty path logs "Event not valid" and creates no instance.
                audio.ChangeMusicTo("", AudioController.MusicState.CONTEMPLATE);
                Assert.Equal(instances, RuntimeManager.Instances.Count);
                Assert.Contains(game.Log, l => l.Contains("Event not valid"));
            }
        }

        #endregion
    }
}
