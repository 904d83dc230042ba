using UnityEngine;
using UnityEngine.Playables;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Interior;
using Unwilling.Missions;
using Unwilling.ScriptableObjects;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The church's quadrant: the church, with the stairs behind its altar that go down to the truth, and the
        /// place where the player comes back up (PlayerInitPlacer, inside the church); Myles on the poor's Saturday.
        /// </summary>
        [Scene("Central_a2")]
        private static void CentralA2()
        {
            Quadrant quadrant = StoryQuadrant("Central_a2");
            Venue church = BuildVenue(quadrant, "Church", "Interior_Church", InteriorManager.InteriorToTransition.CHURCH,
                new Vector2(0f, 6f), Assets.Load<InteriorTimetableDataSO>("Church_Timetable"));
            BoxCollider2D tower = Build.Add<BoxCollider2D>("Church_Tower", church.Manager.transform.parent);
            tower.size = new Vector2(2f, 2f);
            Build.Set(church.Manager, "m_extraExteriorChurchCollider", tower);
            Thing("VERDAD_BAJAR", church.Interior.transform, new Vector2(0f, 8f), "church_altar_stairs");

            PlayerInitPlacer placer = Build.Add<PlayerInitPlacer>("PlayerInitPlacer", church.Interior.transform.parent);
            placer.transform.position = new Vector3(0f, 6.5f, 0f);
            Build.Set(placer, "mainCamera", quadrant.Camera);
            Build.Set(placer, "m_exteriorCol", church.Exterior);
            Build.Set(placer, "m_extraChurchCollider", tower);
            Build.Set(placer, "m_interior", church.Interior);
            Build.Set(placer, "m_betweenSprite", church.Between);

            MissionObjectsManager missionObjects = Build.Add<MissionObjectsManager>("MissionObjectsManager", quadrant.Root);
            MissionNpc(missionObjects, "MYLES_SATURDAY", "MYLES", new Vector2(3f, 1f));
            LayoutExits(quadrant, "Central_c2");
            AddQuadrantParts(quadrant);
            SaulsBurial(quadrant, church);
        }

        /// <summary>
        /// Under the church: the elevator that brings the player down, the servant who leads him and the thing that
        /// waits below, behind its shadow (AncientLairScene and its timeline).
        /// </summary>
        [Scene("Ancient_Lair")]
        private static void AncientLair()
        {
            Quadrant lair = BuildQuadrant("Ancient_Lair", new Vector2(78f, 95f), new Vector2(20f, 15f));
            lair.CameraManager.ClampPosToBounds = false;
            Venue elevator = BuildVenue(lair, "Ancient_Elevator", "Interior_Ancient_Elevator", InteriorManager.InteriorToTransition.CHURCH,
                new Vector2(88f, 88f), Assets.Load<InteriorTimetableDataSO>("Church_Timetable"));
            // The player rides down standing in the elevator's doorway
            elevator.Door.transform.position = new Vector3(88f, 88f, 0f);
            elevator.Door.GetComponent<BoxCollider2D>().size = new Vector2(3f, 3f);

            GameObject scene = Build.Object("Ancient_Lair_Scene", lair.Root, false);
            scene.transform.position = new Vector3(88f, 88f, 0f);
            scene.AddComponent<PlayableDirector>().playableAsset = Act("Truth_Revealed", 12f);
            AncientLairScene manager = scene.AddComponent<AncientLairScene>();
            SpriteRenderer cover = Build.Add<SpriteRenderer>("Shadow_Cover", lair.Root);
            cover.sprite = Build.Sprite("soggoth_shadow_cover");
            cover.transform.position = new Vector3(72f, 95f, 0f);
            Build.Set(manager, "m_shadowCoverSoggoth", cover);
            Build.Set(manager, "m_inkVarToCheck", "verdad_sirviente");
            Build.Set(manager, "m_inkVarToCheckSoggoth", "verdad_soggoth");
            Build.Set(manager, "m_npcServantShadow", StoryNpc("SERVANT", lair.Root, new Vector2(90f, 83.5f), "SIRVIENTE_SOMBRA", true));
            Build.Set(manager, "m_npcSoggoth", StoryNpc("MASTER", lair.Root, new Vector2(72f, 95f), "SOGGOTH", true));
            Build.Set(manager, "m_betweenSprite", elevator.Between);
            Build.Set(manager, "m_interior", elevator.Interior);
            Build.Set(manager, "m_elevatorInterior", elevator.Door);
            Build.Set(manager, "m_elevatorSound", "event:/SFX/Props/Missions/verdad/elevator");
            scene.SetActive(true);
            AddQuadrantParts(lair);
        }

        /// <summary>The hut of Abdul, where Harriet's ritual sends the player: its inside and the grimoire.</summary>
        [Scene("Abdul_Hut")]
        private static void AbdulHut()
        {
            Vector2 entry = new Vector2(157f, 12.66f);
            Quadrant hut = BuildQuadrant("Abdul_Hut", entry, new Vector2(8f, 6f));
            hut.CameraManager.ClampPosToBounds = false;
            SpriteRenderer between = Build.Add<SpriteRenderer>("Abdul_Hut_Between", hut.Root);
            between.sprite = Build.Sprite("abdul_hut_between");
            GameObject inside = Floor("Interior_Abdul_Hut", hut.Root, "abdul_hut");
            Thing("abdul_grimorio", inside.transform, entry + new Vector2(-0.8f, 0.4f), "abdul_grimoire");

            AbdulHutScene scene = Build.Add<AbdulHutScene>("Abdul_Hut_Scene", hut.Root);
            Build.Set(scene, "m_betweenSprite", between);
            Build.Set(scene, "m_interior", inside);
            AddQuadrantParts(hut);
        }

        /// <summary>
        /// A poor quarter's square: Harriet at the last place of her ritual, the crowd of the poor's Saturday; the street
        /// to the park and the city's edge at the south-east.
        /// </summary>
        [Scene("Poor_d2")]
        private static void PoorD2()
        {
            Quadrant quadrant = StoryQuadrant("Poor_d2");
            MissionObjectsManager missionObjects = Build.Add<MissionObjectsManager>("MissionObjectsManager", quadrant.Root);
            MissionNpc(missionObjects, "HARRIET_RITUAL", "HARRIET", new Vector2(0f, 2f));
            MissionThing(missionObjects, "BIG_CROWD_POOR", new Vector2(0f, 6f), "crowd_poor_big");
            MissionThing(missionObjects, "SMALL_CROWD_POOR", new Vector2(-4f, 4f), "crowd_poor_small");
            MissionNpc(missionObjects, "MYLES_SATURDAY", "MYLES", new Vector2(2f, 5f));
            LayoutExits(quadrant, "Central_d3", "Poor_e3");
            AddQuadrantParts(quadrant);
        }

        /// <summary>The alley where Myles corners August, at the crossing of the centre's streets.</summary>
        [Scene("Central_c2")]
        private static void CentralC2()
        {
            Quadrant quadrant = StoryQuadrant("Central_c2");
            MissionObjectsManager missionObjects = Build.Add<MissionObjectsManager>("MissionObjectsManager", quadrant.Root);
            MissionNpc(missionObjects, "August_acorralado", "AUGUST", new Vector2(-2f, 3f));
            MissionThing(missionObjects, "August_ded", new Vector2(-2f, 3f), "august_dead");
            LayoutExits(quadrant, "Central_b2", "Central_a2", "Central_d3");
            AddQuadrantParts(quadrant);
        }

        /// <summary>August's quarter: his bed, and the police station, where Harriet is brought when she is arrested.</summary>
        [Scene("Central_d3")]
        private static void CentralD3()
        {
            Quadrant quadrant = StoryQuadrant("Central_d3");
            MissionObjectsManager missionObjects = Build.Add<MissionObjectsManager>("MissionObjectsManager", quadrant.Root);
            MissionThing(missionObjects, "CAMA", new Vector2(-4f, 4f), "august_bed").gameObject.SetActive(true);
            LayoutExits(quadrant, "Central_c2", "Poor_d2", "Central_e4");
            AddQuadrantParts(quadrant);
            PoliceStation(quadrant, missionObjects);
        }

        /// <summary>A character that a mission brings into the scene (a mission object, hidden until its state is "on").</summary>
        private static NpcController MissionNpc(MissionObjectsManager manager, string objectName, string name, Vector2 position, bool isAlwaysShadow = false)
        {
            NpcController npc = StoryNpc(name, manager.transform, position, "", isAlwaysShadow);
            npc.gameObject.SetActive(false);
            npc.gameObject.name = objectName;
            MissionObject missionObject = npc.gameObject.AddComponent<MissionObject>();
            Build.Set(missionObject, "m_missionObjectName", objectName);
            Build.Set(missionObject, "m_shadowToSpeak", npc);
            Build.AddTo(manager, "m_SceneMissionObjects", missionObject);
            return npc;
        }
    }
}
