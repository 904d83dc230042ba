/*
 * Turns a BoxCollider2D trigger into a scene exit and, in the next scene, into the matching
 * entrance. When the tagged player enters and no transition is running, StartSceneTransition
 * stores the exit direction, the entrance index and a signed position offset in TempDataHolder. It
 * then walks the player out and asks TransitionManager to change scene. After the load,
 * TransitionManager calls MovePlayerEnterScene on the collider facing the other way. That method
 * tweens the player to the same relative spot, walks them inward, fades in, and updates map,
 * missions, music and ink variables.
 */
using UnityEngine;
using Unwilling.Character;
using Unwilling.Hud;
using Unwilling.Isometric;
using Unwilling.Scenes;
using Unwilling.Utils;
using Unwilling.Ink;
using Unwilling.Timer;
using Unwilling.Audio;
using DG.Tweening;
using Unwilling.UI.Map;
using Unwilling.Missions;
using Unwilling.Environment;
using Unwilling.Camera;

namespace Unwilling.Transitions
{
    public class SceneChangeCollider : MonoBehaviour
    {
        //Parámetros
        [SerializeField]
        private string m_targetScene = "Introduce TARGET scene name here";
        /// <summary>
        /// When true, the player is walked out and the scene changes after a fade to black; when
        /// false, the target scene loads at once.
        /// </summary>
        [SerializeField]
        private bool m_changeWithAnim = true;
        /// <summary>
        /// These are the lengths, in world units, of the entry span on each side of the collider
        /// centre, along its rotated x axis. StartSceneTransition divides the player's distance by
        /// them, and MovePlayerEnterScene multiplies by them.
        /// </summary>
        [SerializeField]
        private float m_rightEntryPointDistance = 2f;
        [SerializeField]
        private float m_leftEntryPointDistance = 2f;
        /// <summary>
        /// These are not serialized: the distance walked inward after arriving and outward before
        /// leaving.
        /// </summary>
        private float m_autoMoveInPlayerDist = 1f;
        private float m_autoMoveOutPlayerDist = 3f;

        //Identificadores de dirección
        [SerializeField]
        private IsoVector2.IsoDir m_direction;
        /// <summary>
        /// Paired with m_direction, so the next scene can pick the entrance that has the opposite
        /// direction and this same index.
        /// </summary>
        [SerializeField]
        private int m_matchingEntranceIndex;

        //Variables de referencia
        private PlayerController m_playerController;
        private BoxCollider2D m_boxCol2D;
        /// <summary>
        /// Computed once in Awake, so StartSceneTransition measures from where the collider was at
        /// that time.
        /// </summary>
        private Vector3 m_colliderCenterPos;

        private void Awake()
        {
            m_boxCol2D = GetComponent<BoxCollider2D>();
            
            // The box offset is added to the world position as it is, without applying the
            // object's rotation or scale.
            m_colliderCenterPos = new Vector3(m_boxCol2D.offset.x, m_boxCol2D.offset.y, 0f) + transform.position;
        }
        
        private void OnTriggerEnter2D(Collider2D col)
        {
            // The flag stays set from the exit until the walk-in of the next scene ends, so
            // triggers entered during that time are ignored.
            if (col.CompareTag("Player") && !TempDataHolder.TransitionActivated)
            {
                StartSceneTransition(col);
            }
        }

