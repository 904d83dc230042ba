using System;
using System.Collections.Generic;
using DG.Tweening;
using FMODUnity;
using UnityEngine;
using Unwilling.Camera;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Ink;
using Unwilling.ScriptableObjects;
using Unwilling.TheaterPlay;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.UI;
using Unwilling.Utils;

namespace Unwilling.Missions
{
    public partial class MissionDataManager : Singleton<MissionDataManager>
    {
        /// <summary>
        /// A mission of the missions data with its state, the value of its Ink variable: "off" until its start time,
        /// "on" while it runs, then "failed" when its end time passes, or the value that the story gave it ("completado"...).
        /// </summary>
        [Serializable]
        public class MissionData
        {
            public MissionsDataSO.MissionData missionData;
            public string state = "off";

            public MissionData(MissionsDataSO.MissionData missionData)
            {
                this.missionData = missionData;
            }
        }

        /// <summary>
        /// The Ink values after which the story has moved a character for good (dead, arrested, fled, hidden on Saturday):
        /// from then on the missions leave that character's roaming as it is.
        /// </summary>
        private static readonly string[][] m_storyRoamingChanges =
        {
            new[] { "SAUL", "harriet_matar_saul", "completado" },
            new[] { "HARRIET", "semana_sangre", "detener" },
            new[] { "AUGUST", "myles_matar_progreso", "mylesdispara" },
            new[] { "AUGUST", "myles_matar_progreso", "playerdispara" },
            new[] { "AUGUST", "myles_matar_progreso", "perdon" },
            new[] { "MYLES", "myles_matar_progreso", "mylesdispara" },
            new[] { "MYLES", "myles_matar_progreso", "playerdispara" },
            new[] { "MYLES", "myles_matar_progreso", "atontado" },
            new[] { "MYLES", "sabado_pobre_pobres_hecho", "true" },
            new[] { "MYLES", "sabado_rico_myles", "true" },
            new[] { "JULIET", "sabado_pobre_juliet", "true" },
            new[] { "FLORENCE", "sabado_pobre_florence", "true" },
            new[] { "LUCAS", "sabado_pobre_lucas", "true" },
            new[] { "EMILY", "sabado_rico_emily", "true" }
        };

        private const string GraverShadow = "Doris_enterrador_sospechoso";
        private const string ShadyShadow = "Doris_sospechoso";
        private const string TheaterEntrance = "THEATER_ENTRANCE";

        #region Game state

        /// <summary>
        /// The game runs (a game started or loaded, an interface closed): the missions follow the clock.
        /// </summary>
        private void GameStarts()
        {
            m_canCheckMissionUpdates = true;
        }

