/*
 * Adds the details that move by themselves to four quadrants, picked by a switch on the quadrant's
 * name; any other name gets nothing here. Windows that light up, a cart that swaps its sprite,
 * seagulls and floating rocks each get their behaviour component, and an elevator cabin gets a
 * clip that makes it shake. LitWindow builds a WindowController from up to three sprite animators
 * made by StateSprites. Their clips carry animation events that call the window's components back
 * at set times, so one animator's clip can start another's.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Environment;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// What moves by itself in the scenes: the lit windows of Emily's house (one with someone behind its curtain),
        /// Lloyd's cart in the animals' cemetery, the seagulls' first frames, the elevator under the church shaking on
        /// its way down and the rocks floating in Henry's dream.
        /// </summary>
        [QuadrantPart]
        private static void AmbienceParts(Quadrant quadrant)
        {
            switch (quadrant.Name)
            {
                case "Rich_a3":
                    // The windows go under the exterior environment, so they are hidden along with
                    // it while the player is inside. ExteriorEnvironment reuses that object if the
                    // scene already has one.
                    Transform windows = Build.Object("Windows", ExteriorEnvironment(quadrant).transform).transform;
                    LitWindow(windows, new Vector2(-7.5f, 3.2f), false);
                    // Only this second window gets a silhouette behind its curtain.
                    LitWindow(windows, new Vector2(-4.5f, 3.2f), true);
                    break;
                case "Rich_a4":
                    SpriteRenderer cart = Build.Add<SpriteRenderer>("Lloyd_Cart", quadrant.Root);
                    cart.transform.position = new Vector2(-2f, 3f);
                    CartSpritesManager cartSprites = cart.gameObject.AddComponent<CartSpritesManager>();
                    Build.Set(cartSprites, "m_cartRenderer", cart);
                    // The order matters to the cart's manager: the open sprite is first and the
                    // closed one second.
                    Build.Set(cartSprites, "m_cartSpriteOnAndOff", new List<Sprite> { Build.Sprite("lloyd_cart_open"), Build.Sprite("lloyd_cart_closed") });
                    Build.Set(cartSprites, "m_characterToCheck", "LLOYD");
                    // Passing true also finds seagulls whose objects are inactive, so each one
                    // gets its random first frame.
                    foreach (SeagullController seagull in quadrant.Root.GetComponentsInChildren<SeagullController>(true))
                    {
                        seagull.gameObject.AddComponent<StartAnimRandomFrame>();
                    }
                    break;
                case "Ancient_Lair":
                    AncientLairScene lair = quadrant.Root.GetComponentInChildren<AncientLairScene>(true);
                    SpriteRenderer cabin = Build.Add<SpriteRenderer>("Elevator_Cabin", quadrant.Root);
                    cabin.sprite = Build.Sprite("ancient_elevator_cabin");
                    cabin.transform.position = lair.transform.position;
                    // The ride down: it shakes with the player from its start to its end (the timeline's signals)
                    AnimationClip ride = new AnimationClip { name = "Ride_Down", length = 28f };
                    ride.AddEvent(new AnimationEvent { time = 0f, functionName = "StartShaking" });
                    ride.AddEvent(new AnimationEvent { time = 28f, functionName = "StartShaking" });
                    cabin.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { ride }, defaultState = "Ride_Down" };
                    // The lair is given the same ElevatorShake component that was added to the
                    // cabin on this line, read back with GetComponent.
                    Build.Set(cabin.gameObject.AddComponent<ElevatorShake>(), "m_characterOffset", 0.4f);
                    Build.Set(lair, "m_elevatorParentToShake", cabin.GetComponent<ElevatorShake>());
                    // The scene's camera looks at the elevator, where the scene starts (in the frame that loads it the
                    // camera of the church is still the main one)
                    quadrant.Camera.transform.position = new Vector3(cabin.transform.position.x, cabin.transform.position.y, -10f);
                    break;
                case "Intro_Dream":
                    // Each rock is placed at this point plus its offset. For example, (-6, 3) puts
                    // it at (111.68, -18.28).
                    Vector2 dream = new Vector2(117.68f, -21.28f);
                    foreach ((Vector2 place, bool diagonal) in new[] { (new Vector2(-6f, 3f), false), (new Vector2(5f, 4f), true), (new Vector2(-3f, -4f), false) })
                    {
                        SpriteRenderer rock = Build.Add<SpriteRenderer>("Floating_Rock", quadrant.Root);
                        rock.sprite = Build.Sprite("dream_floating_rock");
                        rock.transform.position = dream + place;
                        // Only the second rock, at offset (5, 4), moves diagonally.
                        Build.Set(rock.gameObject.AddComponent<IntroFloatingRocks>(), "m_movesInDiagonal", diagonal);
                    }
                    break;
            }
        }

        /// <summary>
        /// A window of a house that lights up and goes dark by itself (WindowController): the window, its light on the
        /// street and, behind the curtain, maybe someone; each an animator whose clips call back the controller.
        /// </summary>
        private static WindowController LitWindow(Transform parent, Vector2 position, bool withSilhouette)
        {
            // The window's object is made inactive and only activated at the end, after every
            // animator and field has been set.
            GameObject go = Build.Object("Window", parent, false);
            go.transform.position = position;
            WindowController window = go.AddComponent<WindowController>();

            // Turning on starts with the glass: its Turn_On clip calls StartProjectedLightOnAnim
            // at 0.2 s. The instant variant has no events, so nothing is called back.
            Animator glass = StateSprites("Window_Glass", go.transform, position, "window_dark",
                ("Turn_On", "window_lit", 0.6f, new[] { (0.2f, "StartProjectedLightOnAnim"), (0.6f, "CriticalAnimationEnded") }),
                ("Turn_On_Instant", "window_lit", 0.1f, new (float, string)[0]),
                ("Turn_Off", "window_dark", 0.6f, new[] { (0.6f, "CriticalAnimationEnded") }));
            glass.gameObject.AddComponent<WindowAnim>();
            // The light on the street sits 3 units below the window. Turning off starts here: the
            // light's Turn_Off calls StartWindowOffAnim at 0.2 s, which hands the sequence back to
            // the glass.
            Animator light = StateSprites("Window_Light", go.transform, position + new Vector2(0f, -3f), "window_light_off",
                ("Turn_On", "window_light", 0.6f, new[] { (0.6f, "CriticalAnimationEnded") }),
                ("Turn_On_Instant", "window_light", 0.1f, new (float, string)[0]),
                ("Turn_Off", "window_light_off", 0.6f, new[] { (0.2f, "StartWindowOffAnim") }));
            light.gameObject.AddComponent<ProjectedLightAnim>();
            Build.Set(window, "m_windowAnimator", glass);
            Build.Set(window, "m_projectedLightAnimator", light);
            if (withSilhouette)
            {
                // The silhouette has no sprite until one of its states plays. Its Exiting clip
                // shows the curtain and has no event.
                Animator silhouette = StateSprites("Window_Silhouette", go.transform, position, null,
                    ("Entering", "window_silhouette", 0.8f, new[] { (0.8f, "CriticalAnimationEnded") }),
                    ("Idle", "window_silhouette", 0.5f, new[] { (0.5f, "CriticalAnimationEnded") }),
                    ("Surprised", "window_silhouette_surprised", 0.5f, new[] { (0.5f, "CriticalAnimationEnded") }),
                    ("Exiting", "window_curtain", 0.8f, new (float, string)[0]));
                silhouette.gameObject.AddComponent<SilhouetteAnim>();
                Build.Set(window, "m_silhouetteAnimator", silhouette);
                Build.Set(window, "m_silhouetteProbability", 60f);
            }
            // FromJsonOverwrite fills both nested groups of time ranges in one call. It overwrites
            // only the fields named in the JSON and leaves the controller's other fields as they
            // are.
            JsonUtility.FromJsonOverwrite("{\"m_windowTimes\":{\"m_minWindowOnTime\":10,\"m_maxWindowOnTime\":30,\"m_minWindowOffTime\":10,\"m_maxWindowOffTime\":30}," +
                "\"m_silhouetteTimes\":{\"m_minSilhouetteOnTime\":3,\"m_maxSilhouetteOnTime\":8,\"m_minSilhouetteOffTime\":3,\"m_maxSilhouetteOffTime\":8}}", window);
            Build.Set(window, "m_startOnProbability", 50f);
            go.SetActive(true);
            return window;
        }

        /// <summary>A sprite whose animator shows a sprite in each state, its clip calling the functions given at their times.</summary>
        private static Animator StateSprites(string name, Transform parent, Vector2 position, string sprite, params (string state, string sprite, float length, (float time, string function)[] events)[] states)
        {
            SpriteRenderer renderer = Build.Add<SpriteRenderer>(name, parent);
            renderer.transform.position = position;
            // A null sprite leaves the renderer blank, so the object shows nothing until a clip
            // supplies a sprite.
            renderer.sprite = sprite != null ? Build.Sprite(sprite) : null;
            List<AnimationClip> clips = new List<AnimationClip>();
            foreach ((string state, string stateSprite, float length, (float time, string function)[] events) in states)
            {
                // Each clip shows a single sprite for its whole length, so a state is only a
                // sprite plus the events it fires.
                AnimationClip clip = new AnimationClip { name = state, length = length, sprite = Build.Sprite(stateSprite) };
                foreach ((float time, string function) in events)
                {
                    clip.AddEvent(new AnimationEvent { time = time, functionName = function });
                }
                clips.Add(clip);
            }
            Animator animator = renderer.gameObject.AddComponent<Animator>();
            // No default state is set here, unlike the cabin's controller, which names Ride_Down.
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips.ToArray() };
            return animator;
        }
    }
}