        //Gizmos en agujero para el inspector de Unity
        private void OnDrawGizmos()
        {
            // Recomputed here rather than read from the Awake cache, because gizmos are also drawn
            // in the editor, where Awake may not have run.
            var boxCol2D = GetComponent<BoxCollider2D>();
            var colliderCenterPos = new Vector3(boxCol2D.offset.x, boxCol2D.offset.y, 0f) + transform.position;

            Gizmos.color = Color.yellow;

            //Vector units direccionado
            Vector3 thisDir = Vector3.Normalize(new Vector3(Mathf.Cos(transform.rotation.eulerAngles.z * Mathf.PI/180), Mathf.Sin(transform.rotation.eulerAngles.z * Mathf.PI / 180), 0f));
            
            //Vector units perpendicular al direccionado
            Vector3 perpendicular = new Vector3(-thisDir.y, thisDir.x, 0f);

            //Gizmos edge left
            Gizmos.DrawLine(colliderCenterPos - thisDir * m_leftEntryPointDistance - perpendicular/3,
                                colliderCenterPos - thisDir * m_leftEntryPointDistance + perpendicular/3);

            //Gizmos edge right
            Gizmos.DrawLine(colliderCenterPos + thisDir * m_rightEntryPointDistance - perpendicular/3,
                                colliderCenterPos + thisDir * m_rightEntryPointDistance + perpendicular/3);

            //Gizmos line edge to edge
            Gizmos.DrawLine(colliderCenterPos - thisDir * m_leftEntryPointDistance + thisDir/3,
                                    colliderCenterPos + thisDir * m_rightEntryPointDistance - thisDir/3);

            //Gizmos center box
            Gizmos.DrawWireSphere(new Vector3(boxCol2D.offset.x, boxCol2D.offset.y, 0f) + transform.position, 0.1f);

        }

