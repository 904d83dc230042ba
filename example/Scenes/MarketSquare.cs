using UnityEngine;
using Unwilling.Environment;
using Unwilling.Isometric;
using Unwilling.Transitions;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The market square (a quadrant of the centre): Harriet's stall, north of where the carriage stops, and the
        /// street to Arthur's quarter at the south-west. Only what the shop and the map's travels need.
        /// </summary>
        [Scene("Central_b2")]
        private static void MarketSquare()
        {
            Quadrant quadrant = BuildQuadrant("Central_b2", new Vector2(0f, 0f), new Vector2(20f, 15f));

            GameObject stall = Build.Object("Harriet_Stall", quadrant.Root);
            stall.transform.position = new Vector3(0f, 1.5f, 0f);
            stall.AddComponent<SpriteRenderer>().sprite = Build.Sprite("harriet_stall");
            GameObject counter = Build.Object("Counter", stall.transform);
            counter.tag = "InteractableObject";
            BoxCollider2D counterCollider = counter.AddComponent<BoxCollider2D>();
            counterCollider.isTrigger = true;
            counterCollider.size = new Vector2(3f, 3f);
            Build.Set(counter.AddComponent<InteractableObject>(), "m_objectName", "harriet_stall");

            Street(quadrant, "Rich_a3", new Vector2(-8f, -5f), IsoVector2.IsoDir.SW);
            AddQuadrantParts(quadrant);
        }

        /// <summary>Arthur's quarter: its street to the market square, at its north-east edge.</summary>
        [QuadrantPart]
        private static void StreetToTheMarket(Quadrant quadrant)
        {
            if (quadrant.Name == "Rich_a3")
            {
                Exit(quadrant, "Central_b2", IsoVector2.IsoDir.NE);
            }
        }

        /// <summary>An edge of a quadrant that the player walks through into the next one.</summary>
        private static void Street(Quadrant quadrant, string targetScene, Vector2 position, IsoVector2.IsoDir direction)
        {
            GameObject exit = Build.Object("Street_To_" + targetScene, quadrant.Root);
            exit.transform.position = position;
            BoxCollider2D exitCollider = exit.AddComponent<BoxCollider2D>();
            exitCollider.isTrigger = true;
            exitCollider.size = new Vector2(1f, 4f);
            SceneChangeCollider sceneChange = exit.AddComponent<SceneChangeCollider>();
            Build.Set(sceneChange, "m_targetScene", targetScene);
            Build.Set(sceneChange, "m_direction", direction);
            Build.AddTo(quadrant.Transitions, "m_sceneChangeColliders", sceneChange);
        }
    }
}
