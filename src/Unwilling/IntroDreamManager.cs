/*
 * Runs the opening dream. Start saves the game, places the player facing the Henry NPC, starts the
 * dream soundscape and, after the fade from black, opens a conversation that ends by returning
 * free roam. Update then drives a three-state machine. CHECK_SPEAK polls an ink variable until it
 * reads "completado" with the UI closed. WAIT_TO_END counts frame time up to a delay. ENDING is
 * idle after WaitToEnd has reset the TempDataHolder flags, picked the wake-up scene and chained
 * the scene change into the new-day message.
 */
using System.Collections.Generic;
using Unwilling.Audio;
using Unwilling.Character;
using Unwilling.Hud;
using Unwilling.Interlude;
using Unwilling.Save;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.UI;
using Unwilling.Ink;
using UnityEngine;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;

namespace Unwilling
{
	public class IntroDreamManager : MonoBehaviour
	{
		[SerializeField]
		private string m_inkVarToCheck;
		[SerializeField]
		private NpcController npcInitDeadHenry;
		[SerializeField]
		private Unwilling.Camera.CameraManager m_dreamCamera;
		[SerializeField]
        private float m_delaySinceSpeakingWithAllShadows = 2.5f;
		[SerializeField]
		private float m_delaySinceTalkingToHenry = .5f;
		[SerializeField]
		[FMODUnity.EventRef]
		private string m_exitDreamStart;

		/// <summary>
		/// Only moves forward: CHECK_SPEAK to WAIT_TO_END to ENDING, and ENDING does nothing.
		/// </summary>
		private IntroDreamState m_introDreamState = IntroDreamState.CHECK_SPEAK;
		/// <summary>
		/// Starts at 4, so with the default delay of 0.5 the first WaitToEnd call already passes (4
		/// &gt;= 0.5) and ends at once.
		/// </summary>
		private float m_currentTimeWaited = 4.0F;

		private static UIAnimComplete tl;
		private static UIAnimComplete tm;

		private enum IntroDreamState
		{
			CHECK_SPEAK,
			WAIT_TO_END,
			ENDING
		}

		private void Start()
		{
			Singleton<TimedEventsManager>.Instance.ResetEvents();
			List<NpcController> npcBeingLookedAtList = new List<NpcController>()
			{
				npcInitDeadHenry
			};
			// Set before saving; WaitToEnd clears it again when the dream ends.
			TempDataHolder.IsPlayerDreaming = true;
			Singleton<SaveGameManager>.Instance.SaveGame(PlayerPrefs.GetString("CurrentSave"));
			Transform playerTrans = Singleton<PlayerController>.Instance.transform;
			playerTrans.position = new Vector3(117.68F, -21.28F, 0.0F);
			Singleton<PlayerController>.Instance.LookAtNPC(npcInitDeadHenry);
			Singleton<PlayerController>.Instance.StopPlayer();
			// Snaps the main camera's x and y to the player and keeps its z, so the follow starts
			// from the player's spot.
			UnityEngine.Camera.main.transform.position = new Vector3(playerTrans.position.x, playerTrans.position.y, UnityEngine.Camera.main.transform.position.z);
			m_dreamCamera.StartPlayerFollow(playerTrans);
			Singleton<AudioController>.Instance.ChangeMusicTo("event:/SFX/Exterior/Introduction/IntroductionSoundScape", AudioController.MusicState.DREAMMUSIC);
			// The HUD and conversation wait for the fade to finish; the conversation callback is
			// what lets the player move again.
			FadeTransition.FadeFromBlackCallback(delegate
			{
				HudButtons.EvShowHud();
				Singleton<GlobalTime>.Instance.SetTimePaused(true);
				Singleton<UIManager>.Instance.StartConversation(Singleton<PlayerController>.Instance, npcBeingLookedAtList, null, false, false, delegate
				{
					Singleton<PlayerController>.Instance.EnablePlayerFreeRoam();
					Singleton<UIManager>.Instance.ConversationInCinematicHasEnded();
				});
			});
		}

		private void Update()
		{
			switch (m_introDreamState)
			{
				case IntroDreamState.CHECK_SPEAK:
					CheckShadowsSpokenTo();
					break;
				case IntroDreamState.WAIT_TO_END:
					WaitToEnd();
					break;
				case IntroDreamState.ENDING:
					break;
			}
		}

		private void CheckShadowsSpokenTo()
		{
			// All three must hold: the ink variable marks the shadows as done, the state is still
			// CHECK_SPEAK, and no UI is open, so the ending never starts mid-dialogue.
			if (Singleton<InkManager>.Instance.GetVarState(m_inkVarToCheck).ToString() == "completado" &&
						m_introDreamState == IntroDreamState.CHECK_SPEAK &&
						Singleton<UIManager>.Instance.State == UIManager.UIState.OFF)
			{
				Singleton<PlayerController>.Instance.StopPlayer();
				Singleton<AudioController>.Instance.PlayOneShot(m_exitDreamStart);
                // Leaving CHECK_SPEAK here keeps the one-shot sound and StopPlayer from repeating
                // on later frames.
                m_introDreamState = IntroDreamState.WAIT_TO_END;
            }
		}

		private void WaitToEnd() {
			// Only m_delaySinceTalkingToHenry is compared here; the timer grows by Time.deltaTime
			// each frame until it reaches it.
			if (m_currentTimeWaited >= m_delaySinceTalkingToHenry)
			{
				// Switching to ENDING first means Update stops calling WaitToEnd, so the
				// transition below starts once.
				m_introDreamState = IntroDreamState.ENDING;
				// Overwrites "completado" so the ink variable no longer reads as finished.
				Singleton<InkManager>.Instance.SetVarState(m_inkVarToCheck, "false");
				m_currentTimeWaited = 0.0F;
				TempDataHolder.InstantiateInBedPlayer = true;
				TempDataHolder.NewDayStartedFromGame = true;
				TempDataHolder.IsPlayerDreaming = false;
				Singleton<AudioController>.Instance.StopMusic();
				Singleton<InterludeManager>.Instance.CheckActivateInterlude();
				// Defaults to this scene; WakesUpAtHospital overrides it.
				string sceneToChange = "Rich_a3";

				if (TempDataHolder.WakesUpAtHospital)
				{
					sceneToChange = "Central_b4";
				}

				// Nested callbacks run in order: after the scene animation, the text UI ends and
				// the player stops. Then the new-day message shows, and its callback changes scene
				// and fires EvNewDayBegins only when GameDay is above 1.
				TransitionManager.ChangeSceneWithAnimAndSounds(sceneToChange, delegate
				{
					Singleton<UIManager>.Instance.JustTextHasEnded();
					Singleton<PlayerController>.Instance.StopPlayer();
					NewDayTransition.EvNewDayMessageAppear(delegate
					{
						TransitionManager.ChangeScene();
						if (Singleton<GlobalTime>.Instance.GameDay > 1)
						{
							NewDayTransition.EvNewDayBegins();
						}
					});
				});
			}
			else
			{
				m_currentTimeWaited += Time.deltaTime;
			}
		}
    }
}
