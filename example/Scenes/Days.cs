using UnityEngine;
using Unwilling.Environment;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The days in the city: Arthur's bed, where he sleeps once he is tired; the town hall's clock across the street
        /// from his house; the interludes of the quadrants that have one (their mission objects, off until one
        /// takes place); and the policeman who comes to Arthur's door on the rich Saturday.
        /// </summary>
        [QuadrantPart]
        private static void DaysParts(Quadrant quadrant)
        {
            switch (quadrant.Name)
            {
                case "Rich_a3":
                    Usable(quadrant.Home.FirstFloor.transform.Find("Bed_Henry").gameObject, "Bed_Henry", new Vector2(1.6f, 1.2f));
                    TownHallClock(quadrant.Root, quadrant.Home.Exterior.transform.position + new Vector3(6f, 3f, 0f));
                    MissionObjectsManager missionObjects = Interludes(quadrant.Root, ("INTERLUDIO_CORTEJO", quadrant.Home.Exterior.transform.position + new Vector3(-3f, -3f, 0f)));
                    // The policeman who comes for Arthur on the rich Saturday
                    MissionNpc(missionObjects, "Policeman_Saturday", "POLICEMAN", quadrant.Home.Exterior.transform.position + new Vector3(4f, -5f, 0f), true);
                    break;
                case "Central_b4":
                    Interludes(quadrant.Root, ("INTERLUDIO_PREGONERO", new Vector3(96f, -12f, 0f)));
                    break;
            }
        }

        /// <summary>
        /// Makes an object already in the scene one that the player looks at and uses with A: the trigger around it,
        /// where the player stands to use it, and the name of its description (its Ink knot).
        /// </summary>
        public static InteractableObject Usable(GameObject go, string name, Vector2 size)
        {
            go.tag = "InteractableObject";
            BoxCollider2D area = go.AddComponent<BoxCollider2D>();
            area.size = size;
            area.isTrigger = true;
            InteractableObject interactable = go.AddComponent<InteractableObject>();
            interactable.ObjectName = name;
            return interactable;
        }

        /// <summary>The clock's face and its two hands, which TownHallClock turns by the game's hour and minute.</summary>
        private static TownHallClock TownHallClock(Transform parent, Vector3 position)
        {
            SpriteRenderer face = Build.Add<SpriteRenderer>("Town_Hall_Clock", parent);
            face.sprite = Build.Sprite("town_hall_clock");
            face.transform.position = position;
            SpriteRenderer hours = Build.Add<SpriteRenderer>("Needle_Hours", face.transform);
            hours.sprite = Build.Sprite("town_hall_clock_needle_hours");
            SpriteRenderer minutes = Build.Add<SpriteRenderer>("Needle_Minutes", face.transform);
            minutes.sprite = Build.Sprite("town_hall_clock_needle_minutes");
            TownHallClock clock = face.gameObject.AddComponent<TownHallClock>();
            Build.Set(clock, "m_needleHours", hours.transform);
            Build.Set(clock, "m_needleMinutes", minutes.transform);
            return clock;
        }

        /// <summary>
        /// The scene's interludes (InterludeDataSO names them): each a mission object of its name, inactive until
        /// InterludeManager sets it on, held by the scene's MissionObjectsManager.
        /// </summary>
        private static MissionObjectsManager Interludes(Transform parent, params (string name, Vector3 position)[] interludes)
        {
            MissionObjectsManager manager = Build.Object("Interludes", parent, false).AddComponent<MissionObjectsManager>();
            foreach ((string name, Vector3 position) in interludes)
            {
                GameObject go = Build.Object(name, manager.transform, false);
                go.transform.position = position;
                go.AddComponent<SpriteRenderer>().sprite = Build.Sprite(name.ToLowerInvariant());
                MissionObject missionObject = go.AddComponent<MissionObject>();
                Build.Set(missionObject, "m_missionObjectName", name);
                Build.AddTo(manager, "m_SceneMissionObjects", missionObject);
            }
            manager.gameObject.SetActive(true);
            return manager;
        }
    }
}
