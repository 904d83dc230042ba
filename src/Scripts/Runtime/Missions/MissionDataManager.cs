using System;
using DG.Tweening;
using UnityEngine;
using Unwilling.UI;
using Unwilling.Ink;
using Unwilling.Utils;
using Unwilling.Environment;
using Exploder.Utils;
using System.Collections.Generic;
using Unwilling.Character;
using Unwilling.Timer;

// Sistema general de manejo de datos de misiones y eventos
namespace Unwilling.Missions{


    public partial class MissionDataManager : Singleton< MissionDataManager > {

        // metodo que verifica eventos en la mision una vez el jugador sale de casa de Arthur
        public void CheckEventsWhenExitingFromArthurHouse(){

            // evento de la reunion con Saúl sobre la luz en su casa
            if( InkManager.Instance.GetVarState("saul_luz").ToString() == "on" &&  !Convert.ToBoolean(InkManager.Instance.GetVarState("saul_luz_avisado"))  ){
                
                // evitar que evento suceda mas de una vez
                InkManager.Instance.SetVarState<bool>("saul_luz_avisado", true);

                // The flag above is set before this 10-second delay, so leaving the house again
                // during the wait cannot schedule the notice a second time. The delayed callback
                // still runs once the flag is set.
                DG.Tweening.DOTween.Sequence()
                .AppendInterval(10f)
                .AppendCallback( () => { // -- 10 segundos
                    
                    // The notice is queued with the timed-events manager rather than opened
                    // directly. It opens only when the manager dispatches the completion action.
                    TimedEventsManager.Instance.AddEvent(
                        new UIExtensions.UIAnimComplete ( () => {
                            
                            // The player is stopped before the document opens, so movement input
                            // does not carry into the interaction.
                            PlayerController.Instance.StopPlayer();   // detener movimiento del player

                            // crear documento esporádico externo
                            var sporadicDocument = new InteractableScriptObjectClass(){
                                ObjectName = "SAUL_LUZ_AVISO",
                                IsImageDocument = false
                            };
                            
                            // mostrar documento esporádico interior
                            UIManager.Instance.StartInteraction( PlayerController.Instance, sporadicDocument, null);

                        })
                    ); // !TimedEventsManager
                    
                } ); // -- !10 segundos
            } // ! saul_luz


            // evento de complot con Emily para hackear cometa
            if( (int) InkManager.Instance.GetVarState("RSHIP_EMILY") > 65 &&  InkManager.Instance.GetVarState("emily_cometa").ToString() == "on" &&  !Convert.ToBoolean(InkManager.Instance.GetVarState("emily_cometa_avisado"))  ){
                
                // evitar que evento suceda mas de una vez
                InkManager.Instance.SetVarState<bool>("emily_cometa_avisado", true);

                // This needs RSHIP_EMILY to be above 65, so a value of exactly 65 does not trigger
                // it. The (int) cast unboxes, so the stored variable must be an int or the check
                // throws InvalidCastException.
                DG.Tweening.DOTween.Sequence()
                .AppendInterval(10f)
                .AppendCallback( () => { // -- 10 segundos
                    
                    TimedEventsManager.Instance.AddEvent(
                        new UIExtensions.UIAnimComplete ( () => {
                            
                            PlayerController.Instance.StopPlayer();   // detener movimiento del player

                            // crear documento esporádico externo
                            var sporadicDocument = new InteractableScriptObjectClass(){
                                ObjectName = "EMILY_COMETA_AVISO",
                                IsImageDocument = false
                            };
                            
                            // mostrar documento esporádico interior
                            UIManager.Instance.StartInteraction( PlayerController.Instance, sporadicDocument, null);

                        })
                    ); // !TimedEventsManager
                    
                } ); // -- !10 segundos
            } // ! emily_cometa


            // evento de Thomas para habla del puro
            if( InkManager.Instance.GetVarState("thomas_club").ToString() == "completado" && InkManager.Instance.GetVarState("thomas_puros").ToString() == "on"  && InkManager.Instance.GetVarState("thomas_puros_progreso").ToString() == "blank" ){
                
                // evitar que evento suceda mas de una vez
                InkManager.Instance.SetVarState<string>("thomas_puros_progreso", "start");

                // The guard here is thomas_puros_progreso moving from "blank" to "start" rather
                // than a boolean flag. Any other progress value keeps this event from firing
                // again.
                DG.Tweening.DOTween.Sequence()
                .AppendInterval(10f)
                .AppendCallback( () => { // -- 10 segundos
                    
                    TimedEventsManager.Instance.AddEvent(
                        new UIExtensions.UIAnimComplete ( () => {
                            
                            PlayerController.Instance.StopPlayer();   // detener movimiento del player

                            // crear documento esporádico externo
                            var sporadicDocument = new InteractableScriptObjectClass(){
                                ObjectName = "THOMAS_PUROS_INICIO",
                                IsImageDocument = false
                            };
                            
                            // mostrar documento esporádico interior
                            UIManager.Instance.StartInteraction( PlayerController.Instance, sporadicDocument, null);

                        })
                    ); // !TimedEventsManager
                    
                } ); // -- !10 segundos
            } // ! thomas club





            // evento policia para interrogar a August
            if( (int) InkManager.Instance.GetVarState("RSHIP_AUGUST") > 65 &&  InkManager.Instance.GetVarState("august_interrogatorio_progreso").ToString() == "blank" &&  InkManager.Instance.GetVarState("august_interrogatorio").ToString() == "on"  ){
                
                // activar policía que llega al puesto
                MissionObjectsManager.EvActivateObject( "Policeman_Messenger" );

                // Nothing in this branch marks the event as started, so repeats depend only on
                // august_interrogatorio_progreso leaving "blank". With RSHIP_AUGUST from 60 to 65,
                // for example 62, neither this branch nor the deactivation branch runs, and the
                // policeman is left as he was.
                DG.Tweening.DOTween.Sequence()
                .AppendInterval(.2f)
                .AppendCallback( () => { // -- 0.2 segundos
                    
                    // The policeman was activated before the 0.2-second delay, so he exists by the
                    // time this action asks for his controller.
                    TimedEventsManager.Instance.AddEvent(
                        new UIExtensions.UIAnimComplete ( () => {
                            
                            // DETENER EL TIEMPO Y EL PLAYER
                            GlobalTime.Instance.SetTimePaused(true);
                            // The clock is paused before the NPC starts walking, so no game time
                            // passes during the approach or the conversation.
                            PlayerController.Instance.StopPlayer();

                            // invocar npc de la mision
                            NpcController policemanShadow = MissionObjectsManager.EvReturnNpcController( "Policeman_Messenger" );
                            // The NPC must be in the ROAMING state before its NpcRoaming
                            // destination is set. GetComponent assumes that component is on the
                            // same object.
                            policemanShadow.SetNpcState( NpcController.NpcState.ROAMING );
                            // The target is offset from the player. For a player at (3, 2), the
                            // policeman walks to (4.2, 1.4).
                            policemanShadow.GetComponent<NpcRoaming>().SetPointAsDestination( PlayerController.Instance.GetPlayerPosition() + new Vector2( 1.2f, -0.6f ) , NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR", () => {

                                // crear lista de npcs en conversación
                                var npcList = new List< NpcController >(){
                                    policemanShadow
                                };
                            
                                // notificar player que está en conversación
                                PlayerController.Instance.PlayerTalking( policemanShadow );

                                // iniciar conversación
                                UIManager.Instance.StartConversation( PlayerController.Instance, npcList, "AUGUST_INTERROGATORIO_POLICIA", false, false, () => {
                                    // This runs only when the conversation's completion callback
                                    // fires, not when the conversation starts.
                                    AugustInterrogateMissionTransitions();
                                } );

                            } ); // !SetPointAsDestination

                        })
                    ); // !TimedEventsManager
                    
                } ); // -- !0.2 segundos

            }

