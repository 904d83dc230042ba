/*
 * Moves the player between the exterior and interiors behind sprite-overlay fades. Each public
 * transition method stores its arguments in fields and starts a 0.25 s DOTween fade. The fade's
 * completion callback runs the matching setup, which reads those fields. Entering runs
 * HideEnvironment then ChangeToInteriorSetup, leaving runs HideInterior then
 * ChangeToExteriorSetup, and switching rooms runs StartInteriorChange then ChangeBetweenInteriors.
 * The setups toggle interior objects and colliders, move the player's sprites between sorting
 * layers, reposition the player, reconfigure the camera and change the music and audio snapshot.
 * CloseInterior runs the exit setup at once, with no fade.
 */
using DG.Tweening;
using Unwilling.Audio;
using Unwilling.Camera;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Hud;
using Unwilling.Ink;
using Unwilling.ScriptableObjects;
using Unwilling.Transitions;
using Unwilling.UI;
using Unwilling.Utils;
using UnityEngine;
using static Unwilling.Isometric.IsoVector2;

namespace Unwilling.Interior
{
    public class InteriorManager : MonoBehaviour
    {
        /// <summary>
        /// Identifies this place. It is passed to the player on entry and checked for the CHURCH
        /// and MASS_GRAVE special cases.
        /// </summary>
        [SerializeField] private InteriorToTransition m_placeToTransition = InteriorToTransition.EXTERIOR;
        /// <summary>
        /// Faded to opaque before entering from the exterior. It stays opaque for the whole stay
        /// inside and is cleared only by the two exterior setups.
        /// </summary>
        [SerializeField] private SpriteRenderer m_spriteRendBetween;
        /// <summary>
        /// Covers the screen while an interior is swapped in or out. It is set to white inside a
        /// setup and then faded back to transparent.
        /// </summary>
        [SerializeField] private SpriteRenderer m_spriteRendOver;
        /// <summary>
        /// Disabled and re-enabled together with the exterior collider, but only when this place is
        /// the church.
        /// </summary>
        [SerializeField] private Collider2D m_extraExteriorChurchCollider;        
        /// <summary>
        /// Also read by InteriorShadowGroupsChecker to decide whether shadow groups refresh after
        /// closing time.
        /// </summary>
        [SerializeField] private InteriorTimetableDataSO m_timetableOfThePlace;
        /// <summary>
        /// Hidden while the player is in any interior and shown again by both exterior setups.
        /// </summary>
        [SerializeField] private GameObject m_exteriorEnviromentToDeactiveWhileInAInterior;



        /// <summary>
        /// The exterior collider passed in by the caller. It is disabled on entry so it is off
        /// while the player is inside.
        /// </summary>
        private Collider2D m_exteriorCol;

        private GameObject m_currentActiveInterior;
        private GameObject m_currentInactiveInterior;

        private Vector2 m_interiorCameraPosition;

        [SerializeField] private CameraManager m_camManager;

        private Vector2 m_currDirToMoveTowards;
        /// <summary>
        /// The entry or exit point for the player's collider, not for the transform. The setups
        /// subtract the collider offset before placing the transform.
        /// </summary>
        private Vector2 m_currPosToMoveFrom;

        private PlayerController m_playerController;

        private float m_rightSideBounds;
        private float m_leftSideBounds;
        private float m_topSideBounds;
        private float m_bottomSideBounds;
        private Vector3 m_interiorCenter;

        /// <summary>
        /// The player's sprites are moved from the exterior layer to the interior layer on entry
        /// and back on exit. Only renderers already on the source layer are changed.
        /// </summary>
        private string m_sortingLayerInt = "MG_Interior";
        private string m_sortingLayerExt = "Mid-Ground";
        /// <summary>
        /// Both music names start empty, not null, so the non-null checks below let an empty name
        /// through.
        /// </summary>
        private string m_musicOfTheInteriorToEnter = string.Empty;
        private string m_musicOfTheInteriorToLeave = string.Empty;
        /// <summary>
        /// The audio snapshot created on entering an interior and released by both exterior setups.
        /// </summary>
        private string m_interiorSnapshot = "snapshot:/InsideBuilding";

