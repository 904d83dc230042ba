using UnityEngine;
using Unwilling.Environment;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>Arthur's house: the bed, where he sleeps once he is tired.</summary>
        [QuadrantPart]
        private static void DaysParts(Quadrant quadrant)
        {
            switch (quadrant.Name)
            {
                case "Rich_a3":
                    Interactable(quadrant.Home.FirstFloor.transform.Find("Bed_Henry").gameObject, "Bed_Henry", new Vector2(1.6f, 1.2f));
                    break;
            }
        }

        /// <summary>
        /// Makes an object of the scene one that the player looks at and uses with A: the trigger around it, where the
        /// player stands to use it, and the name of its description (its Ink knot).
        /// </summary>
        public static InteractableObject Interactable(GameObject go, string name, Vector2 size)
        {
            go.tag = "InteractableObject";
            BoxCollider2D area = go.AddComponent<BoxCollider2D>();
            area.size = size;
            area.isTrigger = true;
            InteractableObject interactable = go.AddComponent<InteractableObject>();
            interactable.ObjectName = name;
            return interactable;
        }
    }
}
