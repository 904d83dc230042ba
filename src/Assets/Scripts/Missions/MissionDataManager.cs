/*
 * Drives mission state from Ink story variables and the in-game clock, and applies the character
 * and object changes that each mission carries. A mission's state is a string:
 * CheckForMissionUpdates turns "off" missions "on" at their start time and "on" missions "failed"
 * once their end time passes, writing the new state back to Ink, while
 * InkMissionVariableNameHasChanged reacts when the story changes a mission variable. Turning a
 * mission on calls ActivateMission, which pushes ink knots, roam data and object states to the
 * other managers; DeactivateMission reverts the ones still in place and marks the notebook entry.
 * SetInkMissionVariableListeners also ties story-specific variables to scripted events such as
 * fades, sounds, teleports and scene changes. Loading rebuilds mission state from Ink values and
 * from the saved end-of-day list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FMODUnity;
using Unwilling.Character;
using Unwilling.ScriptableObjects;
using Unwilling.Environment;
using Unwilling.Ink;
using Unwilling.Interior;
using Unwilling.Save;
using Unwilling.Timer;
using Unwilling.UI;
using Unwilling.UI.Notebook;
using Unwilling.Utils;
using UnityEngine;
using Unwilling.Roaming;
using Unwilling.Scenes;
using Unwilling.Transitions;
using UnityEngine.Analytics;

namespace Unwilling.Missions {
    public partial class MissionDataManager : Singleton<MissionDataManager> {

        /// <summary>
        /// Registers every Ink listener this partial class uses: one generic handler for each
        /// mission variable, plus hand-written handlers for story variables that trigger scripted
        /// events. The m_areInkListenersApplied flag makes later calls do nothing, so repeated
        /// calls add no second copy of any handler. The flag is set only after the last
        /// registration.
        /// </summary>
        private void SetInkMissionVariableListeners() {
            if (!m_areInkListenersApplied) {
                // Each mission variable is named after its mission data, so every mission reports
                // its changes to the same generic handler, InkMissionVariableNameHasChanged.
                foreach (MissionData missionData in m_missionDatas) {
                    InkManager.Instance.SetVarListener(missionData.missionData.name,
                        InkMissionVariableNameHasChanged);
                }

                // From here on, each handler compares varName with its own variable and then
                // checks one trigger value. Any other value is ignored, so the story can step
                // through intermediate values without firing the event early.
                InkManager.Instance.SetVarListener(
                    "saul_borracho", 
                    (string varName, object varValue) => {
                        if (varName == "saul_borracho" && 
                            varValue.ToString() == "completado") {
                            DeactivateMissionObject("Saul_borracho_props");
                        }
                    }
                );   
            
                InkManager.Instance.SetVarListener(
                    "myles_petardos", 
                    (string varName, object varValue) => {
                        if (varName == "myles_petardos" && 
                            varValue.ToString() == "completado") {
                            MylesFirecrackerExplosion();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "myles_pintada", 
                    (string varName, object varValue) => {
                        if (varName == "myles_pintada" && 
                            varValue.ToString() == "completado") {
                            // The second argument goes to CheckSpriteSwapWithFadeAndSound together
                            // with the painting reference. The same 4.66 figure is used as the
                            // wait in the "dana_dolor_transicion" sequence below.
                            CheckSpriteSwapWithFadeAndSound(m_mylesPainting, 4.66f);
                        }
                }
                );
                
                InkManager.Instance.SetVarListener(
                    "saul_luz", 
                    (string varName, object varValue) => {
                        if (varName == "saul_luz" && 
                            varValue.ToString() == "completado") {
                            FinishDrinkingWithSaul();
                        }
                    }
                );   
                
                InkManager.Instance.SetVarListener(
                    "myles_distraer", 
                    (string varName, object varValue) => {
                        if (varName == "myles_distraer" && 
                            varValue.ToString() == "completado") {
                            
                            // The swap only happens in the "Central_d3" graphics scene. If the
                            // player is outside, it runs with a fade. If the player is in any
                            // interior, only the sprite-swap event is raised. In any other scene
                            // nothing happens.
                            if (GameSceneManager.Instance.ActiveSceneGraphics == "Central_d3" && PlayerController.Instance.CurrentInterior == InteriorManager.InteriorToTransition.EXTERIOR) {
                                CheckSpriteSwapWithFade();
                            }
                            else if(GameSceneManager.Instance.ActiveSceneGraphics == "Central_d3") {
                                MissionObjectsManager.EvCheckSwapSprite();
                            }

                        }
                    }
                );   

                InkManager.Instance.SetVarListener(
                    "myles_pintada_cubo", 
                    (string varName, object varValue) => {
                        // This variable is read as a boolean, unlike the string-valued ones around
                        // it, so the handler fires only when the story sets it to true.
                        if (varName == "myles_pintada_cubo" && Convert.ToBoolean(varValue)) {
                            PickMylesGraffityBucket();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "dana_dolor_transicion", 
                    (string varName, object varValue) => {
                        if (varName == "dana_dolor_transicion" && varValue.ToString() == "walk") {
                            // The steps are chained through callbacks: fade to black, play the
                            // m_danaMedicina sound, wait 4.66 seconds on a DOTween sequence, fade
                            // back in, and only then give the player free roam. Free roam is
                            // enabled after the fade-in completes, not when this handler returns.
                            FadeTransition.FadeToBlackCallback(new UIExtensions.UIAnimComplete(delegate() {
                                RuntimeManager.PlayOneShot(m_danaMedicina);
                                DOTween.Sequence().AppendInterval(4.66f).AppendCallback(delegate() {
                                    FadeTransition.FadeFromBlackCallback(new UIExtensions.UIAnimComplete(delegate() {
                                        PlayerController.Instance.EnablePlayerFreeRoam();
                                    }));
                                });
                            }));
                        }
                    }
                );

                InkManager.Instance.SetVarListener(
                    "is_dana_secret_door_open", 
                    (string varName, object varValue) => {
                        if (varName == "is_dana_secret_door_open" &&
                            Convert.ToBoolean(varValue)) {
                            OpenDanaSecretDoor();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "august_burdel_progreso", 
                    (string varName, object varValue) => {
                        if (varName == "august_burdel_progreso" &&
                            varValue.ToString() == "puerta") {
                            GuardAugustDoor();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "doris_sospechoso_transicion", 
                    (string varName, object varValue) => {
                        if (varName == "doris_sospechoso_transicion" &&
                            Convert.ToBoolean(varValue)) {
                            ShadyCementeryEncounter();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "emily_tarta_transicion", 
                    (string varName, object varValue) => {
                        if (varName == "emily_tarta_transicion" &&
                            Convert.ToBoolean(varValue)) {
                            BartenderMakesEmilysCake();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "gail_jugar_transicion", 
                    (string varName, object varValue) => {
                        if (varName == "gail_jugar_transicion" && varValue.ToString() == "espera") {
                            SubstituteGailInShop();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "harriet_gallina_transicion", 
                    (string varName, object varValue) => {
                        if (varName == "harriet_gallina_transicion" && varValue.ToString() == "gallina") {
                            KillHarrietGallina();
                        }
                    }
                );
                
                // The three ritual-location handlers do not check the value. Any change to any of
                // them raises the sprite-swap check, so props follow the story's ritual progress.
                InkManager.Instance.SetVarListener(
                    "harriet_ritual_lugar1", 
                    (string varName, object varValue) => {
                        MissionObjectsManager.EvCheckSwapSprite();
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "harriet_ritual_lugar2", 
                    (string varName, object varValue) => {
                        MissionObjectsManager.EvCheckSwapSprite();
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "harriet_ritual_lugar3", 
                    (string varName, object varValue) => {
                        MissionObjectsManager.EvCheckSwapSprite();
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "harriet_ritual_resultado", 
                    (string varName, object varValue) => {
                        // Each of the three values starts a different branch. For example "bien"
                        // goes to GoToAbdulHut, "mal" to ScrewHarrietRitual and "grimorio" to
                        // LeaveAbdulHut. Any other value does nothing.
                        if (varName == "harriet_ritual_resultado" && varValue.ToString() == "bien") {
                            GoToAbdulHut();
                        }
                        else if (varName == "harriet_ritual_resultado" && varValue.ToString() == "mal") {
                            ScrewHarrietRitual();
                        }
                        else if (varName == "harriet_ritual_resultado" && varValue.ToString() == "grimorio") {
                            LeaveAbdulHut();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "lloyd_quemar_transicion", 
                    (string varName, object varValue) => {
                        if (varName == "lloyd_quemar_transicion" &&
                            Convert.ToBoolean(varValue)) {
                            LloydBurnsAHouse();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "saul_favor_transicion", 
                    (string varName, object varValue) => {
                        // The three values "antesala", "sala" and "antesala2" are tested by
                        // separate ifs, but a value can only match one of them.
                        if (varName == "saul_favor_transicion" && varValue.ToString() == "antesala") {
                            TeleportUpperFloorVergelWithSaul();
                        }
                        
                        if (varName == "saul_favor_transicion" && varValue.ToString() == "sala") {
                            // For "sala" the screen fades to black and the m_saulFavor sound
                            // plays, with no fade back here. Returning from black is left to the
                            // later "antesala2" teleport or to whatever runs next.
                            FadeTransition.FadeToBlackCallback(new UIExtensions.UIAnimComplete(delegate() {
                                RuntimeManager.PlayOneShot(m_saulFavor);
                            }));
                        }
                        
                        if (varName == "saul_favor_transicion" && varValue.ToString() == "antesala2") {
                            TeleportToLowerFloorVergel();
                        }
                    }
                );

                InkManager.Instance.SetVarListener(
                    "saul_locura", 
                    (string varName, object varValue) => {
                        if (varName == "saul_locura" &&
                            varValue.ToString() == "completado") {
                            TeleportOutsideLighthouse();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "saul_tesoro_transicion", 
                    (string varName, object varValue) => {
                            // The value is not checked, so SaulShotsTheHook runs on every change
                            // to "saul_tesoro_transicion".
                            SaulShotsTheHook();
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "wallace_gala_transicion", 
                    (string varName, object varValue) => {
                        if (varName == "wallace_gala_transicion" &&
                            Convert.ToBoolean(varValue)) {
                            WallacePressuresArthur();
                        }
                        else if (Convert.ToBoolean(varValue) == false) {
                            EndWallacePressuresArthur();
                        }
                            
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "wallace_bonanza_transicion", 
                    (string varName, object varValue) => {
                        if (varName == "wallace_bonanza_transicion" &&
                            Convert.ToBoolean(varValue)) {
                            WallaceBribeWork();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "theater_play", 
                    (string varName, object varValue) => {
                        if (varName == "theater_play" && varValue.ToString() == "on") {
                            OpenEntranceTheater();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "teatro_interrupcion", 
                    (string varName, object varValue) => {
                        if (varName == "teatro_interrupcion" && varValue.ToString() == "dormir") {
                            StartSleepActTransition();
                        }
                    }
                );
                
                // A second listener on "teatro_interrupcion". The one above handles "dormir" and
                // this one handles "echar", so each value starts a different transition.
                InkManager.Instance.SetVarListener(
                    "teatro_interrupcion", 
                    (string varName, object varValue) => {
                        if (varName == "teatro_interrupcion" && varValue.ToString() == "echar") {
                            StartKickPlayerTransition();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "teatro_quema", 
                    (string varName, object varValue) => {
                        if (varName == "teatro_quema" &&
                            Convert.ToBoolean(varValue)) {
                            LloydBurnsTheater();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "august_paliza", 
                    (string varName, object varValue) => {
                        if (varName == "august_paliza" &&
                            varValue.ToString() == "hospital") {
                            GoToTheHospitalAfterTheBeating();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "dana_filtro_progreso", 
                    (string varName, object varValue) => {
                        if (varName == "dana_filtro_progreso" &&
                            varValue.ToString() == "completado") {
                            PlaceDanaFilterOnDoor();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "myles_calmar", 
                    (string varName, object varValue) => {
                        if (varName == "myles_calmar" &&
                            varValue.ToString() == "completado") {
                            // Overrides Myles's roam data directly through RoamingDataManager
                            // instead of through a mission's character modifications, so
                            // DeactivateMission will not revert it.
                            RoamingDataManager.Instance.SetCharacterRoamData(
                                "MYLES", "TEST");
                        }
                    }
                );

                InkManager.Instance.SetVarListener(
                    "thomas_batalla_progreso",
                    delegate(string varName, object varValue) {
                        // Switches on the value alone, without comparing varName. The four values
                        // step the fight forward in this order: "pesado", "comienzo", "gente",
                        // "fin". An unlisted value matches no case and is ignored.
                        switch (varValue.ToString()) {
                            case "pesado":
                                ThomasFightShadow();
                                break;
                            case "comienzo":
                                StartThomasFight();
                                break;
                            case "gente":
                                AddPeopleThomasFight();
                                break;
                            case "fin":
                                FinishThomasBattle();
                                break;
                        }
                    });
                
                InkManager.Instance.SetVarListener(
                    "myles_matar_progreso", 
                    (string varName, object varValue) => {
                        if (varName == "myles_matar_progreso" && 
                            varValue.ToString() == "callejon") {
                            StartMylesConfrontation();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "doris_operacion_progreso", 
                    (string varName, object varValue) => {
                        if (varName == "doris_operacion_progreso" && 
                            varValue.ToString() == "completado") {
                            KickPlayerDorisHouse();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "wallace_marcial_hospital", 
                    (string varName, object varValue) => {
                        if (varName == "wallace_marcial_hospital" && 
                            Convert.ToBoolean(varValue)) {
                            GoToTheHospital();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "semana_sangre", 
                    (string varName, object varValue) => {
                        if (varName == "semana_sangre" && 
                            varValue.ToString() == "detener") {
                            ArrestHarriet();
                        }
                    }
                );

                InkManager.Instance.SetVarListener(
                    "lucas_revelar",
                    delegate(string varName, object varValue) {
                        if (varName == "lucas_revelar" &&
                            varValue.ToString() == "completado") {
                            // Moves the game clock to 23:00. This also affects the next
                            // CheckForMissionUpdates pass, which compares mission start and end
                            // times against this clock.
                            GlobalTime.Instance.SetHourAndMinutes(23, 0);
                        }
                    });
                
                InkManager.Instance.SetVarListener(
                    "harriet_matar_saul", 
                    (string varName, object varValue) => {
                        if (varName == "harriet_matar_saul" && 
                            varValue.ToString() == "subir") {
                            StartSaulAssasination();
                        }
                    }
                );

                InkManager.Instance.SetVarListener(
                    "verdad_revelada", 
                    (string varName, object varValue) => {
                        if (varName == "verdad_revelada" && 
                            varValue.ToString() == "abajo") {
                            UnveilTheTruth();
                        }
                    }
                );
                
                InkManager.Instance.SetVarListener(
                    "credits",
                    delegate(string varName, object varValue) {
                        if (varName == "credits" && Convert.ToBoolean(varValue)) {
                            // The scene change is queued through TimedEventsManager instead of
                            // running inside the listener. Once the "Calamity" change with
                            // animation and sounds finishes its first stage, the callback
                            // completes the scene change and then fades in from black.
                            TimedEventsManager.Instance.AddEvent(delegate {
                                TransitionManager.ChangeSceneWithAnimAndSounds("Calamity", delegate {
                                    TransitionManager.ChangeScene();
                                    FadeTransition.FadeFromBlack();
                                });
                            });
                        }
                    });
                
                InkManager.Instance.SetVarListener(
                    "sabado_pobre_pobres_hecho",
                    delegate(string varName, object varValue) {
                        if (varName == "sabado_pobre_pobres_hecho" && Convert.ToBoolean(varValue)) {
                            StartPoorRevolution();
                        }
                    });
                
                InkManager.Instance.SetVarListener(
                    "sabado_pobre_progreso",
                    delegate(string varName, object varValue) {
                        if (varName == "sabado_pobre_progreso" && varValue.ToString() == "completado") {
                            PoorBurnsTheChurch();
                        }
                    });
                
                InkManager.Instance.SetVarListener(
                    "sabado_pobre_helper",
                    delegate(string varName, object varValue) {
                        if (varName == "sabado_pobre_helper" && varValue.ToString() == "marcha") {
                            PoorGoesInAProtest();
                        }
                    });
                
                InkManager.Instance.SetVarListener(
                    "sabado_rico_helper",
                    delegate(string varName, object varValue) {
                        if (varName == "sabado_rico_helper" && varValue.ToString() == "fundidoon") {
                            // Here the story controls both halves of a fade. "fundidoon" fades to
                            // black with an empty callback and leaves the screen dark until a
                            // later "fundidooff" fades it back in.
                            FadeTransition.FadeToBlackCallback(delegate {
                            });
                        }
                        
                        if (varName == "sabado_rico_helper" && varValue.ToString() == "fundidooff") {
                            FadeTransition.FadeFromBlack();
                        }
                    });
                
                InkManager.Instance.SetVarListener(
                    "sabado_pobre_juliet",
                    delegate(string varName, object varValue) {
                        if (varName == "sabado_pobre_juliet" && Convert.ToBoolean(varValue)) {
                            // Each "sabado" character flag records that character with its own
                            // place identifier through SaveCharacter. Identifiers repeat across
                            // the two branches: for example JULIET and MYLES both use
                            // "PLACE1_SAVE_SATURDAY".
                            SaveCharacter("JULIET", "PLACE1_SAVE_SATURDAY");
                        }
                    });
                
                InkManager.Instance.SetVarListener(
                    "sabado_pobre_florence",
                    delegate(string varName, object varValue) {
                        if (varName == "sabado_pobre_florence" && Convert.ToBoolean(varValue)) {
                            SaveCharacter("FLORENCE", "PLACE2_SAVE_SATURDAY");
                        }
                    });
                
                InkManager.Instance.SetVarListener(
                    "sabado_pobre_lucas",
                    delegate(string varName, object varValue) {
                        if (varName == "sabado_pobre_lucas" && Convert.ToBoolean(varValue)) {
                            SaveCharacter("LUCAS", "PLACE3_SAVE_SATURDAY");
                        }
                    });
                
                InkManager.Instance.SetVarListener(
                    "sabado_rico_myles",
                    delegate(string varName, object varValue) {
                        if (varName == "sabado_rico_myles" && Convert.ToBoolean(varValue)) {
                            SaveCharacter("MYLES", "PLACE1_SAVE_SATURDAY");
                        }
                    });

                InkManager.Instance.SetVarListener(
                    "sabado_rico_emily",
                    delegate(string varName, object varValue) {
                        if (varName == "sabado_rico_emily" && Convert.ToBoolean(varValue)) {
                            SaveCharacter("EMILY", "PLACE2_SAVE_SATURDAY");
                        }
                    });
                
                m_areInkListenersApplied = true;
            }
            
        }

        /// <summary>
        /// Handles a change to any mission's Ink variable. It only acts when the mission crosses
        /// the "on" boundary. Going from "on" to another value ends the mission, and going from a
        /// value other than "on" to "on" starts it. A repeated value on the same side of the
        /// boundary changes nothing.
        /// </summary>
        private void InkMissionVariableNameHasChanged(string varName, object value) {

            MissionData tempMissionData = new MissionData(m_missionDataSO.m_missionsData[0]);
            // Finds the tracked mission whose variable changed. Enumerable.First throws
            // InvalidOperationException if no mission has that name, but only mission variables
            // are registered with this handler.
            tempMissionData = m_missionDatas.First(x => x.missionData.name == varName);

            // Reads the value again from Ink instead of using the value argument, then casts it to
            // string.
            string newValue = (string) InkManager.Instance.GetVarState(tempMissionData.missionData.name);
            
            // The mission is leaving "on". Its new state is stored first, so this handler and
            // CheckForMissionUpdates treat it as no longer active.
            if (newValue != "on" && tempMissionData.state == "on") {
                tempMissionData.state = newValue;
                
                // "entierro_saul_iglesia" is reverted at once. Every other mission keeps its
                // character and object changes until the end of the day, when the queued list is
                // processed.
                if (tempMissionData.missionData.name == "entierro_saul_iglesia") {
                    DeactivateMission(tempMissionData);
                }
                else {
                    m_missionsToDeactivateAtTheEndOfTheDay.Add(tempMissionData);
                }
    
                // In effect this sends the event for any value other than "failed", "on", "off"
                // and "fallido". For example, "completado" and any other custom ending value are
                // reported, while "fallido" is not.
                if (newValue == "completado" || 
                    (newValue != "failed" && 
                     newValue != "on" && 
                     newValue != "off" && 
                     newValue != "fallido")) {

                    string eventName = "mission_complete";

                    Dictionary<string, object> eventParams = new Dictionary<string, object>();
                    eventParams.Add("mission_name", tempMissionData.missionData.name);

                    AnalyticsEvent.Custom(eventName, eventParams);
                }
                
                // The notebook entry is marked right away, even for missions whose reversion is
                // queued for the end of the day.
                NotebookModel.Instance.MarkMissionAsCompleted(tempMissionData.missionData.name);
            }
            else if (newValue == "on" && tempMissionData.state != "on") {
                tempMissionData.state = newValue;
                ActivateMission(tempMissionData);
            }
            
        }
        
        /// <summary>
        /// Checks every mission against the game clock. Missions that are "on" fail once their end
        /// time is reached, and missions that are "off" start once their start time is reached. Any
        /// other state, such as "completado" or "failed", is never changed here, so a mission that
        /// has ended cannot start again.
        /// </summary>
        private void CheckForMissionUpdates() {
            foreach (MissionData missionData in m_missionDatas) {
                if (missionData.state == "on") {
                    // Compares the day, then the hour, then the minute. For example, with an end
                    // of day 3 at 14:30, the mission is still running on day 3 at 14:29, fails at
                    // 14:30 or later that day, and fails at any time on day 4.
                    if (GlobalTime.Instance.GameDay > missionData.missionData.end.day ||
                        (GlobalTime.Instance.GameDay >= missionData.missionData.end.day &&
                         (GlobalTime.Instance.GameHours > missionData.missionData.end.hour ||
                          (GlobalTime.Instance.GameHours == missionData.missionData.end.hour && 
                           GlobalTime.Instance.GameMinutes >= missionData.missionData.end.minute)))) { // Mission end time has been exceeded
                        // The local state is set before it is written to Ink, so Ink and the
                        // tracked list hold the same "failed" value. The mission is then reverted
                        // at once instead of being queued.
                        missionData.state = "failed";
                        InkManager.Instance.SetVarState(missionData.missionData.name,
                            missionData.state);
                        DeactivateMission(missionData);
                    }
                }
                else if(missionData.state == "off") {
                    // The same ordered comparison for the start time. For example, with a start of
                    // day 2 at 09:00, the mission turns on at 09:00 on day 2 or at any later time.
                    if (GlobalTime.Instance.GameDay > missionData.missionData.start.day ||
                        (GlobalTime.Instance.GameDay == missionData.missionData.start.day &&
                         (GlobalTime.Instance.GameHours > missionData.missionData.start.hour ||
                          (GlobalTime.Instance.GameHours == missionData.missionData.start.hour &&
                           GlobalTime.Instance.GameMinutes >= missionData.missionData.start.minute)))) { // Mission start time has been reached
                        missionData.state = "on";
                        InkManager.Instance.SetVarState(missionData.missionData.name,
                            missionData.state);
                        ActivateMission(missionData);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a mission's modifications through the wrappers below. Empty ink, roam or state
        /// strings mean "leave unchanged". The roam is skipped when HasCharacterRoamingStateChanged
        /// reports true for that character, so an earlier roaming change is not overwritten.
        /// </summary>
        private void ActivateMission(MissionData missionData) {
            foreach (MissionsDataSO.MissionData.CharacterModifications characterModifications in missionData.missionData.characterModifications) {
                if (characterModifications.ink != String.Empty) {
                    SetCharacterInk(characterModifications.name, characterModifications.ink);    
                }

                if (!HasCharacterRoamingStateChanged(characterModifications.name) && characterModifications.roam != String.Empty) {
                    SetCharacterRoam(characterModifications.name, characterModifications.roam);
                }
            }

            foreach (MissionsDataSO.MissionData.ObjectModifications objectModifications in missionData.missionData.objectModifications) {
                if (objectModifications.state != String.Empty) {
                    SetObjectDataState(objectModifications.name, objectModifications.state);
                }
            }
        }

        /// <summary>
        /// Reverses ActivateMission for one mission. A character's ink or roam is reset to default
        /// only if it still equals what this mission set, so a knot or roam applied later by
        /// another mission or event stays in place. Object states are reset whenever the mission
        /// lists a state. The notebook is marked for failed missions too.
        /// </summary>
        private void DeactivateMission(MissionData missionData) {
            foreach (MissionsDataSO.MissionData.CharacterModifications characterModifications in missionData.missionData.characterModifications) {
                if (characterModifications.ink != String.Empty && InkDataManager.Instance.GetCharacterActiveInk(characterModifications.name) == characterModifications.ink) {
                    SetCharacterDefaultInk(characterModifications.name);
                }

                if (!HasCharacterRoamingStateChanged(characterModifications.name) && characterModifications.roam != String.Empty && RoamingDataManager.Instance.GetCharacterActiveRoamData(characterModifications.name) == characterModifications.roam) {
                    SetCharacterDefaultRoam(characterModifications.name);
                }
            }

            foreach (MissionsDataSO.MissionData.ObjectModifications objectModifications in missionData.missionData.objectModifications) {
                if (objectModifications.state != String.Empty) {
                    SetObjectDataDefaultState(objectModifications.name);
                }
            }
            
            NotebookModel.Instance.MarkMissionAsCompleted(missionData.missionData.name);
        }

        /// <summary>
        /// Set character ink
        /// </summary>
        private void SetCharacterInk(string characterName, string inkKnot) {
            // Thin wrappers that pass mission changes through to the ink, roaming and object data
            // managers.
            InkDataManager.Instance.SetCharacterInk(characterName, inkKnot);
        }

        /// <summary>
        /// Set character default ink
        /// </summary>
        private void SetCharacterDefaultInk(string characterName) {
            InkDataManager.Instance.SetCharacterDefaultInk(characterName);
        }

        /// <summary>
        /// Set character roam
        /// </summary>
        private void SetCharacterRoam(string characterName, string roamData) {
            RoamingDataManager.Instance.SetCharacterRoamData(characterName, roamData);
        }

        /// <summary>
        /// Set character default roam
        /// </summary>
        private void SetCharacterDefaultRoam(string characterName) {
            RoamingDataManager.Instance.SetCharacterDefaultRoamData(characterName);
        }

        /// <summary>
        /// Set object state
        /// </summary>
        private void SetObjectDataState(string objectName, string state) {
            ObjectDataManager.Instance.SetObjectStateData(objectName, state);
        }

        /// <summary>
        /// Set object default state
        /// </summary>
        private void SetObjectDataDefaultState(string objectName) {
            ObjectDataManager.Instance.SetObjectDefaultStateData(objectName);
        }

        /// <summary>
        /// Update the missions list analizying the the in-game ink variable
        /// </summary>
        private void LoadMissionsFromInk() {
            foreach (MissionData missionData in m_missionDatas) {
                string newValue = (string) InkManager.Instance.GetVarState(missionData.missionData.name);
                
                if (newValue == "on") {
                    missionData.state = newValue;
                    ActivateMission(missionData);
                }
                else if(newValue != "false") {
                    if (missionData.state == "on") {
                        DeactivateMission(missionData);
                    }
                    
                    missionData.state = newValue; 
                }
            }
            
            // Runs once after all missions are processed, so roaming is checked against the final
            // set of applied roam data.
            CheckAllCharacterRoamings();
        }

        /// <summary>
        /// Takes the list held by the save data as the live end-of-day queue. The missions in it
        /// have ended, but their reversion was still pending when the game was saved, so their
        /// modifications are applied again to match the game state at that moment.
        /// </summary>
        private void LoadMissionsToDeactivateFromSave(SaveGameData saveGameData) {
            m_missionsToDeactivateAtTheEndOfTheDay = saveGameData.MissionsToDeactivateAtTheEndOfTheDayData;
                
            foreach (MissionData missionData in m_missionsToDeactivateAtTheEndOfTheDay) {
                ActivateMission(missionData);
            }
        }

        #region MissionFunctions

        /// <summary>
        /// Queues the firecracker scene as a timed event. It stops the player, fades to black and
        /// plays m_mylesFirecracker, then waits 12 seconds before moving Giles to his
        /// "FUERA_KIOSKO" roam. After that it swaps sprites, fades back in and restores free roam,
        /// with each step starting from the previous step's callback.
        /// </summary>
        private void MylesFirecrackerExplosion() {
            TimedEventsManager.Instance.AddEvent(delegate {
                PlayerController.Instance.StopPlayer();
                FadeTransition.FadeToBlackCallback(delegate {
                    RuntimeManager.PlayOneShot(m_mylesFirecracker);
                    DOTween.Sequence().AppendInterval(12.0f).AppendCallback(delegate {
                        RoamingDataManager.Instance.SetCharacterRoamData("GILES", "FUERA_KIOSKO");
                    
                        // If the player is inside the kiosk interior when the scene plays, Giles
                        // and the player are both moved to the exterior and the interior is
                        // hidden. This keeps them together after Giles's roam changes to the
                        // outside.
                        if(PlayerController.Instance.CurrentInterior == InteriorManager.InteriorToTransition.GILES_KIOSK) {
                            AreaRoamManager.EvTeleportNPCFromInteriorToExterior("GILES", "KIOSK");
                            AreaRoamManager.EvTeleportNPCFromInteriorToExterior("PLAYER", "KISOK_ENTRY");
                            AreaRoamManager.EvHideInterior((int)InteriorManager.InteriorToTransition.GILES_KIOSK);
                        }

                        MissionObjectsManager.EvCheckSwapSprite();
                        FadeTransition.FadeFromBlackCallback(delegate {
                            PlayerController.Instance.EnablePlayerFreeRoam();
                        });
                    });
                });
            });
        }

        #endregion
    }
}