        public InteriorTimetableDataSO TimetableOfThePlace { get => m_timetableOfThePlace; set => m_timetableOfThePlace = value; }
        public InteriorToTransition PlaceToTransition { get => m_placeToTransition; }

        // Start is called before the first frame update
        void Start()
        {
            // Falls back to the main camera's CameraManager when none is assigned in the
            // inspector.
            if (m_camManager == null)
            {
                m_camManager = UnityEngine.Camera.main.GetComponent<CameraManager>();
            }
        }

        /// <summary>
        /// Entry from the exterior. Camera bounds are stored here and applied only when the fade
        /// completes. Calling this again before then overwrites the stored values that the setup
        /// will use.
        /// </summary>
        public void TransitionToInteriorCameraNotFixed(GameObject interior, Collider2D exteriorCol, 
            PlayerController player, IsoDir entryDir, Vector2 entryPos, string soundWhenEntering, 
            float rightBound, float leftBound, float topBound, float botBound, Vector3 interiorCenter)
        {
            m_currentActiveInterior = interior;
            m_exteriorCol = exteriorCol;
            m_playerController = player;
            m_currDirToMoveTowards = GetVectorFromDirection(entryDir);
            m_currPosToMoveFrom = entryPos;
            m_musicOfTheInteriorToEnter = soundWhenEntering;
            m_rightSideBounds = rightBound;
            m_leftSideBounds = leftBound;
            m_topSideBounds = topBound;
            m_bottomSideBounds = botBound;
            m_interiorCenter = interiorCenter;

            HudButtons.EvSetInteriorHud.Invoke();
            // The ink variable records the interior object's name on entry and EXTERIOR on exit.
            Singleton<InkManager>.Instance.SetVarState("WHERE_ARTHUR", m_currentActiveInterior.name);
            HideEnvironment();
        }

        /// <summary>
        /// Room-to-room switch. It shows no HUD change and does not touch the exterior collider.
        /// </summary>
        public void TransitionBetweenInteriors(GameObject interiorTo, GameObject interiorFrom, 
            PlayerController player, IsoDir entryDir, Vector2 entryPos, string soundWhenEntering, string soundPreviousInterior,
            float rightBound, float leftBound, float topBound, float botBound, Vector3 interiorCenter)
        {
            m_currentActiveInterior = interiorTo;
            m_currentInactiveInterior = interiorFrom;
            m_playerController = player;
            m_currDirToMoveTowards = GetVectorFromDirection(entryDir);
            m_currPosToMoveFrom = entryPos;
            m_rightSideBounds = rightBound;
            m_leftSideBounds = leftBound;
            m_topSideBounds = topBound;
            m_bottomSideBounds = botBound;
            m_interiorCenter = interiorCenter;
            m_musicOfTheInteriorToEnter = soundWhenEntering;
            m_musicOfTheInteriorToLeave = soundPreviousInterior;

            Singleton<InkManager>.Instance.SetVarState("WHERE_ARTHUR", m_currentActiveInterior.name);
            StartInteriorChange();
        }

        /// <summary>
        /// The interior passed in becomes the current one so that the exit setup can deactivate it.
        /// </summary>
        public void TransitionToExterior(GameObject interior, Collider2D exteriorCol, PlayerController player, IsoDir exitDir, Vector2 exitPos, string soundPreviousInterior)
        {
            m_currentActiveInterior = interior;
            m_exteriorCol = exteriorCol;
            m_playerController = player;
            m_currDirToMoveTowards = GetVectorFromDirection(exitDir);
            m_currPosToMoveFrom = exitPos;
            m_musicOfTheInteriorToLeave = soundPreviousInterior;

            HudButtons.EvSetExteriorHud.Invoke();
            Singleton<InkManager>.Instance.SetVarState("WHERE_ARTHUR", InteriorToTransition.EXTERIOR.ToString());
            HideInterior();
        }

