using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using Ink.Runtime;
using Pathfinding;
using Rewired;
using Unwilling.UI;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.Isometric;
using Unwilling.Ink;
using Unwilling.Utils;
using Unwilling.Roaming;

namespace Unwilling.Missions
{
    public partial class MissionDataManager : Singleton<MissionDataManager>
    {
        #region PUBLIC_METHODS

        #region MISSION_02

        // Mission that takes the Myles, is a embolic from the main ones
        private void PickMylesGraffityBucket()
        {
            // The whole sequence is handed to TimedEventsManager instead of running at the call.
            TimedEventsManager.Instance.AddEvent(delegate
            {
                // Disable player movement and turn around instantly
                PlayerController.Instance.StopPlayer();
                FadeTransition.FadeToBlackCallback(delegate
                {
                    // Runs while the screen is black, so the NPC move is not seen.
                    TeleportCharacterNPCToPlace(0);

                    // Change object state for when player visits the the area again
                    ObjectDataManager.Instance.SetObjectDefaultStateData("MYLES_BOTE_PINTURA");
                    // Each stored state change is paired with the matching live call, so the
                    // current scene and a later visit show the same bucket object.
                    MissionObjectsManager.EvDeactivateObject("MYLES_BOTE_PINTURA");
                    ObjectDataManager.Instance.SetObjectStateData("MYLES_BOTE_PINTURA_READY", "on");
                    MissionObjectsManager.EvActivateObject("MYLES_BOTE_PINTURA_READY");
                    FadeTransition.FadeFromBlackCallback(delegate
                    {
                        PlayerController.Instance.EnablePlayerFreeRoam();
                    });
                });                
            });
        }

        #endregion


        #region MISSION_04

        // Not really a mission, or triggered montage
        private void FinishDrinkingWithSaul()
        {
            MakeSmallFadeToBlackAndToFadeIn(0.8f);
        }

        #endregion

        #region MISSION_08

