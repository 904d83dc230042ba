/*
 * Builds the roaming setup of the city scenes listed in RoamAreas, and the prefabs of the
 * characters that walk it. RoamingParts runs as a [QuadrantPart] and looks up the quadrant's name
 * in that table; a scene without an entry gets nothing. For a listed scene it creates an
 * AreaRoamManager under a "Roaming" object and adds one AreaNode per centre, exit, place, shadow
 * spawn and house, each made by Node and appended to one of the manager's node lists. It then sets
 * the manager's shadow limits and chances, and gives it four shadow prefabs built by ShadowPrefab
 * through NpcPrefab. NpcPrefabs also goes through NpcPrefab: it fills each entry of a
 * PrefabsNPCDataSO, and all its prefabs share one transformation prefab from
 * ShadowTransformationPrefab.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Isometric;
using Unwilling.ScriptableObjects;

namespace Unwilling.Example
{
    /// <summary>Where a city scene's roaming nodes stand: its centre, its exits, its named places and its house doors.</summary>
    public sealed class RoamArea
    {
        /// <summary>
        /// Position of the centre node, the one node of type CENTER.
        /// </summary>
        public Vector2 Center;
        /// <summary>
        /// Full width and height of the rectangular trigger around the centre node; RoamingParts
        /// halves it to get the corners.
        /// </summary>
        public Vector2 CenterSize;
        /// <summary>
        /// Each exit's direction tags the node as its entrance direction and also ends its object
        /// name, as in "Node_Exit_NE".
        /// </summary>
        public (IsoVector2.IsoDir direction, Vector2 position)[] Exits;
        /// <summary>
        /// Named spawn nodes, which carry this name as their node name.
        /// </summary>
        public (string name, Vector2 position)[] Places;
        /// <summary>
        /// Unnamed spawn nodes; they share the manager's spawn list with Places and are told apart
        /// only by their index.
        /// </summary>
        public Vector2[] ShadowSpawns;
        /// <summary>
        /// Door nodes, each with its name and the direction of its entrance; when this is empty,
        /// the shadows' chances of using houses are set to zero.
        /// </summary>
        public (string name, IsoVector2.IsoDir entrance, Vector2 position)[] Houses;
    }

    public static partial class Scenes
    {
        /// <summary>The roaming of the city scenes: the NPCs of the routines and the shadows come and go by these nodes.</summary>
        private static readonly Dictionary<string, RoamArea> RoamAreas = new Dictionary<string, RoamArea>
        {
            {
                "Rich_a3", new RoamArea
                {
                    Center = new Vector2(0f, -5f),
                    CenterSize = new Vector2(8f, 4f),
                    Exits = new[] { (IsoVector2.IsoDir.NE, new Vector2(9.4f, 11f)), (IsoVector2.IsoDir.NW, new Vector2(-14.6f, 8f)), (IsoVector2.IsoDir.SW, new Vector2(-14f, -8f)), (IsoVector2.IsoDir.SE, new Vector2(14f, -8f)) },
                    Places = new[] { ("FOUNTAIN", new Vector2(-2f, -4f)), ("CORNER", new Vector2(9f, -3f)) },
                    ShadowSpawns = new[] { new Vector2(-3f, -6f), new Vector2(3f, -6f) },
                    Houses = new[] { ("EMILY_DOOR", IsoVector2.IsoDir.N, new Vector2(-6f, -0.6f)) }
                }
            },
            {
                "Rich_a4", new RoamArea
                {
                    Center = new Vector2(0f, 0f),
                    CenterSize = new Vector2(6f, 2f),
                    Exits = new[] { (IsoVector2.IsoDir.NE, new Vector2(9f, 4f)) },
                    Places = new (string, Vector2)[0],
                    ShadowSpawns = new[] { new Vector2(-2f, 0f), new Vector2(2f, 0f) },
                    Houses = new (string, IsoVector2.IsoDir, Vector2)[0]
                }
            },
            {
                "Rich_a1", new RoamArea
                {
                    Center = new Vector2(6f, -3f),
                    CenterSize = new Vector2(6f, 2f),
                    Exits = new[] { (IsoVector2.IsoDir.SE, new Vector2(12.5f, -4f)) },
                    Places = new (string, Vector2)[0],
                    ShadowSpawns = new[] { new Vector2(4f, -3f), new Vector2(8f, -3f) },
                    Houses = new (string, IsoVector2.IsoDir, Vector2)[0]
                }
            },
            {
                "Central_a2", new RoamArea
                {
                    Center = new Vector2(0f, -4f),
                    CenterSize = new Vector2(8f, 3f),
                    Exits = new[] { (IsoVector2.IsoDir.NE, new Vector2(10.5f, 5.5f)) },
                    Places = new (string, Vector2)[0],
                    ShadowSpawns = new[] { new Vector2(-4f, -4f), new Vector2(4f, -4f) },
                    Houses = new (string, IsoVector2.IsoDir, Vector2)[0]
                }
            },
            {
                "Central_e5", new RoamArea
                {
                    Center = new Vector2(0f, -4f),
                    CenterSize = new Vector2(8f, 3f),
                    Exits = new[] { (IsoVector2.IsoDir.NW, new Vector2(-10.5f, 5.5f)) },
                    Places = new (string, Vector2)[0],
                    ShadowSpawns = new[] { new Vector2(-4f, -4f), new Vector2(4f, -4f) },
                    Houses = new (string, IsoVector2.IsoDir, Vector2)[0]
                }
            },
            {
                "Rich_c1", new RoamArea
                {
                    Center = new Vector2(0f, -1f),
                    CenterSize = new Vector2(8f, 2f),
                    Exits = new[] { (IsoVector2.IsoDir.NW, new Vector2(-14f, 2f)), (IsoVector2.IsoDir.SE, new Vector2(12f, -5f)) },
                    Places = new (string, Vector2)[0],
                    ShadowSpawns = new[] { new Vector2(-3f, -1f), new Vector2(3f, -1f) },
                    Houses = new (string, IsoVector2.IsoDir, Vector2)[0]
                }
            }
        };

        /// <summary>
        /// A city scene's AreaRoamManager, with its nodes and the shadows it sends around (a citizen of the district,
        /// and a policeman when Wallace has asked for more police).
        /// </summary>
        [QuadrantPart]
        private static void RoamingParts(Quadrant quadrant)
        {
            // A scene missing from the table, such as "Central_b2", gets no roaming manager, no
            // nodes and no shadows.
            if (!RoamAreas.TryGetValue(quadrant.Name, out RoamArea area))
            {
                return;
            }
            // One container under the quadrant's root holds the manager and every node.
            Transform root = Build.Object("Roaming", quadrant.Root).transform;
            // The manager is only activated at the end of the method, after its node lists,
            // chances and prefabs are all set.
            AreaRoamManager manager = Build.Object("AreaRoamManager", root, false).AddComponent<AreaRoamManager>();
            Build.Set(manager, "m_cityNodesDataSO", Assets.Load<CityNodesDataSO>("City_Nodes_Data"));

            // The centre node has no name and a Zero direction, and it is listed in m_centerNodes.
            AreaNode center = Node("Node_Center", root, area.Center, AreaNode.NodeType.CENTER, "", IsoVector2.IsoDir.Zero, manager, "m_centerNodes");
            PolygonCollider2D polygon = center.gameObject.AddComponent<PolygonCollider2D>();
            polygon.isTrigger = true;
            // For Rich_a3, CenterSize (8, 4) gives half (4, 2).
            Vector2 half = area.CenterSize / 2f;
            // The corners go clockwise from top-left and are local to the node; for Rich_a3 they
            // are (-4, 2), (4, 2), (4, -2) and (-4, -2) around the node at (0, -5).
            polygon.points = new[] { new Vector2(-half.x, half.y), new Vector2(half.x, half.y), new Vector2(half.x, -half.y), new Vector2(-half.x, -half.y) };
            Build.Set(center, "m_customCollider", polygon);
            // The radius is the smaller half extent: 2 for Rich_a3 (half 4 by 2), and 1 for
            // Rich_a4 (size 6 by 2).
            Build.Set(center, "m_areaRadius", Mathf.Min(half.x, half.y));
            foreach ((IsoVector2.IsoDir direction, Vector2 position) in area.Exits)
            {
                // The direction enum's name is appended as it stands, so a south-east exit is
                // named "Node_Exit_SE".
                AreaNode exit = Node("Node_Exit_" + direction, root, position, AreaNode.NodeType.EXIT, "", direction, manager, "m_exitNodes");
                CircleCollider2D circle = exit.gameObject.AddComponent<CircleCollider2D>();
                circle.isTrigger = true;
                Build.Set(exit, "m_circleCollider", circle);
                // Every exit gets the same trigger radius of 1, whatever its scene.
                Build.Set(exit, "m_areaRadius", 1f);
            }
            foreach ((string name, Vector2 position) in area.Places)
            {
                // Named places become SPAWN nodes that face SW and carry their name, for example
                // "Node_FOUNTAIN" with the node name "FOUNTAIN".
                Node("Node_" + name, root, position, AreaNode.NodeType.SPAWN, name, IsoVector2.IsoDir.SW, manager, "m_spawnNodes");
            }
            for (int i = 0; i < area.ShadowSpawns.Length; i++)
            {
                // Shadow spawns are numbered by index (Node_Spawn_0, Node_Spawn_1) and have an
                // empty node name.
                Node("Node_Spawn_" + i, root, area.ShadowSpawns[i], AreaNode.NodeType.SPAWN, "", IsoVector2.IsoDir.SW, manager, "m_spawnNodes");
            }
            foreach ((string name, IsoVector2.IsoDir entrance, Vector2 position) in area.Houses)
            {
                // House nodes go to m_npcHouseNodes with the door's own entrance direction, unlike
                // the spawn nodes, which always face SW.
                Node("Node_House_" + name, root, position, AreaNode.NodeType.HOUSE, name, entrance, manager, "m_npcHouseNodes");
            }

            // At most 3 shadows at once; the scene starts with between 1 and 3 already in it.
            Build.Set(manager, "m_maxConcurrentShadows", 3);
            Build.Set(manager, "m_minShadowsAlreadyInScene", 1);
            Build.Set(manager, "m_maxShadowsAlreadyInScene", 3);
            // The wait before a new shadow appears lies between 10 and 20.
            Build.Set(manager, "m_minTimeForShadowToAppear", 10f);
            Build.Set(manager, "m_maxTimeForShadowToAppear", 20f);
            // Shadows come from houses and go into them only where there are houses
            Build.Set(manager, "m_chanceShadowEnterFromHouse", area.Houses.Length > 0 ? 30f : 0f);
            // Of the listed scenes only Rich_a3 has a house, so it alone gets 30 here and in the
            // line above; every other scene gets 0.
            Build.Set(manager, "m_chanceShadowExitIntoHouse", area.Houses.Length > 0 ? 30f : 0f);
            // The chance that a shadow keeps roaming is the same 50 in every scene.
            Build.Set(manager, "m_chanceShadowStaysRoaming", 50f);
            // The district is read from the name's prefix: "Rich_c1" gets 100 for rich shadows and
            // 0 for the other two. No table entry starts with "Poor", so the poor chance is 0 in
            // every scene this builds.
            Build.Set(manager, "m_chanceRichShadowSpawn", quadrant.Name.StartsWith("Rich") ? 100 : 0);
            Build.Set(manager, "m_chanceCentralShadowSpawn", quadrant.Name.StartsWith("Central") ? 100 : 0);
            Build.Set(manager, "m_chancePoorShadowSpawn", quadrant.Name.StartsWith("Poor") ? 100 : 0);
            // Police shadows have their own limits: at most 2 at once, and between 1 and 2 already
            // in the scene.
            Build.Set(manager, "m_maxConcurrentPoliceShadows", 2);
            Build.Set(manager, "m_minPoliceShadowsAlreadyInScene", 1);
            Build.Set(manager, "m_maxPoliceShadowsAlreadyInScene", 2);
            // The three stranger prefabs differ only in the knot their talk starts from. Each call
            // of RoamingParts builds all four prefabs anew.
            Build.Set(manager, "m_shadowNpcGameObject", ShadowPrefab("NPC_Stranger", "STRANGER", "STRANGER_RICH"));
            Build.Set(manager, "m_shadowCentralNpcGameObject", ShadowPrefab("NPC_Stranger", "STRANGER", "STRANGER_CENTRAL"));
            Build.Set(manager, "m_shadowPoorNpcGameObject", ShadowPrefab("NPC_Stranger", "STRANGER", "STRANGER_POOR"));
            // The policeman's name makes ShadowPrefab give it its own silhouette.
            Build.Set(manager, "m_shadowPoliceNpcGameObject", ShadowPrefab("NPC_Policeman", "POLICEMAN", "POLICEMAN"));
            // Done last, so the manager becomes active only after its nodes and settings are in
            // place.
            manager.gameObject.SetActive(true);

            // Only Rich_a3 gets an extra standing stranger, outside the roaming system.
            if (quadrant.Name == "Rich_a3")
            {
                // A neighbour by Arthur's door, who knows old Saul
                TalkingNpc("STRANGER", quadrant.Root, new Vector2(6f, -0.4f), "STRANGER_RICH", true);
            }
        }

        /// <summary>
        /// Creates a node object at a world position, sets its type, name and entrance direction,
        /// appends it to the manager list named by `list`, and activates it. It returns the node so
        /// that callers can add colliders to it.
        /// </summary>
        private static AreaNode Node(string name, Transform parent, Vector2 position, AreaNode.NodeType type, string nodeName, IsoVector2.IsoDir direction, AreaRoamManager manager, string list)
        {
            GameObject go = Build.Object(name, parent, false);
            go.transform.position = position;
            AreaNode node = go.AddComponent<AreaNode>();
            Build.Set(node, "m_nodeType", type);
            Build.Set(node, "m_nodeName", nodeName);
            Build.Set(node, "m_nodeDirectionEntrance", direction);
            Build.AddTo(manager, list, node);
            go.SetActive(true);
            return node;
        }

        /// <summary>
        /// The prefabs of the NPCs of the routines (Prefabs_NPC_Data), each a character in its shadow form (its own
        /// silhouette) that takes its own once met.
        /// </summary>
        public static void NpcPrefabs(PrefabsNPCDataSO data)
        {
            // One transformation prefab is built here and shared by every entry.
            GameObject transformation = ShadowTransformationPrefab();
            foreach (PrefabsNPCDataSO.NPCPrefabData npc in data.NpcPrefabData)
            {
                // An entry named "MYLES" gets the object "NPC_MYLES", the shadow sprite
                // "npc_myles_shadow" and the normal sprite "npc_myles"; its knot is empty and it
                // is not always a shadow.
                string sprite = "npc_" + npc.name.ToLowerInvariant();
                npc.NPCPrefab = NpcPrefab("NPC_" + npc.name, npc.name, "", false, sprite + "_shadow", transformation, sprite);
            }
        }

        /// <summary>A shadow of the city: always in its shadow form, with the knot that its talk starts from.</summary>
        private static GameObject ShadowPrefab(string objectName, string name, string knot)
        {
            // All strangers share "npc_shadow"; only "POLICEMAN" gets a sprite of its own. With no
            // transformation and no normal sprite, NpcPrefab gives these prefabs no
            // ShadowTransformer.
            string sprite = name == "POLICEMAN" ? "npc_policeman_shadow" : "npc_shadow";
            return NpcPrefab(objectName, name, knot, true, sprite, null, null);
        }

        /// <summary>
        /// A roaming character: body and feet on the collision layer, the Seeker that finds its paths (it answers
        /// before the character asks again), movement, animation, NpcRoaming and NpcController, and the trigger
        /// around it that lets the player talk to it.
        /// </summary>
        private static GameObject NpcPrefab(string objectName, string name, string knot, bool isAlwaysShadow, string sprite, GameObject transformation, string normalSprite)
        {
            // The whole character is assembled inside the callback given to Engine.CreatePrefab.
            return Engine.CreatePrefab(objectName, go =>
            {
                go.tag = "NPC";
                go.layer = LayerMask.NameToLayer("RaycastCollision");
                SpriteRenderer body = go.AddComponent<SpriteRenderer>();
                body.sprite = Build.Sprite(sprite);
                body.sortingLayerName = "Mid-Ground";
                go.AddComponent<Animator>();
                // A gravity scale of zero keeps Physics2D gravity from pulling the body down the
                // screen in this top-down world.
                go.AddComponent<Rigidbody2D>().gravityScale = 0f;
                PolygonCollider2D feet = go.AddComponent<PolygonCollider2D>();
                feet.points = IsometricFeet();
                // The feet sit 0.8 below the pivot, the same offset as the talk trigger below, so
                // both follow the character's feet rather than its sprite centre.
                feet.offset = new Vector2(0f, -0.8f);
                go.AddComponent<IsometricCollider>();
                go.AddComponent<Seeker>();
                Build.Set(go.AddComponent<CharacterMovement>(), "m_globalSpeed", 2f);
                go.AddComponent<CharacterAnimationController>();
                NpcRoaming roaming = go.AddComponent<NpcRoaming>();
                Build.Set(roaming, "m_minWaitTimeInNode", 1f);
                Build.Set(roaming, "m_maxWaitTimeInNode", 3f);
                NpcController npc = go.AddComponent<NpcController>();
                Build.Set(npc, "m_npcName", name);
                Build.Set(npc, "m_npcInkKnot", knot);
                Build.Set(npc, "m_isAlwaysShadow", isAlwaysShadow);
                Build.Set(npc, "m_shadowTransformation", transformation);
                // Only NpcPrefabs passes a normal sprite, so only the routine characters get a
                // ShadowTransformer and a normal-form animator.
                if (normalSprite != null)
                {
                    // T takes it out of its shadow form at once
                    go.AddComponent<ShadowTransformer>();
                    // Ten states: idle and walk, each in five facings from front to back.
                    string[] states = { "Idle_Front", "Idle_Front_Lat", "Idle_Side", "Idle_Back_Lat", "Idle_Back", "Walk_Front", "Walk_Front_Lat", "Walk_Side", "Walk_Back_Lat", "Walk_Back" };
                    Sprite normal = Build.Sprite(normalSprite);
                    // Every clip of the normal form uses the same single sprite, so the character
                    // shows one pose whichever state it is in.
                    Build.Set(npc, "m_normalFormAnimator", new RuntimeAnimatorController { animationClips = states.Select(s => new AnimationClip { name = s, sprite = normal }).ToArray() });
                }

                // The talk trigger lives on a child object with its own tag, apart from the body's
                // "NPC" tag.
                CircleCollider2D talk = Build.Object("Talk_Trigger", go.transform).AddComponent<CircleCollider2D>();
                talk.gameObject.tag = "InteractableNPC";
                talk.isTrigger = true;
                talk.radius = 0.6f;
                talk.offset = new Vector2(0f, -0.8f);
            });
        }

        /// <summary>The burst of smoke of a shadow taking its form: the character shows halfway, the smoke goes at the end.</summary>
        private static GameObject ShadowTransformationPrefab()
        {
            // The transformation clip lasts 1; its two events fire at 0.5 and at 1.
            return Engine.CreatePrefab("Shadow_Transformation", go =>
            {
                go.AddComponent<SpriteRenderer>().sprite = Build.Sprite("shadow_transformation");
                AnimationClip clip = new AnimationClip { name = "Transformation", length = 1f };
                clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "FadeCharacterFromAlpha" });
                clip.AddEvent(new AnimationEvent { time = 1f, functionName = "AnimEnded" });
                // The controller has one clip and starts in it, so the animation plays as soon as
                // the object is active.
                go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { clip }, defaultState = "Transformation" };
                // Only the sound's event path is set here.
                Build.Set(go.AddComponent<ShadowTransformation>(), "m_transformationSound", "event:/SFX/Shadow/Transformation");
            });
        }
    }
}
