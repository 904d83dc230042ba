/*
 * Runs the theater lobby countdown. When the player enters, it picks the next entry from one of
 * two in-game timetables: act one, or act two when "pause_helper" is "parto". Update then polls
 * the game clock, shows an attendant warning at each entry that passes, and at the last entry
 * gives a final announcement and loads "Theater_Play". EvEnterTheater switches between entering
 * and leaving the lobby. EvOpenTheater is invoked by TheaterPlayDirectorManager after act one to
 * put the player back in the lobby and restart the schedule.
 */
using System;
using System.Collections.Generic;
using Unwilling.Audio;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Hud;
using Unwilling.Ink;
using Unwilling.Interior;
using Unwilling.Isometric;
using Unwilling.UI;
using Unwilling.Utils;
using Unwilling.Timer;
using Rewired;
using Unwilling.Transitions;
using static Unwilling.UI.UIExtensions;
using Unwilling.Camera;
using UnityEngine;

namespace Unwilling.TheaterPlay
{
    public class TheaterPlayManager : MonoBehaviour
    {
        /// <summary>
        /// The same handler serves both entering and leaving, so each invocation flips
        /// m_isPlayerInsideTheater.
        /// </summary>
        public static Action EvEnterTheater;
        public static Action EvOpenTheater;

        [SerializeField] private CameraManager m_camera;

        /// <summary>
        /// Index of the next act-one timetable entry that has not been handled yet.
        /// </summary>
        private int m_indexAdvisesTimetableHelper;
        /// <summary>
        /// Index of the next act-two timetable entry that has not been handled yet.
        /// </summary>
        private int m_indexAdvisesTimetableHelperSecondAct;

        /// <summary>
        /// While true, Update polls the act-one timetable.
        /// </summary>
        private bool m_timerToStartFirstAct = false;
        private bool m_timerToStartSecondAct = false;
        private bool m_isPlayerInsideTheater = false;
        private bool m_startTimerCheckTimeline = false;

        [Header("Placing the character when returning")]
        [SerializeField] private Collider2D m_exteriorCol;

        [SerializeField] private GameObject m_interior;
        [SerializeField] private SpriteRenderer m_betweenSprite;

        private Transform m_playerTrans;

        [SerializeField] private List<NpcController> m_attendantNPC = new List<NpcController>();
        private List<NpcController> m_attendantCopyNPC = new List<NpcController>();

        /// <summary>
        /// Entries are handled in list order. Every entry except the last shows a warning, and the
        /// last starts the play. For example, with three entries, indices 0 and 1 show
        /// "PLAY_WARNING_0" and "PLAY_WARNING_1", and index 2 runs LastWarningAndStartPlay.
        /// </summary>
        [SerializeField] private List<HoursAndMinutes> m_listOfTimesOfAdvisesAndPlayStarts = new List<HoursAndMinutes>();
        [SerializeField] private List<HoursAndMinutes> m_listOfTimesOfAdvisesAndSecondActStarts = new List<HoursAndMinutes>();
        private HoursAndMinutes m_timeCharacterHasEntered = new HoursAndMinutes();

        /// <summary>
        /// FMOD snapshot path that OpenTheater passes to CreateSnapshot.
        /// </summary>
        private string m_interiorSnapshot = "snapshot:/InsideBuilding";
        private string m_interiorSortingLayerName = "MG_Interior";
        

        private void Awake()
        {
            EvEnterTheater += EventPlayerEntersTheater;
            EvOpenTheater += OpenTheater;
        }