        /// <summary>
        /// Door cutscene: pauses time and movement, teleports August and the player, walks the
        /// stranger's shadow to the player and runs two conversations before giving control back.
        /// </summary>
        private void GuardAugustDoor()
        {
            TimedEventsManager.Instance.AddEvent(delegate
            {
                // Pause timer and disable player movement
                PlayerController.Instance.StopPlayer();
                // Time stays paused through both conversations and is resumed only in the last
                // callback of this chain, after AUGUST_BURDEL_DESPUES ends.
                GlobalTime.Instance.SetTimePaused(true);
                TempDataHolder.ReactivateCamera = true;
                TempDataHolder.PlayerPosOffsetTransition = 0f;

                // Change roaming data for August until the mission ends
                RoamingDataManager.Instance.SetCharacterRoamData("AUGUST", "AUGUST_BURDEL");
                
                // We activate the stranger shadow, because from this point on, we wont need it in the prostibule
                ObjectDataManager.Instance.SetObjectStateData("SHADOW_STRANGER", "on");

                // We need the player behind the corner, potentially, we dont know where he or she is.
                FadeTransition.FadeToBlackCallback(delegate
                {
                    // The 0.5 second wait inside the black screen comes before the music starts
                    // and before any teleport.
                    DOTween.Sequence()
                    .AppendInterval(0.5f) // Hacky -> Time needed for player position to be always updated & Stop routine after fade is done
                    .AppendCallback(delegate
                    {
                        // The instance is kept in a field, not a local, so the callback after the
                        // door conversation can stop and release it.
                        m_helperMissionMusicEvent = RuntimeManager.CreateInstance(m_augustFuck);
                        m_helperMissionMusicEvent.start();

                        // Activate shadow of the stranger
                        MissionObjectsManager.EvActivateObject("SHADOW_STRANGER");

                        // Teleport August to final position, and put Player in exit corner
                        AreaRoamManager.EvTeleportNPC("AUGUST", "PUB_INSIDE");
                        AreaRoamManager.EvTeleportNPC("PLAYER", "PUB_ENTRY");
                        // Facing is set after the teleport, behind the black screen.
                        PlayerController.Instance.LookAtDirection(IsoVector2.IsoDir.SE);

                        FadeTransition.FadeFromBlackCallback(delegate
                        {
                            // Find stranger shadow NPC controller
                            List<NpcController> npcBeingLookedAtList = new List<NpcController>
                            {
                                MissionObjectsManager.EvReturnNpcController("SHADOW_STRANGER")
                            };

                            // Shadow NPC
                            npcBeingLookedAtList[0].SetNpcState(NpcController.NpcState.ROAMING);
                            // The target is read from the player's position when the fade-in
                            // finishes, after the teleport to PUB_ENTRY, then offset by (1, -0.4);
                            // with the player at (10, 5) the shadow walks to (11, 4.6).
                            npcBeingLookedAtList[0].GetComponent<NpcRoaming>().SetPointAsDestination(
                                PlayerController.Instance.GetPlayerPosition() + new Vector2(1f, -0.4f), NpcRoaming.RoamState.ENTERING_TO_POINT,
                                "EXTERIOR", delegate
                                {

                                    // Once he reaches us, we just start the dialogue
                                    PlayerController.Instance.PlayerTalking(npcBeingLookedAtList[0]);

                                    UIManager.Instance.StartConversation(PlayerController.Instance, npcBeingLookedAtList, "AUGUST_BURDEL_PUERTA", false, false, delegate
                                    {
                                        // Once we end the convo, we dont add any roaming data, since the shadow isnt really a NPC.
                                        // Teleport NPCs to go to the exit scene in order, without conflicting each other
                                        FadeTransition.FadeToBlackCallback(delegate
                                        {
                                            // Start music early to know when to stop it, even if music ends its already released from memory
                                            if (m_helperMissionMusicEvent.isValid())
                                            {
                                                // The instance is stopped at once and then released
                                                // so FMOD can free it; the isValid check skips both
                                                // calls if the handle no longer refers to a live
                                                // instance.
                                                m_helperMissionMusicEvent.stop(STOP_MODE.IMMEDIATE);
                                                m_helperMissionMusicEvent.release();
                                            }
                                            
                                            // Both the stored state and the live object are reset,
                                            // so the stored state matches the hidden shadow.
                                            ObjectDataManager.Instance.SetObjectDefaultStateData("SHADOW_STRANGER");
                                            MissionObjectsManager.EvDeactivateObject("SHADOW_STRANGER");

                                            // August is moved to the door while the screen is
                                            // black, so he is already there when the fade-in leads
                                            // into the second conversation.
                                            AreaRoamManager.EvTeleportNPC("AUGUST", "DOOR_NEXT_TO_PUB");
                                            FadeTransition.FadeFromBlackCallback(delegate
                                            {
                                                // Disable player again
                                                PlayerController.Instance.StopPlayer();

                                                // Dialogue after this on out of prostibule scene
                                                List<NpcController> npcList = new List<NpcController>
                                                {
                                                    AreaRoamManager.EvReturnNpcControllerInScene("AUGUST")
                                                };
                                                PlayerController.Instance.PlayerTalking(npcList[0]);

                                                UIManager.Instance.StartConversation(PlayerController.Instance, npcList, "AUGUST_BURDEL_DESPUES", false, false, delegate
                                                {
                                                    // Enable back the game freeroam and start timer
                                                    UIManager.Instance.ConversationHasEnded();
                                                    // Pairs with the pause at the start of
                                                    // GuardAugustDoor; if any earlier step of the chain
                                                    // never calls back, time stays paused.
                                                    GlobalTime.Instance.SetTimePaused(false);
                                                    PlayerController.Instance.EnablePlayerFreeRoam();

                                                    // Free roam data for August so he always talks to the player when finding him in this spot
                                                    RoamingDataManager.Instance.SetCharacterRoamData("AUGUST", "AUGUST_BURDEL_ROAMING");
                                                });
                                            });
                                        });
                                    });
                                });
                        });
                    });
                });
            });
        }
        #endregion