        /// <summary>
        /// Immediate exit with no fade, player move or HUD change. The player is marked as exterior
        /// before the scene is reset.
        /// </summary>
        public void CloseInterior(GameObject interior, Collider2D exteriorCol, PlayerController player, string soundPreviousInterior)
        {
            m_currentActiveInterior = interior;
            m_exteriorCol = exteriorCol;
            m_playerController = player;
            m_playerController.SetInterior(InteriorToTransition.EXTERIOR, "EXTERIOR");
            m_musicOfTheInteriorToLeave = soundPreviousInterior;

            ChangeToExteriorSetupWithoutFades();
        }

        /// <summary>
        /// The last parameter shadows the field of the same name, so only the camera moves and the
        /// stored entry point is left as it was.
        /// </summary>
        public void ChangeInteriorCameraSettings(float rightBound, float leftBound, float topBound, float botBound, Vector3 interiorCenter, Vector3 m_currPosToMoveFrom)
        {
            m_rightSideBounds = rightBound;
            m_leftSideBounds = leftBound;
            m_topSideBounds = topBound;
            m_bottomSideBounds = botBound;
            m_interiorCenter =  interiorCenter;

            m_camManager.SetInteriorCamera(m_rightSideBounds, m_leftSideBounds, m_topSideBounds, m_bottomSideBounds, m_interiorCenter);
            m_camManager.MoveCameraInstantTo(new Vector2(m_currPosToMoveFrom.x, m_currPosToMoveFrom.y));
        }

        private void HideEnvironment()
        {
            m_playerController.StopPlayer();
            HudButtons.EvHideHud.Invoke();

            // ChangeToInteriorSetup runs only after this fade finishes, so the exterior is hidden
            // before anything inside changes.
            m_spriteRendBetween.DOFade(1f, 0.25f).OnComplete(() =>
            {
                ChangeToInteriorSetup();
            });
        }

        private void ChangeToInteriorSetup()
        {
            m_exteriorCol.enabled = false;
            if (m_placeToTransition == InteriorToTransition.CHURCH)
            {
                m_extraExteriorChurchCollider.enabled = false;
            }
            // Makes the cover overlay opaque while the interior is built. It is faded out near the
            // end unless the church scene keeps it.
            m_spriteRendOver.color = Color.white;
            m_currentActiveInterior.SetActive(true);

            foreach (SpriteRenderer spr in m_playerController.transform.GetComponentsInChildren<SpriteRenderer>())
            {
                if (spr.sortingLayerName == m_sortingLayerExt)
                    spr.sortingLayerName = m_sortingLayerInt;
            }            

            m_camManager.SetInteriorCamera(m_rightSideBounds, m_leftSideBounds, m_topSideBounds, m_bottomSideBounds, m_interiorCenter);

            // Runs after the camera is configured for the interior bounds, while both overlays are
            // opaque.
            m_exteriorEnviromentToDeactiveWhileInAInterior.SetActive(false);

            // Example: an entry point of (2, 3) and a collider offset of (0, -0.5) place the
            // transform at (2, 3.5), which puts the collider at (2, 3). The player then walks 0.25
            // units in the entry direction.
            Vector2 colliderOffset = m_playerController.GetComponent<Collider2D>().offset;
            //New Position
            m_playerController.transform.position = new Vector3(m_currPosToMoveFrom.x - colliderOffset.x, m_currPosToMoveFrom.y - colliderOffset.y, m_playerController.transform.position.z);
            m_playerController.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);
            m_playerController.ResumeUpdatingAnim();
            m_playerController.MovePlayerDistInDir(0.25f, m_currDirToMoveTowards);
            m_playerController.SetInterior(m_placeToTransition, m_currentActiveInterior.name);

            TransitionManager.EvDeactivateCarriage?.Invoke();