        private void Update()
        {
            if (m_timerToStartFirstAct)
            {
                // At most one entry is handled per frame. If the clock jumps past several entries
                // at once, their warnings are queued on successive frames.
                if (TimeExtensions.IsCurrentTimeLaterThanCheckTime(m_listOfTimesOfAdvisesAndPlayStarts[m_indexAdvisesTimetableHelper].hours, m_listOfTimesOfAdvisesAndPlayStarts[m_indexAdvisesTimetableHelper].minutes))
                {
                    if (m_indexAdvisesTimetableHelper < m_listOfTimesOfAdvisesAndPlayStarts.Count -1)
                    {
                        LaunchWarning();
                        m_indexAdvisesTimetableHelper += 1;
                    }
                    else if (m_indexAdvisesTimetableHelper == m_listOfTimesOfAdvisesAndPlayStarts.Count -1)
                    {
                        m_timerToStartFirstAct = false;
                        LastWarningAndStartPlay();
                    }
                }
            }
            if (m_timerToStartSecondAct)
            {
                if (TimeExtensions.IsCurrentTimeLaterThanCheckTime(m_listOfTimesOfAdvisesAndSecondActStarts[m_indexAdvisesTimetableHelperSecondAct].hours, m_listOfTimesOfAdvisesAndSecondActStarts[m_indexAdvisesTimetableHelperSecondAct].minutes))
                {
                    // The same pattern as the act-one block above: the last entry starts the play
                    // and any earlier one warns and moves the index on.
                    if (m_indexAdvisesTimetableHelperSecondAct == m_listOfTimesOfAdvisesAndSecondActStarts.Count - 1)
                    {
                        m_timerToStartSecondAct = false;
                        LastWarningAndStartPlay();
                    }
                    else if (m_indexAdvisesTimetableHelperSecondAct < m_listOfTimesOfAdvisesAndSecondActStarts.Count - 1)
                    {
                        LaunchWarning();
                        m_indexAdvisesTimetableHelperSecondAct += 1;
                    }
                }
            }
        }

        private void OnDestroy()
        {
            EvEnterTheater -= EventPlayerEntersTheater;
            EvOpenTheater -= OpenTheater;
        }

        /// <summary>
        /// Records the entry time, then sets the index to the first entry that the clock check does
        /// not report as passed. For example, with entries 20:00, 20:30 and 21:00 and the player
        /// entering at 20:15, the index becomes 1. If every entry has passed, the loop finds no
        /// match and the index keeps its previous value.
        /// </summary>
        private void CharacterEntersTheater()
        {
            m_timeCharacterHasEntered.hours = GlobalTime.Instance.GameHours;
            m_timeCharacterHasEntered.minutes = GlobalTime.Instance.GameMinutes;

            m_isPlayerInsideTheater = true;

            if (InkManager.Instance.GetVarState("pause_helper").ToString() == "parto")
            {
                int i;
                for (i=0; i < m_listOfTimesOfAdvisesAndSecondActStarts.Count;i++)
                {
                    if (!TimeExtensions.IsCurrentTimeLaterThanCheckTime(m_listOfTimesOfAdvisesAndSecondActStarts[i].hours, m_listOfTimesOfAdvisesAndSecondActStarts[i].minutes))
                    {
                        m_indexAdvisesTimetableHelperSecondAct = i;
                        break;
                    }
                }

                m_timerToStartSecondAct = true;
            }
            else
            {
                int i;
                for (i = 0; i < m_listOfTimesOfAdvisesAndPlayStarts.Count; i++)
                {
                    if (!TimeExtensions.IsCurrentTimeLaterThanCheckTime(m_listOfTimesOfAdvisesAndPlayStarts[i].hours, m_listOfTimesOfAdvisesAndPlayStarts[i].minutes))
                    {
                        m_indexAdvisesTimetableHelper = i;
                        break;
                    }
                }

                m_timerToStartFirstAct = true;
            }
        }

        /// <summary>
        /// Stops both countdowns. The indices stay as they are, and the next entry recomputes them.
        /// </summary>
        private void CharacterLeavesTheater()
        {
            m_timerToStartFirstAct = false;
            m_timerToStartSecondAct = false;
            m_isPlayerInsideTheater = false;
        }

        private void EventPlayerEntersTheater()
        {
            if (m_isPlayerInsideTheater)
            {
                CharacterLeavesTheater();
            }
            else
            {
                CharacterEntersTheater();
            }
        }

