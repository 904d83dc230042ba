using System.Collections.Generic;
using UnityEngine;
using Unwilling.Camera;
using Unwilling.Character;
using Unwilling.Isometric;
using Unwilling.ScriptableObjects;
using Unwilling.Transitions;

namespace Unwilling.Example
{
    /// <summary>What the parts of a city scene share while they are built: its root, its camera and its transitions.</summary>
    public sealed class Quadrant
    {
        public string Name;
        public Transform Root;
        public UnityEngine.Camera Camera;
        public CameraManager CameraManager;
        public TransitionManager Transitions;
        public ArthurHome Home;
    }

    public static partial class Scenes
    {
        /// <summary>
        /// A city scene's base: its ground, the main camera that follows the player inside the bounds around the
        /// center, and the TransitionManager that places the player as the scene loads. The parts of the scene
        /// (buildings, exits, NPCs) are added to its Root.
        /// </summary>
        public static Quadrant BuildQuadrant(string name, Vector2 center, Vector2 halfSize)
        {
            Quadrant quadrant = new Quadrant { Name = name, Root = Build.Object(name).transform };
            SpriteRenderer ground = Build.Add<SpriteRenderer>("Ground", quadrant.Root);
            ground.sprite = Build.Sprite(name.ToLowerInvariant() + "_ground");
            ground.transform.position = center;

            GameObject cameraObject = Build.Object("Main Camera", null, false);
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(center.x, center.y, -10f);
            quadrant.Camera = cameraObject.AddComponent<UnityEngine.Camera>();
            quadrant.CameraManager = cameraObject.AddComponent<CameraManager>();
            Build.Set(quadrant.CameraManager, "m_camDataRef", Assets.Load<CameraDataSO>("Camera_Data"));
            Build.Set(quadrant.CameraManager, "m_center", ground.transform);
            Build.Set(quadrant.CameraManager, "m_rightSideBounds", halfSize.x);
            Build.Set(quadrant.CameraManager, "m_leftSideBounds", -halfSize.x);
            Build.Set(quadrant.CameraManager, "m_topSideBounds", halfSize.y);
            Build.Set(quadrant.CameraManager, "m_bottomSideBounds", -halfSize.y);
            cameraObject.SetActive(true);

            quadrant.Transitions = Build.Add<TransitionManager>("TransitionManager", quadrant.Root);
            Build.Set(quadrant.Transitions, "m_sceneCamera", quadrant.Camera);
            GameObject carriage = Build.Object("Carriage", quadrant.Root, false);
            carriage.AddComponent<SpriteRenderer>().sprite = Build.Sprite("carriage");
            Build.Set(quadrant.Transitions, "m_sceneCarriage", carriage);
            return quadrant;
        }

        /// <summary>
        /// A character of the story standing in a scene: body, feet collider, movement and animation, with the knot
        /// that its conversation starts from (empty: InkDataManager's active knot for its name).
        /// </summary>
        public static NpcController BuildNpc(string name, Transform parent, Vector2 position, string knot = "", bool isAlwaysShadow = false)
        {
            GameObject go = NpcBody(name, parent, position);
            go.AddComponent<CharacterMovement>();
            go.AddComponent<CharacterAnimationController>();
            NpcController npc = go.AddComponent<NpcController>();
            Build.Set(npc, "m_npcName", name);
            Build.Set(npc, "m_npcInkKnot", knot);
            Build.Set(npc, "m_npcState", NpcController.NpcState.STOP);
            Build.Set(npc, "m_isAlwaysShadow", isAlwaysShadow);
            go.SetActive(true);
            return npc;
        }

        /// <summary>
        /// A character's body, inactive until its builder has added the rest: its sprite (npc_ + the name), animator,
        /// rigid body and the isometric collider of its feet.
        /// </summary>
        public static GameObject NpcBody(string name, Transform parent, Vector2 position)
        {
            GameObject go = Build.Object("NPC_" + name, parent, false);
            go.transform.position = position;
            go.tag = "NPC";
            SpriteRenderer body = go.AddComponent<SpriteRenderer>();
            body.sprite = Build.Sprite("npc_" + name.ToLowerInvariant());
            body.sortingLayerName = "Mid-Ground";
            go.AddComponent<Animator>();
            go.AddComponent<Rigidbody2D>().gravityScale = 0f;
            PolygonCollider2D feet = go.AddComponent<PolygonCollider2D>();
            feet.points = IsometricFeet();
            feet.offset = new Vector2(0f, -0.8f);
            Build.Set(go.AddComponent<IsometricCollider>(), "m_offset", feet.offset);
            return go;
        }

        /// <summary>
        /// The octagon of a character's feet, as IsometricCollider makes it in the editor (its default height 0.25,
        /// inner and outer vertices at 0.15 and 0.3), points clockwise from the upper left.
        /// </summary>
        public static Vector2[] IsometricFeet()
        {
            const float height = 0.25f, inner = 0.15f, outer = 0.3f;
            return new[]
            {
                new Vector2(-outer, outer * -0.5f + height), new Vector2(-inner, inner * -0.5f + height),
                new Vector2(inner, inner * -0.5f + height), new Vector2(outer, outer * -0.5f + height),
                new Vector2(outer, outer * 0.5f - height), new Vector2(inner, inner * 0.5f - height),
                new Vector2(-inner, inner * 0.5f - height), new Vector2(-outer, outer * 0.5f - height)
            };
        }
    }
}
