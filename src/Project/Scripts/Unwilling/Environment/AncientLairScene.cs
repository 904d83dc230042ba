/*
 * Runs a scripted elevator ride followed by two conversations. Start places the player at this
 * object, moves the player's mid-ground sprites onto the interior layer, plays the elevator sound
 * and starts a timed tween chain. About 28 seconds in, that chain fades the screen, zooms the
 * camera, switches to the exterior and finally sets m_hasReachedEndOfChurch. Update then steps
 * through a state machine: it talks to the servant, walks both characters away, holds a short
 * pause, talks to the Soggoth and, after a last delay, loads the next scene. Some steps are
 * advanced by movement callbacks rather than by Update, and NOTHING parks the machine while they
 * run. The static EvEliminateShadow event fades the shadow cover; it is subscribed in Awake and
 * removed in OnDestroy.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Unwilling.Transitions;
using Unwilling.Character;
using Unwilling.Hud;
using Unwilling.Ink;
using Unwilling.UI;
using Unwilling.Utils;
using Unwilling.Camera;
using Unwilling.Isometric;
using Unwilling.Timer;
using UnwillingEnvironmentInterior = Unwilling.Interior;
using UnwillingTimer = Unwilling.Timer;

namespace Unwilling.Environment
{
    public class AncientLairScene : MonoBehaviour
    {
        #region public_static_fields

        /// <summary>
        /// Raising this fades m_shadowCoverSoggoth on every instance that is currently subscribed
        /// through EraseShadow.
        /// </summary>
        public static System.Action EvEliminateShadow;

        #endregion

        #region serialized_fields

        /// <summary>
        /// Seconds counted in WaitToEnd after the Soggoth dialogue ends, before the scene change
        /// starts; at 60 fps the default 9 is about 540 frames.
        /// </summary>
        [SerializeField]
        private float m_delayForEnd = 9f;
        [SerializeField]
        private SpriteRenderer m_shadowCoverSoggoth = null;

        /// <summary>
        /// Ink variable that must read BOOL_FULFILLED while the dialogue UI is open before the
        /// servant walk-off begins.
        /// </summary>
        [SerializeField]
        private string m_inkVarToCheck = null;
        [SerializeField]
        private string m_inkVarToCheckSoggoth = null;

        /// <summary>
        /// Joins the first conversation, then walks 18 units NW and 4 units NE.
        /// </summary>
        [SerializeField]
        private NpcController m_npcServantShadow = null;
        [SerializeField]
        private NpcController m_npcSoggoth = null;

        [Header("Interior and sprite things")]
        [SerializeField]
        private SpriteRenderer m_betweenSprite = null;
        [SerializeField]
        private GameObject m_interior = null;
        [SerializeField]
        private Unwilling.Interior.InteriorChangeCollider m_elevatorInterior = null;
        [SerializeField]
        private ElevatorShake m_elevatorParentToShake = null;
        [EventRef]
        [SerializeField]
        private string m_elevatorSound = null;

        /// <summary>
        /// Seconds between the servant finishing its walk and the Soggoth conversation opening.
        /// </summary>
        [SerializeField]
        private float m_delayForDramaticPause = 0.5f;

        #endregion

        #region private_static_fields

        /// <summary>
        /// Update handles these states in declaration order, and each handler moves the machine to
        /// the next one. NOTHING is both a holding state while movement callbacks run and the final
        /// state.
        /// </summary>
        private enum AncientSceneState
        {
            CHECK_FLOOR_REACHED,
            CHECK_SPEAK_SHADOW,
            DRAMATIC_PAUSE,
            CHECK_SPEAK_SOGOOTH,
            WAIT_TO_END,
            NOTHING
        }

        #endregion

        #region private_fields

        /// <summary>
        /// Sorting layer that the player's Mid-Ground sprites are moved to, so they draw with the
        /// interior.
        /// </summary>
        private string m_interiorSortingLayerName = "MG_Interior";

        /// <summary>
        /// Set only by the last callback of the tween chain in Start, and it gates the
        /// CHECK_FLOOR_REACHED state.
        /// </summary>
        private bool m_hasReachedEndOfChurch = false;
        /// <summary>
        /// Makes sure the timeline and camera pan start only once, even though CheckSoggothSpokenTo
        /// runs every frame.
        /// </summary>
        private bool m_hasCinematicStarted = false;

        /// <summary>
        /// PlayableDirector taken from this GameObject in Start and played when the Ink helper
        /// variable reads "start".
        /// </summary>
        private UnityEngine.Playables.PlayableDirector m_truthRevealedDirector = null;

        private Transform m_playerTrans = null;
        /// <summary>
        /// Shared by DramaticPause and WaitToEnd, and each resets it to zero when its wait
        /// completes.
        /// </summary>
        private float m_currentTimeWaited = 0;
        private AncientSceneState m_ancientSceneState = AncientSceneState.CHECK_FLOOR_REACHED;

        #endregion


        private void Awake()
        {
            // Subscribing in Awake lets the event work before Start runs, and OnDestroy removes it
            // so a destroyed scene is not called.
            EvEliminateShadow += EraseShadow;
        }

        private void Start()
        {
            m_truthRevealedDirector = GetComponent<UnityEngine.Playables.PlayableDirector>();
            m_playerTrans = PlayerController.Instance.transform;

            // Subtracting the collider offset puts the collider centre, not the pivot, on this
            // object. For example, an offset of (0, 0.5) at (10, 5) puts the pivot at (10, 4.5).
            m_playerTrans.position = transform.position - (Vector3)m_playerTrans.GetComponent<Collider2D>().offset;

            // Snaps the camera to the player's x and y while keeping its own z, so following
            // starts without a pan.
            UnityEngine.Camera.main.transform.position = new Vector3(m_playerTrans.position.x, m_playerTrans.position.y, UnityEngine.Camera.main.transform.position.z);

            UnityEngine.Camera.main.GetComponent<CameraManager>().StartPlayerFollow(m_playerTrans);

            m_betweenSprite.color = Color.white;
            m_interior.SetActive(true);

            m_playerTrans = PlayerController.Instance.transform;
            var l_playerSprites = m_playerTrans.GetComponentsInChildren<SpriteRenderer>();
            foreach (var l_sprite in l_playerSprites)
            {
                // Only sprites on "Mid-Ground" move to the interior layer, and all other layers
                // are left alone.
                if (l_sprite.sortingLayerName == "Mid-Ground")
                {
                    l_sprite.sortingLayerName = m_interiorSortingLayerName;
                }
            }
            m_playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);

            // The look target is one NW step from the collider centre, so the player faces NW.
            PlayerController.Instance.GetComponent<CharacterAnimationController>().LookAt((m_playerTrans.position + (Vector3)IsoVector2.NW + (Vector3)m_playerTrans.GetComponent<Collider2D>().offset));

            PlayerController.Instance.StopPlayer();

            #region ElevatorMove

            RuntimeManager.PlayOneShot(m_elevatorSound);

            #endregion

            // At 28 s the screen fades to black. In that fade's callback the camera zooms to size
            // 4 over 0.5 s and then transitions to the exterior. Two seconds after that callback
            // the player is frozen and the screen fades back in, and one second after the fade-in
            // the flag is set.
            var l_seq = DOTween.Sequence().AppendInterval(28f).AppendCallback(() =>
            {
                FadeTransition.FadeToBlackCallback(()=> {
                    UnityEngine.Camera.main.DOOrthoSize(4, 0.5f).SetEase(Ease.OutQuad).OnComplete(() =>
                    {
                        m_elevatorInterior.PublicTransitionExterior();
                    });
                    DOTween.Sequence().AppendInterval(2).AppendCallback(() => {
                        PlayerController.Instance.FreezePlayerPosition();
                        FadeTransition.FadeFromBlackCallback(()=> {
                            DOTween.Sequence().AppendInterval(1).AppendCallback(() => {
                                m_hasReachedEndOfChurch = true;
                            });
                        });
                    });
                });
            });

        }

        private void Update()
        {
            switch (m_ancientSceneState)
            {
                case AncientSceneState.CHECK_FLOOR_REACHED:
                    // The state advances before the conversation starts, so this block runs once,
                    // with game time paused.
                    if (m_hasReachedEndOfChurch)
                    {
                        HudButtons.EvHideHud();
                        m_ancientSceneState = AncientSceneState.CHECK_SPEAK_SHADOW;

                        List<NpcController> l_npcsList = new List<NpcController>() { m_npcServantShadow };
                        PlayerController.Instance.StopPlayer();
                        GlobalTime.Instance.SetTimePaused(true);
                        PlayerController.Instance.LookAtNPC(m_npcServantShadow);
                        UIManager.Instance.StartConversation(PlayerController.Instance, l_npcsList);

                    }
                    break;
                case AncientSceneState.CHECK_SPEAK_SHADOW:
                    CheckSpokeToServant();
                    break;
                case AncientSceneState.DRAMATIC_PAUSE:
                    DramaticPause();
                    break;
                case AncientSceneState.CHECK_SPEAK_SOGOOTH:
                    CheckSoggothSpokenTo();
                    break;
                case AncientSceneState.WAIT_TO_END:
                    WaitToEnd();
                    break;
                case AncientSceneState.NOTHING:
                default:
                    break;
            }
        }

        private void OnDestroy()
        {
            EvEliminateShadow -= EraseShadow;
        }

        private void CheckSpokeToServant()
        {
            // Requires the variable to be fulfilled and the dialogue UI to still be open.
            if (InkManager.Instance.GetVarState(m_inkVarToCheck) == VarTypes.BOOL_FULFILLED &&
                m_ancientSceneState == AncientSceneState.CHECK_SPEAK_SHADOW &&
                UIManager.Instance.State == UIManager.UIState.DIALOGUE)
            {
                HudButtons.EvHideHud();
                // The player walks 18.5 units NW. When the walk ends, the camera stops following
                // and pans to a fixed point over 3 seconds.
                PlayerController.Instance.MovePlayerDistInDir(18.5f, IsoVector2.GetVectorFromDirection(IsoVector2.IsoDir.NW), () =>
                    {
                        UnityEngine.Camera.main.GetComponent<CameraManager>().MakeCameraIdle();
                        UnityEngine.Camera.main.transform.DOMove(new Vector3(77.3f, 101.2f, -100f), 3f).SetEase(Ease.OutQuad);
                    });
                
                // The servant's moves are chained: 18 NW, then 4 NE, then it faces SW, and only
                // then does the state become DRAMATIC_PAUSE.
                m_npcServantShadow.MoveNpcDistInDir(18f, IsoVector2.IsoDir.NW, () => {
                    m_npcServantShadow.MoveNpcDistInDir(4f, IsoVector2.IsoDir.NE, () => {
                        m_npcServantShadow.GetComponent<CharacterAnimationController>().LookAt(IsoVector2.SW);
                        m_ancientSceneState = AncientSceneState.DRAMATIC_PAUSE;
                    });
                });

                // Parks the machine so this block runs only once while the moves play out.
                m_ancientSceneState = AncientSceneState.NOTHING;
            }
        }

        private void DramaticPause()
        {
            // Accumulates Time.deltaTime each frame; the default 0.5 s takes about 30 frames at 60
            // fps.
            if (m_currentTimeWaited >= m_delayForDramaticPause)
            {
                m_ancientSceneState = AncientSceneState.CHECK_SPEAK_SOGOOTH;
                m_currentTimeWaited = 0;

                List<NpcController> l_npcsList = new List<NpcController>() { m_npcSoggoth };
                PlayerController.Instance.StopPlayer();
                PlayerController.Instance.LookAtNPC(m_npcSoggoth);
                UIManager.Instance.StartConversation(PlayerController.Instance, l_npcsList);
            }
            else
            {
                m_currentTimeWaited += Time.deltaTime;
            }
        }

        private void CheckSoggothSpokenTo()
        {
            if (InkManager.Instance.GetVarState(m_inkVarToCheckSoggoth) == VarTypes.BOOL_FULFILLED &&
               UIManager.Instance.State == UIManager.UIState.DIALOGUE)
            {
                HudButtons.EvHideHud();
                PlayerController.Instance.StopPlayer();
                DramaticEffects();
                m_ancientSceneState = AncientSceneState.WAIT_TO_END;
            }

            // The Ink state is compared as a string with "start", and the flag keeps the pan and
            // timeline to one start.
            if (!m_hasCinematicStarted && InkManager.Instance.GetVarState("helper_pause_truth").ToString() == "start")
            {
                UnityEngine.Camera.main.transform.DOMove(new Vector3(78.6f, 102.5f, -100f), 6f).SetEase(Ease.OutQuad);
                m_hasCinematicStarted = true;
                m_truthRevealedDirector.Play();
            }
        }

        private void DramaticEffects()
        {
            // Zooms out to size 11.9 over 8 s while panning over 6 s, so the pan finishes first.
            UnityEngine.Camera.main.DOOrthoSize(11.9f, 8f).SetEase(Ease.OutQuad);
            UnityEngine.Camera.main.transform.DOMove(new Vector3(78.7f, 102.2f, -100f), 6f).SetEase(Ease.OutQuad);
            DOTween.Sequence().AppendInterval(5.5f).AppendCallback(() => {
            });
        }

        private void WaitToEnd()
        {
            if (m_currentTimeWaited >= m_delayForEnd)
            {
                // Switching to NOTHING first means the scene change is started only once.
                m_ancientSceneState = AncientSceneState.NOTHING;
                m_currentTimeWaited = 0;
                PlayerController.Instance.StopPlayer();

                // Both TempDataHolder flags are set before the scene change begins.
                TempDataHolder.InstantiateInBedPlayer = true;
                TempDataHolder.NewDayStartedFromGame = true;
                PlayerController.Instance.ResetVariables();

                // Loads "Central_a2". After ChangeScene's callback it waits 0.5 s, fades in, waits
                // 1 s, then pauses game time and restores free roam.
                TransitionManager.ChangeSceneWithAnimAndSounds("Central_a2", () => {
                    TransitionManager.ChangeScene(()=> {
                        DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => {
                            FadeTransition.FadeFromBlackCallback(()=> {
                                DOTween.Sequence().AppendInterval(1f).AppendCallback(() => {
                                    GlobalTime.Instance.SetTimePaused(true);
                                    PlayerController.Instance.EnablePlayerFreeRoam();
                                });
                            });
                        });
                        
                    });                    
                });

            }
            else
            {
                m_currentTimeWaited += Time.deltaTime;
            }

        }

        private void EraseShadow()
        {
            // Only the alpha is tweened to 0 over 4 s, and the renderer stays enabled.
            m_shadowCoverSoggoth.DOFade(0, 4f);
        }
    }
}