        /// <summary>
        /// Pauses the music and queues the final call. "START_ACT_2" is used during "parto",
        /// otherwise "PLAY_WARNING_3". When that conversation ends, the clock is paused, the HUD is
        /// hidden and "Theater_Play" is loaded.
        /// </summary>
        private void LastWarningAndStartPlay()
        {
            AudioController.Instance.PauseMusic();
            TimedEventsManager.Instance.AddEvent(delegate
            {
                PlayerController.Instance.StopPlayer();
                string lastWarning = string.Empty;
                if (InkManager.Instance.GetVarState("pause_helper").ToString() != "parto")
                {
                    lastWarning = "PLAY_WARNING_3";
                }
                else
                {
                    lastWarning = "START_ACT_2";
                }

                m_attendantCopyNPC.Clear();
                m_attendantCopyNPC.Add(m_attendantNPC[0]);

                UIManager.Instance.StartConversation(PlayerController.Instance, m_attendantCopyNPC, lastWarning, true, false, delegate
                {
                    UIManager.Instance.ConversationHasEnded();

                    GlobalTime.Instance.SetTimePaused(true);
                    HudButtons.EvHideHud.Invoke();

                    // The transform is captured before the scene change so the callback can place
                    // the player at fixed coordinates once ChangeScene has run.
                    var playerTrans = PlayerController.Instance.transform;

                    PlayerController.Instance.StopPlayer();
                    PlayerController.Instance.ResetVariables();

                    TransitionManager.ChangeSceneWithAnimAndSounds("Theater_Play", delegate
                    {
                        TransitionManager.ChangeScene();
                        playerTrans.position = new Vector3(26.854f, 8.77f, 0);
                    });
                });
            });
        }

        private void LaunchWarning()
        {
            // The key is built now and not inside the queued delegate, because Update increments
            // the index right after this call, before the delegate runs. It always uses the
            // act-one index, even during the act-two countdown.
            string warning = "PLAY_WARNING_" + m_indexAdvisesTimetableHelper;
            TimedEventsManager.Instance.AddEvent(delegate
            {
                PlayerController.Instance.StopPlayer();
                m_attendantCopyNPC.Clear();
                m_attendantCopyNPC.Add(m_attendantNPC[0]);

                UIManager.Instance.StartConversation(PlayerController.Instance, m_attendantCopyNPC, warning, true, false, delegate
                {
                    UIManager.Instance.ConversationHasEnded();
                    // After each warning the player can move again and the clock resumes, so the
                    // countdown continues.
                    PlayerController.Instance.EnablePlayerFreeRoam();

                    GlobalTime.Instance.SetTimePaused(false);
                });
            });

        }

        /// <summary>
        /// Puts the player back in the lobby after act one: the exterior collider is turned off,
        /// the interior is shown, the player faces SW, the camera snaps to the player, and the
        /// countdown restarts.
        /// </summary>
        private void OpenTheater()
        {
            m_betweenSprite.color = Color.white;

            m_exteriorCol.enabled = false;
            m_interior.SetActive(true);

            m_playerTrans = PlayerController.Instance.transform;

            PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.OPERA_THEATER, "Interior_Theater_Lobby");
            PlayerController.Instance.GetComponent<CharacterAnimationController>().LookAt(m_playerTrans.position + (Vector3)IsoVector2.SW + (Vector3)m_playerTrans.GetComponent<Collider2D>().offset);

            PlayerController.Instance.StopPlayer();

            // The camera keeps the main camera's z, so only x and y jump to the player.
            m_camera.transform.position = new Vector3(m_playerTrans.position.x, m_playerTrans.position.y,UnityEngine.Camera.main.transform.position.z);
            m_camera.StartPlayerFollow(m_playerTrans);
            m_camera.ClampPosToBounds = false;

            AudioController.Instance.CreateSnapshot(m_interiorSnapshot);

            // This calls CharacterEntersTheater directly, not the toggle, so the player is marked
            // inside whatever the flag held before.
            CharacterEntersTheater();
        }

        /// <summary>
        /// Serializable so the timetable lists can be edited in the Unity inspector.
        /// </summary>
        [Serializable]
        private class HoursAndMinutes
        {
            public int hours;
            public int minutes;
        }
    }
}
