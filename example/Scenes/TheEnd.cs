using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Unwilling.Camera;
using Unwilling.Environment;
using Unwilling.Missions;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The last day: the square where the player wakes on the morning after the twentieth (PlayerInitPlacer), and
        /// the bench beside it where, sitting, Arthur waits for the end (BANCO_FINAL).
        /// </summary>
        [Scene("Last_day")]
        private static void LastDay()
        {
            Quadrant quadrant = BuildQuadrant("Last_day", new Vector2(60f, 140f), new Vector2(20f, 12f));
            PlayerInitPlacer placer = Build.Add<PlayerInitPlacer>("PlayerInitPlacer", quadrant.Root);
            placer.transform.position = new Vector3(60f, 140f, 0f);
            Build.Set(placer, "mainCamera", quadrant.Camera);
            Build.Set(placer, "m_betweenSprite", Build.Add<SpriteRenderer>("Square_Between", quadrant.Root));

            // The bench, north-east of where he wakes: he sits on it facing south-west
            Bench(quadrant.Root, (Vector2)placer.transform.position + new Vector2(1.2f, 0.9f));
            AddQuadrantParts(quadrant);
        }

        /// <summary>The calamity: the ending's cinematic (its timeline), after which the ending is stored and the credits roll.</summary>
        [Scene("Calamity")]
        private static void Calamity()
        {
            UnityEngine.Camera camera = Build.Add<UnityEngine.Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0f, 0f, -10f);
            Build.Add<SpriteRenderer>("Calamity").sprite = Build.Sprite("calamity");

            GameObject cinematic = Build.Object("Ending_Cinematic", null, false);
            TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            timeline.name = "Calamity_Timeline";
            timeline.fixedDuration = 12.0;
            cinematic.AddComponent<PlayableDirector>().playableAsset = timeline;
            Build.Set(cinematic.AddComponent<EndingCinematic>(), "m_endingMusic", "event:/Music/Ending");
            cinematic.SetActive(true);
        }

        /// <summary>
        /// The city's edge, in the park: the street from Poor_g4 at the north-west, the road out (ExitTheCityTrigger)
        /// at the south-east, towards which the camera opens as the player comes near.
        /// </summary>
        [Scene("Poor_h4")]
        private static void PoorH4()
        {
            Quadrant quadrant = BuildQuadrant("Poor_h4", new Vector2(-20f, -80f), new Vector2(25f, 15f));
            Edges(quadrant, new Vector2(-20f, -80f), 28f);
            LayoutExits(quadrant, "Poor_g4");
            GameObject exit = Build.Object("Exit_The_City", quadrant.Root, false);
            exit.transform.position = new Vector3(-8f, -88f, 0f);
            exit.AddComponent<SpriteRenderer>().sprite = Build.Sprite("city_exit_road");
            BoxCollider2D road = exit.AddComponent<BoxCollider2D>();
            road.size = new Vector2(8f, 2f);
            road.isTrigger = true;
            exit.AddComponent<ExitTheCityTrigger>();
            exit.SetActive(true);

            CameraZoomOutExitCity zoom = quadrant.Camera.gameObject.AddComponent<CameraZoomOutExitCity>();
            Build.Set(zoom, "m_camera", quadrant.Camera);
            Build.Set(zoom, "m_pointToCheckDistance", exit.transform);
            Build.Set(zoom, "m_aditionalMaxCameraZoom", 3f);
            Build.Set(zoom, "m_distanceToStartZoom", 12f);
            Build.Set(zoom, "m_distanceToFinishZoom", 2f);
            AddQuadrantParts(quadrant);
        }

        /// <summary>A street of the poor quarter, between the square of Poor_d2 and the city's edge.</summary>
        [Scene("Poor_e3")]
        private static void PoorE3()
        {
            PlainStreet("Poor_e3", "Poor_d2", "Poor_g3");
        }

        /// <summary>The park, on the way to the city's edge.</summary>
        [Scene("Poor_g3")]
        private static void PoorG3()
        {
            PlainStreet("Poor_g3", "Poor_e3", "Poor_g4");
        }

        /// <summary>The park's end, before the city's edge.</summary>
        [Scene("Poor_g4")]
        private static void PoorG4()
        {
            PlainStreet("Poor_g4", "Poor_g3", "Poor_h4");
        }

        /// <summary>A quadrant of the city with nothing but its streets to the neighbours given (LayoutExits).</summary>
        private static void PlainStreet(string name, params string[] neighbours)
        {
            Quadrant quadrant = StoryQuadrant(name);
            LayoutExits(quadrant, neighbours);
            AddQuadrantParts(quadrant);
        }
    }
}
