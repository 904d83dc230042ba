using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Interior;
using Unwilling.Isometric;
using Unwilling.ScriptableObjects;
using Unwilling.Transitions;

namespace Unwilling.Example
{
    /// <summary>A building of a city scene: its exterior, its interior floor and the door between them.</summary>
    public sealed class Building
    {
        public BoxCollider2D Exterior;
        public GameObject Floor;
        public InteriorManager Interior;
        public InteriorChangeCollider Door;
    }

    /// <summary>
    /// The parts that the city scenes are made of: walls, the edges of a quadrant and its exits, buildings with their
    /// interiors and doors, the objects that the player interacts with, benches, and the music triggers.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The layer whose colliders stop the walking characters (CharacterMovement's raycasts).</summary>
        public static int Solid => LayerMask.NameToLayer("RaycastCollision");

        /// <summary>A box that stops the characters: a wall, a fence, a building's base.</summary>
        public static BoxCollider2D Wall(string name, Transform parent, Vector2 center, Vector2 size)
        {
            GameObject go = Build.Object(name, parent);
            go.transform.position = center;
            go.layer = Solid;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            return box;
        }

        /// <summary>A trigger box on an object of its own, whose component reacts to the player entering it.</summary>
        public static T Trigger<T>(string name, Transform parent, Vector2 center, Vector2 size) where T : Component
        {
            GameObject go = Build.Object(name, parent);
            go.transform.position = center;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = true;
            return go.AddComponent<T>();
        }

        /// <summary>
        /// The edges of a quadrant: the four sides of the diamond around its center, along the isometric axes (at 30°,
        /// as the characters walk), walls but for a gap in each side, where the exit of that direction goes: in the
        /// middle of the side, or moved along it (west to east) by the shift given for its direction. A gap is closed
        /// by a block named "Closed_" + direction until an exit opens it.
        /// </summary>
        public static void Edges(Quadrant quadrant, Vector2 center, float halfWidth, params (IsoVector2.IsoDir direction, float shift)[] shifts)
        {
            Transform edges = Build.Object("Edges", quadrant.Root).transform;
            float halfHeight = halfWidth * Mathf.Tan(30f * Mathf.Deg2Rad);
            Vector2 north = center + new Vector2(0f, halfHeight), south = center - new Vector2(0f, halfHeight);
            Vector2 east = center + new Vector2(halfWidth, 0f), west = center - new Vector2(halfWidth, 0f);
            foreach ((IsoVector2.IsoDir direction, Vector2 from, Vector2 to) in new[]
            {
                (IsoVector2.IsoDir.NW, west, north), (IsoVector2.IsoDir.NE, north, east),
                (IsoVector2.IsoDir.SW, west, south), (IsoVector2.IsoDir.SE, south, east)
            })
            {
                Vector2 along = (to - from).normalized;
                Vector2 middle = (from + to) / 2f + along * shifts.Where(g => g.direction == direction).Sum(g => g.shift);
                EdgeWall("Edge_" + direction + "_1", edges, from, middle - along * 2.5f);
                EdgeWall("Edge_" + direction + "_2", edges, middle + along * 2.5f, to);
                EdgeWall("Closed_" + direction, edges, middle - along * 2.5f, middle + along * 2.5f);
            }
        }

