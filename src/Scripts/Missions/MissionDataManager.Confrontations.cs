/*
 * Scripted story sequences for several missions, each built as a chain of nested UIAnimComplete
 * callbacks that fade the screen, teleport the player, toggle mission objects, wait on DOTween
 * intervals and start Ink conversations. Some sequences are queued through
 * TimedEventsManager.AddEvent; others start their fade at once. Object changes usually pair a
 * stored state write in ObjectDataManager with a live MissionObjectsManager call. TempDataHolder
 * flags and RoamingDataManager entries are written before each scene change. The Myles
 * confrontation reads the Ink variable myles_matar_progreso after its conversation and branches to
 * ShootAugust, JokeAugust or StunAugust.
 */
using UnityEngine;
using System.Collections.Generic;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Transitions;
using Unwilling.UI;
using static Unwilling.UI.UIExtensions;
using Unwilling.Scenes;
using Unwilling.Utils;
using Unwilling.Roaming;
using Unwilling.Timer;
using DG.Tweening;
using Unwilling.Ink;
using Unwilling.Interior;

namespace Unwilling.Missions
{
    public partial class MissionDataManager : Singleton<MissionDataManager> 
    {
        /////////
        // MISIONES ORIGINALES DE MIRAR A FUTURO Y CHARLAR CON WALLACE Y LUCE

        #region WallacePressuresArthur

        private void WallacePressuresArthur()
        {
            // The toast sound is played before the fade is requested, so it starts over the
            // fade-out and not after the teleport.
            FMODUnity.RuntimeManager.PlayOneShot(m_wallaceGalaToast);
            // A local function builds the callback. Its body does not run here; it runs only when
            // FadeToBlackCallback invokes the returned UIAnimComplete.
            UIAnimComplete uIAnimCompleteMove()
            {
                return new UIAnimComplete(() =>
                {
                    // Player and complementary characters locations
                    AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "MIDDLE_HALL");
                    PlayerController.Instance.LookAtDirection(Isometric.IsoVector2.IsoDir.NE);
                    // The stored state is set to "on" and the live object is activated together.
                    // EndWallacePressuresArthur undoes both halves of this pair.
                    ObjectDataManager.Instance.SetObjectStateData("Wallace_rich_people", "on");
                    MissionObjectsManager.EvActivateObject("Wallace_rich_people");

                    // Quitamos el fade que se queda pillado
                    FadeTransition.FadeFromBlack();
                });
            }
            FadeTransition.FadeToBlackCallback(uIAnimCompleteMove());
        }

        /// <summary>
        /// Mirrors WallacePressuresArthur with the same fade pattern. It resets the object's stored
        /// state to its default, not to a literal "off", and then deactivates it.
        /// </summary>
        private void EndWallacePressuresArthur()
        {
            UIAnimComplete uIAnimCompleteMove()
            {
                return new UIAnimComplete(() =>
                {
                    ObjectDataManager.Instance.SetObjectDefaultStateData("Wallace_rich_people");
                    MissionObjectsManager.EvDeactivateObject("Wallace_rich_people");

                    // Quitamos el fade que se queda pillado
                    FadeTransition.FadeFromBlack();
                });
            }
            FadeTransition.FadeToBlackCallback(uIAnimCompleteMove());
        }

        /// <summary>
        /// Queued as a timed event. When that event runs, it freezes the player, pauses game time,
        /// plays the beating sound and fades to black. The hospital wake-up transition fires 8.3
        /// seconds after the fade callback.
        /// </summary>
        private void GoToTheHospitalAfterTheBeating()
        {
            // Hay que volver a llamar al TimedEventsManager porque si no, cuando llamas a las transiciones el fade no funciona
            UIAnimComplete uiActionParal = new(()=> 
            {
                PlayerController.Instance.StopPlayer();
                // Game time is paused here, and nothing in this method resumes it.
                GlobalTime.Instance.SetTimePaused(true);
                FMODUnity.RuntimeManager.PlayOneShot(m_augustBeating);

                UIAnimComplete uIAnimCompleteMove()
                {
                    return new UIAnimComplete(() =>
                    {
                        // The 8.3 second interval starts when the fade-to-black callback fires.
                        // The sequence is not stored, so it cannot be killed or shortened from
                        // this class once it has started.
                        DOTween.Sequence()
                            .AppendInterval(8.3f)
                            .AppendCallback(()=> 
                            {
                                NewDayTransition.EvTriggerWakeUpHospital();
                            });
                    });
                }
                FadeTransition.FadeToBlackCallback(uIAnimCompleteMove());
            });
            // Only the queued UIAnimComplete is registered here. None of the steps above run until
            // TimedEventsManager fires it.
            TimedEventsManager.Instance.AddEvent(uiActionParal);
        }