        #region MISSION_09

        /// <summary>
        /// Starts the cemetery encounter. This method pauses time, stops the player and fades to
        /// black, and undoes none of the three; what happens next is driven by ShutUpGraver and
        /// OpenConvoWhenShadowExits as each NPC reaches its point.
        /// </summary>
        private void ShadyCementeryEncounter()
        {
            TimedEventsManager.Instance.AddEvent(delegate
            {
                // Pause game Time & Disable player movement
                GlobalTime.Instance.SetTimePaused(true);
                PlayerController.Instance.StopPlayer();

                // Trigger mission and start conversation with shady guy along with the graver
                FadeTransition.FadeToBlackCallback(delegate
                {
                    
                    // Our two guest, the graver and the shady dude, who hides for player not to see
                    NpcController graverShadow = MissionObjectsManager.EvReturnNpcController("Doris_enterrador_sospechoso");
                    graverShadow.SetNpcState(NpcController.NpcState.ROAMING);
                    // The graver walks to a fixed world point, independent of where the player
                    // stands.
                    graverShadow.GetComponent<NpcRoaming>().SetPointAsDestination(
                        new Vector2(-98.91f, -58f), NpcRoaming.RoamState.ENTERING_TO_POINT,
                        "EXTERIOR", ShutUpGraver);

                    NpcController shadyShadow = MissionObjectsManager.EvReturnNpcController("Doris_sospechoso");
                    shadyShadow.SetNpcState(NpcController.NpcState.ROAMING);
                    // Same (1, -0.4) offset from the player as the stranger's shadow at August's
                    // door, so this NPC also stops right next to the player; the position is read
                    // once, when the fade to black finishes.
                    shadyShadow.GetComponent<NpcRoaming>().SetPointAsDestination(
                    PlayerController.Instance.GetPlayerPosition() + new Vector2(1f, -0.4f), NpcRoaming.RoamState.ENTERING_TO_POINT,
                        "EXTERIOR", OpenConvoWhenShadowExits);
                });
            });
        }
        #endregion

        #region MISSION_10

        /// <summary>
        /// Cake cutscene: holds a black screen while a one-shot plays, then runs the bartender
        /// conversation and gives control back.
        /// </summary>
        private void BartenderMakesEmilysCake()
        {
            // Runs at call time, before the queued event below fires, so the Ink variable is
            // already false when the event runs.
            InkManager.Instance.SetVarState<bool>("emily_tarta_transicion", false);

            // We disable Player movement and start the bartender next to emily making the cake
            TimedEventsManager.Instance.AddEvent(delegate
            {
                // Stop player
                PlayerController.Instance.StopPlayer();

                // Fade to black to teleport the bartender
                FadeTransition.FadeToBlackCallback(delegate
                {
                    // We need the ink callback to talk about the hole cake thing
                    NpcController emilyCakeChef = MissionObjectsManager.EvReturnNpcController("CAMARERO_EMILY");
                    // The screen stays black for 16 seconds after this one-shot starts before
                    // fading back in.
                    RuntimeManager.PlayOneShot(m_emilyCake);
                    DOTween.Sequence()
                    .AppendInterval(16f) // Hacky -> Time needed for player position to be always updated & Stop routine after fade is done
                    .AppendCallback(delegate
                  {
                      // Teleport bartender next to emily's cakes
                      FadeTransition.FadeFromBlackCallback(delegate
                      {
                          // Talk to the bartender
                          PlayerController.Instance.PlayerTalking(emilyCakeChef);

                          List<NpcController> dialogueCharacterList = new List<NpcController>
                          {
                              emilyCakeChef
                          };

                          // Convo
                          UIManager.Instance.StartConversation(PlayerController.Instance, dialogueCharacterList, "EMILY_TARTA_CAMARERO.Entregada", false, false, delegate
                          {
                              // Convo has ended
                              UIManager.Instance.ConversationHasEnded();
                              // This method does not pause time itself; this call unpauses it
                              // whatever its earlier state was.
                              GlobalTime.Instance.SetTimePaused(false);
                              PlayerController.Instance.EnablePlayerFreeRoam();
                          });
                      });
                  });
                });
            });
        }
        #endregion