        //Movimiento del player a través del trigger del antiguo escenario
        public void MovePlayerEnterScene()
        {
            // Runs in the newly loaded scene and relies on
            // TempDataHolder.PlayerPosOffsetTransition, which the previous scene's exit collider
            // wrote in the range -1 to 1.
            PlayerController playerController = Singleton<PlayerController>.Instance;
            
            var boxCol2D = GetComponent<BoxCollider2D>();
            var colliderCenterPos = new Vector3(boxCol2D.offset.x, boxCol2D.offset.y, 0f) + transform.position;

            //Vector units direccionado
            Vector3 thisDir = Vector3.Normalize(new Vector3(Mathf.Cos(transform.rotation.eulerAngles.z * Mathf.PI/180), Mathf.Sin(transform.rotation.eulerAngles.z * Mathf.PI / 180), 0f));
            Vector3 finalPos;
            
            //Movimiento izquierda o derecha del collider en función de la altura a la que aparece el player
            if(TempDataHolder.PlayerPosOffsetTransition < 0)
            {
                // Negative offsets use the left span and positive ones the right span. Example:
                // the player left 1 unit to the left of an exit whose left distance is 2, so the
                // offset is -0.5. With a left distance of 2 here, finalPos is the centre minus
                // thisDir times 1.
                finalPos = colliderCenterPos + thisDir * m_leftEntryPointDistance * TempDataHolder.PlayerPosOffsetTransition;
            }
            else
            {
                finalPos = colliderCenterPos + thisDir * m_rightEntryPointDistance * TempDataHolder.PlayerPosOffsetTransition;
            }

            //Compensación del offset del collider(se le suba o se le baja)
            Vector2 offset = playerController.GetComponent<IsometricCollider>().GetColliderOffset();
            // Shifting by the negated collider offset makes the transform position plus that
            // offset land on the computed point.
            finalPos -= new Vector3(offset.x, offset.y, 0f);

            // The player reaches the entry point over 0.75 seconds; everything else waits for the
            // tween's OnComplete.
            playerController.transform.DOMove(finalPos, 0.75f).OnComplete(delegate()
                {
                    Vector2 offsetPlayerDir = Vector2.zero;
                    // The inward vector is the reverse of the one used on exit. Because the
                    // arrival collider faces opposite to the exit one, leaving by NE walks (1,1),
                    // and entering by the SW collider also walks (1,1), so the motion continues.
                    // Other IsoDir values give a zero vector.
                    switch(m_direction)
                    {
                        case IsoVector2.IsoDir.NE:
                            offsetPlayerDir = new Vector2(-1, -1);
                            break;
                        case IsoVector2.IsoDir.NW:
                            offsetPlayerDir = new Vector2(1, -1);
                            break;
                        case IsoVector2.IsoDir.SE:
                            offsetPlayerDir = new Vector2(-1, 1);
                            break;
                        case IsoVector2.IsoDir.SW:
                            offsetPlayerDir = new Vector2(1, 1);
                            break;
                        default:;
                        break;
                    }

                    // TransitionActivated is cleared only when this inward walk finishes.
                    playerController.MovePlayerDistInDir(m_autoMoveInPlayerDist, offsetPlayerDir, delegate ()
                        {
                            TempDataHolder.TransitionActivated = false;
                        });
                    // The camera is moved onto the player before following begins, so the follow
                    // starts from the player instead of from the camera's old spot.
                    UnityEngine.Camera.main.transform.position = new Vector3(playerController.transform.position.x, playerController.transform.position.y, UnityEngine.Camera.main.transform.position.z);
                    UnityEngine.Camera.main.GetComponent<CameraManager>().StartPlayerFollow(playerController.transform);
                    FadeTransition.FadeFromBlackCallback(delegate
                    {
                        // The map unlock waits for the fade from black to finish, and the mission
                        // checks wait one second more.
                        Singleton<MapModel>.Instance.UnlockMapPlaceToTheMap(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics);
                        DOTween.Sequence().AppendInterval(1f).AppendCallback(delegate
                        {
                            // MISION PASEO BARRIO
                            if(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics.Contains("Rich") && Singleton<InkManager>.Instance.GetVarState("lucas_paseo_rico").ToString() == "on" && Singleton<InkManager>.Instance.GetVarState("lucas_paseo_rico_progreso").ToString() == "enproceso")
                            {
                                // This runs only when the scene name contains the neighbourhood
                                // word and both ink variables, converted with ToString, equal
                                // these exact strings; the Poor check below works the same way.
                                Singleton<MissionDataManager>.Instance.CheckPaseoRichNeighbourhood(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics);
                            }

                            if(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics.Contains("Poor") && Singleton<InkManager>.Instance.GetVarState("lucas_paseo_pobre").ToString() == "on" && Singleton<InkManager>.Instance.GetVarState("lucas_paseo_pobre_progreso").ToString() == "enproceso")
                            {
                                Singleton<MissionDataManager>.Instance.CheckPaseoPoorNeighbourhood(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics);

                            }

                            // SAUL LOCURA
                            if(Singleton<GlobalTime>.Instance.GameDay == 10 && Singleton<InkManager>.Instance.GetVarState("saul_locura").ToString() == "on")
                            {
                                // This needs game day 10 and the ink flag on, and it triggers only
                                // in these four scenes.
                                switch(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics)
                                {
                                    case "Poor_b3":
                                    case "Poor_b2":
                                    case "Poor_c2":
                                    case "Poor_a2":
                                        Singleton<MissionDataManager>.Instance.TriggerSaulMadnnessMessage();
                                        break;
                                    default:;
                                        break;
                                }
                            }
                        });
                    });
                    
                    //CAMBIO ENTORNO AUDIO
                    if(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics.Contains("Rich"))
                    {
                        // The checks run in order Rich, Central, Poor and set the Barrio parameter
                        // to 0, 1, or 1 or 2. They run right after the tween, without waiting for
                        // the fade. A scene name that matches none of the three leaves both the
                        // music and WHERE_ARTHUR unchanged.
                        Singleton<AudioController>.Instance.SetMusicParamWithName("event:/Music/MainMusic","Barrio", 0);
                        
                        if(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics == "Rich_a4") //Cementerio de animales
                        {
                            Singleton<InkManager>.Instance.SetVarState<string>("WHERE_ARTHUR", "Exterior_Cemetery");
                        }
                        else
                        {
                            Singleton<InkManager>.Instance.SetVarState<string>("WHERE_ARTHUR", "EXTERIOR");
                        }
                    }
                    else if(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics.Contains("Central"))
                    {
                        // The Central branch sets only the music and leaves WHERE_ARTHUR as it
                        // was.
                        Singleton<AudioController>.Instance.SetMusicParamWithName("event:/Music/MainMusic","Barrio", 1);
                    }
                    else if(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics.Contains("Poor"))
                    {
                        
                        switch(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics)
                        {
                            // These five scenes get music level 1 and the park location.
                            case "Poor_f4":
                            case "Poor_g3":
                            case "Poor_g4":
                            case "Poor_g5":
                            case "Poor_h4":
                                Singleton<AudioController>.Instance.SetMusicParamWithName("event:/Music/MainMusic","Barrio", 1);
                                Singleton<InkManager>.Instance.SetVarState<string>("WHERE_ARTHUR", "Exterior_Park");
                            break;

                            default:
                                Singleton<AudioController>.Instance.SetMusicParamWithName("event:/Music/MainMusic","Barrio", 2);
                                Singleton<InkManager>.Instance.SetVarState<string>("WHERE_ARTHUR", "EXTERIOR");
                            break;
                        }
                        
                    }
                    
                });
        }

