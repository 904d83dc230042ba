/*
 * Runs the burial play cutscene, or skips it by hiding the parent object when the 12:30 check
 * passes or the ink variable "entierro_saul_iglesia" reads "off" or "failed". If the play runs,
 * OnEnable pauses game time and starts an interior audio snapshot. Start plays the timeline after
 * a short delay. Update watches the timeline's time and calls FinishBurialSequence once the
 * timeline ends. FinishBurialSequence is a chain of nested callbacks, and each step starts only
 * when the one before it reports done: fade out, change scene, set up the cemetery, hold the
 * conversation, swap the tomb objects, then give control back.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.UI;
using Unwilling.Audio;
using Unwilling.Environment;
using UnityEngine.Playables;
using Unwilling.Utils;
using Unwilling.Isometric;
using Unwilling.Timer;
using DG.Tweening;
using Unwilling.Character;
using Unwilling.Transitions;
using Unwilling.Hud;
using Unwilling.Ink;

namespace Unwilling.Burial {
    public class BurialPlayManager : MonoBehaviour {
        #region Parameters
        [SerializeField]
        GameObject m_parentGobj;
        [SerializeField]
        Transform m_bishopNPCTrans;
        Transform m_transform;
        IsometricMovingObject m_bishopIsometricScript;
        [SerializeField]
        Transform m_elevatorTrans;
        [SerializeField]
        SpriteRenderer m_spriteRendOver;
        [SerializeField]
        Camera.CameraManager m_mainCamera;

        PlayableDirector m_burialPlayDirector;
        bool m_hasTransitionStarted;
        #endregion

        string m_interiorSnapshot = "snapshot:/InsideBuilding";
        // Use this for initialization
        private void OnEnable() {
            if (TimeExtensions.IsCurrentTimeLaterThanCheckTime(12, 30) || InkManager.Instance.GetVarState("entierro_saul_iglesia").ToString() == "off" || InkManager.Instance.GetVarState("entierro_saul_iglesia").ToString() == "failed") {
                m_parentGobj.SetActive(false);
            } else {
                m_burialPlayDirector = GetComponent<PlayableDirector>();
                m_bishopIsometricScript = m_bishopNPCTrans.GetComponent<IsometricMovingObject>();
                // Game time stays paused for the whole cutscene and conversation. It is resumed
                // only in the last fade-in callback of FinishBurialSequence.
                GlobalTime.Instance.SetTimePaused(true);
                // CreateSnapshot only does anything in editor or standalone builds.
                AudioController.Instance.CreateSnapshot(m_interiorSnapshot);
            }
        }
        void Start() {
            m_transform = GetComponent<Transform>();


            // The timeline starts 0.5 s after Start. In the same callback, the camera manager is
            // switched off and the overlay sprite fades from its current alpha to 0 over 0.75 s.
            DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => {
                m_burialPlayDirector.Play();
                m_mainCamera.enabled = false;
                m_spriteRendOver.DOFade(0f, 0.75f).SetEase(Ease.InOutSine);
            });
        }

        void Update() {

            // This runs on every frame once the timeline passes 18.39 s. It parents the bishop to
            // the elevator, stops its isometric movement, and pins its local z to -0.001.
            if (m_burialPlayDirector.time >= 18.39f) {
                m_bishopNPCTrans.SetParent(m_elevatorTrans);
                m_bishopIsometricScript.enabled = false;
                m_bishopNPCTrans.localPosition = new Vector3(m_bishopNPCTrans.localPosition.x, m_bishopNPCTrans.localPosition.y, -0.001f);
            }
            // CheckTimelineHasFinished keeps returning true after the end is reached. The flag
            // makes sure the finishing chain starts only once.
            if (CheckTimelineHasFinished() && m_hasTransitionStarted == false) {
                m_hasTransitionStarted = true;
                FinishBurialSequence();
            }
        }

        void FinishBurialSequence() {
            PlayerController.Instance.StopPlayer();
            FadeTransition.FadeToBlackCallback(() => {

                // The player is moving outdoors, so its child sprites on "MG_Interior" are moved
                // to "Mid-Ground". Sprites on other layers are left as they are.
                foreach (var sprite in PlayerController.Instance.transform.GetComponentsInChildren<SpriteRenderer>()) {
                    if (sprite.sortingLayerName == "MG_Interior") {
                        sprite.sortingLayerName = "Mid-Ground";
                    }
                }

                // The clock is set to 12:41 while time is still paused. After the cutscene, the
                // 12:30 check in OnEnable would therefore skip the play.
                GlobalTime.Instance.SetHourAndMinutes(12f, 41f);
                HudButtons.EvHideHud();
                PlayerController.Instance.StopPlayer();
                PlayerController.Instance.PlayerStandUp();
                PlayerController.Instance.ResumeUpdatingAnim();//So it can keep walking. There's another condition for stopping it
                PlayerController.Instance.ResetVariables();
                // These values are left for code that runs after the scene change.
                TempDataHolder.ReactivateCamera = true;
                TempDataHolder.PlayerPosOffsetTransition = 0f;

                DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => {
                    TransitionManager.ChangeSceneWithAnimAndSounds("Rich_a4", () => {

                        TransitionManager.ChangeScene();

                        // The player is placed 4.2 s after ChangeScene is called.
                        DOTween.Sequence().AppendInterval(4.2f).AppendCallback(() => {

                            MissionObjectsManager.EvCheckSwapSprite();
                            PlayerController.Instance.transform.position = new Vector3(-93.03f, -55.16f, -40.64279f);//Under tree near the ele
                            PlayerController.Instance.LookAtDirection(IsoVector2.IsoDir.N);

                            PlayerController.Instance.SetInterior(Interior.InteriorManager.InteriorToTransition.EXTERIOR, "EXTERIOR");
                            MissionObjectsManager.EvActivateObject("CEMENTERY_BURIAL_CEREMONY");
                            MissionObjectsManager.EvDeactivateObject("CHURCH_BURIAL_HOLE");
                            MissionObjectsManager.EvDeactivateObject("SAUL_TOMB");
                            // StartConversation takes a list, so it gets a one-item list holding
                            // the ceremony's NPC. PlayerTalking uses that same item at index 0.
                            List<NpcController> npcBeingLookedAtList = new List<NpcController>() { MissionObjectsManager.EvReturnNpcController("CEMENTERY_BURIAL_CEREMONY") };
                            PlayerController.Instance.PlayerTalking(npcBeingLookedAtList[0]);//To remove walking anims

                            FadeTransition.FadeFromBlackCallback(() => {
                                // The last argument is run when the conversation ends. The rest of
                                // the sequence continues from there.
                                UIManager.Instance.StartConversation(PlayerController.Instance, npcBeingLookedAtList, null, false, false,
                                    () => {
                                        FadeTransition.FadeToBlackCallback(() => {
                                            AudioController.Instance.PlayOneShot("event:/SFX/Props/Missions/saul/entierrosaul/ataudarena");

                                            // The screen stays black for 13 s after the coffin
                                            // sound starts.
                                            DOTween.Sequence().AppendInterval(13f).AppendCallback(() => {

                                                // The ceremony and the burial hole are hidden and
                                                // SAUL_TOMB is shown. EvCheckSwapSprite is then
                                                // called again so it sees the new object states.
                                                MissionObjectsManager.EvDeactivateObject("CEMENTERY_BURIAL_CEREMONY");
                                                MissionObjectsManager.EvDeactivateObject("CHURCH_BURIAL_HOLE");
                                                MissionObjectsManager.EvActivateObject("SAUL_TOMB");

                                                MissionObjectsManager.EvCheckSwapSprite();

                                                FadeTransition.FadeFromBlackCallback(() => {
                                                    UIManager.Instance.ConversationHasEnded();
                                                    // This matches the pause set in OnEnable. The player
                                                    // gets free roam only after the final fade-in.
                                                    GlobalTime.Instance.SetTimePaused(false);
                                                    PlayerController.Instance.EnablePlayerFreeRoam();
                                                });
                                            });
                                        });
                                    }
                                );
                            });
                        });
                    });
                });
            });
        }
        /// <summary>
        /// The timeline counts as finished once the director's time reaches the asset's duration.
        /// For example, with a 30 s asset, this returns true from the first frame where time is 30
        /// or more.
        /// </summary>
        bool CheckTimelineHasFinished() {
            return (m_burialPlayDirector.time >= m_burialPlayDirector.playableAsset.duration) ? true : false;
        }
    }
}
