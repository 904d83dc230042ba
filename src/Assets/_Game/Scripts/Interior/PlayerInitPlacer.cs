/*
 * Puts the player character into an interior spawn point when a scene starts or when the static
 * bed event fires, and then hands control back after a fade from black. Start reads the static
 * flags in TempDataHolder and picks one of two paths. The in-bed path moves the player inside,
 * onto the interior sorting layer and interior step sounds. The last-day path moves the player
 * out, onto Mid-Ground and exterior step sounds. PlacePlayer repeats the in-bed steps for the
 * event and always fades straight in. Each path clears the flag it consumed, so a later scene load
 * does not place the player again.
 */
using System;
using UnityEngine;
using Unwilling.Camera;
using Unwilling.Character;
using Unwilling.Hud;
using Unwilling.Interior;
using Unwilling.Isometric;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.Save;
using Unwilling.Transitions;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;

namespace Unwilling
{
    public class PlayerInitPlacer : MonoBehaviour
    {
        /// <summary>
        /// Event to place Player in his bed, is only here for the event "Evento de Cama"
        /// </summary>
        public static Action EvPlacePlayerInBed;

        [SerializeField] private UnityEngine.Camera mainCamera;
        [SerializeField] private Collider2D m_exteriorCol;
        [SerializeField] private Collider2D m_extraChurchCollider;
        [SerializeField] private GameObject m_interior;
        [SerializeField] private GameObject m_extraArthurHouseInterior;
        [SerializeField] private SpriteRenderer m_betweenSprite;
        private Transform m_playerTrans;
        /// <summary>
        /// Passed to the audio controller's CreateSnapshot whenever the player is placed inside.
        /// </summary>
        private string m_interiorSnapshot = "snapshot:/InsideBuilding";
        /// <summary>
        /// While inside, this sorting layer replaces "Mid-Ground" on every player sprite; the
        /// last-day path swaps it back.
        /// </summary>
        private string m_interiorSortingLayerName = "MG_Interior";
        
        private void Awake() {
            // The event is static but the handler belongs to this instance, so OnDestroy must
            // remove it again or the delegate would keep pointing at a destroyed object.
            EvPlacePlayerInBed += PlacePlayer;
        }