        #region MISSION_11

        /// <summary>
        /// Shop cutscene: hides Gail, moves the player behind the counter for an interaction, then
        /// brings Gail back for a closing conversation and skips five days of game time.
        /// </summary>
        private void SubstituteGailInShop()
        {
            // We disable Player movement and start the cutscene for a interactive type of mission
            TimedEventsManager.Instance.AddEvent(delegate
            {
                // Stop player
                PlayerController.Instance.StopPlayer();

                // We teleport the player to the shop, instantly, and change to his back, more feel for the player
                FadeTransition.FadeToBlackCallback(delegate
                {
                    // Gail Sound
                    RuntimeManager.PlayOneShot(m_gailPlay);

                    // We find Gail NPC, and deactivate her from the scene for now
                    NpcController gailShopNPC = MissionObjectsManager.EvReturnNpcController("Gail_Jugar_NPC");
                    // Gail's mission object is hidden during the interaction and shown again later
                    // through this same captured reference, with no second lookup.
                    gailShopNPC.gameObject.SetActive(false);

                    // Teleport player
                    AreaRoamManager.EvTeleportNPC("PLAYER", "MOSTRADOR_GAIL");
                    PlayerController.Instance.LookAtDirection(IsoVector2.IsoDir.SE);
                    FadeTransition.FadeFromBlackCallback(delegate
                    {
                        // Start the mini game cutscene

                        // Start interaction with the registry
                        InteractableScriptObjectClass interactable = new InteractableScriptObjectClass();
                        interactable.ObjectName = "GAIL_JUGAR_ESPERAR";
                        interactable.IsImageDocument = false;

                        UIManager.Instance.StartInteraction(PlayerController.Instance, interactable, delegate
                        {
                            // Restore NPC Gail
                            FadeTransition.FadeToBlackCallback(delegate
                            {
                                // Restore NPC
                                gailShopNPC.gameObject.SetActive(true);


                                // Teleport Player where he should be
                                AreaRoamManager.EvTeleportNPC("PLAYER", "MOSTRADOR_FRONT");
                                PlayerController.Instance.LookAtDirection(IsoVector2.IsoDir.NW);

                                FadeTransition.FadeFromBlackCallback(delegate
                                {
                                    // Convo with Gail
                                    List<NpcController> dialogueCharacterList = new List<NpcController>
                                    {
                                        AreaRoamManager.EvReturnNpcControllerInScene("GAIL")
                                    };
                                    // The conversation uses the scene NPC GAIL, not the
                                    // Gail_Jugar_NPC object hidden and restored above.
                                    UIManager.Instance.StartConversation(PlayerController.Instance, dialogueCharacterList, "GAIL_JUGAR_FIN", false, false, delegate
                                    {
                                        // Convo has ended
                                        UIManager.Instance.ConversationHasEnded();
                                        // As in the cake mission, this method never pauses time;
                                        // it only unpauses it.
                                        GlobalTime.Instance.SetTimePaused(false);
                                        PlayerController.Instance.EnablePlayerFreeRoam();

                                        // Advance some hours
                                        GlobalTime.Instance.AdvanceGameMinutes(7200); // 5 DAYS because we skip all until checking up on the coupon
                                    });
                                });
                            });
                        });
                    });
                });
            });
        }
        #endregion

        #region MISSION_12