        /// <summary>A wall from one point to another, turned along them.</summary>
        private static BoxCollider2D EdgeWall(string name, Transform parent, Vector2 from, Vector2 to)
        {
            BoxCollider2D wall = Wall(name, parent, (from + to) / 2f, new Vector2((to - from).magnitude, 0.4f));
            wall.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg);
            return wall;
        }

        /// <summary>
        /// An exit in the gap of an edge (see Edges), just beyond it, where the street goes on: walking into it takes
        /// the player to the target scene, whose exit of the opposite direction with the same index places him at the
        /// same point of its gap.
        /// </summary>
        public static SceneChangeCollider Exit(Quadrant quadrant, string target, IsoVector2.IsoDir direction, int index = 0)
        {
            Transform closed = quadrant.Root.Find("Edges/Closed_" + direction);
            Vector2 gap = closed.position;
            Quaternion rotation = closed.rotation;
            closed.gameObject.SetActive(false);
            Object.Destroy(closed.gameObject);
            Vector2 along = rotation * Vector3.right, outwards = new Vector2(-along.y, along.x);
            if (Vector2.Dot(outwards, gap - (Vector2)quadrant.Root.Find("Ground").position) < 0f)
            {
                outwards = -outwards;
            }
            SceneChangeCollider exit = Trigger<SceneChangeCollider>("Exit_" + direction + "_" + target, quadrant.Root, gap + outwards * 0.6f, new Vector2(5f, 0.4f));
            exit.transform.rotation = rotation;
            Build.Add<SpriteRenderer>("Street_To_" + target, exit.transform).sprite = Build.Sprite("street_to_" + target.ToLowerInvariant());
            Build.Set(exit, "m_targetScene", target);
            Build.Set(exit, "m_direction", direction);
            Build.Set(exit, "m_matchingEntranceIndex", index);
            Build.AddTo(quadrant.Transitions, "m_sceneChangeColliders", exit);
            return exit;
        }

        /// <summary>The scene's objects that an interior hides while the player is in it (made once a scene).</summary>
        public static GameObject ExteriorEnvironment(Quadrant quadrant)
        {
            Transform environment = quadrant.Root.Find("Exterior_Environment");
            return environment != null ? environment.gameObject : Build.Object("Exterior_Environment", quadrant.Root);
        }

        /// <summary>
        /// A building: its exterior sprite on a solid base (center ± size/2), the dark "between" sprite that hides the
        /// street around the interior, the cover of the change between them, the floor of its interior (off until the
        /// player enters) with its four walls, its InteriorManager and a door in the middle of its lower side. The
        /// interior's camera stays around the building's center.
        /// </summary>
        public static Building BuildBuilding(Quadrant quadrant, InteriorManager.InteriorToTransition place, Vector2 center, Vector2 size,
            InteriorTimetableDataSO timetable = null, string music = null)
        {
            string name = place.ToString();
            Transform root = Build.Object(name, quadrant.Root).transform;
            root.position = center;
            SpriteRenderer art = Build.Add<SpriteRenderer>(name + "_Exterior", root);
            art.sprite = Build.Sprite(name.ToLowerInvariant() + "_exterior");
            art.gameObject.layer = Solid;
            BoxCollider2D exterior = art.gameObject.AddComponent<BoxCollider2D>();
            exterior.size = size;
            SpriteRenderer between = Build.Add<SpriteRenderer>(name + "_Between", root);
            between.sprite = Build.Sprite(name.ToLowerInvariant() + "_between");
            between.color = new Color(1f, 1f, 1f, 0f);
            SpriteRenderer over = Cover(name + "_Over", root);

            Building building = new Building { Exterior = exterior, Floor = Floor("Interior_" + name, root, name.ToLowerInvariant() + "_floor") };
            InteriorWalls(building.Floor.transform, center, size);
            building.Interior = root.gameObject.AddComponent<InteriorManager>();
            Build.Set(building.Interior, "m_placeToTransition", place);
            Build.Set(building.Interior, "m_spriteRendBetween", between);
            Build.Set(building.Interior, "m_spriteRendOver", over);
            Build.Set(building.Interior, "m_camManager", quadrant.CameraManager);
            Build.Set(building.Interior, "m_timetableOfThePlace", timetable ?? None<InteriorTimetableDataSO>());
            Build.Set(building.Interior, "m_exteriorEnviromentToDeactiveWhileInAInterior", ExteriorEnvironment(quadrant));
            building.Door = Door(building.Interior, building.Floor, exterior, center + new Vector2(0f, -size.y / 2f), center, music);
            return building;
        }

        /// <summary>
        /// The cover that hides a building's change between its exterior and its interior (InteriorManager's "over":
        /// it fades in, the interior is shown or hidden behind it, and it fades out).
        /// </summary>
        public static SpriteRenderer Cover(string name, Transform parent)
        {
            SpriteRenderer cover = Build.Add<SpriteRenderer>(name, parent);
            cover.sprite = Build.Sprite(name.ToLowerInvariant());
            cover.color = new Color(0f, 0f, 0f, 0f);
            return cover;
        }

        /// <summary>The walls inside a building (center ± size/2), on its interior's floor.</summary>
        public static void InteriorWalls(Transform floor, Vector2 center, Vector2 size)
        {
            Vector2 half = size / 2f;
            Wall("Wall_W", floor, center + new Vector2(-half.x, 0f), new Vector2(0.2f, size.y));
            Wall("Wall_E", floor, center + new Vector2(half.x, 0f), new Vector2(0.2f, size.y));
            Wall("Wall_N", floor, center + new Vector2(0f, half.y), new Vector2(size.x, 0.2f));
            Wall("Wall_S", floor, center + new Vector2(0f, -half.y), new Vector2(size.x, 0.2f));
        }

        /// <summary>
        /// A door in a building's lower wall: A in it goes in (to just above it, walking north) or out (to just
        /// below it, walking south). Its lights, unlit, are on the door and inside.
        /// </summary>
        public static InteriorChangeCollider Door(InteriorManager interior, GameObject floor, Collider2D exterior, Vector2 position, Vector2 interiorCenter, string music)
        {
            InteriorChangeCollider door = Trigger<InteriorChangeCollider>("Door_" + interior.PlaceToTransition, interior.transform, position, new Vector2(1.2f, 0.8f));
            Build.Set(door, "m_interiorManager", interior);
            Build.Set(door, "m_interiorObj1", floor);
            Build.Set(door, "m_exteriorObjCol", exterior);
            Build.Set(door, "m_enterInteriorMusic", music);
            Build.Set(door, "m_enterDir", IsoVector2.IsoDir.N);
            Build.Set(door, "m_exitDir", IsoVector2.IsoDir.S);
            Build.Set(door, "m_enterPos", new Vector2(0f, 0.6f));
            Build.Set(door, "m_exitPos", new Vector2(0f, -0.7f));
            Transform center = Build.Object("Interior_Center", interior.transform).transform;
            center.position = interiorCenter;
            Build.Set(door, "m_center", center);
            Build.Set(door, "m_rightSideBounds", 10f);
            Build.Set(door, "m_leftSideBounds", -10f);
            Build.Set(door, "m_topSideBounds", 6f);
            Build.Set(door, "m_bottomSideBounds", -6f);
            Build.Set(door, "m_exteriorDoorLightAnimator", Build.Add<SpriteRenderer>("Door_Light", door.transform));
            Build.Set(door, "m_interiorDoorLightAnimator", Build.Add<SpriteRenderer>("Door_Light_Interior", door.transform));
            return door;
        }

        /// <summary>
        /// An object that the player can interact with, known to the story by its name (its description is the knot
        /// of that name): its sprite (highlighted while the player faces it), a solid base of the given size, and the
        /// trigger area around it where A reaches it.
        /// </summary>
        public static InteractableObject Interactable(string name, Transform parent, Vector2 position, Vector2 size, string sprite = null)
        {
            Transform root = Build.Object(name, parent).transform;
            root.position = position;
            SpriteRenderer renderer = Build.Add<SpriteRenderer>(name + "_Sprite", root);
            renderer.sprite = Build.Sprite(sprite ?? name.ToLowerInvariant());
            renderer.material.SetFloat("_Fade", 0f);
            renderer.gameObject.AddComponent<IsometricStaticObject>();
            if (size != Vector2.zero)
            {
                Wall(name + "_Base", root, position, size);
            }
            InteractableObject interactable = Trigger<InteractableObject>(name + "_Area", root, position, size + new Vector2(1.6f, 1.6f));
            interactable.tag = "InteractableObject";
            Build.Set(interactable, "m_objectName", name);
            return interactable;
        }

        /// <summary>
        /// A bench ("silla") or a bench to contemplate from ("contemplate"): the player sits facing north-east from
        /// above it and south-west from below it.
        /// </summary>
        public static InteractableObject Bench(Transform parent, Vector2 position, bool contemplate = false)
        {
            InteractableObject bench = Interactable(contemplate ? "contemplate" : "silla", parent, position, new Vector2(1.6f, 0.4f), contemplate ? "bench_contemplate" : "bench");
            bench.transform.parent.name = "Bench" + (contemplate ? "_Contemplate" : "") + "_" + position.x + "_" + position.y;
            Build.Set(bench, "m_upperPlaceToSit", InteractableObject.PlacesItCanBeSat.NorthToEast);
            Build.Set(bench, "m_bottomPlaceToSit", InteractableObject.PlacesItCanBeSat.SouthToWest);
            Build.Set(bench, "m_sitUpTeleport", new Vector2(0f, 0.5f));
            Build.Set(bench, "m_sitBottomTeleport", new Vector2(0f, -0.5f));
            return bench;
        }

        /// <summary>Where the camera looks while the player contemplates from a bench in its trigger area.</summary>
        public static ContemplatePoint Contemplate(Transform parent, Vector2 position, Vector2 target, float cameraSize, string music)
        {
            ContemplatePoint point = Trigger<ContemplatePoint>("Contemplate_Point", parent, position, new Vector2(4f, 3f));
            point.tag = "ContemplatePoint";
            Build.Set(point, "m_contemplatePoint", target - position);
            Build.Set(point, "m_contemplateCamSize", cameraSize);
            Build.Set(point, "m_contemplateMusic", music);
            return point;
        }

        /// <summary>
        /// Someone standing in the street who talks when the player presses A facing him: a character (BuildNpc) who
        /// blocks the way, with the area tagged InteractableNPC where the player reaches him, and the trigger on his
        /// feet that pushes him aside if the player ends up on them.
        /// </summary>
        public static NpcController TalkingNpc(string name, Transform parent, Vector2 position, string knot, bool isAlwaysShadow)
        {
            NpcController npc = BuildNpc(name, parent, position, knot, isAlwaysShadow);
            npc.gameObject.layer = Solid;
            npc.gameObject.AddComponent<Seeker>();
            npc.gameObject.AddComponent<NpcRoaming>();
            GameObject area = Build.Object("Talk_Area", npc.transform);
            area.tag = "InteractableNPC";
            area.transform.position = position + new Vector2(0f, -0.8f);
            CircleCollider2D circle = area.AddComponent<CircleCollider2D>();
            circle.radius = 1.2f;
            circle.isTrigger = true;
            // Where the player would stand on his feet, the character is pushed aside
            Trigger<CharacterSuperposition>("Feet_Overlap", npc.transform, position + new Vector2(0f, -0.8f), new Vector2(0.4f, 0.2f));
            return npc;
        }

        /// <summary>The trigger where the district's music starts, the first time the player walks out in a day.</summary>
        public static InitMusicTrigger InitMusic(Transform parent, Vector2 center, Vector2 size)
        {
            InitMusicTrigger trigger = Trigger<InitMusicTrigger>("Init_Music_Trigger", parent, center, size);
            Build.Set(trigger, "m_initMusic", "event:/Music/MainMusic");
            return trigger;
        }

        /// <summary>An animal or a prop that moves by itself: its sprite, an animator with the given clips, a rigid body.</summary>
        public static T Animal<T>(string name, string sprite, Transform parent, Vector2 position, float reach, params (string name, float length, string endEvent)[] clips) where T : Component
        {
            GameObject go = Build.Object(name, parent);
            go.transform.position = position;
            go.AddComponent<SpriteRenderer>().sprite = Build.Sprite(sprite);
            go.AddComponent<Animator>().runtimeAnimatorController = Clips(clips);
            go.AddComponent<Rigidbody2D>().gravityScale = 0f;
            if (reach > 0f)
            {
                CircleCollider2D area = go.AddComponent<CircleCollider2D>();
                area.radius = reach;
                area.isTrigger = true;
            }
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A reference that the inspector leaves at None, for an asset field whose code tests it against null (a null
        /// field would get a blank placeholder when the scene loads): a destroyed asset, which == null as in Unity.
        /// </summary>
        public static T None<T>() where T : ScriptableObject
        {
            T none = ScriptableObject.CreateInstance<T>();
            Object.DestroyImmediate(none);
            return none;
        }

        /// <summary>A place's timetable, its hours on each of the 21 days, from its asset in src/Data.</summary>
        public static InteriorTimetableDataSO Timetable(string asset)
        {
            return Assets.Load<InteriorTimetableDataSO>(asset);
        }

        /// <summary>Sprites that can be lit (at alpha 0 until they are).</summary>
        public static List<SpriteRenderer> Lights(Transform parent, string name, params Vector2[] positions)
        {
            List<SpriteRenderer> lights = new List<SpriteRenderer>();
            for (int i = 0; i < positions.Length; i++)
            {
                SpriteRenderer light = Build.Add<SpriteRenderer>(name + "_" + i, parent);
                light.sprite = Build.Sprite(name.ToLowerInvariant());
                light.color = new Color(1f, 1f, 1f, 0f);
                light.transform.position = positions[i];
                lights.Add(light);
            }
            return lights;
        }
    }
}
