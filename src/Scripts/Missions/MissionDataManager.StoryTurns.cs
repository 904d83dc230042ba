/*
 * Scripted story turns of the mission manager, each a chain of nested completion callbacks that
 * moves the player between scenes, fades the screen, runs a conversation, text or interaction, and
 * then hands control back. Most turns are queued through TimedEventsManager.AddEvent instead of
 * running at once. StartRallyThePoor and SaturdayGoesTalkWallace run as soon as they are called,
 * and StartRallyThePoor is reached from inside StartPoorRevolution's queued event. Scene changes
 * follow a fixed order: TempDataHolder flags and player state are set first,
 * ChangeSceneWithAnimAndSounds plays the exit, its callback calls ChangeScene, and only then is
 * the player placed and the screen faded in. Most chains end by unpausing GlobalTime and closing
 * the UI conversation or text state, usually with free roam re-enabled; UnveilTheTruth ends with
 * an empty callback instead.
 */
using System.Collections.Generic;
using DG.Tweening;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Hud;
using Unwilling.Ink;
using Unwilling.Roaming;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.UI;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;
using UnityEngine;

namespace Unwilling.Missions {
	public partial class MissionDataManager : Singleton<MissionDataManager> {
        /// <summary>
        /// Queues a turn that puts the player in bed in the scene named by the literal below, moves
        /// game time forward and shows a text interaction. The TempDataHolder values are written
        /// before the transition is started, so they are set by the time ChangeScene runs;
        /// NewDayStartedFromGame is cleared here, which the other bed-spawning turns in this class
        /// do not do.
        /// </summary>
        private void GoToTheHospital() {
            Singleton<TimedEventsManager>.Instance.AddEvent(new UIExtensions.UIAnimComplete(() => {
                Transform playerTrans = Singleton<PlayerController>.Instance.transform;
                Singleton<PlayerController>.Instance.StopPlayer();
                playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);
                Singleton<PlayerController>.Instance.ResetVariables();
                TempDataHolder.InstantiateInBedPlayer = true;  
                TempDataHolder.PlayerPosOffsetTransition = 0f;
                TempDataHolder.NewDayStartedFromGame = false;
                TransitionManager.ChangeSceneWithAnimAndSounds("Central_b4", new UIExtensions.UIAnimComplete(() => {
                    TransitionManager.ChangeScene();
                    // An interval of zero still defers the callback to a later DOTween update
                    // instead of running it inline, so the fade-in starts only after ChangeScene
                    // has returned; the same pattern recurs in the turns below.
                    DOTween.Sequence().AppendInterval(0f).AppendCallback(() => {
						FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
                            // Runs once the fade-in completes: 14400 game minutes is 240 hours, so
                            // the clock jumps ten days ahead before the interaction opens.
                            Singleton<GlobalTime>.Instance.AdvanceGameMinutes(14400f);
                            // The interactable is built in code rather than taken from the scene,
                            // with only a name and IsImageDocument set to false, so
                            // StartInteraction shows it through the plain interaction path.
                            InteractableScriptObjectClass hospitalImageDoc = new InteractableScriptObjectClass(){ObjectName = "WALLACE_MARCIAL_HOSPITAL ", IsImageDocument = false};
                            Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance,hospitalImageDoc, new UIAnimComplete(() => {
                                // Time is unpaused only when the interaction finishes; this turn
                                // closes the text state but does not call EnablePlayerFreeRoam.
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                Singleton<UIManager>.Instance.JustTextHasEnded();
                            }));
                        }));
                    });
                })); 
            }));
		}
        /// <summary>
        /// Queues the arrest turn: the player is moved into SC_CENTRAL_D3 at a fixed point, the
        /// arrest conversation plays with the NPC held by the HARRIET_UNDER_ARREST mission object,
        /// and Harriet is then taken out of roaming.
        /// </summary>
        private void ArrestHarriet() {
            Singleton<TimedEventsManager>.Instance.AddEvent(new UIExtensions.UIAnimComplete(() => {
                Transform playerTrans = Singleton<PlayerController>.Instance.transform;
                playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR); 
                Singleton<PlayerController>.Instance.ResetVariables();
                TempDataHolder.InstantiateInBedPlayer = true;  
                TempDataHolder.PlayerPosOffsetTransition = 0f;
                TransitionManager.ChangeSceneWithAnimAndSounds(Constants.SC_CENTRAL_D3, new UIExtensions.UIAnimComplete(() => {
                    TransitionManager.ChangeScene();
                    // The position is set right after ChangeScene returns and before the deferred
                    // fade-in begins, so the player is already in place when the screen clears.
                    playerTrans.position = new Vector3(123.76f,109.55f,0f);
                    DOTween.Sequence().AppendInterval(0f).AppendCallback(() => {
						FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
							// StartConversation takes a list of speakers, so the single NPC is
							// wrapped in a one-element list; index 0 is the same controller handed
							// to PlayerTalking.
							List<NpcController> npcHarriet = new List<NpcController>(){MissionObjectsManager.EvReturnNpcController("HARRIET_UNDER_ARREST")};
                            Singleton<PlayerController>.Instance.PlayerTalking(npcHarriet[0]);
                            Singleton<UIManager>.Instance.StartConversation(Singleton<PlayerController>.Instance,npcHarriet, Constants.CNV_SEMANA_SANGRE_HARRIET_ARRESTAR,false,false, new UIAnimComplete(()=>{
                                FadeTransition.FadeToBlackCallback(new UIExtensions.UIAnimComplete(() => {
                                    // Roam data and the arrest object change while the screen is
                                    // black, so Harriet's removal is not seen. The plain
                                    // FadeFromBlack has no callback, so the calls after it run at
                                    // once while the fade is still in progress.
                                    Singleton<RoamingDataManager>.Instance.SetCharacterRoamData(Constants.CHAR_HARRIET, "FUERA");
							        MissionObjectsManager.EvDeactivateObject("HARRIET_UNDER_ARREST");
                                    FadeTransition.FadeFromBlack();
                                    Singleton<UIManager>.Instance.ConversationHasEnded();
                                    Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                    Singleton<PlayerController>.Instance.EnablePlayerFreeRoam(); 
                                }));
                            }));
                        }));
                    });
                })); 
            })); 
        }
        /// <summary>
        /// Queues the theater fire turn: a warning text over a black screen, then a transition to
        /// SC_RICH_A1 with the player placed at a fixed point. The Transform is captured when the
        /// turn is scheduled, not when the queued event runs, and the closure moves it after the
        /// scene change.
        /// </summary>
        private void TheaterIsBurningDown() {
            Transform playerTrans = Singleton<PlayerController>.Instance.transform;
            Singleton<TimedEventsManager>.Instance.AddEvent(new UIExtensions.UIAnimComplete(() => {
                Singleton<PlayerController>.Instance.StopPlayer();
                FadeTransition.FadeToBlackCallback(new UIExtensions.UIAnimComplete(() => {
                    Singleton<UIManager>.Instance.StartJustText(Constants.JT_TEATRO_QUEMA_AVISO, new UIAnimComplete(() => {
                        TempDataHolder.TransitionActivated = true;
                        // The screen fades in once after the warning text and again after the
                        // scene change, so the current scene shows briefly before
                        // ChangeSceneWithAnimAndSounds starts.
                        FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
                            TransitionManager.ChangeSceneWithAnimAndSounds(Constants.SC_RICH_A1, new UIExtensions.UIAnimComplete(() => {
                                TransitionManager.ChangeScene();
                                playerTrans.position = new Vector3(2.24f,-9.12f,0);
                                DOTween.Sequence().AppendInterval(0f).AppendCallback(() => {
						            FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
							            // The text state opened by StartJustText above is closed
							            // only here, after the new scene has faded in.
							            Singleton<UIManager>.Instance.JustTextHasEnded();
							            Singleton<GlobalTime>.Instance.SetTimePaused(false);
							            Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                                    }));
                                });
                            }));
                        }));
                    }));
                }));
            }));
        } 
        //Opción de Harriet
        private void StartSaulAssasination() {
            // Acts only when the player is inside one of the two interiors checked by exact name;
            // anywhere else the queued event does nothing. Both branches play the same
            // conversation and apply the same result, and the bottom branch first moves Saul and
            // the player to the top.
            Singleton<TimedEventsManager>.Instance.AddEvent(new UIExtensions.UIAnimComplete(() => {
                if(Singleton<PlayerController>.Instance.InteriorName == "Interior_House_Lighthouse_Saul_Bottom") {
                    FadeTransition.FadeToBlackCallback(new UIExtensions.UIAnimComplete(() => {
                        // While the screen is black, the interior is switched and both Saul and
                        // the player are teleported to the top spawn points, so the conversation
                        // happens at the top whichever floor the player started on.
                        AreaRoamManager.EvOpenInterior(1,1);
                        AreaRoamManager.EvTeleportNPC(Constants.CHAR_SAUL,"LIGHTHOUSE_TOP_SAUL");
                        AreaRoamManager.EvTeleportNPC("PLAYER","LIGHTSHOUSE_TOP_PLAYER");
                        FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
                            List<NpcController> npcBeingLookedAtList = new List<NpcController>(){AreaRoamManager.EvReturnNpcControllerInScene(Constants.CHAR_SAUL)}; 
						    Singleton<PlayerController>.Instance.PlayerTalking(npcBeingLookedAtList[0]);
                            // The screen fades in and straight back to black before the
                            // conversation, so the top room shows only for the length of one fade,
                            // and the conversation itself runs over a black screen.
                            FadeTransition.FadeToBlackCallback(new UIExtensions.UIAnimComplete(() => {
                                Singleton<UIManager>.Instance.StartConversation(Singleton<PlayerController>.Instance,npcBeingLookedAtList, Constants.CNV_ASESINATOS_SAUL,false,false, new UIAnimComplete(()=>{
                                    // The Ink variable is read after the conversation closes, so
                                    // the choice made in it is already stored; only the exact
                                    // string completado triggers the death setup, and any other
                                    // value leaves Saul and his roam data unchanged.
                                    if(Singleton<InkManager>.Instance.GetVarState("harriet_matar_saul").ToString()=="completado"){
                                        // All death setup happens before the fade-in: Saul's NPC
                                        // moves to the dead marker, the dead object is shown, the
                                        // default chairs are hidden and his roam data is set to
                                        // FUERA.
                                        AreaRoamManager.EvTeleportNPC(Constants.CHAR_SAUL,Constants.C_B_SAUL_DEAD);
						                MissionObjectsManager.EvActivateObject(Constants.O_A_SAUL_DEAD);
						                MissionObjectsManager.EvDeactivateObject(Constants.O_A_DEFAULT_CHAIRS);
                                        Singleton<RoamingDataManager>.Instance.SetCharacterRoamData(Constants.CHAR_SAUL, "FUERA");
                                    }
                                    FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
                                        Singleton<GlobalTime>.Instance.SetTimePaused(false);
							            Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                                        Singleton<UIManager>.Instance.ConversationHasEnded(); 
                                    }));
                                }));
                            }));
                        }));
                    }));
                } else if(Singleton<PlayerController>.Instance.InteriorName == "Interior_House_Lighthouse_Saul_Top") {
                    // Already at the top, so no interior switch or teleport is needed; the rest
                    // mirrors the bottom branch, and a change to either branch has to be repeated
                    // in the other to keep both outcomes the same.
                    FadeTransition.FadeToBlackCallback(new UIExtensions.UIAnimComplete(() => {
                        List<NpcController> npcBeingLookedAtList = new List<NpcController>(){AreaRoamManager.EvReturnNpcControllerInScene(Constants.CHAR_SAUL)}; 
						Singleton<PlayerController>.Instance.PlayerTalking(npcBeingLookedAtList[0]);
                        Singleton<UIManager>.Instance.StartConversation(Singleton<PlayerController>.Instance,npcBeingLookedAtList, Constants.CNV_ASESINATOS_SAUL,false,false, new UIAnimComplete(()=>{
                            if(Singleton<InkManager>.Instance.GetVarState("harriet_matar_saul").ToString()=="completado"){
                                AreaRoamManager.EvTeleportNPC(Constants.CHAR_SAUL,Constants.C_B_SAUL_DEAD);
						        MissionObjectsManager.EvActivateObject(Constants.O_A_SAUL_DEAD);
						        MissionObjectsManager.EvDeactivateObject(Constants.O_A_DEFAULT_CHAIRS);
                                Singleton<RoamingDataManager>.Instance.SetCharacterRoamData(Constants.CHAR_SAUL, "FUERA");
                            }
                            FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
                                Singleton<GlobalTime>.Instance.SetTimePaused(false);
							    Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                                Singleton<UIManager>.Instance.ConversationHasEnded(); 
                            }));
                        }));
                    }));
                } 
            })); 
        }
        /// <summary>
        /// Queues the move to SC_ANCIENTLAIR with the HUD hidden, both before the transition and
        /// again inside its callback before ChangeScene. The chain ends in an empty fade callback,
        /// so this turn does not unpause time or re-enable free roam.
        /// </summary>
        private void UnveilTheTruth() {
            Singleton<TimedEventsManager>.Instance.AddEvent(new UIExtensions.UIAnimComplete(() => {
                HudButtons.EvHideHud();
                Singleton<PlayerController>.Instance.StopPlayer();
                // Half a second passes after stopping the player before the transition starts, and
                // a further 4.2 seconds pass after ChangeScene before the fade-in.
                DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => {
                    TransitionManager.ChangeSceneWithAnimAndSounds(Constants.SC_ANCIENTLAIR, new UIExtensions.UIAnimComplete(() => {
                        HudButtons.EvHideHud();
                        TransitionManager.ChangeScene();
                        DOTween.Sequence().AppendInterval(4.2f).AppendCallback(() => {
						    FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {}));
                        });
                    }));
                });  
            }));
        }
        //OPCIÓN ASIG
         private void StartPoorRevolution() {
            Singleton<TimedEventsManager>.Instance.AddEvent(new UIExtensions.UIAnimComplete(() => {  
                // Myles's roam data is set to FUERA before either branch runs, whichever scene the
                // player is in when the event fires.
                Singleton<RoamingDataManager>.Instance.SetCharacterRoamData(Constants.CHAR_MYLES, "FUERA");
                // If the player is already in SC_POOR_D2 the rally starts at once, after any Myles
                // NPC still standing there is made to disappear; the null check skips that step
                // when he is absent. Otherwise the player is carried there and the rally starts 2
                // seconds after ChangeScene.
                if(Singleton<GameSceneManager>.Instance.ActiveSceneGraphics == Constants.SC_POOR_D2) {
                    if(AreaRoamManager.EvReturnNpcControllerInScene(Constants.CHAR_MYLES) != null) {
                        AreaRoamManager.EvCharacterDissapears(Constants.CHAR_MYLES);
                    }
                    StartRallyThePoor();
                } else {
                    Singleton<PlayerController>.Instance.ResetVariables();
                    TempDataHolder.ReactivateCamera = true;
                    TempDataHolder.PlayerPosOffsetTransition = 0f;
                    TransitionManager.ChangeSceneWithAnimAndSounds(Constants.SC_POOR_D2, new UIExtensions.UIAnimComplete(() => {
                            TransitionManager.ChangeScene();
                            DOTween.Sequence().AppendInterval(2f).AppendCallback(() => {
                            StartRallyThePoor();
                        });
                    }));
                }
            }));
        }
        /// <summary>
        /// Plays the rally as two conversations with Myles: a speech with both crowds present,
        /// then, after the big crowd is removed during a black screen and a 1 second pause, a
        /// second conversation with only the small crowd left. It is not queued through
        /// TimedEventsManager; StartPoorRevolution calls it from inside its own queued event.
        /// </summary>
        private void StartRallyThePoor() {
            Singleton<PlayerController>.Instance.StopPlayer();
            FadeTransition.FadeToBlackCallback(new UIExtensions.UIAnimComplete(() => {
                // All setup happens while black: the player moves to the talking point and both
                // crowds and the Saturday Myles object are activated before the NPC is looked up,
                // because the lookup goes through that mission object.
                AreaRoamManager.EvTeleportNPC("PLAYER","PLAYER_TALKING");
                MissionObjectsManager.EvActivateObject(Constants.O_A_BIG_CROWD_POOR);
                MissionObjectsManager.EvActivateObject(Constants.O_A_SMALL_CROWD_POOR);
                MissionObjectsManager.EvActivateObject(Constants.O_A_MYLES_SATURDAY);
                List<NpcController> npcBeingLookedAtList = new List<NpcController>(){MissionObjectsManager.EvReturnNpcController(Constants.O_A_MYLES_SATURDAY)}; 
                Singleton<PlayerController>.Instance.PlayerTalking(npcBeingLookedAtList[0]);
                FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
                    Singleton<UIManager>.Instance.StartConversation(Singleton<PlayerController>.Instance,npcBeingLookedAtList, Constants.CNV_SABADO_POBRE_DISCURSO,false,false, new UIAnimComplete(()=>{
                        FadeTransition.FadeToBlackCallback(new UIExtensions.UIAnimComplete(() => {
                            MissionObjectsManager.EvDeactivateObject(Constants.O_A_BIG_CROWD_POOR);
                            FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
                                DOTween.Sequence().AppendInterval(1f).AppendCallback(() => {
                                    // Myles is looked up again instead of reusing the first list,
                                    // and PlayerTalking is not repeated for this second
                                    // conversation.
                                    List<NpcController> npcMyles = new List<NpcController>(){MissionObjectsManager.EvReturnNpcController(Constants.O_A_MYLES_SATURDAY)}; 
                                    Singleton<UIManager>.Instance.StartConversation(Singleton<PlayerController>.Instance,npcMyles, Constants.CNV_SABADO_POBRE_MYLES_QUEMA,false,false, new UIAnimComplete(()=>{
                                        // Free roam and time return only after this second
                                        // conversation; the first conversation's completion leads
                                        // straight into the next one.
                                        Singleton<UIManager>.Instance.ConversationHasEnded(); 
                                        Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                        Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                                    }));
                                });
                            }));
                        }));
                    }));                     
                }));    
            }));
        }
        /// <summary>
        /// Queues the church fire turn in SC_CENTRAL_A2. This turn uses the ChangeScene overload
        /// that takes a callback, and the teleport, object activation and NPC lookup all happen
        /// inside it, unlike the turns that place the player right after ChangeScene returns.
        /// </summary>
        private void PoorBurnsTheChurch() {
            Singleton<TimedEventsManager>.Instance.AddEvent(new UIExtensions.UIAnimComplete(() => {  
                Singleton<PlayerController>.Instance.StopPlayer();
                Singleton<PlayerController>.Instance.ResetVariables();
                TempDataHolder.ReactivateCamera = true;
                TempDataHolder.PlayerPosOffsetTransition = 0f;
                TransitionManager.ChangeSceneWithAnimAndSounds(Constants.SC_CENTRAL_A2, new UIExtensions.UIAnimComplete(() => {
                    TransitionManager.ChangeScene(()=> {
                        AreaRoamManager.EvTeleportNPC("PLAYER","MYLES_FIRE");
                        MissionObjectsManager.EvActivateObject(Constants.O_A_MYLES_SATURDAY);
                        
                        // The list is built before the fade-in, but PlayerTalking and the
                        // conversation wait for the fade plus a further 1 second.
                        List<NpcController> npcMyles = new List<NpcController>(){MissionObjectsManager.EvReturnNpcController(Constants.O_A_MYLES_SATURDAY)}; 
                        FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
                            DOTween.Sequence().AppendInterval(1f).AppendCallback(() => {
                                Singleton<PlayerController>.Instance.PlayerTalking(npcMyles[0]);
                                Singleton<UIManager>.Instance.StartConversation(Singleton<PlayerController>.Instance,npcMyles, Constants.CNV_SABADO_POBRE_IGLESIA,false,false, new UIAnimComplete(()=>{
                                    Singleton<UIManager>.Instance.ConversationHasEnded(); 
                                    Singleton<GlobalTime>.Instance.SetTimePaused(false);
                                    Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                                }));
                            });
                        }));   
                    });    
                }));
            }));
        }
        /// <summary>
        /// Queues the march turn in SC_CENTRAL_G7: the player is placed at a fixed point, a text is
        /// shown before the screen fades in, and then the clock is set before control returns.
        /// </summary>
        private void PoorGoesInAProtest() {
            Singleton<TimedEventsManager>.Instance.AddEvent(new UIExtensions.UIAnimComplete(() => {  
                Transform playerTrans = Singleton<PlayerController>.Instance.transform;
                Singleton<PlayerController>.Instance.StopPlayer();
                Singleton<PlayerController>.Instance.ResetVariables();
                TempDataHolder.ReactivateCamera = true;
                TempDataHolder.PlayerPosOffsetTransition = 0f;
                TransitionManager.ChangeSceneWithAnimAndSounds(Constants.SC_CENTRAL_G7, new UIExtensions.UIAnimComplete(() => {
                    TransitionManager.ChangeScene(()=> {
                        Singleton<PlayerController>.Instance.transform.position = new Vector3(93.85f,-32.03f,-1.177348f);
                        // Child sprites on the interior midground layer are moved to the plain
                        // midground layer, so the player is sorted with this scene's midground;
                        // sprites on any other layer keep their layer.
                        foreach (var itemSprite in playerTrans.GetComponentsInChildren<SpriteRenderer>()) {
                            if(itemSprite.sortingLayerName == Constants.LAYER_MG_INTERIOR) {
                                itemSprite.sortingLayerName = Constants.LAYER_MIDGROUND;
                            }
                        } 
                        MissionObjectsManager.EvActivateObject(Constants.O_A_MYLES_SATURDAY);
                        Singleton<UIManager>.Instance.StartJustText(Constants.JT_SABADO_POBRE_MARCHA, new UIAnimComplete(() => {  
                            FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
                                DOTween.Sequence().AppendInterval(1f).AppendCallback(() => {
                                    // The clock is set to 22:00 one second after the fade-in and
                                    // time is unpaused right after, so game time runs on from
                                    // 22:00.
                                    Singleton<GlobalTime>.Instance.SetHourAndMinutes(22,0);
							        Singleton<UIManager>.Instance.ConversationHasEnded();
							        Singleton<GlobalTime>.Instance.SetTimePaused(false);
							        Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                                }); 
                            }));
                        }));
                    }); 
                }));
            }));
        } 
        
        /// <summary>
        /// Runs at once rather than through TimedEventsManager, and does not stop the player first.
        /// It puts the player in bed in SC_CENTRAL_E5 at a fixed point and starts the conversation
        /// with the NPC found in the scene under the name WALLACE. The Transform captured here is
        /// moved after ChangeScene, so this relies on the player object surviving the scene change.
        /// </summary>
        private void SaturdayGoesTalkWallace() {
            Transform playerTrans = Singleton<PlayerController>.Instance.transform;
            playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR); 
            Singleton<PlayerController>.Instance.ResetVariables();
            TempDataHolder.InstantiateInBedPlayer = true;  
            TempDataHolder.PlayerPosOffsetTransition = 0f;
            TransitionManager.ChangeSceneWithAnimAndSounds(Constants.SC_CENTRAL_E5, new UIExtensions.UIAnimComplete(() => {
                TransitionManager.ChangeScene();
                playerTrans.position = new Vector3(93.34f,51.41f,0f);
                DOTween.Sequence().AppendInterval(0f).AppendCallback(() => {
					FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(() => {
                        // The NPC is looked up by name among the NPCs in the scene, not through a
                        // mission object as ArrestHarriet and the rally turns do, and only after
                        // the fade-in has finished.
                        List<NpcController> npcWallace = new List<NpcController>(){AreaRoamManager.EvReturnNpcControllerInScene("WALLACE")};
                        Singleton<PlayerController>.Instance.PlayerTalking(npcWallace[0]);
                        Singleton<UIManager>.Instance.StartConversation(Singleton<PlayerController>.Instance,npcWallace, Constants.CNV_SABADO_RICO_WALLACE,false,false, new UIAnimComplete(()=>{
                            Singleton<UIManager>.Instance.ConversationHasEnded();
							Singleton<GlobalTime>.Instance.SetTimePaused(false);
							Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                        }));
                    }));
                });
            })); 
        }
	}
}