        // Still chicken mission, after that, instantly gets going
        private void KillHarrietGallina()
        {
            // Unlike the queued missions, this runs at once and neither stops the player nor
            // pauses time.
            FadeTransition.FadeToBlackCallback(delegate
            {
                DeactivateMissionObject("CHICKEN_ALIVE");                
                MissionObjectsManager.EvActivateObject("JAIL");
                MissionObjectsManager.EvCheckSwapSprite();
                // The fade-in starts 2.5 seconds after this one-shot starts.
                RuntimeManager.PlayOneShot(m_harrietChickenKill);

                // After noise, fadeOut
                DOTween.Sequence()
                .AppendInterval(2.5f) // Hacky -> Time needed for player position to be always updated & Stop routine after fade is done
                .AppendCallback(delegate
                {
                   FadeTransition.FadeFromBlackCallback(delegate
                   {
                       // Empty callback for just fading out
                   });
                });

            });

        }
        #endregion

        #region MISSION_13

        private void GoToAbdulHut()
        {
            // We disable Player movement and turn around instantly
            TimedEventsManager.Instance.AddEvent(delegate
            {
                // The transform is captured before the scene change and written after it, so this
                // relies on the player object surviving the change of scene.
                Transform playerTrans = PlayerController.Instance.transform;
                PlayerController.Instance.StopPlayer();
                PlayerController.Instance.ResetVariables();
                TransitionManager.ChangeSceneWithAnimAndSounds("Abdul_Hut", delegate
                {
                    TransitionManager.ChangeScene();
                    // Set after ChangeScene, placing the player at fixed coordinates in Abdul_Hut.
                    playerTrans.position = new Vector3(157f, 13.46f, 0f);

                    // After noise, fadeOut
                    DOTween.Sequence()
                    .AppendInterval(4f) // Hacky -> Time needed for player position to be always updated & Stop routine after fade is done
                    .AppendCallback(delegate
                    {
                        FadeTransition.FadeFromBlackCallback(delegate
                        {
                            // Time is paused only once the fade-in completes and is not resumed by
                            // this method, so the clock stays frozen while the player roams the
                            // hut.
                            GlobalTime.Instance.SetTimePaused(true);
                            PlayerController.Instance.EnablePlayerFreeRoam();
                        });
                    });

                });
            });
        }

        private void LeaveAbdulHut()
        {
            // We disable Player movement and turn around instantly
            TimedEventsManager.Instance.AddEvent(delegate
            {
                NewDayTransition.EvTriggerTeleportAndSpleepInHouse();
            });
        }
        #endregion

        #region MISSION_13B

        private void ScrewHarrietRitual()
        {
            Debug.Log("SCREW HARRIET MISSION");
            TimedEventsManager.Instance.AddEvent(delegate
            {
                NewDayTransition.EvTriggerWakeUpHospital();
            });
        }

        #endregion

        #region MISSION_14

        private void LloydBurnsAHouse()
        {
            // Runs immediately, not through TimedEventsManager, and does not stop the player.
            FadeTransition.FadeToBlackCallback(delegate
           {
               DOTween.Sequence()
               .AppendInterval(1f) // Hacky -> Time needed for player position to be always updated & Stop routine after fade is done
               .AppendCallback(delegate
               {
                   MissionObjectsManager.EvActivateObject("LLOYD_QUEMANDO_COSAS");
                   AreaRoamManager.EvReturnNpcControllerInScene("LLOYD").LookInTheDirection(IsoVector2.IsoDir.NE);
                   // Facing is set before the teleport; both happen behind the black screen, one
                   // second after it went black.
                   PlayerController.Instance.LookAtDirection(IsoVector2.IsoDir.NE);

                   // Actual teleport
                   AreaRoamManager.EvTeleportNPC("LLOYD", "LLOYD_BURNS");
                   AreaRoamManager.EvTeleportNPC("PLAYER", "PLAYER_BURNS");

                   FadeTransition.FadeFromBlackCallback(delegate
                   {

                   });
               });
           });
        }
        #endregion

        #region MISSION_17

