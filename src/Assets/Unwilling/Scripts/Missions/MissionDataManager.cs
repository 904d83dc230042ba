/*
 * Part of the mission manager singleton that links Ink story variables to game-world reactions and
 * keeps track of missions. RemoveAllMissionVariableListeners detaches the per-mission Ink
 * listeners and rebuilds m_missionDatas from the MissionsDataSO asset. It also resets the flags
 * for update checks and applied listeners. CheckAllCharacterRoamings puts NPCs back on their
 * default roam, and DeactivateCompletedMissions drains the missions queued in
 * m_missionsToDeactivateAtTheEndOfTheDay. The two paseo checks count down Ink counters as
 * quadrants are visited and open a completion interaction when a counter reaches zero.
 */
using System;
using UnityEngine;
using Ink.Runtime;
using FMODUnity;

using Unwilling.Ink;
using Unwilling.UI;
using Unwilling.Utils;
using Unwilling.Transitions;
using Unwilling.Timer;
using Unwilling.Environment;
using Unwilling.Character;
using Unwilling.Roaming;
using Unwilling.Scenes;
using Unwilling.Interior;
using Unwilling.ScriptableObjects;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.Missions {
	public partial class MissionDataManager : Singleton<MissionDataManager> {
		#region Remove Listeners
		/// <summary>
		/// Tears down mission listening and rebuilds the mission list from the asset, so afterwards
		/// the list holds fresh MissionData objects, not an empty list.
		/// </summary>
		public void RemoveAllMissionVariableListeners() {
			// Listeners must be removed before the Clear below, because the list supplies each Ink
			// variable name that is unregistered.
			foreach (MissionData mData in m_missionDatas) {
				// Each removal pairs the mission's missionData.name with the shared named handler
				// InkMissionVariableNameHasChanged.
				InkManager.Instance.RemoveVarListener(mData.missionData.name, InkMissionVariableNameHasChanged);
			}

			// Emptied here and repopulated at the end of this method, so entries are not
			// duplicated on repeated calls.
			m_missionDatas.Clear();

			// Turned off before any handlers are removed or the list is rebuilt.
			m_canCheckMissionUpdates = false;

			// The handler bodies in the RemoveVarListener calls that follow test the variable name
			// and a specific value, such as "completado", "walk" or a true boolean, before calling
			// a scene or mission routine.
			InkManager.Instance.RemoveVarListener("saul_borracho", delegate (string varName, object varValue) {
				if (varName == "saul_borracho" && varValue.ToString() == "completado") {
					DeactivateMissionObject("Saul_borracho_props");
				}
			});
			InkManager.Instance.RemoveVarListener("myles_petardos", delegate (string varName, object varValue) {
				if (varName == "myles_petardos" && varValue.ToString() == "completado") {
					MylesFirecrackerExplosion();
				}
			});
			InkManager.Instance.RemoveVarListener("myles_pintada", delegate (string varName, object varValue) {
				if (varName == "myles_pintada" && varValue.ToString() == "completado") {
					CheckSpriteSwapWithFadeAndSound(m_mylesPainting, 4.66f);
				}
			});
			InkManager.Instance.RemoveVarListener("saul_luz", delegate (string varName, object varValue) {
				if (varName == "saul_luz" && varValue.ToString() == "completado") {
					FinishDrinkingWithSaul();
				}
			});
			InkManager.Instance.RemoveVarListener("myles_distraer", delegate (string varName, object varValue) {
				if (varName == "myles_distraer" && varValue.ToString() == "completado") {
					// Only the Central_d3 graphics in the exterior swap the sprite here with a
					// fade. Every other location broadcasts EvCheckSwapSprite instead.
					if (GameSceneManager.Instance.ActiveSceneGraphics == "Central_d3" && PlayerController.Instance.CurrentInterior == InteriorManager.InteriorToTransition.EXTERIOR) {
						CheckSpriteSwapWithFade();
					} else {
						MissionObjectsManager.EvCheckSwapSprite.Invoke();
					}
				}
			});
			InkManager.Instance.RemoveVarListener("myles_pintada_cubo", delegate (string varName, object varValue) {
				if (varName == "myles_pintada_cubo" && Convert.ToBoolean(varValue)) {
					PickMylesGraffityBucket();
				}
			});
			InkManager.Instance.RemoveVarListener("dana_dolor_transicion", delegate (string varName, object varValue) {
				if (varName == "dana_dolor_transicion" && varValue.ToString() == "walk") {
					CheckSpriteSwapWithFadeAndSound(m_danaMedicina, 4.66f);
				}
			});
			InkManager.Instance.RemoveVarListener("is_dana_secret_door_open", delegate (string varName, object varValue) {
				if (varName == "is_dana_secret_door_open" && Convert.ToBoolean(varValue)) {
					OpenDanaSecretDoor();
				}
			});
			InkManager.Instance.RemoveVarListener("august_burdel_progreso", delegate (string varName, object varValue) {
				if (varName == "august_burdel_progreso" && varValue.ToString() == "puerta") {
					GuardAugustDoor();
				}
			});
			InkManager.Instance.RemoveVarListener("doris_sospechoso_transicion", delegate (string varName, object varValue) {
				if (varName == "doris_sospechoso_transicion" && Convert.ToBoolean(varValue)) {
					ShadyCementeryEncounter();
				}
			});
			InkManager.Instance.RemoveVarListener("emily_tarta_transicion", delegate (string varName, object varValue) {
				if (varName == "emily_tarta_transicion" && Convert.ToBoolean(varValue)) {
					BartenderMakesEmilysCake();
				}
			});
			InkManager.Instance.RemoveVarListener("gail_jugar_transicion", delegate (string varName, object varValue) {
				if (varName == "gail_jugar_transicion" && varValue.ToString() == "espera") {
					SubstituteGailInShop();
				}
			});
			InkManager.Instance.RemoveVarListener("harriet_gallina_transicion", delegate (string varName, object varValue) {
				if (varName == "harriet_gallina_transicion" && varValue.ToString() == "gallina") {
					KillHarrietGallina();
				}
			});
			InkManager.Instance.RemoveVarListener("harriet_ritual_lugar1", delegate (string varName, object varValue) {
				MissionObjectsManager.EvCheckSwapSprite.Invoke();
			});
			InkManager.Instance.RemoveVarListener("harriet_ritual_lugar2", delegate (string varName, object varValue) {
				MissionObjectsManager.EvCheckSwapSprite.Invoke();
			});
			InkManager.Instance.RemoveVarListener("harriet_ritual_lugar3", delegate (string varName, object varValue) {
				MissionObjectsManager.EvCheckSwapSprite.Invoke();
			});
			// A single variable chooses among three outcomes by value: "bien", "mal" or
			// "grimorio". Any other value does nothing.
			InkManager.Instance.RemoveVarListener("harriet_ritual_resultado", delegate (string varName, object varValue) {
				if (varName == "harriet_ritual_resultado" && varValue.ToString() == "bien") {
					GoToAbdulHut();
				} else if (varName == "harriet_ritual_resultado" && varValue.ToString() == "mal") {
					ScrewHarrietRitual();
				} else if (varName == "harriet_ritual_resultado" && varValue.ToString() == "grimorio") {
					LeaveAbdulHut();
				}
			});
			InkManager.Instance.RemoveVarListener("lloyd_quemar_transicion", delegate (string varName, object varValue) {
				if (varName == "lloyd_quemar_transicion" && Convert.ToBoolean(varValue)) {
					LloydBurnsAHouse();
				}
			});
			InkManager.Instance.RemoveVarListener("saul_favor_transicion", delegate (string varName, object varValue) {
				// The three separate if checks run in turn, but each matches a different value, so
				// at most one branch acts per change.
				if (varName == "saul_favor_transicion" && varValue.ToString() == "antesala") {
					TeleportUpperFloorVergelWithSaul();
				}
				if (varName == "saul_favor_transicion" && varValue.ToString() == "sala") {
					// The sound in m_saulFavor plays through the FMOD RuntimeManager only once the
					// fade to black completes.
					FadeTransition.FadeToBlackCallback(delegate {
						RuntimeManager.PlayOneShot(m_saulFavor);
					});
				}
				if (varName == "saul_favor_transicion" && varValue.ToString() == "antesala2") {
					TeleportToLowerFloorVergel();
				}
			});
			InkManager.Instance.RemoveVarListener("saul_locura", delegate (string varName, object varValue) {
				if (varName == "saul_locura" && varValue.ToString() == "completado") {
					TeleportOutsideLighthouse();
				}
			});
			InkManager.Instance.RemoveVarListener("saul_tesoro_transicion", delegate (string varName, object varValue) {
				SaulShotsTheHook();
			});
			InkManager.Instance.RemoveVarListener("wallace_gala_transicion", delegate (string varName, object varValue) {
				if (varName == "wallace_gala_transicion" && Convert.ToBoolean(varValue)) {
					WallacePressuresArthur();
				} else if (!Convert.ToBoolean(varValue))
				{
					EndWallacePressuresArthur();
				}
			});
			InkManager.Instance.RemoveVarListener("wallace_bonanza_transicion", delegate (string varName, object varValue) {
				if (varName == "wallace_bonanza_transicion" && Convert.ToBoolean(varValue)) {
					WallaceBribeWork();
				}
			});
			InkManager.Instance.RemoveVarListener("theater_play", delegate (string varName, object varValue) {
				if (varName == "theater_play" && varValue.ToString() == "on") {
					OpenEntranceTheater();
				}
			});
			InkManager.Instance.RemoveVarListener("teatro_interrupcion", delegate (string varName, object varValue) {
				if (varName == "teatro_interrupcion" && varValue.ToString() == "dormir") {
					StartSleepActTransition();
				}
			});
			InkManager.Instance.RemoveVarListener("teatro_interrupcion", delegate (string varName, object varValue) {
				if (varName == "teatro_interrupcion" && varValue.ToString() == "echar") {
					StartKickPlayerTransition();
				}
			});
			InkManager.Instance.RemoveVarListener("teatro_quema", delegate (string varName, object varValue) {
				if (varName == "teatro_quema" && Convert.ToBoolean(varValue)) {
					LloydBurnsTheater();
				}
			});
			InkManager.Instance.RemoveVarListener("august_paliza", delegate (string varName, object varValue) {
				if (varName == "august_paliza" && varValue.ToString() == "hospital") {
					GoToTheHospitalAfterTheBeating();
				}
			});
			InkManager.Instance.RemoveVarListener("dana_filtro_progreso", delegate (string varName, object varValue) {
				if (varName == "dana_filtro_progreso" && varValue.ToString() == "completado") {
					PlaceDanaFilterOnDoor();
				}
			});
			InkManager.Instance.RemoveVarListener("myles_calmar", delegate (string varName, object varValue) {
				if (varName == "myles_calmar" && varValue.ToString() == "completado") {
					RoamingDataManager.Instance.SetCharacterRoamData("MYLES", "TEST");
				}
			});
			InkManager.Instance.RemoveVarListener("thomas_batalla_progreso", delegate (string varName, object varValue) {
				// This switch tests only the value, not varName, and any value outside the four
				// listed cases falls through to default and does nothing.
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
					default:
						break;
				}
			});
			InkManager.Instance.RemoveVarListener("myles_matar_progreso", delegate (string varName, object varValue) {
				if (varName == "myles_matar_progreso" && varValue.ToString() == "callejon") {
					StartMylesConfrontation();
				}
			});
			InkManager.Instance.RemoveVarListener("doris_operacion_progreso", delegate (string varName, object varValue) {
				if (varName == "doris_operacion_progreso" && varValue.ToString() == "completado") {
					KickPlayerDorisHouse();
				}
			});
			InkManager.Instance.RemoveVarListener("wallace_marcial_hospital", delegate (string varName, object varValue) {
				if (varName == "wallace_marcial_hospital" && Convert.ToBoolean(varValue)) {
					GoToTheHospital();
				}
			});
			InkManager.Instance.RemoveVarListener("semana_sangre", delegate (string varName, object varValue) {
				if (varName == "semana_sangre" && varValue.ToString() == "detener") {
					ArrestHarriet();
				}
			});
			InkManager.Instance.RemoveVarListener("lucas_revelar", delegate (string varName, object varValue) {
				if (varName == "lucas_revelar" && varValue.ToString() == "completado") {
					// Moves the global clock to 23:00, with hour and minutes passed as floats.
					GlobalTime.Instance.SetHourAndMinutes(23.0f, 0.0f);
				}
			});
			InkManager.Instance.RemoveVarListener("harriet_matar_saul", delegate (string varName, object varValue) {
				if (varName == "harriet_matar_saul" && varValue.ToString() == "subir") {
					StartSaulAssasination();
				}
			});
			InkManager.Instance.RemoveVarListener("verdad_revelada", delegate (string varName, object varValue) {
				if (varName == "verdad_revelada" && varValue.ToString() == "abajo") {
					UnveilTheTruth();
				}
			});
			InkManager.Instance.RemoveVarListener("credits", delegate (string varName, object varValue) {
				if (varName == "credits" && Convert.ToBoolean(varValue)) {
					// The scene change is queued on TimedEventsManager rather than run at once.
					// After the Calamity transition, its callback calls ChangeScene and then fades
					// back in from black.
					TimedEventsManager.Instance.AddEvent(delegate {
						TransitionManager.ChangeSceneWithAnimAndSounds("Calamity", delegate {
							TransitionManager.ChangeScene();

							FadeTransition.FadeFromBlack();
						});
					});
				}
			});
			InkManager.Instance.RemoveVarListener("sabado_pobre_pobres_hecho", delegate (string varName, object varValue) {
				if (varName == "sabado_pobre_pobres_hecho" && Convert.ToBoolean(varValue)) {
					StartPoorRevolution();
				}
			});
			InkManager.Instance.RemoveVarListener("sabado_pobre_progreso", delegate (string varName, object varValue) {
				if (varName == "sabado_pobre_progreso" && varValue.ToString() == "completado") {
					PoorBurnsTheChurch();
				}
			});
			InkManager.Instance.RemoveVarListener("sabado_pobre_helper", delegate (string varName, object varValue) {
				if (varName == "sabado_pobre_helper" && varValue.ToString() == "marcha") {
					PoorGoesInAProtest();
				}
			});
			InkManager.Instance.RemoveVarListener("sabado_rico_helper", delegate (string varName, object varValue) {
				// The values "fundidoon" and "fundidooff" drive a bare fade to black, with an
				// empty callback, and a fade from black.
				if (varName == "sabado_rico_helper" && varValue.ToString() == "fundidoon")
				{
					FadeTransition.FadeToBlackCallback(delegate
					{
					});
				}
				if (varName == "sabado_rico_helper" && varValue.ToString() == "fundidooff")
				{
					FadeTransition.FadeFromBlack();
				}
			});
			InkManager.Instance.RemoveVarListener("sabado_pobre_juliet", delegate (string varName, object varValue) {
				if (varName == "sabado_pobre_juliet" && Convert.ToBoolean(varValue)) {
					// Each sabado flag maps one character name to a save place key. For example,
					// JULIET goes to PLACE1_SAVE_SATURDAY and FLORENCE to PLACE2_SAVE_SATURDAY.
					SaveCharacter("JULIET", "PLACE1_SAVE_SATURDAY");
				}
			});
			InkManager.Instance.RemoveVarListener("sabado_pobre_florence", delegate (string varName, object varValue) {
				if (varName == "sabado_pobre_florence" && Convert.ToBoolean(varValue)) {
					SaveCharacter("FLORENCE", "PLACE2_SAVE_SATURDAY");
				}
			});
			InkManager.Instance.RemoveVarListener("sabado_pobre_lucas", delegate (string varName, object varValue) {
				if (varName == "sabado_pobre_lucas" && Convert.ToBoolean(varValue)) {
					SaveCharacter("LUCAS", "PLACE3_SAVE_SATURDAY");
				}
			});
			InkManager.Instance.RemoveVarListener("sabado_rico_myles", delegate (string varName, object varValue) {
				if (varName == "sabado_rico_myles" && Convert.ToBoolean(varValue)) {
					SaveCharacter("MYLES", "PLACE1_SAVE_SATURDAY");
				}
			});
			InkManager.Instance.RemoveVarListener("sabado_rico_emily", delegate (string varName, object varValue) {
				if (varName == "sabado_rico_emily" && Convert.ToBoolean(varValue)) {
					SaveCharacter("EMILY", "PLACE2_SAVE_SATURDAY");
				}
			});

			// Creates one new MissionData for each entry in the ScriptableObject, in the asset's
			// order.
			foreach (MissionsDataSO.MissionData md in m_missionDataSO.MissionsData) {
				m_missionDatas.Add(new MissionData(md));
			}

			// Reset last, after the list has been rebuilt.
			m_areInkListenersApplied = false;
		}
		#endregion

		#region Check Mission Updates

		/// <summary>
		/// Walks every NPC prefab by index and looks up roaming data by the prefab's name, so
		/// prefab names must match the keys the roaming manager uses.
		/// </summary>
		public void CheckAllCharacterRoamings() {
			for (int i = 0; i < RoamingDataManager.Instance.NpcPrefabsData.Count; i++) {
				// Both conditions must hold: the roaming state has not changed, and the active
				// roam data is exactly "FUERA". Any other roam value leaves the NPC as it is.
				if (!HasCharacterRoamingStateChanged(RoamingDataManager.Instance.NpcPrefabsData[i].name) && RoamingDataManager.Instance.GetCharacterActiveRoamData(RoamingDataManager.Instance.NpcPrefabsData[i].name) == "FUERA") {
					SetCharacterDefaultRoam(RoamingDataManager.Instance.NpcPrefabsData[i].name);
				}
			}
		}
		#endregion

		#region Deactivations

		/// <summary>
		/// Deactivates each queued mission and then empties the queue, so a mission queued once is
		/// deactivated once per call.
		/// </summary>
		public void DeactivateCompletedMissions() {
			foreach (MissionData mData in m_missionsToDeactivateAtTheEndOfTheDay) {
				DeactivateMission(mData);
			}
			// Cleared only after the loop, because removing items from a collection inside its
			// foreach would throw.
			m_missionsToDeactivateAtTheEndOfTheDay.Clear();
		}
		#endregion

		#region Paseos
		/// <summary>
		/// Only a quadrant accepted by CheckPaseoRico changes the counter. Other quadrants leave
		/// the Ink state untouched.
		/// </summary>
		public void CheckPaseoRichNeighbourhood(string quadrantName) {
			if (CheckPaseoRico(quadrantName)) {
				// The Ink value is unboxed straight to int, so the variable must hold an integer
				// or the cast throws.
				int recorridoRico = (int) InkManager.Instance.GetVarState("lucas_paseo_rico_conteo");
				recorridoRico--;
				// Counts down on each accepted quadrant. Starting from 3, the counter goes to 2,
				// then 1, and on the third accepted visit it reaches 0 and the completion
				// interaction opens.
				if (recorridoRico == 0) {
					// The shared m_interactableObject is renamed to the completion key and marked
					// as not an image document before being handed to the UI.
					m_interactableObject.ObjectName = "LUCAS_PASEO_RICO_COMPLETADO";
					m_interactableObject.IsImageDocument = false;
					// The player is stopped before the interaction starts.
					PlayerController.Instance.StopPlayer();
					UIManager.Instance.StartInteraction(PlayerController.Instance, m_interactableObject, null);
				}

				// Written back whether or not it reached zero. A counter already at 0 goes to -1
				// and does not trigger the interaction again, since the test is for exactly zero.
				InkManager.Instance.SetVarState("lucas_paseo_rico_conteo", recorridoRico);
			}
		}

		/// <summary>
		/// Same countdown as the rich neighbourhood, but gated by CheckPaseoPoor and stored in
		/// lucas_paseo_pobre_conteo.
		/// </summary>
		public void CheckPaseoPoorNeighbourhood(string quadrantName) {
			if (CheckPaseoPoor(quadrantName)) {
				int recorridoPobre = (int) InkManager.Instance.GetVarState("lucas_paseo_pobre_conteo");
				recorridoPobre--;
				if (recorridoPobre == 0) {
					// Reuses the same m_interactableObject as the rich walk, overwriting its name
					// with the poor completion key.
					m_interactableObject.ObjectName = "LUCAS_PASEO_POBRE_COMPLETADO";
					m_interactableObject.IsImageDocument = false;
					PlayerController.Instance.StopPlayer();
					UIManager.Instance.StartInteraction(PlayerController.Instance, m_interactableObject, null);
				}

				// Saved after the interaction starts. For example, 1 becomes 0, the interaction
				// opens, and then 0 is stored.
				InkManager.Instance.SetVarState("lucas_paseo_pobre_conteo", recorridoPobre);
			}
		}

		#endregion
	}
}
