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
            cinematic.AddComponent<PlayableDirector>().playableAsset = new TimelineAsset { name = "Calamity_Timeline", fixedDuration = 12.0 };
            Build.Set(cinematic.AddComponent<EndingCinematic>(), "m_endingMusic", "event:/Music/Ending");
            cinematic.SetActive(true);
        }

        /// <summary>
        /// The city's edge, in the park: the road out (ExitTheCityTrigger) to the south-east, towards which the camera
        /// opens as the player comes near.
        /// </summary>
        [Scene("Poor_h4")]
        private static void PoorH4()
        {
            Quadrant quadrant = BuildQuadrant("Poor_h4", new Vector2(-20f, -80f), new Vector2(25f, 15f));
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
    }
}
