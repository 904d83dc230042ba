/*
 * Handles the player walking into the city's exit zone. On entry it stops the player and opens an
 * interaction for an EXIT_CITY object. When that interaction finishes, the callback reads Ink
 * story state and takes one of three paths. It can go to the secret ending, fire the ending event
 * when the ending variable is "carromato", or walk the player back out of the zone and hand
 * control back.
 */
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Audio;
using Unwilling.Character;
using Unwilling.Hud;
using Unwilling.Transitions;
using Unwilling.UDebug;
using Unwilling.UI;
using Unwilling.Utils;
using Unwilling.Ink;
using Unwilling.Timer;
using DG.Tweening;
using static Unwilling.UI.UIExtensions;
using Unwilling.UI.Ending;
using FMOD.Studio;
using Unwilling.Isometric;

namespace Unwilling.Environment
{

    public class ExitTheCityTrigger : MonoBehaviour
    {

        private BoxCollider2D m_exitCityCollider;

        private void Start()
        {
            m_exitCityCollider = GetComponent<BoxCollider2D>();
        }


        private void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.tag == "Player")
            {
                PlayerController.Instance.StopPlayer();
                // Created on each entry; the interaction receives it as EXIT_CITY and does not
                // treat it as an image document.
                InteractableScriptObjectClass exitObject = new InteractableScriptObjectClass()
                {
                    ObjectName = "EXIT_CITY",
                    IsImageDocument = false
                };

                UIManager.Instance.StartInteraction(PlayerController.Instance, exitObject, () =>
                {
                    // Checked first, so the secret ending wins even if ending is already
                    // "carromato". Convert.ToBoolean turns a null variable value into false.
                    if (System.Convert.ToBoolean(InkManager.Instance.GetVarState("final_ciudad_sonada")) == true)
                    {
                        InkManager.Instance.SetVarState<string>("ending", "secreto");
                        // Records "secreto" in Ink before leaving for the Calamity scene. The
                        // completion callback then changes scene and fades in from black.
                        TransitionManager.ChangeSceneWithAnimAndSounds("Calamity", () =>
                            {
                                TransitionManager.ChangeScene();
                                FadeTransition.FadeFromBlack();
                            });
                    }
                    else if(InkManager.Instance.GetVarState("ending").ToString() == "carromato")
                    {
                        EndingManager.EvLaunchEnding.Invoke();
                    }
                        
                    else
                    {
                        // Otherwise the player is moved a distance of 2 toward north-west, away
                        // from the trigger. Only after that move completes are the HUD, text UI,
                        // free roam and global time restored.
                        PlayerController.Instance.MovePlayerDistInDir(2f, IsoVector2.GetVectorFromDirection(IsoVector2.IsoDir.NW), () => {
                            HudButtons.EvShowHud.Invoke();
                            UIManager.Instance.JustTextHasEnded();
                            PlayerController.Instance.EnablePlayerFreeRoam();
                            GlobalTime.Instance.SetTimePaused(false);
                        });
                    }
                });
            }
        }
    }
}