        /// <summary>
        /// The game stops (menus, interfaces closing): the missions stop following the clock.
        /// </summary>
        private void CloseGame()
        {
            m_canCheckMissionUpdates = false;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The object goes back to its default state and leaves the scene, if it is in the loaded one.
        /// </summary>
        private void DeactivateMissionObject(string objectName)
        {
            ObjectDataManager.Instance.SetObjectDefaultStateData(objectName);
            MissionObjectsManager.EvDeactivateObject?.Invoke(objectName);
        }

        /// <summary>
        /// The scene's objects swap by the Ink variables behind a fade to black.
        /// </summary>
        private void CheckSpriteSwapWithFade()
        {
            TimedEventsManager.Instance.AddEvent(delegate
            {
                PlayerController.Instance.StopPlayer();
                FadeTransition.FadeToBlackCallback(delegate
                {
                    MissionObjectsManager.EvCheckSwapSprite?.Invoke();
                    FadeTransition.FadeFromBlackCallback(delegate
                    {
                        PlayerController.Instance.EnablePlayerFreeRoam();
                    });
                });
            });
        }

        /// <summary>
        /// The scene's objects swap by the Ink variables behind a fade to black, while the sound plays for the seconds given.
        /// </summary>
        private void CheckSpriteSwapWithFadeAndSound(string fmodEvent, float seconds)
        {
            TimedEventsManager.Instance.AddEvent(delegate
            {
                PlayerController.Instance.StopPlayer();
                FadeTransition.FadeToBlackCallback(delegate
                {
                    RuntimeManager.PlayOneShot(fmodEvent);
                    DOTween.Sequence().AppendInterval(seconds).AppendCallback(delegate
                    {
                        MissionObjectsManager.EvCheckSwapSprite?.Invoke();
                        FadeTransition.FadeFromBlackCallback(delegate
                        {
                            PlayerController.Instance.EnablePlayerFreeRoam();
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Whether the story has moved the character for good (see m_storyRoamingChanges), so that the missions don't.
        /// </summary>
        private bool HasCharacterRoamingStateChanged(string characterName)
        {
            foreach (string[] change in m_storyRoamingChanges)
            {
                if (change[0] == characterName &&
                    string.Equals(InkManager.Instance.GetVarState(change[1])?.ToString(), change[2], StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The character is safe on Saturday: from now on it roams the place given.
        /// </summary>
        private void SaveCharacter(string character, string place)
        {
            SetCharacterRoam(character, place);
        }

        /// <summary>
        /// The player is placed at the mission location of that index and the camera goes with it.
        /// </summary>
        private void TeleportCharacterNPCToPlace(int locationIndex)
        {
            Transform playerTrans = PlayerController.Instance.transform;
            playerTrans.position = m_teleportLocationsForMissions[locationIndex];
            CameraManager.EvMoveCamera?.Invoke(playerTrans.position);
        }

        /// <summary>
        /// The screen goes black, stays so for the seconds given and comes back.
        /// </summary>
        private void MakeSmallFadeToBlackAndToFadeIn(float seconds)
        {
            FadeTransition.FadeToBlackCallback(delegate
            {
                DOTween.Sequence().AppendInterval(seconds).AppendCallback(delegate
                {
                    FadeTransition.FadeFromBlack();
                });
            });
        }

        #endregion

        #region Doors and theater

        private void OpenDanaSecretDoor()
        {
            DanaSecretDoorManager.EvCheckDanaSecretDoor?.Invoke();
        }

        /// <summary>
        /// The play is on: the theater's entrance shows now (the mission's own object state shows it whenever its
        /// scene loads, until the play's night is over).
        /// </summary>
        private void OpenEntranceTheater()
        {
            MissionObjectsManager.EvActivateObject?.Invoke(TheaterEntrance);
        }

        /// <summary>
        /// The player has fallen asleep during the play.
        /// </summary>
        private void StartSleepActTransition()
        {
            TheaterPlayDirectorManager.EvSleepTheater?.Invoke();
        }

        /// <summary>
        /// The player has disturbed the play and is thrown out.
        /// </summary>
        private void StartKickPlayerTransition()
        {
            TheaterPlayDirectorManager.EvKickPlayer?.Invoke();
        }

        #endregion

        #region Paseos

        /// <summary>
        /// True the first time that the rich quadrant is visited.
        /// </summary>
        private bool CheckPaseoRico(string quadrantName)
        {
            return AddQuadrantVisited(m_richQuadrantsVisited, quadrantName);
        }

        /// <summary>
        /// True the first time that the poor quadrant is visited.
        /// </summary>
        private bool CheckPaseoPoor(string quadrantName)
        {
            return AddQuadrantVisited(m_poorQuadrantsVisited, quadrantName);
        }

        private bool AddQuadrantVisited(List<string> quadrantsVisited, string quadrantName)
        {
            if (quadrantsVisited.Contains(quadrantName))
            {
                return false;
            }
            quadrantsVisited.Add(quadrantName);
            return true;
        }

        #endregion

        #region MISSION_09

        /// <summary>
        /// The graver has reached his place by the grave: he stops there.
        /// </summary>
        private void ShutUpGraver()
        {
            StopShadow(MissionObjectsManager.EvReturnNpcController(GraverShadow));
        }

        /// <summary>
        /// The shady shadow has come out to the player: the screen comes back and he talks, with the graver; then he leaves.
        /// </summary>
        private void OpenConvoWhenShadowExits()
        {
            NpcController shadyShadow = MissionObjectsManager.EvReturnNpcController(ShadyShadow);
            StopShadow(shadyShadow);
            List<NpcController> dialogueCharacterList = new List<NpcController>
            {
                shadyShadow,
                MissionObjectsManager.EvReturnNpcController(GraverShadow)
            };

            FadeTransition.FadeFromBlackCallback(delegate
            {
                PlayerController.Instance.PlayerTalking(shadyShadow);
                UIManager.Instance.StartConversation(PlayerController.Instance, dialogueCharacterList, null, false, false, delegate
                {
                    FadeTransition.FadeToBlackCallback(delegate
                    {
                        DeactivateMissionObject(ShadyShadow);
                        FadeTransition.FadeFromBlackCallback(delegate
                        {
                            UIManager.Instance.ConversationHasEnded();
                            GlobalTime.Instance.SetTimePaused(false);
                            PlayerController.Instance.EnablePlayerFreeRoam();
                        });
                    });
                });
            });
        }

        private void StopShadow(NpcController shadow)
        {
            shadow.SetNpcState(NpcController.NpcState.STOP);
            shadow.GetComponent<NpcRoaming>().SetRoamState(NpcRoaming.RoamState.STANDING, false);
        }

        #endregion
    }
}