        #endregion

        #region AugustInterrogateMissionTransitions

        /// <summary>
        /// Flow: prepare the player, change to Central_d3, fade in, wait 1 s, raise the bed and
        /// teleport the player into it, wait 1 s, fade in again, run the AUGUST_AGOBIO
        /// conversation, then restore the bed and the player's state when the conversation ends.
        /// </summary>
        private void AugustInterrogateMissionTransitions()
        {
            Transform playerTrans = PlayerController.Instance.transform;
            // The step sound is switched to interior before the scene change. It is set to
            // interior again in the final restore step.
            playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);
            PlayerController.Instance.ResetVariables();
            // Both TempDataHolder values are written before ChangeSceneWithAnimAndSounds is
            // called, so they are already set when that transition runs.
            TempDataHolder.InstantiateInBedPlayer = true;
            TempDataHolder.PlayerPosOffsetTransition = 0;
            // The callback passed here is the start of the whole nested chain. Everything below it
            // depends on the scene transition invoking it.
            TransitionManager.ChangeSceneWithAnimAndSounds(GameSceneManager.Scene.Central_d3.ToString(), new UIAnimComplete(() =>
            {
                UIAnimComplete fromBlackCallback = new(() =>
                {
                    // The first 1 second delay runs after the fade-in callback, before the bed is
                    // touched.
                    DOTween.Sequence()
                    .AppendInterval(1f)
                    .AppendCallback(() =>
                    {
                        // Move player to August's bed and move it temporarily
                        // 1 is northeast direction
                        ObjectData cama = MissionObjectsManager.EvReturnObject("CAMA");
                        // Only the bed's local y changes, to 1; x and z are kept. The restore step
                        // later writes y = 2 as a fixed value, not a saved copy of the original y.
                        cama.ObjTrans.localPosition = new Vector3(cama.ObjTrans.localPosition.x, 1f, cama.ObjTrans.localPosition.z);
                        // The teleport runs after the bed moves, inside the same callback, so the
                        // player lands at IN_BED_AUGUST with the bed already raised.
                        AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "IN_BED_AUGUST");

                        // A second 1 second delay separates the teleport from the next fade-in.
                        DOTween.Sequence()
                        .AppendInterval(1f)
                        .AppendCallback(() =>
                        {
                            // Fade from black and trigger conversation
                            UIAnimComplete fromBlackCallback = new(() =>
                            {
                                // finishDialogue is passed as the conversation's end callback. It
                                // starts a fade-in whose callback restores free roam, step sound
                                // and the bed.
                                UIAnimComplete finishDialogue = new(() =>
                                {

                                    UIAnimComplete fromBlackCallback = new(() =>
                                    {
                                        // Revert to initial state
                                        PlayerController.Instance.EnablePlayerFreeRoam();
                                        playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);
                                        ObjectData cama = MissionObjectsManager.EvReturnObject("CAMA");
                                        // The bed goes back to local y = 2. Its stored state is
                                        // then set to its inactive animation name, so the saved
                                        // state matches the reset bed.
                                        cama.ObjTrans.localPosition = new Vector3(cama.ObjTrans.localPosition.x, 2f, cama.ObjTrans.localPosition.z);
                                        ObjectDataManager.Instance.SetObjectStateData(cama.ObjData.ObjName, cama.ObjAnim.m_inactiveAnimName);
                                    });
                                    FadeTransition.FadeFromBlackCallback(fromBlackCallback);
                                    // This sorting-layer loop runs right after the fade-in is
                                    // requested, not inside its callback. Every child sprite on
                                    // Mid-Ground moves to MG_Interior, and sprites on other layers
                                    // are untouched. StartMylesConfrontation does the reverse
                                    // swap.
                                    foreach (SpriteRenderer render in playerTrans.GetComponentsInChildren<SpriteRenderer>())
                                    {
                                        if (render.sortingLayerName == "Mid-Ground")
                                        {
                                            render.sortingLayerName = "MG_Interior";
                                        }
                                    }
                                });
                                // The single-element list holds the NPC to talk to. dialogue[0] is
                                // the same NPC the player is turned toward.
                                List<NpcController> dialogue = new List<NpcController>() { AreaRoamManager.EvReturnNpcControllerInScene("AUGUST") };
                                PlayerController.Instance.PlayerTalking(dialogue[0]);
                                // The conversation uses the AUGUST_AGOBIO knot, with
                                // finishDialogue as its end callback.
                                UIManager.Instance.StartConversation(PlayerController.Instance, dialogue, "AUGUST_AGOBIO", false, false, finishDialogue);
                            });
                            FadeTransition.FadeFromBlackCallback(fromBlackCallback);
                        });

                    });
                });
                FadeTransition.FadeFromBlackCallback(fromBlackCallback);
            }));
        }
        #endregion

        #region PlaceDanaFilterOnDoor

        /// <summary>
        /// Queued as a timed event. It freezes the player, fades to black, shows the basket object,
        /// fades back in, and re-enables free roam only after that second fade finishes, so the
        /// player cannot move during either fade.
        /// </summary>
        private void PlaceDanaFilterOnDoor()
        {
            UIAnimComplete uiAction = new(() =>
            {
                PlayerController.Instance.StopPlayer();
                UIAnimComplete fromBlackCallback = new(() =>
                {
                    // Here the object is activated before its stored state is set to "on". That
                    // order is the reverse of the Wallace and Thomas methods.
                    MissionObjectsManager.EvActivateObject("CESTA_DANA_FILTRO");
                    ObjectDataManager.Instance.SetObjectStateData("CESTA_DANA_FILTRO", "on");
                    UIAnimComplete onFadeBlackEnded = new(() => { PlayerController.Instance.EnablePlayerFreeRoam(); });
                    FadeTransition.FadeFromBlackCallback(onFadeBlackEnded);
                });
                FadeTransition.FadeToBlackCallback(fromBlackCallback);

            });
            // Nothing above runs until TimedEventsManager fires this event.
            TimedEventsManager.Instance.AddEvent(uiAction);
        }
        #endregion

        #region Thomas Battle Shadow

        /// <summary>
        /// Queued as a timed event. The Thomas_envidioso shadow switches to roaming and walks to a
        /// point beside the player. When it arrives, it stops and starts the THOMAS_BATALLA_SOMBRA
        /// conversation.
        /// </summary>
        private void ThomasFightShadow()
        {
            UIAnimComplete uiAction = new(() =>
            {
                PlayerController.Instance.StopPlayer();
                NpcController angryShadow = MissionObjectsManager.EvReturnNpcController("Thomas_envidioso");
                angryShadow.SetNpcState(NpcController.NpcState.ROAMING);
                // The target is the player's position plus (-1, -0.4). For example, a player at
                // (3, 2) sends the shadow to (2, 1.6). The lambda passed here runs on arrival at
                // that point.
                angryShadow.GetComponent<NpcRoaming>().SetPointAsDestination(PlayerController.Instance.GetPlayerPosition() + new Vector2(-1, -0.4f), NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR", () =>
                {
                    // The NPC state is set to STOP and the roam state to STANDING before the
                    // conversation, so the shadow stays in place while it talks.
                    angryShadow.SetNpcState(NpcController.NpcState.STOP);
                    angryShadow.GetComponent<NpcRoaming>().SetRoamState(NpcRoaming.RoamState.STANDING, false);
                    List<NpcController> dialogue = new List<NpcController>() { angryShadow };
                    PlayerController.Instance.PlayerTalking(dialogue[0]);
                    UIManager.Instance.StartConversation(PlayerController.Instance, dialogue, "THOMAS_BATALLA_SOMBRA", false, false, new UIAnimComplete(() => 
                    {
                        // This end callback closes the conversation, unpauses global time and
                        // restores free roam. It unpauses time even though this method never
                        // paused it.
                        UIManager.Instance.ConversationHasEnded();
                        GlobalTime.Instance.SetTimePaused(false);
                        PlayerController.Instance.EnablePlayerFreeRoam();
                    }));
                });
            });
            TimedEventsManager.Instance.AddEvent(uiAction);
        }

        /// <summary>
        /// The shadow is placed and the player teleported while the screen is black. The player is
        /// then turned toward the shadow, and the battle object group is switched on.
        /// </summary>
        private void StartThomasFight()
        {
            UIAnimComplete uIAnimCompleteMove()
            {
                return new UIAnimComplete(() =>
                {
                    // Puntos de referencia para la primera sombra y el player
                    NpcController angryShadow = MissionObjectsManager.EvReturnNpcController("Thomas_envidioso");
                    // The shadow gets a fixed local position of (8, 1.27, 0). This is relative to
                    // its parent, not a world coordinate.
                    angryShadow.GetComponent<Transform>().localPosition = new Vector3(8, 1.27f, 0);
                    // The teleport and the shadow placement both happen before LookAtNPC, so the
                    // facing uses their new positions.
                    AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "BATTLE_POSITION");
                    
                    // Player and complementary characters locations
                    PlayerController.Instance.LookAtNPC(angryShadow);
                    ObjectDataManager.Instance.SetObjectStateData("Thomas_Shadows_Battle", "on");
                    MissionObjectsManager.EvActivateObject("Thomas_Shadows_Battle");
                    // Quitamos el fade que se queda pillado
                    FadeTransition.FadeFromBlack();
                });
            }
            FadeTransition.FadeToBlackCallback(uIAnimCompleteMove());
        }

        /// <summary>
        /// Adds the second group of battle shadows, using the same fade-to-black, state-write,
        /// activate and fade-in pattern as StartThomasFight.
        /// </summary>
        private void AddPeopleThomasFight()
        {
            UIAnimComplete uIAnimCompleteMove()
            {
                return new UIAnimComplete(() =>
                {
                    // Player and complementary characters locations
                    ObjectDataManager.Instance.SetObjectStateData("Thomas_More_Shadows_Battle", "on");
                    MissionObjectsManager.EvActivateObject("Thomas_More_Shadows_Battle");
                    // Quitamos el fade que se queda pillado
                    FadeTransition.FadeFromBlack();
                });
            }
            FadeTransition.FadeToBlackCallback(uIAnimCompleteMove());
        }

        /// <summary>
        /// Queued as a timed event. Under a fade to black it resets to default and deactivates both
        /// shadow groups and the Thomas_envidioso shadow itself.
        /// </summary>
        private void FinishThomasBattle()
        {
            UIAnimComplete uiActionFinish = new(() =>
            {
                UIAnimComplete uIAnimCompleteMove()
                {
                    return new UIAnimComplete(() =>
                    {
                        // Dissapear all people
                        ObjectDataManager.Instance.SetObjectDefaultStateData("Thomas_More_Shadows_Battle");
                        MissionObjectsManager.EvDeactivateObject("Thomas_More_Shadows_Battle");
                        ObjectDataManager.Instance.SetObjectDefaultStateData("Thomas_Shadows_Battle");
                        MissionObjectsManager.EvDeactivateObject("Thomas_Shadows_Battle");
                        ObjectDataManager.Instance.SetObjectDefaultStateData("Thomas_envidioso");
                        MissionObjectsManager.EvDeactivateObject("Thomas_envidioso");

                        // A 0.1 second pause separates the deactivations from the fade-in.
                        DOTween.Sequence()
                        .AppendInterval(0.1f)
                        .AppendCallback(() =>
                        {
                            FadeTransition.FadeFromBlack();
                        });
                    });
                }
                FadeTransition.FadeToBlackCallback(uIAnimCompleteMove());
            });
            TimedEventsManager.Instance.AddEvent(uiActionFinish);
        }
        #endregion

        #region August Confronta a Myles
        /// <summary>
        /// Two paths lead into the same MYLES_MATAR_CALLEJON conversation and the same branch on
        /// its outcome. If the active graphics scene is already Central_c2, the player is moved
        /// under a fade. Otherwise a full scene change to Central_c2 comes first.
        /// </summary>
        private void StartMylesConfrontation()
        {
            // The player transform is captured once, outside the queued action. Every later
            // closure uses this reference for the sorting-layer loops.
            Transform playerTrans = PlayerController.Instance.transform;
            // Hay que volver a llamar al TimedEventsManager porque si no, cuando llamas a las transiciones el fade no funciona
            UIAnimComplete uiActionParal = new(() =>
            {
                // The check compares scene names as strings, using the Central_c2 enum value's
                // ToString.
                if (GameSceneManager.Instance.ActiveSceneGraphics == GameSceneManager.Scene.Central_c2.ToString())
                {
                    PlayerController.Instance.StopPlayer();
                    UIAnimComplete uIAnimCompleteMove()
                    {
                        return new UIAnimComplete(() =>
                        {
                            // The player is teleported to PLAYER_WITNESS, and the roaming AUGUST
                            // is removed. The August_acorralado object activated below takes its
                            // place.
                            AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "PLAYER_WITNESS");
                            AreaRoamManager.EvCharacterDissapears.Invoke("AUGUST");

                            // Every child sprite on the MG_Interior layer moves to Mid-Ground, the
                            // reverse of the swap in AugustInterrogateMissionTransitions. The
                            // source name comes from the SortingLayerNames enum, while the target
                            // is a literal.
                            foreach (SpriteRenderer render in playerTrans.GetComponentsInChildren<SpriteRenderer>())
                            {
                                if (render.sortingLayerName == GameSceneManager.SortingLayerNames.MG_Interior.ToString())
                                {
                                    render.sortingLayerName = "Mid-Ground";
                                }
                            }

                            MissionObjectsManager.EvActivateObject("August_acorralado");
                            UIAnimComplete fromBlackCallback = new(() => 
                            {
                                List<NpcController> dialogue = new List<NpcController>() { AreaRoamManager.EvReturnNpcControllerInScene("MYLES") };
                                PlayerController.Instance.PlayerTalking(dialogue[0]);
                                // When the conversation ends, a 1 second delay runs before the Ink
                                // variable is read to pick the outcome.
                                UIManager.Instance.StartConversation(PlayerController.Instance, dialogue, "MYLES_MATAR_CALLEJON", false, false, new UIAnimComplete(() =>
                                {
                                    DOTween.Sequence()
                                    .AppendInterval(1)
                                    .AppendCallback(() =>
                                    {
                                        // "mylesdispara" and "playerdispara" both lead to
                                        // ShootAugust, "perdon" to JokeAugust and "atontado" to
                                        // StunAugust. Any other value matches no case, so no
                                        // follow-up sequence starts.
                                        switch (InkManager.Instance.GetVarState("myles_matar_progreso").ToString())
                                        {
                                            case "mylesdispara":
                                            case "playerdispara":
                                                ShootAugust();
                                                break;
                                            case "perdon":
                                                JokeAugust();
                                                break;
                                            case "atontado":
                                                StunAugust();
                                                break;
                                        }
                                    });
                                }));
                            });
                            FadeTransition.FadeFromBlackCallback(fromBlackCallback);
                        });
                    }
                    FadeTransition.FadeToBlackCallback(uIAnimCompleteMove());
                }
                else
                {
                    // In the scene-change branch, the player's variables and the TempDataHolder
                    // flags are reset before ChangeSceneWithAnimAndSounds is called.
                    PlayerController.Instance.ResetVariables();
                    TempDataHolder.ReactivateCamera = true;
                    TempDataHolder.PlayerPosOffsetTransition = 0;
                    TransitionManager.ChangeSceneWithAnimAndSounds(GameSceneManager.Scene.Central_c2.ToString(), new UIAnimComplete(() =>
                    {
                        // ChangeScene is called inside the transition callback, and a 2 second
                        // delay follows before the player is placed. Unlike the same-scene branch,
                        // AUGUST is not removed with EvCharacterDissapears here.
                        TransitionManager.ChangeScene();
                        DOTween.Sequence()
                        .AppendInterval(2f)
                        .AppendCallback(() =>
                        {
                            AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "PLAYER_WITNESS");
                            MissionObjectsManager.EvActivateObject("August_acorralado");
                            foreach (SpriteRenderer render in playerTrans.GetComponentsInChildren<SpriteRenderer>())
                            {
                                if (render.sortingLayerName == GameSceneManager.SortingLayerNames.MG_Interior.ToString())
                                {
                                    render.sortingLayerName = "Mid-Ground";
                                }
                            }
                            UIAnimComplete fromBlackCallback = new(() =>
                            {
                                List<NpcController> dialogue = new List<NpcController>() { AreaRoamManager.EvReturnNpcControllerInScene("MYLES") };
                                PlayerController.Instance.PlayerTalking(dialogue[0]);
                                // The conversation and the outcome switch repeat the same-scene
                                // branch exactly, so any change to the knot name or the cases has
                                // to be made in both branches.
                                UIManager.Instance.StartConversation(PlayerController.Instance, dialogue, "MYLES_MATAR_CALLEJON", false, false, new UIAnimComplete(() =>
                                {
                                    DOTween.Sequence()
                                    .AppendInterval(1)
                                    .AppendCallback(() =>
                                    {
                                        switch (InkManager.Instance.GetVarState("myles_matar_progreso").ToString())
                                        {
                                            case "mylesdispara":
                                            case "playerdispara":
                                                ShootAugust();
                                                break;
                                            case "perdon":
                                                JokeAugust();
                                                break;
                                            case "atontado":
                                                StunAugust();
                                                break;
                                        }
                                    });
                                }));
                            });
                            FadeTransition.FadeFromBlackCallback(fromBlackCallback);
                        });
                    }));
                }
            });
            TimedEventsManager.Instance.AddEvent(uiActionParal);
        }

        /// <summary>
        /// Under a fade to black it plays the gunshot sound. One second later it swaps
        /// August_acorralado for August_ded and plays the body fall. It then fades in for a Myles
        /// conversation chosen by the Ink variable, and after that moves to Poor_d2 for the
        /// MYLES_MATAR_FIN_MYLES conversation.
        /// </summary>
        private void ShootAugust()
        {
            UIAnimComplete uIAnimCompleteShoot()
            {
                return new UIAnimComplete(() =>
                {
                    FMODUnity.RuntimeManager.PlayOneShot("event:/SFX/Props/Missions/myles/killaugust/gunshot");
                    DOTween.Sequence()
                    .AppendInterval(1)
                    .AppendCallback(() =>
                    {
                        MissionObjectsManager.EvDeactivateObject("August_acorralado");
                        MissionObjectsManager.EvActivateObject("August_ded");
                        FMODUnity.RuntimeManager.PlayOneShot("event:/SFX/Props/Missions/myles/killaugust/bodyfall");
                        // The Ink variable is read again here, after the delays, rather than
                        // passed in from the switch. Only "mylesdispara" selects
                        // MYLES_MATAR_MYLESDISPARA. Every other value, including "playerdispara",
                        // selects MYLES_MATAR_PLAYERDISPARA.
                        string nextKnot = string.Empty;
                        if (InkManager.Instance.GetVarState("myles_matar_progreso").ToString() == "mylesdispara")
                        {
                            nextKnot = "MYLES_MATAR_MYLESDISPARA";
                        }
                        else
                        {
                            nextKnot = "MYLES_MATAR_PLAYERDISPARA";
                        }
                        UIAnimComplete fromBlackCallback = new(() =>
                        {
                            List<NpcController> dialogue = new List<NpcController>() { AreaRoamManager.EvReturnNpcControllerInScene("MYLES") };
                            PlayerController.Instance.PlayerTalking(dialogue[0]);
                            UIManager.Instance.StartConversation(PlayerController.Instance, dialogue, nextKnot, false, false, new UIAnimComplete(() =>
                            {
                                // The player is frozen and reset, and the camera and offset flags
                                // are set, before the scene change.
                                PlayerController.Instance.StopPlayer();
                                PlayerController.Instance.ResetVariables();
                                TempDataHolder.ReactivateCamera = true;
                                TempDataHolder.PlayerPosOffsetTransition = 0;
                                // Roam data for both characters is written before the transition:
                                // MYLES gets MYLES_HUIR and AUGUST gets FUERA.
                                RoamingDataManager.Instance.SetCharacterRoamData("MYLES", "MYLES_HUIR");
                                RoamingDataManager.Instance.SetCharacterRoamData("AUGUST", "FUERA");
                                TransitionManager.ChangeSceneWithAnimAndSounds(GameSceneManager.Scene.Poor_d2.ToString(), new UIAnimComplete(() =>
                                {
                                    // As in StartMylesConfrontation, ChangeScene is called inside
                                    // the transition callback, and a 2 second delay follows before
                                    // the player is teleported.
                                    TransitionManager.ChangeScene();
                                    DOTween.Sequence()
                                    .AppendInterval(2f)
                                    .AppendCallback(() =>
                                    {
                                        AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "PLAYER_HUIR");
                                        UIAnimComplete fromBlackCallback = new(() =>
                                        {
                                            List<NpcController> dialogue = new List<NpcController>() { AreaRoamManager.EvReturnNpcControllerInScene("MYLES") };
                                            PlayerController.Instance.PlayerTalking(dialogue[0]);
                                            // MYLES_MATAR_FIN_MYLES is the closing knot shared
                                            // with StunAugust. Its end callback unpauses time and
                                            // restores free roam.
                                            UIManager.Instance.StartConversation(PlayerController.Instance, dialogue, "MYLES_MATAR_FIN_MYLES", false, false, new UIAnimComplete(() =>
                                            {
                                                UIManager.Instance.ConversationHasEnded();
                                                GlobalTime.Instance.SetTimePaused(false);
                                                PlayerController.Instance.EnablePlayerFreeRoam();
                                            }));
                                        });
                                        FadeTransition.FadeFromBlackCallback(fromBlackCallback);
                                    });
                                }));
                            }));
                        });
                        FadeTransition.FadeFromBlackCallback(fromBlackCallback);
                    });
                });
            }
            FadeTransition.FadeToBlackCallback(uIAnimCompleteShoot());
        }

        /// <summary>
        /// No fade comes first here; the MYLES_MATAR_PERDON conversation starts directly in the
        /// current scene. When it ends, the player moves to Central_d3 and talks to AUGUST.
        /// </summary>
        private void JokeAugust()
        {
            // MYLES is looked up again in the current scene, not carried over from the
            // confrontation conversation.
            List<NpcController> dialogue = new List<NpcController>() { AreaRoamManager.EvReturnNpcControllerInScene("MYLES") };
            PlayerController.Instance.PlayerTalking(dialogue[0]);
            UIManager.Instance.StartConversation(PlayerController.Instance, dialogue, "MYLES_MATAR_PERDON", false, false, new UIAnimComplete(() =>
            {
                PlayerController.Instance.StopPlayer();
                PlayerController.Instance.ResetVariables();
                TempDataHolder.ReactivateCamera = true;
                TempDataHolder.PlayerPosOffsetTransition = 0;
                // Only AUGUST's roam data is written on this path, set to AUGUST_PERDONA. MYLES's
                // roam data is not changed.
                RoamingDataManager.Instance.SetCharacterRoamData("AUGUST", "AUGUST_PERDONA");
                TransitionManager.ChangeSceneWithAnimAndSounds(GameSceneManager.Scene.Central_d3.ToString(), new UIAnimComplete(() =>
                {
                    TransitionManager.ChangeScene();
                    DOTween.Sequence()
                    .AppendInterval(2f)
                    .AppendCallback(() =>
                    {
                        // The player is teleported to PLAYER_ENTRANCE 2 seconds after ChangeScene,
                        // before the fade-in starts the final conversation.
                        AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "PLAYER_ENTRANCE");
                        UIAnimComplete fromBlackCallback = new(() =>
                        {
                            List<NpcController> dialogue = new List<NpcController>() { AreaRoamManager.EvReturnNpcControllerInScene("AUGUST") };
                            PlayerController.Instance.PlayerTalking(dialogue[0]);
                            UIManager.Instance.StartConversation(PlayerController.Instance, dialogue, "MYLES_MATAR_FIN_AUGUST", false, false, new UIAnimComplete(() =>
                            {
                                UIManager.Instance.ConversationHasEnded();
                                GlobalTime.Instance.SetTimePaused(false);
                                PlayerController.Instance.EnablePlayerFreeRoam();
                            }));
                        });
                        FadeTransition.FadeFromBlackCallback(fromBlackCallback);
                    });
                }));
            }));
        }

        /// <summary>
        /// Follows ShootAugust's structure, with a different sound, the fixed knot
        /// MYLES_MATAR_ATONTADO, and only MYLES's roam data changed.
        /// </summary>
        private void StunAugust()
        {
            UIAnimComplete uIAnimCompleteHit()
            {
                return new UIAnimComplete(() =>
                {
                    FMODUnity.RuntimeManager.PlayOneShot("event:/SFX/Props/Missions/myles/killaugust/culatazo");
                    DOTween.Sequence()
                    .AppendInterval(1)
                    .AppendCallback(() =>
                    {
                        MissionObjectsManager.EvDeactivateObject("August_acorralado");
                        // Both ShootAugust and StunAugust show the same August_ded object after
                        // deactivating August_acorralado.
                        MissionObjectsManager.EvActivateObject("August_ded");
                        FMODUnity.RuntimeManager.PlayOneShot("event:/SFX/Props/Missions/myles/killaugust/bodyfall");
                        UIAnimComplete fromBlackCallback = new(() =>
                        {
                            List<NpcController> dialogue = new List<NpcController>() { AreaRoamManager.EvReturnNpcControllerInScene("MYLES") };
                            PlayerController.Instance.PlayerTalking(dialogue[0]);
                            UIManager.Instance.StartConversation(PlayerController.Instance, dialogue, "MYLES_MATAR_ATONTADO", false, false, new UIAnimComplete(() =>
                            {
                                PlayerController.Instance.StopPlayer();
                                PlayerController.Instance.ResetVariables();
                                TempDataHolder.ReactivateCamera = true;
                                TempDataHolder.PlayerPosOffsetTransition = 0;
                                // Only MYLES is set to MYLES_HUIR here. AUGUST's roam data is not
                                // written, unlike ShootAugust, which sets it to FUERA.
                                RoamingDataManager.Instance.SetCharacterRoamData("MYLES", "MYLES_HUIR");
                                TransitionManager.ChangeSceneWithAnimAndSounds(GameSceneManager.Scene.Poor_d2.ToString(), new UIAnimComplete(() =>
                                {
                                    TransitionManager.ChangeScene();
                                    DOTween.Sequence()
                                    .AppendInterval(2f)
                                    .AppendCallback(() =>
                                    {
                                        AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "PLAYER_HUIR");
                                        UIAnimComplete fromBlackCallback = new(() =>
                                        {
                                            List<NpcController> dialogue = new List<NpcController>() { AreaRoamManager.EvReturnNpcControllerInScene("MYLES") };
                                            PlayerController.Instance.PlayerTalking(dialogue[0]);
                                            UIManager.Instance.StartConversation(PlayerController.Instance, dialogue, "MYLES_MATAR_FIN_MYLES", false, false, new UIAnimComplete(() =>
                                            {
                                                UIManager.Instance.ConversationHasEnded();
                                                GlobalTime.Instance.SetTimePaused(false);
                                                PlayerController.Instance.EnablePlayerFreeRoam();
                                            }));
                                        });
                                        FadeTransition.FadeFromBlackCallback(fromBlackCallback);
                                    });
                                }));
                            }));
                        });
                        FadeTransition.FadeFromBlackCallback(fromBlackCallback);
                    });
                });
            }
            FadeTransition.FadeToBlackCallback(uIAnimCompleteHit());
        }
        #endregion

        //////////////////
        // Misión de Bran al final del Tutorial
        #region Brans Mission

        private void KickPlayerDorisHouse()
        {
            // Queued as a timed event. Under a fade to black it teleports the player to
            // EXIT_DORIS, sets the player's interior to the DORIS_HOUSE lobby and raises
            // EvOpenInterior.
            UIAnimComplete uiActionParal = new(() =>
            {
                UIAnimComplete uIAnimCompleteMove()
                {
                    return new UIAnimComplete(() =>
                    {
                        // Player and complementary characters locations
                        AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "EXIT_DORIS");
                        // The interior is recorded on the player before EvOpenInterior is raised.
                        PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.DORIS_HOUSE, "Interior_House_Doris_Lobby");
                        // EvOpenInterior is called with the arguments 1 and 0.
                        AreaRoamManager.EvOpenInterior.Invoke(1, 0);
                        // Quitamos el fade que se queda pillado
                        FadeTransition.FadeFromBlack();
                    });
                }
                FadeTransition.FadeToBlackCallback(uIAnimCompleteMove());
            });
            TimedEventsManager.Instance.AddEvent(uiActionParal);
        }
        #endregion
    }
}