        private void LloydBurnsTheater()
        {
            TimedEventsManager.Instance.AddEvent(delegate
            {
                FadeTransition.FadeToBlackCallback(delegate
                {
                    // Set up time larger
                    GlobalTime.Instance.SetHourAndMinutes(23f, 0);

                    MissionObjectsManager.EvActivateObject("THEATER_FIRE");
                    // The fade-in is started without a callback, so the conversation below begins
                    // while the screen is still fading in.
                    FadeTransition.FadeFromBlack();

                    List<NpcController> dialogueCharacterList = new List<NpcController>
                    {
                        AreaRoamManager.EvReturnNpcControllerInScene("LLOYD")
                    };

                    // Convo after fire
                    PlayerController.Instance.PlayerTalking(dialogueCharacterList[0]);
                    // Free roam and the time unpause are given back only inside the fade to black
                    // that follows this conversation.
                    UIManager.Instance.StartConversation(PlayerController.Instance, dialogueCharacterList, "TEATRO_QUEMA_LLOYD", false, false, delegate
                    {
                        FadeTransition.FadeToBlackCallback(delegate
                        {
                            UIManager.Instance.ConversationHasEnded();
                            GlobalTime.Instance.SetTimePaused(false);
                            PlayerController.Instance.EnablePlayerFreeRoam();

                            // The teleport and the crowd object happen behind the black screen,
                            // after free roam has already been enabled.
                            AreaRoamManager.EvTeleportNPC("PLAYER", "TELEPORT_AFTER_BURN");
                            MissionObjectsManager.EvActivateObject("THEATER_FIRE_CROWD");
                        });
                    });
                });
            });
        }
        #endregion

        #region MISSION_06
        // FINAL PART OF SAUL'S MISSION    
        private void TeleportUpperFloorVergelWithSaul()
        {
            // We disable Player movement and start the cutscene to get their
            FadeTransition.FadeToBlackCallback(delegate
            {
                AreaRoamManager.EvTeleportNPC("SAUL", "VERGEL_TOP_SAUL");
                AreaRoamManager.EvTeleportNPC("PLAYER", "VERGEL_TOP_PLAYER");

                List<NpcController> dialogueCharacterList = new List<NpcController>
                {
                    AreaRoamManager.EvReturnNpcControllerInScene("SAUL")
                };

                // The player is put into the talking state, but no conversation is started in this
                // method.
                PlayerController.Instance.PlayerTalking(dialogueCharacterList[0]);
                // The second argument is 1 here; the lower-floor and later calls pass 0.
                AreaRoamManager.EvOpenInterior(1, 1);

                DOTween.Sequence()
                .AppendInterval(0.3f) // Hacky -> Time needed for player position to be always updated & Stop routine after fade is done
                .AppendCallback(delegate
                {
                    // Fade from black after some seconds, when the tools are found in the top floor
                    FadeTransition.FadeFromBlack();
                });
            });
        }
        private void TeleportToLowerFloorVergel()
        {

            TimedEventsManager.Instance.AddEvent(delegate
            {
                // We disable Player movement and start the cutscene to get their
                PlayerController.Instance.StopPlayer();

                // PLay sound, little delay after starting going down

                // Sound
                RuntimeManager.PlayOneShot(m_saulFavor);


                // The teleports below run 8 seconds after the one-shot starts.
                DOTween.Sequence()
                .AppendInterval(8f) // Hacky -> Time needed for player position to be always updated & Stop routine after fade is done
                .AppendCallback(delegate
                {

                    AreaRoamManager.EvTeleportNPC("SAUL", "VERGEL_BOTTOM_SAUL");
                    AreaRoamManager.EvTeleportNPC("PLAYER", "VERGEL_BOTTOM_PLAYER");
                    AreaRoamManager.EvOpenInterior(1, 0);


                    FadeTransition.FadeFromBlackCallback(delegate
                    {
                        List<NpcController> dialogueCharacterList = new List<NpcController>
                        {
                            AreaRoamManager.EvReturnNpcControllerInScene("SAUL")
                        };
                        PlayerController.Instance.PlayerTalking(dialogueCharacterList[0]);
                        UIManager.Instance.StartConversation(PlayerController.Instance, dialogueCharacterList, "SAUL_FAVOR_MAIN.Fin", false, false, delegate
                        {
                            // Convo has ended when finished, so this methid will get all the data more sync
                            UIManager.Instance.ConversationHasEnded();
                            GlobalTime.Instance.SetTimePaused(false);
                            PlayerController.Instance.EnablePlayerFreeRoam();
                        });
                    });
                });
            });
        }
        #endregion

