using UnityEngine;
using Unwilling.Camera;
using Unwilling.Environment;
using Unwilling.Isometric;
using Unwilling.Transitions;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The market square (a quadrant of the centre): Harriet's stall, and the street back to Arthur's quarter to
        /// the south-west. Only what the shop and the travel by carriage need.
        /// </summary>
        [Scene("Central_b2")]
        private static void MarketSquare()
        {
            UnityEngine.Camera camera = Build.Add<UnityEngine.Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.orthographicSize = 5f;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            CameraManager cameraManager = camera.gameObject.AddComponent<CameraManager>();
            Build.Set(cameraManager, "m_center", Build.Object("Camera_Center").transform);
            Build.Set(cameraManager, "m_rightSideBounds", 20f);
            Build.Set(cameraManager, "m_leftSideBounds", -20f);
            Build.Set(cameraManager, "m_topSideBounds", 15f);
            Build.Set(cameraManager, "m_bottomSideBounds", -15f);

            Build.Add<SpriteRenderer>("Market_Ground").sprite = Build.Sprite("central_b2_market_square");

            // Harriet's stall, north of the place where the carriage stops: A facing it opens her shop
            GameObject stall = Build.Object("Harriet_Stall");
            stall.transform.position = new Vector3(0f, 1.5f, 0f);
            stall.AddComponent<SpriteRenderer>().sprite = Build.Sprite("harriet_stall");
            GameObject counter = Build.Object("Counter", stall.transform);
            counter.tag = "InteractableObject";
            BoxCollider2D counterCollider = counter.AddComponent<BoxCollider2D>();
            counterCollider.isTrigger = true;
            counterCollider.size = new Vector2(3f, 3f);
            Build.Set(counter.AddComponent<InteractableObject>(), "m_objectName", "harriet_stall");

            // The street to Arthur's quarter
            GameObject exit = Build.Object("Exit_To_Rich_a3");
            exit.transform.position = new Vector3(-8f, -5f, 0f);
            BoxCollider2D exitCollider = exit.AddComponent<BoxCollider2D>();
            exitCollider.isTrigger = true;
            exitCollider.size = new Vector2(1f, 4f);
            SceneChangeCollider sceneChange = exit.AddComponent<SceneChangeCollider>();
            Build.Set(sceneChange, "m_targetScene", "Rich_a3");
            Build.Set(sceneChange, "m_direction", IsoVector2.IsoDir.SW);

            TransitionManager transition = Build.Add<TransitionManager>("TransitionManager");
            Build.AddTo(transition, "m_sceneChangeColliders", sceneChange);
            Build.Set(transition, "m_sceneCamera", camera);
        }
    }
}