            // At the mass grave, the player is stopped 0.5 s after entering and an interaction
            // with a fixed object name starts. When it ends, the player is sent out heading SW
            // from a point offset by (-0.97, -0.72) from the entry point. Time is then unpaused
            // and the text closed. The entering music is passed as the music being left.
            if (m_placeToTransition == InteriorToTransition.MASS_GRAVE)
            {
                Sequence seq = DOTween.Sequence();
                seq.AppendInterval(0.5f)
                    .AppendCallback(() =>
                    {
                        Singleton<PlayerController>.Instance.StopPlayer();
                        InteractableScriptObjectClass interactableMGRECIEN = new InteractableScriptObjectClass();
                        interactableMGRECIEN.ObjectName = "SABADO_RICO_FINAL";
                        interactableMGRECIEN.IsImageDocument = false;
                        Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, interactableMGRECIEN, () =>
                        {
                            TransitionToExterior(m_currentActiveInterior, m_exteriorCol, m_playerController, IsoDir.SW, m_currPosToMoveFrom + new Vector2(-0.97f, -0.72f), m_musicOfTheInteriorToEnter);
                            Singleton<Timer.GlobalTime>.Instance.SetTimePaused(false);
                            Singleton<UIManager>.Instance.JustTextHasEnded();
                        });
                    });              
            }

