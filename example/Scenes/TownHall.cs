using UnityEngine;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Interior;
using Unwilling.Isometric;
using Unwilling.Missions;
using Unwilling.ScriptableObjects;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>The street between August's quarter and the town hall's.</summary>
        [Scene("Central_e4")]
        private static void CentralE4()
        {
            Quadrant quadrant = StoryQuadrant("Central_e4");
            LayoutExits(quadrant, "Central_d3", "Central_e5");
            AddQuadrantParts(quadrant);
        }

        /// <summary>
        /// The town hall's quadrant: the town hall with Mayor Wallace's office, where Wallace works all day (his
        /// routine; the office shows him at his desk while he is in it) and where a panel of the wall hides Dana's
        /// secret door; on the rich Saturday the player is brought into it (SaturdayWallaceTalk).
        /// </summary>
        [Scene("Central_e5")]
        private static void CentralE5()
        {
            Quadrant quadrant = StoryQuadrant("Central_e5");
            Venue townHall = BuildVenue(quadrant, "Town_Hall", "Interior_Townhall_Wallace_Office", InteriorManager.InteriorToTransition.TOWNHALL,
                new Vector2(0f, 6f), None<InteriorTimetableDataSO>());
            Transform office = townHall.Interior.transform;

            NpcController wallace = StoryNpc("WALLACE", office, new Vector2(1.5f, 7f));
            Build.Set(wallace.GetComponent<NpcRoaming>(), "m_currentInterior", office.name);
            wallace.gameObject.SetActive(false);
            CheckIfNPCIsInRoom deskCheck = Build.Add<CheckIfNPCIsInRoom>("Wallace_Desk_Check", townHall.Manager.transform.parent);
            Build.Set(deskCheck, "m_npcToActivate", wallace.gameObject);
            Build.Set(deskCheck, "m_interiorToCheck", office.name);

            GameObject panel = Thing("PUERTA_SECRETA_DANA", office, new Vector2(-3.5f, 8f), "dana_secret_door");
            AnimationClip open = new AnimationClip { name = "OpenDoor", length = 1f, sprite = Build.Sprite("dana_secret_door_open") };
            panel.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { open } };
            Build.Set(Build.Add<DanaSecretDoorManager>("DanaSecretDoorManager", townHall.Manager.transform.parent), "m_danaSecretDoorAnimator", panel.GetComponent<Animator>());

            LayoutExits(quadrant, "Central_e4");
            AddQuadrantParts(quadrant);

            // Wallace's routine: from the town hall's door to his desk
            AreaRoamManager roaming = quadrant.Root.GetComponentInChildren<AreaRoamManager>(true);
            Build.AddTo(roaming, "m_interiorEntries", townHall.Door);
            Node("Node_Wallace_Desk", roaming.transform.parent, new Vector2(1.5f, 7f), AreaNode.NodeType.SPAWN, "WALLACE_DESK",
                IsoVector2.IsoDir.S, roaming, "m_npcInteriorNodes");
            // After the roaming, which has placed Wallace when it brings the player in
            SaturdayWallaceTalk saturday = Build.Add<SaturdayWallaceTalk>("SaturdayWallaceTalk", quadrant.Root);
            Build.Set(saturday, "m_betweenSprite", townHall.Between);
            Build.Set(saturday, "m_exteriorCol", townHall.Exterior);
            Build.Set(saturday, "m_interior", townHall.Interior);

            // The scene's camera looks at the town hall, where the rich Saturday brings the player (in the frame that
            // loads it the camera of the scene left is still the main one); the quadrant stands where that puts the
            // player in the office, at (93.34, 51.41)
            quadrant.Camera.transform.position = new Vector3(0f, 6f, -10f);
            Vector3 offset = new Vector2(93.34f, 51.41f) - new Vector2(-1f, 5.5f);
            quadrant.Root.position += offset;
            quadrant.Camera.transform.position += offset;
        }
    }
}