            // si la relación con August es baja, desactivar evento
            else if( (int) InkManager.Instance.GetVarState("RSHIP_AUGUST") < 60 && InkManager.Instance.GetVarState("august_interrogatorio").ToString() == "on"){
                
                // deshactivar policía
                MissionObjectsManager.EvDeactivateObject( "Policeman_Messenger" );

                // refresh estado por defecto
                ObjectDataManager.Instance.SetObjectDefaultStateData("Policeman_Messenger");

            }


            // evento policía se puede hablar con él sobre WALLACE
            if( InkManager.Instance.GetVarState("sabado").ToString() == "rico" &&  InkManager.Instance.GetVarState("sabado_rico_helper").ToString() == "rico" &&  GlobalTime.Instance.GameDay == 20 ){

                // This event has no once-only flag. Each exit on day 20, while both sabado
                // variables are "rico", schedules it again.
                DG.Tweening.DOTween.Sequence()
                .AppendInterval(0.5f)
                .AppendCallback( () => { // -- 0.5 segundos
                    
                    TimedEventsManager.Instance.AddEvent(
                        new UIExtensions.UIAnimComplete ( () => {
                            
                            // DETENER EL TIEMPO Y EL PLAYER
                            GlobalTime.Instance.SetTimePaused(true);
                            // Unlike the August event, the policeman is activated inside the
                            // queued action, after the pause.
                            PlayerController.Instance.StopPlayer();

                            // activar policía que llega a hablar con saturday
                            MissionObjectsManager.EvActivateObject( "Policeman_Saturday" );

                            // invocar npc de la mision
                            NpcController policemanShadow = MissionObjectsManager.EvReturnNpcController( "Policeman_Saturday" );
                            // The controller is looked up only after the activation above.
                            policemanShadow.SetNpcState( NpcController.NpcState.ROAMING );
                            // This uses the same (1.2, -0.6) offset as the August policeman.
                            policemanShadow.GetComponent<NpcRoaming>().SetPointAsDestination( PlayerController.Instance.GetPlayerPosition() + new Vector2( 1.2f, -0.6f ) , NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR", () => {

                                // crear lista de npcs en conversación
                                var npcList = new List< NpcController >(){
                                    policemanShadow
                                };
                            
                                // notificar player que está en conversación
                                PlayerController.Instance.PlayerTalking( policemanShadow );

                                // iniciar conversación
                                UIManager.Instance.StartConversation( PlayerController.Instance, npcList, "SABADO_RICO", false, false, () => {
                                    // This runs only after the SABADO_RICO conversation completes.
                                    SaturdayGoesTalkWallace();
                                } );

                            } ); // !SetPointAsDestination

                        })
                    ); // !TimedEventsManager
                    
                } ); // -- !0.5 segundos

            } // ! sabado_rico



        } // ! CheckEventsWhenExitingFromArthurHouse



        // Evento: gatillar mensaje de locura de Saul
        public void TriggerSaulMadnnessMessage(){
            // saul_locura_aviso is read but never set here, so each call made while it is false
            // queues another notice.
            if(!Convert.ToBoolean(InkManager.Instance.GetVarState("saul_locura_aviso"))){
                TimedEventsManager.Instance.AddEvent(
                    new UIExtensions.UIAnimComplete ( () => {
                        
                        // The player is stopped before the document opens, so movement does not
                        // continue behind it.
                        PlayerController.Instance.StopPlayer();   // detener movimiento del player

                        // crear documento esporádico externo
                        var sporadicDocument = new InteractableScriptObjectClass(){
                            ObjectName = "SAUL_LOCURA_AVISO",
                            IsImageDocument = false
                        };
                        
                        // mostrar documento esporádico interior
                        UIManager.Instance.StartInteraction( PlayerController.Instance, sporadicDocument, null);

                    })
                ); // !TimedEventsManager
            }
        } // ! TriggerSaulMadnnessMessage






    } // ! clas

} // !namespace
