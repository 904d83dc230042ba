/*
 * Runs the theater performance scene: a PlayableDirector plays one Timeline act, Update polls for
 * its end, and the player is then sent back outside after act one or on to the next day after act
 * two. Two static events let other code make the player fall asleep during the play or throw them
 * out, and both pause the director behind a fade to black. The Ink variables "pause_helper" and
 * "teatro_interrupcion" decide which act runs, when it counts as finished and whether the player
 * is kicked out. Awake subscribes the events and loads the pathfinding cache, and Start picks act
 * one before InitPlay may swap in act two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using UnityEngine.Playables;
using UnityEngine.Timeline;
using DG.Tweening;

namespace Unwilling.TheaterPlay
{
    public class TheaterPlayDirectorManager : MonoBehaviour
    {
        /// <summary>
        /// Static so callers need no reference to this component. Awake adds TransitionPlayerSleeps
        /// to it and OnDestroy removes it again.
        /// </summary>
        public static Action EvSleepTheater;
        public static Action EvKickPlayer;

        [SerializeField] private CameraManager m_camera;
        [SerializeField] private List<NpcController> m_attendantNPC = new List<NpcController>();
        /// <summary>
        /// Scratch list that is cleared and refilled with only the first attendant before each
        /// StartConversation call, so it holds exactly one NPC.
        /// </summary>
        private List<NpcController> m_attendantCopyNPC = new List<NpcController>();

        /// <summary>
        /// Index 0 is used as act one and index 1 as act two. Update switches on the asset names
        /// "First_Act" and "Second_Act", so the assets must carry those exact names.
        /// </summary>
        [Header("Timeline")]
        [SerializeField] private List<PlayableAsset> m_playActs;

        [SerializeField] private SpriteRenderer m_betweenSprite;
        [SerializeField] private GameObject m_interior;

        /// <summary>
        /// Pathfinding graph cache that Awake hands to the active AstarPath before loading it.
        /// </summary>
        [SerializeField] private TextAsset m_quadrantPathfindingCache;

        /// <summary>
        /// Each animator gets a random phase offset when the play starts and the "Raise" trigger
        /// later on.
        /// </summary>
        [Header("Extra helpers")]
        [SerializeField] private List<Animator> m_waveAnimators = new List<Animator>();
        [SerializeField] private List<GameObject> m_furniturefirstScene = new List<GameObject>();
        /// <summary>
        /// Paired by index with m_furniturePlaces, so that list needs at least as many entries as
        /// this one.
        /// </summary>
        [SerializeField] private List<Transform> m_furnitureSecondScene = new List<Transform>();
        [SerializeField] private List<Vector3> m_furniturePlaces = new List<Vector3>();

        private Transform m_playerTrans;
        private PlayableDirector m_theaterPlayDirector;

        /// <summary>
        /// Nonzero only when InitPlay started the scene on act two. It changes which Ink value
        /// CheckTimelineHasFinished accepts as the end, and it also fires the wave trigger in
        /// Update.
        /// </summary>
        private int m_indexAdvisesTimetableHelperSecondAct;
        private bool m_timerToStartSecondAct = false;
        /// <summary>
        /// Set once the director starts playing, and cleared by CheckTimelineHasFinished when it
        /// reports the end, so the end-of-act code runs once.
        /// </summary>
        private bool m_startTimerCheckTimeline = false;
        /// <summary>
        /// Latch for the act-one wave trigger, so that case fires the trigger on one frame only.
        /// </summary>
        private bool m_timerForWaves = false;

        private PlayState m_isDirectorPlaying;

        private FMOD.Studio.EventInstance m_musicEventInstance;

        public FMOD.Studio.EventInstance MusicEventInstance
        {
            get => m_musicEventInstance;
            set => m_musicEventInstance = value;
        }

        private void Awake()
        {
            EvSleepTheater += TransitionPlayerSleeps;
            EvKickPlayer += KickPlayer;

            m_theaterPlayDirector = GetComponent<PlayableDirector>();

            //Point the quadrant cache to the one we have
            AstarPath.active.data.file_cachedStartup = m_quadrantPathfindingCache;

            // LoadFromCache reads the file assigned just above, so the assignment has to come
            // first.
            AstarPath.active.data.LoadFromCache();
        }

        private void Start()
        {
            // Act one is the default, and InitPlay may replace it with act two before anything
            // plays.
            m_theaterPlayDirector.playableAsset = m_playActs[0];
            InitPlay();
        }

        private void Update()
        {
            if (m_startTimerCheckTimeline)
            {
                if (CheckTimelineHasFinished())
                {
                    // Any other asset name matches no case, but the polling has already been
                    // switched off, so nothing more happens for that asset.
                    switch (m_theaterPlayDirector.playableAsset.name)
                    {
                        case "First_Act":
                            FinishFirstActTransition();
                            break;
                        case "Second_Act":
                            FinishTheaterPlay();
                            break;
                    }
                }
            }
            // Because && binds tighter than ||, the latch guards only the time test. In act one
            // the triggers fire on the first frame the director time reaches 28.2; when
            // m_indexAdvisesTimetableHelperSecondAct is above 0, the condition is true on every
            // frame.
            if (m_timerForWaves ==false && m_theaterPlayDirector.time>=28.2f || m_indexAdvisesTimetableHelperSecondAct > 0)
            {
                m_timerForWaves = true;
                for (int i = 0; i < m_waveAnimators.Count; i++)
                {
                    m_waveAnimators[i].SetTrigger("Raise");
                }
            }
        }

        
        private void OnDestroy()
        {
            EvSleepTheater -= TransitionPlayerSleeps;
            EvKickPlayer -= KickPlayer;
        }

        /// <summary>
        /// Pauses the timeline while the window has no focus and resumes it when focus returns.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                m_theaterPlayDirector.Resume();
            }
            else
            {
                m_theaterPlayDirector.Pause();
            }
        }

        /// <summary>
        /// Check to kick the player out if he performed a disgracefull play.
        /// </summary>
        public void CheckIfWeHaveToKickPlayer()
        {
            // Only the values "echar" and "dormir" lead to a kick. Any other value leaves the play
            // running.
            if (InkManager.Instance.GetVarState("teatro_interrupcion").ToString() == "echar" || InkManager.Instance.GetVarState("teatro_interrupcion").ToString() == "dormir")
            {
                KickPlayer();
            }
        }

        private void InitPlay()
        {
            var playerTrans = PlayerController.Instance.transform;

            // The camera is told to follow the player and is then made idle, so it starts on the
            // player and stays put.
            m_camera.StartPlayerFollow(playerTrans);
            m_camera.MakeCameraIdle();

            m_betweenSprite.color = Color.white;

            PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.OPERA_THEATER, "Interior_Theater_Show");
            m_interior.SetActive(true);

            //Look forward to the stage and stop player
            PlayerController.Instance.GetComponent<CharacterAnimationController>().LookAt(playerTrans.position + (Vector3)IsoVector2.NE + (Vector3)playerTrans.GetComponent<Collider2D>().offset);
            PlayerController.Instance.StopPlayer();

            // "parto" means act one is already over, so the scene opens on act two and the counter
            // becomes 1, which CheckTimelineHasFinished and Update then read.
            if (InkManager.Instance.GetVarState("pause_helper").ToString() == "parto")
            {
                m_theaterPlayDirector.playableAsset = m_playActs[1];
                m_indexAdvisesTimetableHelperSecondAct += 1;
            }

            //Fade from black and play
            FadeTransition.FadeFromBlackCallback(delegate
            {
                // Playback and end polling begin only once the fade from black finishes, so
                // timeline time counts from the end of the fade.
                m_theaterPlayDirector.Play();
                m_startTimerCheckTimeline = true;

                // After 0.1 s, each wave animator restarts its current layer-0 state at a random
                // normalized time between 0 and 1, so the waves do not move in step.
                DOTween.Sequence().AppendInterval(0.1f).AppendCallback(delegate 
                {
                    for (int i = 0; i < m_waveAnimators.Count; i++)
                    {
                        var animatorStateInfo = m_waveAnimators[i].GetCurrentAnimatorStateInfo(0);
                        float offSet = UnityEngine.Random.Range(0f, 1f);
                        m_waveAnimators[i].Play(animatorStateInfo.fullPathHash, 0, offSet);
                    }
                });
            });
        }

        /// <summary>
        /// Ends act one with a talk with the first attendant, then loads "Rich_a1", sets the clock
        /// to 21:00 and reopens the lobby outside the play.
        /// </summary>
        private void FinishFirstActTransition()
        {
            PlayerController.Instance.StopPlayer();
            m_attendantCopyNPC.Clear();
            m_attendantCopyNPC.Add(m_attendantNPC[0]);


            UIManager.Instance.StartConversation(PlayerController.Instance, m_attendantCopyNPC, "END_ACT_1_PLAY", true, false, delegate
            {
                // Set before the scene change so that code in the next scene can read the flag.
                TempDataHolder.ReactivateCamera = true;
                TransitionManager.ChangeSceneWithAnimAndSounds("Rich_a1", delegate
                {
                    TransitionManager.ChangeScene();

                    GlobalTime.Instance.SetHourAndMinutes(21, 0);
                    // The one-second delay after the scene change comes before the player is
                    // teleported and the lobby is reopened.
                    DOTween.Sequence().AppendInterval(1f).AppendCallback(delegate
                    {
                        AreaRoamManager.EvTeleportNPC.Invoke("PLAYER", "THEATER_ENTRANCE");
                        PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.EXTERIOR, "EXTERIOR");

                        // Runs TheaterPlayManager.OpenTheater, which puts the player in the lobby
                        // interior and restarts the announcement schedule through
                        // CharacterEntersTheater.
                        TheaterPlayManager.EvOpenTheater.Invoke();

                        FadeTransition.FadeFromBlackCallback(delegate
                        {
                            PlayerController.Instance.EnablePlayerFreeRoam();
                            UIManager.Instance.ConversationInCinematicHasEnded();
                            GlobalTime.Instance.SetTimePaused(false);

                            m_timerToStartSecondAct = true;

                        });
                    });
                });
            });
        }

        /// <summary>
        /// Ends act two: the screen cuts to black, the closing text is shown, and when it is
        /// dismissed the game moves on one day and starts the hospital wake-up.
        /// </summary>
        private void FinishTheaterPlay()
        {
            PlayerController.Instance.StopPlayer();

            FadeTransition.CutToBlack();
            UIManager.Instance.StartJustText("END_ACT_2_PLAY", delegate
            {
                UIManager.Instance.ConversationInCinematicHasEnded();

                GlobalTime.Instance.AdvanceOneDay();

                PlayerController.Instance.StopPlayer();

                // The clock is paused before the wake-up event fires, so no game time passes
                // during that transition.
                GlobalTime.Instance.SetTimePaused(true);

                NewDayTransition.EvTriggerWakeUpHospital.Invoke();

            });

            
        }

        /// <summary>
        /// Queued through TimedEventsManager. The screen fades to black, the director pauses, the
        /// Ink state moves on, then the director resumes and the screen fades back in after 2 s.
        /// </summary>
        private void TransitionPlayerSleeps()
        {
            TimedEventsManager.Instance.AddEvent(delegate
            {
                FadeTransition.FadeToBlackCallback(delegate
                {
                    // The director is paused only if it is playing, so the state check is skipped
                    // for a director that is already paused.
                    if (m_theaterPlayDirector.state == PlayState.Playing)
                    {
                        m_theaterPlayDirector.Pause();
                    }

                    // "despierta" swaps the stage furniture and moves the state to "baile".
                    // "perfecto" becomes "parto", which CheckTimelineHasFinished accepts as the
                    // end of act one when the scene started on act one.
                    if (InkManager.Instance.GetVarState("pause_helper").ToString() == "despierta")
                    {
                        ActivateFurniturePlayerSleeps();
                        DeactivateOtherProps();
                        InkManager.Instance.SetVarState("pause_helper", "baile");
                    }
                    else if (InkManager.Instance.GetVarState("pause_helper").ToString() == "perfecto")
                    {
                        InkManager.Instance.SetVarState("pause_helper", "parto");
                    }

                    // Resume runs whichever branch was taken, so the timeline continues behind the
                    // black screen.
                    m_theaterPlayDirector.Resume();

                    DOTween.Sequence().AppendInterval(2).OnComplete(delegate
                    {
                        FadeTransition.FadeFromBlack();
                    });
                });
            });
        }

        /// <summary>
        /// Removes the player from the play: "entrada_teatro" is set to false, the director pauses,
        /// the player is reset and sent to "Rich_a1" with the clock at 20:00 and running again.
        /// </summary>
        private void KickPlayer()
        {
            PlayerController.Instance.StopPlayer();
            m_attendantCopyNPC.Clear();
            m_attendantCopyNPC.Add(m_attendantNPC[0]);

            TimedEventsManager.Instance.AddEvent(delegate
            {
                InkManager.Instance.SetVarState("entrada_teatro", false);
                FadeTransition.FadeToBlackCallback(delegate
                {
                    if (m_theaterPlayDirector.state == PlayState.Playing)
                    {
                        m_theaterPlayDirector.Pause();
                    }
                    // These flags make the next scene spawn the player at the interior door.
                    TempDataHolder.TransitionActivated = false;
                    TempDataHolder.InstantiateLoadPlayer = true;
                    TempDataHolder.InstantiatePlayerAtInteriorDoor = true;

                    PlayerController.Instance.ResetVariables();

                    // Only sprites on the "MG_Interior" layer move to "Mid-Ground". Sprites on any
                    // other layer are left unchanged.
                    SpriteRenderer[] sprites = PlayerController.Instance.transform.transform.GetComponentsInChildren<SpriteRenderer>();
                    foreach (SpriteRenderer sprite in sprites)
                    {
                        if (sprite.sortingLayerName == "MG_Interior")
                        {
                            sprite.sortingLayerName = "Mid-Ground";
                        }
                    }

                    PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.EXTERIOR, "EXTERIOR");

                    TransitionManager.ChangeSceneWithAnimAndSounds("Rich_a1", delegate
                    {
                        TransitionManager.ChangeScene();

                        GlobalTime.Instance.SetHourAndMinutes(20, 00);
                        GlobalTime.Instance.SetTimePaused(false);
                    });

                });

            });

            
        }

        /// <summary>
        /// Moves each second-scene piece up one level in the hierarchy, under its grandparent.
        /// </summary>
        private void ActivateFurniturePlayerSleeps()
        {
            for (int i = 0; i < m_furnitureSecondScene.Count; i++)
            {
                m_furnitureSecondScene[i].SetParent(m_furnitureSecondScene[i].parent.parent);
                // The place is applied as localPosition after the reparenting, so it is measured
                // from the grandparent, not the old parent.
                m_furnitureSecondScene[i].localPosition = m_furniturePlaces[i];
            }
        }

        /// <summary>
        /// Deactivate the first scene props when the player falls asleep
        /// </summary>
        private void DeactivateOtherProps()
        {
            for (int i = 0; i < m_furniturefirstScene.Count; i++)
            {
                m_furniturefirstScene[i].SetActive(false);
            }
        }

        /// <summary>
        /// Reports the end of the act only when the director time has reached the asset's duration
        /// and the Ink state agrees. A scene that started on act one needs "parto"; a scene that
        /// started on act two needs "fin".
        /// </summary>
        private bool CheckTimelineHasFinished()
        {
            if (m_theaterPlayDirector.playableAsset.duration <= m_theaterPlayDirector.time)
            {
                // For example, a scene started on act one that reaches its duration while
                // "pause_helper" is "baile" returns false and keeps being polled every frame.
                if ((InkManager.Instance.GetVarState("pause_helper").ToString() == "parto" && m_indexAdvisesTimetableHelperSecondAct == 0) 
                    || (m_indexAdvisesTimetableHelperSecondAct > 0 && InkManager.Instance.GetVarState("pause_helper").ToString() == "fin"))
                {
                    // Cleared here so Update runs the end-of-act transition only once.
                    m_startTimerCheckTimeline = false;
                    return true;
                }
            }

            return false;
        }
    }
}
