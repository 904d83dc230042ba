/*
 * Coordinates scene changes on both sides of a load. The static animated methods store the target
 * in a static field and start a fade to black, and the parameterless ChangeScene overloads later
 * load that stored name. Every ChangeScene raises TransitionActivated if it has subscribers, then
 * passes the name to GameSceneManager. In Start, each scene's instance reads TempDataHolder flags
 * written before the load to place the player, the camera and the fade. Most of these flags are
 * cleared as they are consumed, but TransitionActivated is left for SceneChangeCollider to clear.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Environment;
using Unwilling.Character;
using Unwilling.Hud;
using Unwilling.Isometric;
using Unwilling.Scenes;
using Unwilling.UI;
using Unwilling.Utils;
using DG.Tweening;
using Unwilling.Camera;

namespace Unwilling.Transitions
{
    //Clase que gestiona las transiciones entre escenarios
    public class TransitionManager : MonoBehaviour
    {
        //Variables
        [SerializeField] private List<SceneChangeCollider> m_sceneChangeColliders = new List<SceneChangeCollider>();
        /// <summary>
        /// Passed to GameSceneManager.LoadSceneAudio in Start.
        /// </summary>
        [SerializeField] private List<string> m_audioScenesToLoad = new List<string>();
        
        //CARRIAGE TEST
        [SerializeField]
        private GameObject m_sceneCarriage;

        [SerializeField]
        private UnityEngine.Camera m_sceneCamera;

        /// <summary>
        /// Static, so it survives the scene load and is shared by every instance. It stays empty
        /// until an animated change sets it, so calling a parameterless ChangeScene before then
        /// passes an empty string.
        /// </summary>
        private static string m_targetScene = string.Empty;

        //Variables estáticas
        public static System.Action TransitionActivated;
        /// <summary>
        /// Only instances with a carriage subscribe to this event, and OnDestroy removes the
        /// handler, so the static delegate does not keep a destroyed instance referenced.
        /// </summary>
        public static System.Action EvDeactivateCarriage;

        public delegate void OnSceneLoaded();

        void Start()
        {
            //CARGA ASSETS AUDIO EN ESCENA
            Singleton<GameSceneManager>.Instance.LoadSceneAudio(m_audioScenesToLoad);

            // Falls back to Camera.main when no camera is assigned in the inspector.
            if(m_sceneCamera == null)
            {
                m_sceneCamera = UnityEngine.Camera.main;
            }
            
            if(m_sceneCarriage != null)
            {
                EvDeactivateCarriage += DeactivateCarriage;
            }

            // The flags are checked in this fixed order, and more than one block can run in the
            // same Start.
            if(TempDataHolder.TransitionActivated)
            {
                GeneratePlayer();
            }
        
            if(TempDataHolder.TeleportActivated)
            {
                TempDataHolder.TeleportActivated = false;
                ActivateCarriage();
                m_sceneCamera.transform.position = new Vector3(Singleton<PlayerController>.Instance.transform.position.x, Singleton<PlayerController>.Instance.transform.position.y, m_sceneCamera.transform.position.z);
                m_sceneCamera.GetComponent<CameraManager>().StartPlayerFollow(Singleton<PlayerController>.Instance.transform);
                FadeTransition.FadeFromBlack();
            }

            //Reactivar cámara
            if(TempDataHolder.ReactivateCamera)
            {
                TempDataHolder.ReactivateCamera = false;
                m_sceneCamera.GetComponent<CameraManager>().StartPlayerFollow(Singleton<PlayerController>.Instance.transform);
            }

            //Instanciar player en puertas interiores
            if(TempDataHolder.InstantiatePlayerAtInteriorDoor)
            {
                TempDataHolder.InstantiatePlayerAtInteriorDoor = false;
                AreaRoamManager.EvPlacePlayerAtDoor();
            }
            
            //Animación FadeFromBlack 
            if(TempDataHolder.InstantiateLoadPlayer)
            {
                //Reposicionar cámara en player
                TempDataHolder.InstantiateLoadPlayer = false;
                m_sceneCamera.transform.position = new Vector3(Singleton<PlayerController>.Instance.transform.position.x, Singleton<PlayerController>.Instance.transform.position.y, m_sceneCamera.transform.position.z);
                m_sceneCamera.GetComponent<CameraManager>().StartPlayerFollow(Singleton<PlayerController>.Instance.transform);

                // The HUD shows at once, but free roam is enabled only after 0.8 seconds, whenever
                // the fade finishes.
                HudButtons.EvShowHud();
                DOTween.Sequence().AppendInterval(0.8f).AppendCallback(delegate()
                    {
                        Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                    });
                FadeTransition.FadeFromBlack();
            }
        }

        private void OnDestroy()
        {
            
            if(m_sceneCarriage != null)
            {
                EvDeactivateCarriage -= DeactivateCarriage;
            }
        }

        public static void ChangeScene()
        {
            ChangeScene(m_targetScene);
        }

        public static void ChangeScene(OnSceneLoaded callbackAnimComplete)
        {
            ChangeScene(m_targetScene, callbackAnimComplete);
        }
        

        /// <summary>
        /// All loads pass through here; callbackAnimComplete goes on to LoadSceneGraphics unchanged
        /// and may be null.
        /// </summary>
        public static void ChangeScene(string targetScene, OnSceneLoaded callbackAnimComplete = null)
        {
            if(TransitionActivated != null)
            {
                TransitionActivated();
            }
            Singleton<GameSceneManager>.Instance.LoadSceneGraphics(targetScene, callbackAnimComplete);
        }

        //Carga Scene con animación [IMPLEMENTACIÓN UI CON CALLBACK]
        public static void ChangeSceneWithAnim(string targetScene)
        {
            //Al haber ChangineSceneWithAnim exite animación FadeToBlack -> parámetro animCompleteScene = null
            m_targetScene = targetScene;
            // Only the fade starts here, and the stored target waits for a parameterless
            // ChangeScene.
            FadeTransition.FadeToBlack();
        }

        //Carga Scene con animación [IMPLEMENTACIÓN UI CON CALLBACK] Y CON CALLBACK CUSTOM PARA SONIDOS!!!
        public static void ChangeSceneWithAnimAndSounds(string targetScene, UIExtensions.UIAnimComplete callbackAnimComplete)
        {
            //Al haber ChangineSceneWithAnim exite animación FadeToBlack -> parámetro animCompleteScene = null
            m_targetScene = targetScene;
            // Same as ChangeSceneWithAnim, except that the caller's callback is passed to the
            // fade.
            FadeTransition.FadeToBlackCallback(callbackAnimComplete);
        }

        //Carga Scene sin animación [IMPLEMENTACIÓN UI]
        public static void ChangeSceneWithoutAnim(string targetScene)
        {
            //Cargar escena instantáneo
            ChangeScene(targetScene);
        }

        /// <summary>
        /// Picks the entrance opposite the exit direction, so leaving through NE looks for a SW
        /// collider. Any other direction uses the first listed collider, which requires a non-empty
        /// list.
        /// </summary>
        private void GeneratePlayer()
        {
            switch(TempDataHolder.TransitionDirection)
            {
                case IsoVector2.IsoDir.NE:
                CheckOppositeCollider(IsoVector2.IsoDir.SW);
                break;

                case IsoVector2.IsoDir.NW:
                CheckOppositeCollider(IsoVector2.IsoDir.SE);
                break;

                case IsoVector2.IsoDir.SE:
                CheckOppositeCollider(IsoVector2.IsoDir.NW);
                break;

                case IsoVector2.IsoDir.SW:
                CheckOppositeCollider(IsoVector2.IsoDir.NE);
                break;

                default:
                m_sceneChangeColliders[0].MovePlayerEnterScene();
                break;
            }
        }

        //Buscamos en la escena el collider de la dirección opuesta
        private void CheckOppositeCollider(IsoVector2.IsoDir dir)
        {
            // The first collider with both the opposite direction and the same entrance index
            // wins. Example: leaving by NE with index 1 looks for SW with index 1. If nothing
            // matches, the first collider in the list is used.
            foreach(SceneChangeCollider collider in m_sceneChangeColliders)
            {
                if(collider.GetDirection() == dir && collider.GetEntranceIndex() == TempDataHolder.TransitionDirectionIndex)
                {
                    collider.MovePlayerEnterScene();
                    return;
                }
            }

            //If something went wrong, just spawn player at first index
            m_sceneChangeColliders[0].MovePlayerEnterScene();
        }

        private void ActivateCarriage()
        {
            if(m_sceneCarriage != null)
            {
                m_sceneCarriage.SetActive(true);
            }
        }

        private void DeactivateCarriage()
        {
            // There is no null check because this handler is subscribed only when m_sceneCarriage
            // was set.
            m_sceneCarriage.SetActive(false);
        }

    }
}