        #region MISSION_07
        private void TeleportOutsideLighthouse()
        {
            TimedEventsManager.Instance.AddEvent(delegate
            {
                // We disable Player movement and start the cutscene to get their
                PlayerController.Instance.StopPlayer();

                FadeTransition.FadeToBlackCallback(delegate
                {
                    AreaRoamManager.EvTeleportNPCFromInteriorToExterior("PLAYER", "LIGHTHOUSE_ENTRY");
                    AreaRoamManager.EvOpenInterior(1, 0);
                    AreaRoamManager.EvHideInterior(0);

                    FadeTransition.FadeFromBlackCallback(delegate
                    {
                        PlayerController.Instance.EnablePlayerFreeRoam();
                    });
                });
            });
        }

        /// <summary>
        /// Runs immediately and neither stops the player nor pauses time.
        /// </summary>
        private void SaulShotsTheHook()
        {
            FadeTransition.FadeToBlackCallback(delegate
            {
                // Sound and trigger Saul shot
                RuntimeManager.PlayOneShot(m_saulTreasureShot);

                // Wait, and the play hook sound

                DOTween.Sequence()
                .AppendInterval(4f) // Hacky -> Time needed for player position to be always updated & Stop routine after fade
                .AppendCallback(delegate
                {
                   
                    // The splash plays 4 seconds after the shot and the fade-in follows 3 seconds
                    // later, so the screen is black for 7 seconds in all.
                    RuntimeManager.PlayOneShot(m_saulTreasureSplash);

                    // Wait for trip to abyss
                    DOTween.Sequence()
                    .AppendInterval(3f) // Hacky -> Time needed for player position to be always updated & Stop routine after fade is done
                    .AppendCallback(delegate
                    {
                        // After this, fade from black
                        FadeTransition.FadeFromBlack();
                    });
                });
            });
        }

        #endregion

        #region MISSION_08B

        private void WallaceBribeWork()
        {
            // Trigger of the part when you bribe Wallace and work for the company
            TimedEventsManager.Instance.AddEvent(delegate
            {
                // We disable Player movement and start the cutscene to get their
                PlayerController.Instance.StopPlayer();

                // Fade to black for teleport workers towards mineworkers camp
                FadeTransition.FadeToBlackCallback(delegate
                {
                    // Teleport player to the top of the stairs
                    AreaRoamManager.EvOpenInterior(1, 0);
                    AreaRoamManager.EvTeleportNPC("PLAYER", "STAIRS_TOWNHALL");

                    FadeTransition.FadeFromBlackCallback(delegate
                    {
                        // Interaction with boss paper
                        InteractableScriptObjectClass interactable = new InteractableScriptObjectClass();
                        interactable.ObjectName = "WALLACE_BONANZA_CARTA";
                        interactable.IsImageDocument = false;

                        UIManager.Instance.StartInteraction(PlayerController.Instance, interactable, delegate
                        {
                            // Enable movement and time after the interaction
                            GlobalTime.Instance.SetTimePaused(false);
                            // Unlike the other mission endings, EnablePlayerFreeRoam is not called
                            // here; only time is resumed before the text UI ends.
                            UIManager.Instance.JustTextHasEnded();
                        });
                    });
                });
            });
        }
        #endregion

        #endregion

    }

}