        public IsoVector2.IsoDir GetDirection()
        {
            return m_direction;
        }

        public int GetEntranceIndex()
        {
            return m_matchingEntranceIndex;
        }

        /// <summary>
        /// The HUD is hidden and the TempDataHolder flags are set before the player moves, so the
        /// trigger guard holds for the whole exit.
        /// </summary>
        private void StartSceneTransition(Collider2D collider)
        {
            //Ocultar HUD
            HudButtons.EvHideHud.Invoke();
            
            //Start transition
            TempDataHolder.TransitionActivated = true;
            // Read by the next scene's TransitionManager to find the collider with the opposite
            // direction and the same index.
            TempDataHolder.TransitionDirection = m_direction;
            TempDataHolder.TransitionDirectionIndex = m_matchingEntranceIndex;

            //Input direction
            Vector2 colliderPos = new Vector2(collider.transform.position.x, collider.transform.position.y);
            var colliderCenterPos = new Vector2(m_colliderCenterPos.x, m_colliderCenterPos.y);
            var dist = Vector2.Distance(colliderPos, colliderCenterPos);

            // The side comes from the world x position, but the distance is straight-line, not
            // projected on the axis. Example: a span of 2 with dist 1 gives -0.5, and dist 3 gives
            // -1. A span of 0 or less always falls to ±1, so there is no division by zero.
            if(collider.transform.position.x < m_colliderCenterPos.x)
            {
                if(dist < m_leftEntryPointDistance)
                {
                    TempDataHolder.PlayerPosOffsetTransition = -dist/m_leftEntryPointDistance;
                }
                else
                {
                    TempDataHolder.PlayerPosOffsetTransition = -1;
                }
            }
            else
            {
                if(dist < m_rightEntryPointDistance)
                {
                    TempDataHolder.PlayerPosOffsetTransition = dist/m_rightEntryPointDistance;
                }
                else
                {
                    TempDataHolder.PlayerPosOffsetTransition = 1;
                }
            }
            
            
            // With animation, the player walks out in the same direction as m_direction and a fade
            // to black starts, with the target scene stored for a later load. Without animation,
            // the load is requested immediately.
            if(m_changeWithAnim)
            {
                //PLAYER DESAPARECE TRAS MOVER DIST X EN SU DIR
                Vector2 offsetPlayerDir = Vector2.zero;
                switch(m_direction)
                {
                    case IsoVector2.IsoDir.NE:
                        offsetPlayerDir = new Vector2(1, 1);
                        break;
                    case IsoVector2.IsoDir.NW:
                        offsetPlayerDir = new Vector2(-1, 1);
                        break;
                    case IsoVector2.IsoDir.SE:
                        offsetPlayerDir = new Vector2(1, -1);
                        break;
                    case IsoVector2.IsoDir.SW:
                        offsetPlayerDir = new Vector2(-1, -1);
                        break;
                    default:;
                        break;
                }

                // Taken from the collider that entered the trigger, not from the singleton used on
                // entry.
                PlayerController playerController = collider.transform.GetComponent<PlayerController>();
                playerController.MovePlayerDistInDir(m_autoMoveOutPlayerDist, offsetPlayerDir);
                playerController.ResetVariables();
                //Fade transition + Change scene
                TransitionManager.ChangeSceneWithAnim(m_targetScene);
            }
            else
            {
                //Change scene
                TransitionManager.ChangeSceneWithoutAnim(m_targetScene);
            }
        }
    }
}
