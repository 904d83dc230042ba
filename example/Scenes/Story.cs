using System.Linq;
using Pathfinding;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.ScriptableObjects;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The story's parts of the city scenes of others: Lucas in the street before Arthur's house, the exit from
        /// Arthur's quarter to the theater's (north-west), and the market square's exit to the centre (south-east).
        /// </summary>
        [QuadrantPart]
        private static void StoryParts(Quadrant quadrant)
        {
            switch (quadrant.Name)
            {
                case "Rich_a3":
                    // In the street, a few steps south of the house's door
                    StoryNpc("LUCAS", quadrant.Root, (Vector2)quadrant.Home.Exterior.transform.position + new Vector2(-0.45f, -5.2f));
                    LayoutExits(quadrant, "Rich_a1");
                    break;
                case "Central_b2":
                    LayoutExits(quadrant, "Central_c2");
                    break;
            }
        }

        /// <summary>A quadrant of the story's places: its base (BuildQuadrant) inside the edges of a city's quadrant.</summary>
        public static Quadrant StoryQuadrant(string name)
        {
            Quadrant quadrant = BuildQuadrant(name, Vector2.zero, new Vector2(30f, 20f));
            Edges(quadrant, Vector2.zero, 24f);
            return quadrant;
        }

        /// <summary>The exits of a quadrant to the neighbours given, each in the edge where the city's layout (City_Nodes_Data) has it.</summary>
        public static void LayoutExits(Quadrant quadrant, params string[] neighbours)
        {
            CityNodesDataSO.CityNode node = Assets.Load<CityNodesDataSO>("City_Nodes_Data").CityNodes.Single(n => n.quadrantName == quadrant.Name);
            foreach (string neighbour in neighbours)
            {
                Exit(quadrant, neighbour, node.quadrantNeighbours.Single(n => n.name == neighbour).direction);
            }
        }

        /// <summary>
        /// A character that the player talks to with A: BuildNpc's body, standing (its NpcRoaming, which the end of a
        /// conversation asks for, stays STANDING), with the trigger around it that the player's interactions look
        /// for (tag InteractableNPC, on a child of the NPC).
        /// </summary>
        public static NpcController StoryNpc(string name, Transform parent, Vector2 position, string knot = "", bool isAlwaysShadow = false)
        {
            NpcController npc = BuildNpc(name, parent, position, knot, isAlwaysShadow);
            npc.gameObject.SetActive(false);
            npc.gameObject.layer = Solid;
            npc.gameObject.AddComponent<Seeker>();
            Build.Set(npc.gameObject.AddComponent<NpcRoaming>(), "m_roamState", NpcRoaming.RoamState.STANDING);
            GameObject interaction = Build.Object("Interaction", npc.transform);
            interaction.tag = "InteractableNPC";
            CircleCollider2D area = interaction.AddComponent<CircleCollider2D>();
            area.isTrigger = true;
            area.radius = 1.2f;
            area.offset = new Vector2(0f, -0.8f);
            npc.gameObject.SetActive(true);
            return npc;
        }

        /// <summary>A mission object (hidden until its state is "on") under the scene's MissionObjectsManager.</summary>
        public static MissionObject MissionThing(MissionObjectsManager manager, string name, Vector2 position, string sprite = null)
        {
            GameObject go = Build.Object(name, manager.transform, false);
            go.transform.position = position;
            go.AddComponent<SpriteRenderer>().sprite = Build.Sprite(sprite ?? name.ToLowerInvariant());
            MissionObject missionObject = go.AddComponent<MissionObject>();
            Build.Set(missionObject, "m_missionObjectName", name);
            Build.AddTo(manager, "m_SceneMissionObjects", missionObject);
            return missionObject;
        }
    }
}
