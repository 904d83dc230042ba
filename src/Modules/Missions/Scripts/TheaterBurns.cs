/*
 * Checks the clock every frame and, on game day 14 once the 23, 0 time check passes, starts the
 * theater fire event. The theater_transition story variable guards the event; the code sets it
 * before anything else runs. Story state and the current scene decide the route. One route fades
 * to black and places the player at the fire. Another shows a notice interaction first. A third
 * also changes the scene to Rich_a1. Each route is queued through TimedEventsManager, stops the
 * player and chains fades and object activation through callbacks. It ends by unpausing time and
 * giving control back.
 */
using UnityEngine;
using Unwilling.Utils;
using Unwilling.Timer;
using Unwilling.Ink;
using System;
using Unwilling.UI;
using Unwilling.Scenes;
using Unwilling.Transitions;
using Unwilling.Character;
using static Unwilling.UI.UIExtensions;
using Unwilling.Audio;
using DG.Tweening;
using Unwilling.Environment;

namespace Unwilling.Missions
{
    public class TheaterBurns : Singleton<TheaterBurns>
    {
        #region Script variables
        /// <summary>
        /// Describes the notice that StartInteraction shows; Start sets its name and marks it as a
        /// non-image document.
        /// </summary>
        InteractableScriptObjectClass m_interactableObject = new InteractableScriptObjectClass();

        UIAnimComplete m_animCallback;

        Transform m_playerTransform;
        #endregion

        /// <summary>
        /// Protected so the class is reached through its Singleton base and not built with new from
        /// outside.
        /// </summary>
        protected TheaterBurns()
        {

        }

        void Start()
        {
            m_playerTransform = Singleton<PlayerController>.Instance.transform;
            m_interactableObject.ObjectName = "TEATRO_QUEMA_AVISO";
            m_interactableObject.IsImageDocument = false;
        }

        // Update is called once per frame
        void Update()
        {
            if (Singleton<GlobalTime>.Instance.GameDay == 14 && TimeExtensions.IsCurrentTimeLaterThanCheckTime(23, 0) && 
                Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState("theater_transition")) == false)
            {
                // This is set before any route is chosen, so the event runs at most once while the
                // variable stays true. When the scene graphics are Theater_Play, no route matches,
                // but the variable is still set.
                Singleton<InkManager>.Instance.SetVarState("theater_transition", true);

                // When this chat variable reads activo, the notice is skipped and the player goes
                // straight to the fire props after the fade to black.
                if (Singleton<InkManager>.Instance.GetVarState("teatro_quemado_chat").ToString() == "activo")
                {
                    Singleton<TimedEventsManager>.Instance.AddEvent(() =>
                    {
                        Singleton<PlayerController>.Instance.StopPlayer();

                        FadeTransition.FadeToBlackCallback(() =>
                        {
                            ActivatePropsAndMovePlayer();
                        });
                    });
                }
                else if (Singleton<GameSceneManager>.Instance.ActiveSceneGraphics == "Rich_a1")
                {
                    Singleton<TimedEventsManager>.Instance.AddEvent(() =>
                    {
                        Singleton<PlayerController>.Instance.StopPlayer();

                        FadeTransition.FadeToBlackCallback(() =>
                        {
                            LaunchTheaterBurnsNow(ActivatePropsAndMovePlayer);
                        });
                    });
                }
                else if (Singleton<GameSceneManager>.Instance.ActiveSceneGraphics != "Theater_Play")
                {
                    Singleton<TimedEventsManager>.Instance.AddEvent(() =>
                    {
                        Singleton<PlayerController>.Instance.StopPlayer();

                        FadeTransition.FadeToBlackCallback(() =>
                        {
                            LaunchTheaterBurnsNow(TeleportThePlayer);
                        });
                    });
                }
            }
        }

        void LaunchTheaterBurnsNow(UIAnimComplete callback)
        {
            // The callback runs only after the interaction ends and the screen has faded back from
            // black; a null callback is skipped.
            Singleton<UIManager>.Instance.StartInteraction(Singleton<PlayerController>.Instance, m_interactableObject, () =>
            {
                FadeTransition.FadeFromBlackCallback(() =>
                {
                    callback?.Invoke();
                });
            });
        }

        void TeleportThePlayer()
        {
            // The player is placed only in the inner ChangeScene callback, after ReactivateCamera
            // is set and the position offset is zeroed.
            Unwilling.Transitions.TransitionManager.ChangeSceneWithAnimAndSounds("Rich_a1", () =>
            {
                TempDataHolder.ReactivateCamera = true;
                TempDataHolder.PlayerPosOffsetTransition = 0f;
                Unwilling.Transitions.TransitionManager.ChangeScene(delegate ()
                {
                    m_playerTransform.position = new Vector3(-7.34397f, -3.15f, -2.860517f);
                    // Undoes the interior layering: sprites on MG_Interior go back to Mid-Ground
                    // with sorting order 0.
                    foreach (SpriteRenderer spriteRend in m_playerTransform.GetComponentsInChildren<SpriteRenderer>())
                    {
                        if (spriteRend.sortingLayerName == "MG_Interior")
                        {
                            spriteRend.sortingLayerName = "Mid-Ground";
                            spriteRend.sortingOrder = 0;
                        }
                    }
                    // The zero-length interval puts the callback on a DOTween sequence, so it runs
                    // when the tween plays rather than inline.
                    DOTween.Sequence().AppendInterval(0f).AppendCallback(delegate ()
                    {
                        MissionObjectsManager.EvActivateObject.Invoke("THEATER_FIRE");
                        MissionObjectsManager.EvActivateObject.Invoke("THEATER_FIRE_CROWD");

                        FadeTransition.FadeFromBlackCallback(() =>
                        {
                            // Zooms the main camera to an orthographic size of 10 over 5 seconds
                            // while the player gets control back.
                            UnityEngine.Camera.main.DOOrthoSize(10f, 5f).SetEase(Ease.InOutSine);
                            Unwilling.Utils.Singleton<UIManager>.Instance.JustTextHasEnded();
                            Unwilling.Utils.Singleton<GlobalTime>.Instance.SetTimePaused(false);
                            Unwilling.Utils.Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Ends like TeleportThePlayer but without the scene change, layer reset or camera zoom. It
        /// uses the same fixed player position and fire objects, then fades back in.
        /// </summary>
        void ActivatePropsAndMovePlayer()
        {
            m_playerTransform.position = new Vector3(-7.34397f, -3.15f, -2.860517f);
            TempDataHolder.ReactivateCamera = true;
            DOTween.Sequence().AppendInterval(0f).AppendCallback(delegate ()
            {
                MissionObjectsManager.EvActivateObject.Invoke("THEATER_FIRE");
                MissionObjectsManager.EvActivateObject.Invoke("THEATER_FIRE_CROWD");

                FadeTransition.FadeFromBlackCallback(() =>
                {
                    Unwilling.Utils.Singleton<UIManager>.Instance.JustTextHasEnded();
                    Unwilling.Utils.Singleton<GlobalTime>.Instance.SetTimePaused(false);
                    Unwilling.Utils.Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
                });
            });
        }
    }
}
