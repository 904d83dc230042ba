using UnityEngine;
using UnityEngine.Playables;
using Pathfinding;
using Unwilling.Burial;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Isometric;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Saul's burial in the church (mission entierro_saul_iglesia, before half past twelve): its mourners, the
        /// bishop and the elevator that takes the coffin down, which BurialPlayManager plays by its timeline (the
        /// bishop goes down with it), and the pew where the player who comes in sits through it.
        /// </summary>
        public static void SaulsBurial(Quadrant quadrant, Venue church)
        {
            GameObject ceremony = Build.Object("Burial_Ceremony", church.Interior.transform, false);
            SpriteRenderer mourners = Build.Add<SpriteRenderer>("Mourners", ceremony.transform);
            mourners.sprite = Build.Sprite("church_burial_mourners");
            mourners.transform.position = new Vector2(0f, 6.2f);
            SpriteRenderer elevator = Build.Add<SpriteRenderer>("Burial_Elevator", ceremony.transform);
            elevator.sprite = Build.Sprite("church_burial_elevator");
            elevator.transform.position = new Vector2(0f, 7.6f);
            Build.Add<SpriteRenderer>("Saul_Coffin", elevator.transform).sprite = Build.Sprite("saul_coffin");
            SpriteRenderer bishop = Build.Add<SpriteRenderer>("Bishop", ceremony.transform);
            bishop.sprite = Build.Sprite("npc_bishop");
            bishop.transform.position = new Vector2(1.2f, 8.2f);
            bishop.gameObject.AddComponent<IsometricMovingObject>();

            GameObject play = Build.Object("Burial_Play", ceremony.transform);
            play.AddComponent<PlayableDirector>().playableAsset = Act("Saul_Burial", 24f);
            BurialPlayManager manager = play.AddComponent<BurialPlayManager>();
            Build.Set(manager, "m_parentGobj", ceremony);
            Build.Set(manager, "m_bishopNPCTrans", bishop.transform);
            Build.Set(manager, "m_elevatorTrans", elevator.transform);
            Build.Set(manager, "m_spriteRendOver", church.Exterior.GetComponent<SpriteRenderer>());
            Build.Set(manager, "m_mainCamera", quadrant.CameraManager);
            ceremony.SetActive(true);

            AreaRoamManager roaming = quadrant.Root.GetComponentInChildren<AreaRoamManager>(true);
            Node("Node_Church_Pew", roaming.transform.parent, new Vector2(-2f, 5.2f), AreaNode.NodeType.TELEPORT, "CHURCH_PLAYER_SIT",
                IsoVector2.IsoDir.SE, roaming, "m_teleportHelpers");
        }

        /// <summary>
        /// The burial's end in the animals' cemetery, around the place under the tree where it brings the player: the
        /// grave dug that morning, the ceremony at it (the bishop, who speaks, the mourners, and the gravekeeper, who
        /// walks to the grave when it starts; its timeline plays from then) and Saul's tomb after it.
        /// </summary>
        public static void SaulsGrave(Quadrant quadrant, Vector2 player)
        {
            MissionObjectsManager missionObjects = Build.Add<MissionObjectsManager>("MissionObjectsManager", quadrant.Root);
            SpriteRenderer tree = Build.Add<SpriteRenderer>("Cemetery_Tree", quadrant.Root);
            tree.sprite = Build.Sprite("cemetery_tree");
            tree.transform.position = player + new Vector2(-0.6f, 0.8f);
            Vector2 grave = player + new Vector2(0f, 1.4f);
            MissionThing(missionObjects, "CHURCH_BURIAL_HOLE", grave, "grave_dug");
            MissionThing(missionObjects, "SAUL_TOMB", grave, "saul_tomb");

            GameObject ceremony = Build.Object("CEMENTERY_BURIAL_CEREMONY", missionObjects.transform, false);
            ceremony.transform.position = grave;
            ceremony.AddComponent<SpriteRenderer>().sprite = Build.Sprite("grave_with_coffin");
            SpriteRenderer mourners = Build.Add<SpriteRenderer>("Mourners", ceremony.transform);
            mourners.sprite = Build.Sprite("cemetery_mourners");
            mourners.transform.position = grave + new Vector2(-1.6f, 0.2f);
            NpcController bishop = StoryNpc("BISHOP", ceremony.transform, grave + new Vector2(1.3f, 0.3f), "ENTIERRO_SAUL_CEMENTERIO", true);

            Gravekeeper(ceremony.transform, grave + new Vector2(4f, -1.5f), grave + new Vector2(1f, -0.6f));

            ceremony.AddComponent<PlayableDirector>().playableAsset = Act("Cemetery_Burial", 20f);
            ceremony.AddComponent<ActivatePlayableDirector>();
            MissionObject missionObject = ceremony.AddComponent<MissionObject>();
            Build.Set(missionObject, "m_missionObjectName", "CEMENTERY_BURIAL_CEREMONY");
            Build.Set(missionObject, "m_shadowToSpeak", bishop);
            Build.AddTo(missionObjects, "m_SceneMissionObjects", missionObject);
        }

        /// <summary>
        /// The gravekeeper, drawn in eight directions, who walks to the grave when he comes into the scene (NpcGoTo): a
        /// character whose Seeker answers his paths before he looks for them again, as the roaming prefabs' do.
        /// </summary>
        private static void Gravekeeper(Transform parent, Vector2 position, Vector2 destination)
        {
            GameObject go = NpcBody("GRAVEKEEPER", parent, position);
            go.AddComponent<Seeker>();
            go.AddComponent<CharacterMovement>();
            go.AddComponent<CharacterEightDirectionsAnimationController>();
            go.AddComponent<NpcRoaming>();
            NpcController npc = go.AddComponent<NpcController>();
            Build.Set(npc, "m_npcName", "GRAVEKEEPER");
            Build.Set(npc, "m_isAlwaysShadow", true);
            go.AddComponent<NpcGoTo>().Destination = destination;
            go.SetActive(true);
        }
    }
}