        private void Start() {
            if (TempDataHolder.InstantiateInBedPlayer) {
                m_betweenSprite.color = Color.white;
                if (m_extraChurchCollider != null) {
                    m_extraChurchCollider.enabled = false;
                    // The church variant disables its extra collider and registers the church
                    // interior before the shared placement steps run.
                    Singleton<PlayerController>.Instance.SetInterior(InteriorManager.InteriorToTransition.CHURCH, "Interior_Church");
                }
                m_exteriorCol.enabled = false;
                m_interior.SetActive(true);
            
                m_playerTrans = Singleton<PlayerController>.Instance.transform;
                // Subtracting the collider offset puts the collider's offset point, not the pivot,
                // on this spawn point: with the spawn at (5, 3) and an offset of (0, 0.2), the
                // pivot goes to (5, 2.8).
                m_playerTrans.position = transform.position - (Vector3) m_playerTrans.GetComponent<Collider2D>().offset;
                // Only sprites on "Mid-Ground" are moved, so children on other layers keep their
                // own sorting.
                foreach (var item in m_playerTrans.GetComponentsInChildren<SpriteRenderer>()) {
                    if (item.sortingLayerName == "Mid-Ground") {
                        item.sortingLayerName = m_interiorSortingLayerName;
                    }
                }
                // The scene graphics are compared with a fixed name, and only that scene also
                // registers the upstairs home interior.
                if (Singleton<GameSceneManager>.Instance.ActiveSceneGraphics == "Rich_a3") {
                    Singleton<PlayerController>.Instance.SetInterior(InteriorManager.InteriorToTransition.ARTHUR_HOME, "Interior_Prota_Floor_1");
                }
                m_playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);
                Singleton<PlayerController>.Instance.GetComponent<CharacterAnimationController>()
                    .LookAt(m_playerTrans.position + (Vector3)IsoVector2.SW + (Vector3)m_playerTrans.GetComponent<Collider2D>().offset);
                Singleton<PlayerController>.Instance.StopPlayer();
                // The camera snaps onto the player before following starts, keeping the z of
                // Camera.main so the 2D view depth is unchanged.
                mainCamera.transform.position = new Vector3(m_playerTrans.position.x, m_playerTrans.position.y, UnityEngine.Camera.main.transform.position.z);
                mainCamera.GetComponent<CameraManager>().StartPlayerFollow(m_playerTrans);
                mainCamera.GetComponent<CameraManager>().ClampPosToBounds = false;
                Singleton<Audio.AudioController>.Instance.CreateSnapshot(m_interiorSnapshot);

                // The flag is cleared at once so that any later Start on another scene load does
                // not place the player in bed again.
                TempDataHolder.InstantiateInBedPlayer = false;
                if(Singleton<GlobalTime>.Instance.GameDay == 1 && Singleton<GlobalTime>.Instance.GameHours < 18 && !Singleton<SaveGameManager>.Instance.HasLeftHouse) {
                    // It needs to reset day from the beguinning
                    Singleton<GlobalTime>.Instance.ResetIngameTime();
                    // The reset is written to the save slot named by the "CurrentSave" preference,
                    // so reloading keeps the rewound clock.
                    Singleton<SaveGameManager>.Instance.SaveGame(PlayerPrefs.GetString("CurrentSave"));
                }
                // A new day started from within the game skips the new-day message. Otherwise the
                // message plays first and the fade starts from its callback. In both cases free
                // roam, the HUD and the clock only resume once the fade has finished.
                if (TempDataHolder.NewDayStartedFromGame) {
                    TempDataHolder.NewDayStartedFromGame = false;
                    FadeTransition.FadeFromBlackCallback(delegate {
                        Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                        HudButtons.EvShowHud.Invoke();
                        HudButtons.EvSetInteriorHud.Invoke();
                        Singleton<GlobalTime>.Instance.SetTimePaused(false);
                    });
                }
                else {
                    NewDayTransition.EvNewDayMessageAppear.Invoke(delegate {
                        FadeTransition.FadeFromBlackCallback(delegate {
                            Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                            HudButtons.EvShowHud.Invoke();
                            HudButtons.EvSetInteriorHud.Invoke();                        
                            Singleton<GlobalTime>.Instance.SetTimePaused(false);
                        });
                    });
                }
            }
            else if(TempDataHolder.StartLastDay) {
                // Cleared before any other work, like the in-bed flag, so the last-day setup runs
                // once.
                TempDataHolder.StartLastDay = false;
                m_betweenSprite.color = Color.white;

                m_playerTrans = Singleton<PlayerController>.Instance.transform;
                m_playerTrans.position = transform.position - (Vector3) m_playerTrans.GetComponent<Collider2D>().offset;
                foreach (var item in m_playerTrans.GetComponentsInChildren<SpriteRenderer>()) {
                    // This reverses the in-bed layer swap: only sprites on the interior layer go
                    // back to "Mid-Ground".
                    if (item.sortingLayerName == m_interiorSortingLayerName) {
                        item.sortingLayerName = "Mid-Ground";
                    }
                }
                Singleton<PlayerController>.Instance.SetInterior(InteriorManager.InteriorToTransition.EXTERIOR, "EXTERIOR");
                m_playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.EXTERIOR);
                Singleton<PlayerController>.Instance.GetComponent<CharacterAnimationController>()
                    .LookAt(m_playerTrans.position + (Vector3)IsoVector2.SW + (Vector3)m_playerTrans.GetComponent<Collider2D>().offset);
                Singleton<PlayerController>.Instance.StopPlayer();
                mainCamera.transform.position = new Vector3(m_playerTrans.position.x, m_playerTrans.position.y, UnityEngine.Camera.main.transform.position.z);
                mainCamera.GetComponent<CameraManager>().StartPlayerFollow(m_playerTrans);
                mainCamera.GetComponent<CameraManager>().ClampPosToBounds = false;
                
