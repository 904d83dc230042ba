/*
 * Builds the theater's two scenes and the helpers they share. Rich_a1 makes the opera house with
 * BuildVenue, which returns a Venue bundling the exterior collider, between sprite, interior,
 * InteriorManager and door, so the same pieces can be handed on to TheaterPlayManager and the
 * roaming. Theater_Play lays out the stage around a fixed seat point and wires
 * TheaterPlayDirectorManager and TheaterActDialogue to one PlayableDirector. Objects are created,
 * filled through Build.Set and Build.AddTo, and switched on last. The roaming entries are added
 * only after AddQuadrantParts has run, and the AreaRoamManager lookup follows that call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Interior;
using Unwilling.Isometric;
using Unwilling.ScriptableObjects;
using Unwilling.TheaterPlay;

namespace Unwilling.Example
{
    /// <summary>What a building that the player walks into holds.</summary>
    public sealed class Venue
    {
        /// <summary>
        /// The collider on the exterior sprite, 10 by 6 units; the door receives it as
        /// m_exteriorObjCol and TheaterPlayManager as m_exteriorCol.
        /// </summary>
        public BoxCollider2D Exterior;
        /// <summary>
        /// Created fully transparent (alpha 0); the same renderer goes to the InteriorManager,
        /// TheaterPlayManager and SaturdayWallaceTalk.
        /// </summary>
        public SpriteRenderer Between;
        /// <summary>
        /// The floor object named after the interior; NPCs inside are given its name as their
        /// m_currentInterior.
        /// </summary>
        public GameObject Interior;
        public InteriorManager Manager;
        /// <summary>
        /// The door's InteriorChangeCollider; scenes add it to the roaming's m_interiorEntries and
        /// can set further fields on it, such as the entering music.
        /// </summary>
        public InteriorChangeCollider Door;
    }

    public static partial class Scenes
    {
        /// <summary>
        /// The theater's quadrant: the opera house with its usher at the door, its ticket booth and its lobby, where
        /// the attendant calls the play; the lit entrance of a night with a play and the fire of the night it burns.
        /// </summary>
        [Scene("Rich_a1")]
        private static void RichA1()
        {
            Quadrant quadrant = StoryQuadrant("Rich_a1");
            // Sprite names come from the lowercased building name, so "Theater" loads
            // theater_exterior and theater_between; with the building at (0, 6), the door lands at
            // (0, 2.6).
            Venue theater = BuildVenue(quadrant, "Theater", "Interior_Theater_Lobby", InteriorManager.InteriorToTransition.OPERA_THEATER,
                new Vector2(0f, 6f), Assets.Load<InteriorTimetableDataSO>("Theater_Timetable"));
            GameObject lobby = theater.Interior;
            Build.Set(theater.Door, "m_enterInteriorMusic", "event:/Music/Interiors/Theater");

            // The usher takes the tickets at the door; the attendant calls the play in the lobby
            Build.Set(theater.Door, "m_npcControllerToTalk", StoryNpc("ATTENDANT", quadrant.Root, new Vector2(2f, 2.6f), "THEATER_USHER", true));
            // The lobby's attendant is a second ATTENDANT NPC, separate from the usher outside,
            // and its m_currentInterior is the lobby object's name.
            NpcController attendant = StoryNpc("ATTENDANT", lobby.transform, new Vector2(-2f, 5f), "THEATER_ATTENDANT", true);
            Build.Set(attendant.GetComponent<NpcRoaming>(), "m_currentInterior", lobby.name);

            // The ticket booth sits at (-3, 1.6), to the left of the door at (0, 2.6).
            Thing("taquilla_teatro", quadrant.Root, new Vector2(-3f, 1.6f), "theater_ticket_booth");

            TheaterPlayManager play = Build.Add<TheaterPlayManager>("TheaterPlayManager", quadrant.Root);
            Build.Set(play, "m_camera", quadrant.CameraManager);
            Build.Set(play, "m_exteriorCol", theater.Exterior);
            Build.Set(play, "m_interior", lobby);
            Build.Set(play, "m_betweenSprite", theater.Between);
            Build.AddTo(play, "m_attendantNPC", attendant);
            // FromJsonOverwrite replaces only the two lists named in the JSON and keeps the fields
            // set above: four times in the first list (19:30, 19:45, 19:55, 20:00) and three in
            // the second (21:15, 21:25, 21:30), each given as hours and minutes.
            JsonUtility.FromJsonOverwrite("{\"m_listOfTimesOfAdvisesAndPlayStarts\":[{\"hours\":19,\"minutes\":30},{\"hours\":19,\"minutes\":45},{\"hours\":19,\"minutes\":55},{\"hours\":20,\"minutes\":0}]," +
                "\"m_listOfTimesOfAdvisesAndSecondActStarts\":[{\"hours\":21,\"minutes\":15},{\"hours\":21,\"minutes\":25},{\"hours\":21,\"minutes\":30}]}", play);

            MissionObjectsManager missionObjects = Build.Add<MissionObjectsManager>("MissionObjectsManager", quadrant.Root);
            // The lit entrance sits just above the door, the fire on the building's own position
            // (0, 6), and the crowd down and to the left at (-6, -3).
            MissionThing(missionObjects, "THEATER_ENTRANCE", new Vector2(0f, 3.2f), "theater_entrance_lit");
            MissionThing(missionObjects, "THEATER_FIRE", new Vector2(0f, 6f), "theater_fire");
            MissionThing(missionObjects, "THEATER_FIRE_CROWD", new Vector2(-6f, -3f), "theater_fire_crowd");
            LayoutExits(quadrant, "Rich_a3");
            AddQuadrantParts(quadrant);

            // The roaming's theater door (where the thrown-out player stands) and the node in the lobby where the
            // player stands after the first act
            AreaRoamManager roaming = quadrant.Root.GetComponentInChildren<AreaRoamManager>(true);
            // The teleport node at (0, 4.1) lies between the door (y 2.6) and the building (y 6);
            // it is registered under THEATER_ENTRANCE in m_teleportHelpers and faces north.
            Build.AddTo(roaming, "m_interiorEntries", theater.Door);
            Node("Node_Theater_Entrance", roaming.transform.parent, new Vector2(0f, 4.1f), AreaNode.NodeType.TELEPORT, "THEATER_ENTRANCE",
                IsoVector2.IsoDir.N, roaming, "m_teleportHelpers");
        }

        /// <summary>
        /// The play: the stage seen from Arthur's seat, the timeline of each act, the waves of the set and the
        /// attendant who speaks between the acts.
        /// </summary>
        [Scene("Theater_Play")]
        private static void TheaterPlay()
        {
            // Everything in the show is placed from this point: the quadrant centre at seat + (2,
            // 2), the attendant at seat + (-2, -1), and the stage at seat + (4, 4), which is
            // (30.854, 12.77).
            Vector2 seat = new Vector2(26.854f, 8.77f);
            Quadrant show = BuildQuadrant("Theater_Play", seat + new Vector2(2f, 2f), new Vector2(12f, 8f));
            SpriteRenderer between = Build.Add<SpriteRenderer>("Theater_Show_Between", show.Root);
            between.sprite = Build.Sprite("theater_show_between");
            GameObject hall = Floor("Interior_Theater_Show", show.Root, "theater_show");
            NpcController attendant = StoryNpc("ATTENDANT", hall.transform, seat + new Vector2(-2f, -1f), "THEATER_ATTENDANT", true);
            Build.Set(attendant.GetComponent<NpcRoaming>(), "m_currentInterior", hall.name);

            GameObject stage = Build.Object("Stage", hall.transform);
            stage.transform.position = seat + new Vector2(4f, 4f);
            stage.AddComponent<SpriteRenderer>().sprite = Build.Sprite("theater_stage");
            GameObject firstSceneProps = Build.Object("Props_First_Scene", stage.transform);
            firstSceneProps.AddComponent<SpriteRenderer>().sprite = Build.Sprite("theater_props_palace");
            GameObject secondSceneProps = Build.Object("Props_Second_Scene", stage.transform);
            // The second scene's props wait 20 units above the first inside the stage; the manager
            // gets their transform in m_furnitureSecondScene, with Vector3.zero as its only
            // furniture place.
            secondSceneProps.transform.localPosition = new Vector3(0f, 20f, 0f);
            secondSceneProps.AddComponent<SpriteRenderer>().sprite = Build.Sprite("theater_props_lake");

            GameObject director = Build.Object("Theater_Director", show.Root, false);
            director.AddComponent<PlayableDirector>();
            TheaterPlayDirectorManager manager = director.AddComponent<TheaterPlayDirectorManager>();
            Build.Set(manager, "m_camera", show.CameraManager);
            Build.Set(manager, "m_betweenSprite", between);
            Build.Set(manager, "m_interior", hall);
            Build.AddTo(manager, "m_attendantNPC", attendant);
            // One empty 60-second timeline per act; their names match the m_acts list of
            // TheaterActDialogue below, in the same order.
            Build.Set(manager, "m_playActs", new List<PlayableAsset> { Act("First_Act", 60f), Act("Second_Act", 60f) });
            // Three waves along the stage front at local x -3, 0 and 3 (y -1), each with an
            // Animator added to the manager and a WaveRandomMovement of height 0.2 and duration
            // 1.5.
            for (int i = 0; i < 3; i++)
            {
                GameObject wave = Build.Object("Wave_" + i, stage.transform, false);
                wave.transform.localPosition = new Vector3(-3f + 3f * i, -1f, 0f);
                wave.AddComponent<SpriteRenderer>().sprite = Build.Sprite("theater_wave");
                Build.AddTo(manager, "m_waveAnimators", wave.AddComponent<Animator>());
                WaveRandomMovement movement = wave.AddComponent<WaveRandomMovement>();
                Build.Set(movement, "m_heightWaveMoves", 0.2f);
                Build.Set(movement, "m_durationWaveMoves", 1.5f);
                wave.SetActive(true);
            }
            Build.AddTo(manager, "m_furniturefirstScene", firstSceneProps);
            Build.AddTo(manager, "m_furnitureSecondScene", secondSceneProps.transform);
            Build.AddTo(manager, "m_furniturePlaces", Vector3.zero);
            // Act names and knots pair by index: First_Act with ACT_1_PLAY and Second_Act with
            // ACT_2_PLAY.
            TheaterActDialogue dialogueTrack = director.AddComponent<TheaterActDialogue>();
            Build.Set(dialogueTrack, "m_director", director.GetComponent<PlayableDirector>());
            Build.AddTo(dialogueTrack, "m_attendantNPC", attendant);
            Build.Set(dialogueTrack, "m_acts", new List<string> { "First_Act", "Second_Act" });
            Build.Set(dialogueTrack, "m_actKnots", new List<string> { "ACT_1_PLAY", "ACT_2_PLAY" });
            Build.Set(dialogueTrack, "m_clipStart", 20f);
            // The director object is switched on only now, after every list and field on its
            // components has been set.
            director.SetActive(true);
            AddQuadrantParts(show);
        }

        /// <summary>
        /// A building that the player walks into: its exterior (whose collider is off while inside), the sprite between,
        /// its interior, the InteriorManager of its place and the door below it (A inside its trigger goes in or out).
        /// </summary>
        public static Venue BuildVenue(Quadrant quadrant, string name, string interiorName, InteriorManager.InteriorToTransition place,
            Vector2 position, InteriorTimetableDataSO timetable)
        {
            Venue building = new Venue();
            Transform root = Build.Object(name, quadrant.Root).transform;
            root.position = position;
            string sprite = name.ToLowerInvariant();

            // The exterior sprite carries the building's solid 10 by 6 collider and is the
            // InteriorManager's m_spriteRendOver.
            SpriteRenderer over = Build.Add<SpriteRenderer>(name + "_Exterior", root);
            over.sprite = Build.Sprite(sprite + "_exterior");
            building.Exterior = over.gameObject.AddComponent<BoxCollider2D>();
            building.Exterior.size = new Vector2(10f, 6f);
            building.Between = Build.Add<SpriteRenderer>(name + "_Between", root);
            building.Between.sprite = Build.Sprite(sprite + "_between");
            building.Between.color = new Color(1f, 1f, 1f, 0f);
            // The floor's sprite name is the lowercased interior name, for example
            // interior_theater_lobby.
            building.Interior = Floor(interiorName, root, interiorName.ToLowerInvariant());

            building.Manager = Build.Add<InteriorManager>("InteriorManager_" + name, root);
            Build.Set(building.Manager, "m_placeToTransition", place);
            Build.Set(building.Manager, "m_spriteRendBetween", building.Between);
            Build.Set(building.Manager, "m_spriteRendOver", over);
            Build.Set(building.Manager, "m_camManager", quadrant.CameraManager);
            // A new object named name + "_Surroundings" is created under the quadrant root and
            // handed to the manager as the exterior to switch off while inside.
            Build.Set(building.Manager, "m_exteriorEnviromentToDeactiveWhileInAInterior", Build.Object(name + "_Surroundings", quadrant.Root));
            Build.Set(building.Manager, "m_timetableOfThePlace", timetable);

            GameObject door = Build.Object("Door_" + name, root, false);
            // The door sits 3.4 units below the building, just under the exterior collider's lower
            // edge at 3 below, with a 2 by 1 trigger.
            door.transform.position = position + new Vector2(0f, -3.4f);
            BoxCollider2D doorArea = door.AddComponent<BoxCollider2D>();
            doorArea.isTrigger = true;
            doorArea.size = new Vector2(2f, 1f);
            building.Door = door.AddComponent<InteriorChangeCollider>();
            Build.Set(building.Door, "m_interiorManager", building.Manager);
            Build.Set(building.Door, "m_interiorObj1", building.Interior);
            Build.Set(building.Door, "m_exteriorObjCol", building.Exterior);
            // Entering faces north and leaving faces south; m_enterPos (0, 1.5) and m_exitPos (0,
            // -1.2) are passed as offsets.
            Build.Set(building.Door, "m_enterDir", IsoVector2.IsoDir.N);
            Build.Set(building.Door, "m_exitDir", IsoVector2.IsoDir.S);
            Build.Set(building.Door, "m_enterPos", new Vector2(0f, 1.5f));
            Build.Set(building.Door, "m_exitPos", new Vector2(0f, -1.2f));
            Build.Set(building.Door, "m_center", building.Interior.transform);
            // The bounds of ±5 and ±3 around the interior equal half the exterior collider's 10 by
            // 6 size.
            Build.Set(building.Door, "m_rightSideBounds", 5f);
            Build.Set(building.Door, "m_leftSideBounds", -5f);
            Build.Set(building.Door, "m_topSideBounds", 3f);
            Build.Set(building.Door, "m_bottomSideBounds", -3f);
            // Switched on last, so the door's components start with all their fields already set.
            door.SetActive(true);
            return building;
        }

        private static TimelineAsset Act(string name, float seconds)
        {
            // An empty timeline with only a name and a fixed duration; no tracks are added.
            TimelineAsset act = ScriptableObject.CreateInstance<TimelineAsset>();
            act.name = name;
            act.fixedDuration = seconds;
            return act;
        }

        /// <summary>A thing that the player looks at with A: its description is the knot of its name.</summary>
        public static GameObject Thing(string name, Transform parent, Vector2 position, string sprite)
        {
            // Built inactive and switched on only after the tag, the 1.5 by 1.5 trigger and
            // m_objectName are in place.
            GameObject go = Build.Object(name, parent, false);
            go.transform.position = position;
            go.tag = "InteractableObject";
            go.AddComponent<SpriteRenderer>().sprite = Build.Sprite(sprite);
            BoxCollider2D area = go.AddComponent<BoxCollider2D>();
            area.isTrigger = true;
            area.size = new Vector2(1.5f, 1.5f);
            Build.Set(go.AddComponent<InteractableObject>(), "m_objectName", name);
            go.SetActive(true);
            return go;
        }
    }
}