            // When that ink variable reads on, the player is teleported to a seat and sat facing
            // SE. The cover overlay is left opaque.
            if (m_placeToTransition == InteriorToTransition.CHURCH && Singleton<InkManager>.Instance.GetVarState("entierro_saul_iglesia").ToString() == "on")
            {
                Singleton<PlayerController>.Instance.StopPlayer();
                AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "CHURCH_PLAYER_SIT");
                Singleton<PlayerController>.Instance.SitPlayerInDirection(IsoDir.SE);
            }
            else
            {
                m_spriteRendOver.DOFade(0f, 0.25f);
            }

            // Music changes whenever the stored name is non-null, which includes the default empty
            // string.
            if (m_musicOfTheInteriorToEnter != null) Singleton<AudioController>.Instance.ChangeMusicTo(m_musicOfTheInteriorToEnter, AudioController.MusicState.INTERIORMUSIC);
            Singleton<AudioController>.Instance.CreateSnapshot(m_interiorSnapshot);
        }

        private void HideInterior()
        {
            m_playerController.StopPlayer();
            // Fades the cover overlay, not the between one, so the exit setup starts with the
            // interior hidden.
            m_spriteRendOver.DOFade(1f, 0.25f).OnComplete(() =>
            {
                ChangeToExteriorSetup();
            });
        }

        private void ChangeToExteriorSetup()
        {
            m_exteriorEnviromentToDeactiveWhileInAInterior.SetActive(true);
            m_currentActiveInterior.SetActive(false);
            foreach (SpriteRenderer spr in m_playerController.transform.GetComponentsInChildren<SpriteRenderer>())
            {
                if (spr.sortingLayerName == m_sortingLayerInt)
                    spr.sortingLayerName = m_sortingLayerExt;
            }
            m_exteriorCol.enabled = true;

            if (m_placeToTransition == InteriorToTransition.CHURCH)
            {
                m_extraExteriorChurchCollider.enabled = true;
            }

            m_playerController.SetInterior(InteriorToTransition.EXTERIOR, "EXTERIOR");
            // The cover is cleared instantly. The between overlay, still opaque from entry, then
            // fades out to reveal the exterior.
            m_spriteRendOver.color = new Color(1, 1, 1, 0);

            Vector2 colliderOffset = m_playerController.GetComponent<Collider2D>().offset;
            //New Position
            m_playerController.transform.position = new Vector3(m_currPosToMoveFrom.x - colliderOffset.x, m_currPosToMoveFrom.y - colliderOffset.y, m_playerController.transform.position.z);

            m_playerController.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.EXTERIOR);
            m_playerController.ResumeUpdatingAnim();
            m_playerController.MovePlayerDistInDir(0.25f, m_currDirToMoveTowards);

            m_camManager.SetCameraExterior();
            // The exterior camera follows the player again, in place of the bounded interior
            // camera.
            m_camManager.StartPlayerFollow(m_playerController.transform);

            m_spriteRendBetween.DOFade(0f, 0.25f);
            // This restores main music based on the music name stored on the last entry.
            if (m_musicOfTheInteriorToEnter != null) Singleton<AudioController>.Instance.ReturnToMainMusic();

            Singleton<AudioController>.Instance.ReleaseSnapshot();
        }

        private void ChangeToExteriorSetupWithoutFades()
        {
            // Unlike ChangeToExteriorSetup, this neither repositions the player nor changes step
            // sounds. Both overlays are set transparent at once.
            m_currentActiveInterior.SetActive(false);
            m_exteriorEnviromentToDeactiveWhileInAInterior.SetActive(true);
            foreach (SpriteRenderer spr in m_playerController.transform.GetComponentsInChildren<SpriteRenderer>())
            {
                if (spr.sortingLayerName == m_sortingLayerInt)
                    spr.sortingLayerName = m_sortingLayerExt;
            }
            m_spriteRendOver.color = new Color(1, 1, 1, 0);
            m_spriteRendBetween.color = new Color(1, 1, 1, 0);
            m_exteriorCol.enabled = true;
            m_camManager.SetCameraExterior();
            m_camManager.StartPlayerFollow(m_playerController.transform);
            if (m_musicOfTheInteriorToLeave != null) Singleton<AudioController>.Instance.ReturnToMainMusic();

            Singleton<AudioController>.Instance.ReleaseSnapshot();
        }

        private void StartInteriorChange()
        {
            m_playerController.StopPlayer();
            m_spriteRendOver.DOFade(1f, 0.25f).OnComplete(() =>
            {
                ChangeBetweenInteriors();
            });
        }

        /// <summary>
        /// The previous room is deactivated first, and the new one is activated while the cover
        /// overlay is opaque.
        /// </summary>
        private void ChangeBetweenInteriors()
        {
            m_currentInactiveInterior.SetActive(false);

            m_spriteRendOver.color = Color.white;
            m_currentActiveInterior.SetActive(true);

            // Clamping is switched off before the camera gets the new bounds and jumps straight to
            // the entry point.
            m_camManager.ClampPosToBounds = false;

            Vector2 colliderOffset = m_playerController.GetComponent<Collider2D>().offset;

            //New Position
            m_playerController.transform.position = new Vector3(m_currPosToMoveFrom.x - colliderOffset.x, m_currPosToMoveFrom.y - colliderOffset.y, m_playerController.transform.position.z);
            m_camManager.SetInteriorCamera(m_rightSideBounds, m_leftSideBounds, m_topSideBounds, m_bottomSideBounds, m_interiorCenter);
            m_camManager.MoveCameraInstantTo(new Vector2(m_currPosToMoveFrom.x, m_currPosToMoveFrom.y));

            m_playerController.SetInterior(m_placeToTransition, m_currentActiveInterior.name);
            m_playerController.ResumeUpdatingAnim();
            m_playerController.MovePlayerDistInDir(0.25f, m_currDirToMoveTowards);

            // Here an empty music name keeps the current track.
            if (!string.IsNullOrEmpty(m_musicOfTheInteriorToEnter)) Singleton<AudioController>.Instance.ChangeMusicTo(m_musicOfTheInteriorToEnter, AudioController.MusicState.INTERIORMUSIC);

            m_spriteRendOver.DOFade(0f, 0.25f);
        }

        /// <summary>
        /// Unity serializes enum fields as integers, so inserting or reordering values changes what
        /// existing scenes and assets refer to.
        /// </summary>
        [System.Serializable]
        public enum InteriorToTransition
        {
            HARRIET_SHOP,GAIL_SHOP,LLOYD_SHOP,FLORENCE_SHOP,GILES_KIOSK,LUCAS_LIBRARY,SAUL_LIGHTHOUSE,TOWNHALL,CHURCH,HOSPITAL,
            POLICE_STATION, BROTHEL, TOPHATS_CLUB, ARTHUR_HOME, EXTERIOR,FIRST_MURDER,THIRD_MURDER, GAIL_ANTIQUES, ALLEN_MANSION, THOMAS_SHOP, DORIS_HOUSE,
            EMILY_HOUSE, BAZAAR, OPERA_THEATER, DANA_BIENVENIDA_PUERTA, DANA_ESPIAR_PUERTA, DANA_AYUNTAMIENTO_PUERTA,
            MASS_GRAVE, SECRET_HOSPITAL_ROOM
        }
    }
}