                // The clock is paused here, and neither callback below unpauses it, so time stays
                // stopped after control returns.
                Singleton<GlobalTime>.Instance.SetTimePaused(true);
                Singleton<Audio.AudioController>.Instance.CreateUncontrolledEvent("event:/Music/IntroMusic");
                if (TempDataHolder.NewDayStartedFromGame) {
                    TempDataHolder.NewDayStartedFromGame = false;
                    FadeTransition.FadeFromBlackCallback(delegate {
                        Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                        HudButtons.EvShowHud.Invoke();
                        HudButtons.EvSetInteriorHud.Invoke();
                    });
                }
                else {
                    NewDayTransition.EvNewDayMessageAppear.Invoke(delegate {
                        FadeTransition.FadeFromBlackCallback(delegate {
                            Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                            HudButtons.EvShowHud.Invoke();
                            HudButtons.EvSetInteriorHud.Invoke();
                        });
                    });
                }
            }
        }

        private void OnDestroy() {
            EvPlacePlayerInBed -= PlacePlayer;
        }
        
        private void OnDrawGizmos() {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position, 0.3f);
            Gizmos.DrawWireCube(transform.position, Vector3.one / 4f);
        }

        /// <summary>
        /// Runs the same placement as the in-bed path of Start. It also hides the extra house
        /// interior if that interior is active, and it clears both flags. It always fades straight
        /// in, without the new-day message.
        /// </summary>
        private void PlacePlayer() {
            m_betweenSprite.color = Color.white;
            if (m_extraChurchCollider != null) {
                m_extraChurchCollider.enabled = false;
                Singleton<PlayerController>.Instance.SetInterior(InteriorManager.InteriorToTransition.CHURCH, "Interior_Church");
            }
            m_exteriorCol.enabled = false;
            if(m_extraArthurHouseInterior != null && m_extraArthurHouseInterior.activeInHierarchy) {
                m_extraArthurHouseInterior.SetActive(false);
            }
            m_interior.SetActive(true);
            
            m_playerTrans = Singleton<PlayerController>.Instance.transform;
            m_playerTrans.position = transform.position - (Vector3) m_playerTrans.GetComponent<Collider2D>().offset;
            foreach (var item in m_playerTrans.GetComponentsInChildren<SpriteRenderer>()) {
                if (item.sortingLayerName == "Mid-Ground") {
                    item.sortingLayerName = m_interiorSortingLayerName;
                }
            }
            if (Singleton<GameSceneManager>.Instance.ActiveSceneGraphics == "Rich_a3") {
                Singleton<PlayerController>.Instance.SetInterior(InteriorManager.InteriorToTransition.ARTHUR_HOME, "Interior_Prota_Floor_1");
            }
            m_playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);
            Singleton<PlayerController>.Instance.GetComponent<CharacterAnimationController>()
                .LookAt(m_playerTrans.position + (Vector3)IsoVector2.SW + (Vector3)m_playerTrans.GetComponent<Collider2D>().offset);
            Singleton<PlayerController>.Instance.StopPlayer();
            mainCamera.transform.position = new Vector3(m_playerTrans.position.x, m_playerTrans.position.y, UnityEngine.Camera.main.transform.position.z);
            mainCamera.GetComponent<CameraManager>().StartPlayerFollow(m_playerTrans);
            mainCamera.GetComponent<CameraManager>().ClampPosToBounds = false;
            Singleton<Audio.AudioController>.Instance.CreateSnapshot(m_interiorSnapshot);

            TempDataHolder.InstantiateInBedPlayer = false;
            TempDataHolder.NewDayStartedFromGame = false;
            FadeTransition.FadeFromBlackCallback(delegate {
                Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                HudButtons.EvShowHud.Invoke();
                HudButtons.EvSetInteriorHud.Invoke();
                Singleton<GlobalTime>.Instance.SetTimePaused(false);
            });
        }
    }
}
