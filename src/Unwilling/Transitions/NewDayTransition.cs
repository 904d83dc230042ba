/*
 * Runs the end-of-day flow: it watches the clock for tiredness prompts, waits out a short delay
 * once a sleep state is set, fades and changes scenes, shows the localized new-day banner, and
 * then advances the game day. Callers first raise m_isPlayerGoingToSleep with SleepInBed,
 * SleepInTheStreets or SleepInHospital, then pick a path with the matching StartToSleep method,
 * which Update polls through the static state field. Each path ends by raising EvNewDayBegins,
 * which reaches NewDayBegins through the Awake subscription. NewDayBegins resets the daily
 * managers, advances the day, saves and clears the static sleep flag and tiredness index.
 */
namespace Unwilling.Transitions
{
    using System;
    using System.Collections.Generic;
    using Unwilling.Character;
    using Unwilling.Environment;
    using Unwilling.Interior;
    using Unwilling.Inventory;
    using Unwilling.Save;
    using Unwilling.UI;
    using Unwilling.UI.Commerce;
    using static Unwilling.UI.UIExtensions;
    using Unwilling.Ink;
    using Unwilling.Missions;
    using Unwilling.Timer;
    using Unwilling.Utils;
    using UnityEngine;
    using UnityEngine.Analytics;
    using UnityEngine.UI;
    using Unwilling.Audio;
    using DG.Tweening;
    using Unwilling.Hud;
    using Unwilling.Scenes;

    public class NewDayTransition : MonoBehaviour
    {
        /// <summary>
        /// States polled by Update; every state except IDLE runs its wait method each frame until
        /// the delay has passed, and that method then sets the state back to IDLE.
        /// </summary>
        private enum NewDayTransitionState : int { IDLE, WAIT_TO_SLEEP_IN_STREET, WAIT_TO_SLEEP_IN_BED, WAIT_TO_SLEEP_IN_HOSPITAL }

        /// <summary>
        /// Raised at the end of every sleep path to do the day rollover; Awake binds it to
        /// NewDayBegins.
        /// </summary>
        public static Action EvNewDayBegins;

        /// <summary>
        /// Awake binds this to CalculateSleepIndex, so tiredness entries whose time has already
        /// passed do not fire after a load.
        /// </summary>
        public static Action EvTimeLoaded;

        /// <summary>
        /// Bound to TriggerWakeInHospital, which moves the player to the hospital room without
        /// starting a new day.
        /// </summary>
        public static Action EvTriggerWakeUpHospital;

        /// <summary>
        /// Bound to TriggerWakeUpAtHome, which sends the player to Rich_a3 and starts a new day.
        /// </summary>
        public static Action EvTriggerTeleportAndSpleepInHouse;

        /// <summary>
        /// Bound to ShowNewDayMessage so other code can show the day banner and get a callback when
        /// it has faded out.
        /// </summary>
        public static Action<UIAnimComplete> EvNewDayMessageAppear;

        [SerializeField]
        private Text m_newDayText = null;

        /// <summary>
        /// Static, so the pending sleep request set by the static StartToSleep methods is seen by
        /// whichever instance is running Update.
        /// </summary>
        private static NewDayTransitionState m_newDayTransitionState = NewDayTransitionState.IDLE;

        /// <summary>
        /// Seconds counted by Time.deltaTime since a sleep state was entered; reset to zero when
        /// the wait completes.
        /// </summary>
        private float m_currentTimeWaited;

        /// <summary>
        /// Set by the three Sleep methods and cleared only at the end of NewDayBegins; while true,
        /// Update stops checking tiredness times.
        /// </summary>
        private static bool m_isPlayerGoingToSleep = false;

        [SerializeField]
        private List<HoursAndMinutes> m_listOfTimesWhenHenryGetsTired = new List<HoursAndMinutes>();

        [SerializeField]
        private float m_delaySinceStopTalking = 0.1f;

        [FMODUnity.EventRef]
        [SerializeField]
        private string m_goodNightSleepSound = null;

        [FMODUnity.EventRef]
        [SerializeField]
        private string m_streetsNightSleepSound = null;

        [SerializeField]
        private List<int> m_daysHenryDreamStart = new List<int>();

        [SerializeField]
        private List<int> m_daysCityDreamsStart = new List<int>();

        /// <summary>
        /// Conversation object passed to UIManager.StartInteraction when a tiredness time is
        /// reached; Awake names it and marks it as not an image document.
        /// </summary>
        private InteractableScriptObjectClass m_interactableObject = new InteractableScriptObjectClass();

        /// <summary>
        /// Index of the next entry in m_listOfTimesWhenHenryGetsTired to check. It is static and
        /// reset to 0 by NewDayBegins, and CalculateSleepIndex adds one for each entry already
        /// passed when time is loaded.
        /// </summary>
        private static int m_listIndex = 0;

        [FMODUnity.EventRef]
        [SerializeField]
        private string m_wakeUpHome = null;

        [FMODUnity.EventRef]
        [SerializeField]
        private string m_wakeUpHospital = null;

        /// <summary>
        /// Fixed world position used only by the bed path that does not change scene.
        /// </summary>
        private static Vector3 m_wakeUpPosition = new Vector3(-61.94f, -32.1f, 0.0f);
        /// <summary>
        /// Inspector-editable clock time; both parts are floats but are cast to int when compared,
        /// so 21.9 hours counts as 21.
        /// </summary>
        [Serializable]
        private class HoursAndMinutes
        {
            public float hours;
            public float minutes;
        }

        public static bool IsPlayerGoingToSleep
        {
            get { return m_isPlayerGoingToSleep; }
        }

        /// <summary>
        /// Sets up the tiredness conversation, hides the banner and subscribes to the static
        /// events. OnDestroy removes the same five handlers, so a destroyed instance is not left
        /// attached to static delegates.
        /// </summary>
        void Awake()
        {
            m_interactableObject.ObjectName = "ARTHUR_TIRED";
            m_interactableObject.IsImageDocument = false;

            // Fades the banner to transparent over 0.1 seconds so it is hidden until
            // ShowNewDayMessage fades it in.
            m_newDayText.DOFade(0.0f, 0.1f);

            EvNewDayBegins += NewDayBegins;
            EvTriggerWakeUpHospital += TriggerWakeInHospital;
            EvTriggerTeleportAndSpleepInHouse += TriggerWakeUpAtHome;
            EvNewDayMessageAppear += ShowNewDayMessage;
            EvTimeLoaded += CalculateSleepIndex;
        }

        /// <summary>
        /// Each frame runs the wait for the current sleep state, then checks the next tiredness
        /// time and the day-20 evening event.
        /// </summary>
        void Update()
        {
            switch (m_newDayTransitionState)
            {
                case NewDayTransitionState.IDLE:
                break;
                case NewDayTransitionState.WAIT_TO_SLEEP_IN_BED:
                    WaitToSleepInBed();
                break;
                case NewDayTransitionState.WAIT_TO_SLEEP_IN_STREET:
                    WaitToSleepInStreet();
                break;
                case NewDayTransitionState.WAIT_TO_SLEEP_IN_HOSPITAL:
                    WaitToSleepInHospital();
                break;
            }

            // Only one tiredness entry is checked per frame, and none while a sleep is already
            // pending.
            if(m_listIndex < m_listOfTimesWhenHenryGetsTired.Count && !m_isPlayerGoingToSleep)
            {

            // Increments the index before queueing, so each entry fires once per day even if the
            // time check stays true on later frames.
            if(TimeExtensions.IsCurrentTimeLaterThanCheckTime((int)m_listOfTimesWhenHenryGetsTired[m_listIndex].hours, (int)m_listOfTimesWhenHenryGetsTired[m_listIndex].minutes))
            {
                m_listIndex++;

                // The prompt is queued through TimedEventsManager instead of run immediately;
                // NewDayBegins calls ResetEvents, which clears anything still queued at day
                // change.
                TimedEventsManager.Instance.AddEvent(() =>
                {
                    PlayerController.Instance.StopPlayer();
                    UIManager.Instance.StartInteraction(PlayerController.Instance, m_interactableObject, () =>
                    {
                        UIManager.Instance.JustTextHasEnded();
                        // The conversation can call one of the Sleep methods to set the flag; only
                        // then does the end of the text start the street sleep path, otherwise the
                        // player just continues.
                        if(m_isPlayerGoingToSleep)
                        {
                            StartToSleepInStreet();
                        }
                    });
                });
            }

            }

            // Day-20 event: after 21:30, when none of the listed ink variables has reached its
            // listed value and no UI is open, the player is moved out to Central_b2 with a
            // message.
            if(GlobalTime.Instance.GameDay == 20 && TimeExtensions.IsCurrentTimeLaterThanCheckTime(21, 30) 
            && InkManager.Instance.GetVarState("sabado_pobre_progreso").ToString() != "completado" && InkManager.Instance.GetVarState("sabado_pobre_progreso").ToString() != "marcha"
            && InkManager.Instance.GetVarState("sabado_rico_progreso").ToString() != "completado" && InkManager.Instance.GetVarState("sabado_rico_helper").ToString() != "fundidoon"
            && InkManager.Instance.GetVarState("sabado_rico_helper").ToString() != "fundidooff" && UIManager.Instance.State == UIManager.UIState.OFF)
            {
                // Setting this helper to fundidoon makes the condition above false from the next
                // frame, so the block runs only once.
                InkManager.Instance.SetVarState("sabado_rico_helper", "fundidoon");

                Transform m_playerTrans = PlayerController.Instance.transform;
                string textToSay = string.Empty;

                // Picks the message key from the current scene: any scene name containing "Poor"
                // uses SABADO_ESTAS_EN_MEDIO, all others use SABADO_ESTAS_FUERA.
                if(GameSceneManager.Instance.ActiveSceneGraphics.Contains("Poor"))
                {
                    textToSay = "SABADO_ESTAS_EN_MEDIO";
                }
                else
                {
                    textToSay = "SABADO_ESTAS_FUERA";
                }

                // Deferred through the timed event queue; the player transform was captured above
                // and is still used after the scene change.
                TimedEventsManager.Instance.AddEvent(() =>
                {
                    PlayerController.Instance.StopPlayer();

                    TempDataHolder.ReactivateCamera = true;

                    // Outside Central_b2 the scene is loaded with animation and the player is
                    // repositioned. Inside it, the else branch only fades to black and back
                    // without moving the player.
                    if(GameSceneManager.Instance.ActiveSceneGraphics != "Central_b2")
                    {
                        TransitionManager.ChangeSceneWithAnimAndSounds("Central_b2", () => 
                        {
                            // Renderers on the interior sorting layer are moved to Mid-Ground so
                            // the player draws correctly outdoors.
                            foreach(var renderer in m_playerTrans.GetComponentsInChildren<SpriteRenderer>())
                            {
                                if(renderer.sortingLayerName == "MG_Interior")
                                {
                                    renderer.sortingLayerName = "Mid-Ground";
                                }
                            }

                            // Switches the player and step sounds to exterior before the text is
                            // shown, while the screen is still covered.
                            PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.EXTERIOR, "EXTERIOR");
                            m_playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.EXTERIOR);
                        
                            UIManager.Instance.StartJustText(textToSay, () => 
                            {
                                TransitionManager.ChangeScene();
                                // Fixed spawn point in Central_b2, applied after ChangeScene and
                                // before fading back in.
                                PlayerController.Instance.transform.position = new Vector3(73.54f, 149.48f, 106.59f);

                                FadeTransition.FadeFromBlackCallback(() =>
                                {
                                    // Restores normal play after the fade: the text is closed, the
                                    // clock resumes and free movement is re-enabled.
                                    Sequence mySequence = DOTween.Sequence();
                                    mySequence.AppendInterval(0.0f).AppendCallback(() => 
                                    {

                                        UIManager.Instance.JustTextHasEnded();

                                        GlobalTime.Instance.SetTimePaused(false);

                                        PlayerController.Instance.EnablePlayerFreeRoam();

                                    }); 
                                });
                            });
                        });
                    }
                    else
                    {
                        // Already in Central_b2: same layer, interior and sound changes under a
                        // fade to black, but with no scene load or teleport.
                        FadeTransition.FadeToBlackCallback(() =>
                        {
                            foreach(var renderer in m_playerTrans.GetComponentsInChildren<SpriteRenderer>())
                            {
                                if(renderer.sortingLayerName == "MG_Interior")
                                {
                                    renderer.sortingLayerName = "Mid-Ground";
                                }
                            }

                            PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.EXTERIOR, "EXTERIOR");
                            m_playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.EXTERIOR);
                        
                            UIManager.Instance.StartJustText(textToSay, () => 
                            {
                                FadeTransition.FadeFromBlackCallback(() =>
                                {
                                    Sequence mySequence = DOTween.Sequence();
                                    mySequence.AppendInterval(0.0f).AppendCallback(() => 
                                    {

                                        UIManager.Instance.JustTextHasEnded();

                                        GlobalTime.Instance.SetTimePaused(false);

                                        PlayerController.Instance.EnablePlayerFreeRoam();

                                    }); 
                                });
                            });
                        });
                    }

                });
            }
        }

        /// <summary>
        /// Unsubscribes the handlers added in Awake, in the same set of five.
        /// </summary>
        void OnDestroy()
        {
            EvNewDayBegins -= NewDayBegins;
            EvTriggerWakeUpHospital -= TriggerWakeInHospital;
            EvTriggerTeleportAndSpleepInHouse -= TriggerWakeUpAtHome;
            EvNewDayMessageAppear -= ShowNewDayMessage;
            EvTimeLoaded -= CalculateSleepIndex;
        }

        /// <summary>
        /// Marks that a sleep is coming; this alone does not start a transition until
        /// StartToSleepInBed sets the state.
        /// </summary>
        public static void SleepInBed()
        {
            m_isPlayerGoingToSleep = true;
        }

        /// <summary>
        /// Queues the bed path; Update runs WaitToSleepInBed from the next frame.
        /// </summary>
        public static void StartToSleepInBed()
        {
            m_newDayTransitionState = NewDayTransitionState.WAIT_TO_SLEEP_IN_BED;
        }

        public static void SleepInTheStreets()
        {
            m_isPlayerGoingToSleep = true;
        }

        /// <summary>
        /// Also called from the tiredness conversation callback in Update when the sleep flag was
        /// set during that conversation.
        /// </summary>
        public static void StartToSleepInStreet()
        {
            m_newDayTransitionState = NewDayTransitionState.WAIT_TO_SLEEP_IN_STREET;
        }

        public static void SleepInHospital()
        {
            m_isPlayerGoingToSleep = true;
        }

        public static void StartToSleepInHospital()
        {
            m_newDayTransitionState = NewDayTransitionState.WAIT_TO_SLEEP_IN_HOSPITAL;
        }

        /// <summary>
        /// Bed path. It waits m_delaySinceStopTalking seconds, then under a fade to black picks the
        /// last-day, dream, city-dream or normal night ending.
        /// </summary>
        private void WaitToSleepInBed()
        {
            // Example: with the default 0.1 and 60 fps, about six frames add deltaTime before this
            // branch runs.
            if (m_currentTimeWaited >= m_delaySinceStopTalking)
            {
                // The state returns to IDLE first so this branch runs only once per request.
                m_newDayTransitionState = NewDayTransitionState.IDLE;
                m_currentTimeWaited = 0.0f;

                TempDataHolder.WakesUpAtHospital = false;
                TempDataHolder.NewDayStartedFromGame = true;

                Transform playerTrans = PlayerController.Instance.transform;

                PlayerController.Instance.StopPlayer();
                PlayerController.Instance.ResetVariables();

                // Music is stopped once the screen is black; each branch then chooses what
                // follows.
                FadeTransition.FadeToBlackCallback(() => 
                {
                    Singleton<AudioController>.Instance.StopMusic();

                    // The last day starts on day 20 or when semana_sangre_progreso is detenida.
                    // This check comes before the dream checks, so it takes priority over them.
                    if(GlobalTime.Instance.GameDay == 20 || InkManager.Instance.GetVarState("semana_sangre_progreso").ToString() == "detenida")
                    {
                        // Sets StartLastDay and clears InstantiateInBedPlayer after the banner,
                        // then loads Last_day with its animation and raises the new-day event once
                        // that scene is in.
                        ShowNewDayMessage(() =>
                        {
                            TempDataHolder.StartLastDay = true;
                            TempDataHolder.InstantiateInBedPlayer = false;

                            TransitionManager.ChangeSceneWithAnimAndSounds("Last_day", () => 
                            {
                                TransitionManager.ChangeScene("Last_day", () => 
                                {
                                    EvNewDayBegins();
                                });
                            });
                        });
                    }
                    else if(CheckIfHenryDreamStarts())
                    {
                        // Dream days load Intro_Dream without animation and do not raise
                        // EvNewDayBegins here.
                        TransitionManager.ChangeSceneWithoutAnim("Intro_Dream");
                    }
                    else if(CheckIfDreamCityDreamedStarts())
                    {
                        // City-dream night: plays the dream music during the CIUDAD_SONADA text,
                        // stops it, shows the banner, fades back in and starts the new day in the
                        // current scene.
                        Singleton<AudioController>.Instance.ChangeMusicTo("event:/Music/Places/Dream City", AudioController.MusicState.EVENTMUSIC);

                        UIManager.Instance.StartJustText("CIUDAD_SONADA", () =>
                        {
                            Singleton<AudioController>.Instance.StopMusic();

                            ShowNewDayMessage(() =>
                            {
                                FadeTransition.FadeFromBlackCallback(() =>
                                {
                                    EvNewDayBegins();
                                });
                            });
                        });
                    }
                    else
                    {
                        Singleton<AudioController>.Instance.PlayOneShot(m_goodNightSleepSound);

                        // Subtracting the collider offset puts the collider, rather than the
                        // transform pivot, on m_wakeUpPosition.
                        playerTrans.position = m_wakeUpPosition - (Vector3)playerTrans.GetComponent<Collider2D>().offset;

                        Sequence mySequence = DOTween.Sequence();
                        // A two-second pause after the sleep sound, before SLEEPING_IN_BED and the
                        // banner; the new day starts only after the fade from black ends.
                        mySequence.AppendInterval(2.0f).AppendCallback(() => 
                        {
                            UIManager.Instance.StartJustText("SLEEPING_IN_BED", () =>
                            {
                                ShowNewDayMessage(() =>
                                {
                                    FadeTransition.FadeFromBlackCallback(() =>
                                    {
                                        EvNewDayBegins();
                                    });
                                });
                            });
                        
                        });
                    }

                });
            }
            else
            {
                // Not yet long enough; keeps accumulating frame time.
                m_currentTimeWaited += Time.deltaTime;
            }
        }

        /// <summary>
        /// Street path. It uses the same delay and ending order as the bed path, but wakes the
        /// player in Rich_a3 in bed instead of teleporting within the scene.
        /// </summary>
        private void WaitToSleepInStreet()
        {
            if (m_currentTimeWaited >= m_delaySinceStopTalking)
            {
                m_newDayTransitionState = NewDayTransitionState.IDLE;
                m_currentTimeWaited = 0.0f;

                Transform playerTrans = PlayerController.Instance.transform;

                PlayerController.Instance.StopPlayer();

                // Step sounds and the in-bed spawn flag are set up front, ready for the player to
                // appear indoors in bed.
                playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);

                PlayerController.Instance.ResetVariables();

                // InstantiateInBedPlayer is read elsewhere when the scene loads; the branches that
                // stay in Rich_a3 clear it and place the player themselves.
                TempDataHolder.InstantiateInBedPlayer = true;
                TempDataHolder.PlayerPosOffsetTransition = 0.0f;
                TempDataHolder.WakesUpAtHospital = false;
                TempDataHolder.NewDayStartedFromGame = true;

                FadeTransition.FadeToBlackCallback(() => 
                {
                    Singleton<AudioController>.Instance.StopMusic();
                    // Same last-day rule as the bed path: day 20 or semana_sangre_progreso
                    // detenida.
                    if(GlobalTime.Instance.GameDay == 20 || InkManager.Instance.GetVarState("semana_sangre_progreso").ToString() == "detenida")
                    {
                        ShowNewDayMessage(() =>
                        {
                            TempDataHolder.StartLastDay = true;
                            TempDataHolder.InstantiateInBedPlayer = false;

                            TransitionManager.ChangeSceneWithAnimAndSounds("Last_day", () => 
                            {
                                TransitionManager.ChangeScene("Last_day", () => 
                                {
                                    EvNewDayBegins();
                                });
                            });
                        });
                    }
                    else if(CheckIfHenryDreamStarts())
                    {
                        TransitionManager.ChangeSceneWithoutAnim("Intro_Dream");
                    }
                    else if(CheckIfDreamCityDreamedStarts())
                    {
                        Singleton<AudioController>.Instance.ChangeMusicTo("event:/Music/Places/Dream City", AudioController.MusicState.EVENTMUSIC);

                        UIManager.Instance.StartJustText("CIUDAD_SONADA", () => 
                        {
                            Singleton<AudioController>.Instance.StopMusic();

                            ShowNewDayMessage(() =>
                            {
                                // After a city dream, the path loads Rich_a3 only when it is not
                                // already the active scene.
                                if(GameSceneManager.Instance.ActiveSceneGraphics != "Rich_a3")
                                {
                                    TransitionManager.ChangeSceneWithAnimAndSounds("Rich_a3", () => 
                                    {
                                        TransitionManager.ChangeScene();
                                        EvNewDayBegins();
                                    });
                                }
                                else
                                {
                                    // Already in Rich_a3: no load follows, so the flag is cleared
                                    // and the player is placed in bed directly through
                                    // EvPlacePlayerInBed before the day starts.
                                    TempDataHolder.InstantiateInBedPlayer = false;

                                    FadeTransition.FadeToBlackCallback(()  =>
                                    {
                                        PlayerInitPlacer.EvPlacePlayerInBed();
                                        EvNewDayBegins();
                                    });
                                }
                            });
                        });
                    }
                    else
                    {
                        Singleton<AudioController>.Instance.PlayOneShot(m_streetsNightSleepSound);

                        Sequence mySequence = DOTween.Sequence();
                        mySequence.AppendInterval(2.0f).AppendCallback(() => 
                        {
                            UIManager.Instance.StartJustText("SLEEP_IN_THE_STREETS", () =>
                            {
                                ShowNewDayMessage(() =>
                                {
                                    // Same choice as the city-dream branch: load Rich_a3, or, if
                                    // it is already active, clear the flag and place the player in
                                    // bed directly.
                                    if(GameSceneManager.Instance.ActiveSceneGraphics != "Rich_a3")
                                    {
                                        TransitionManager.ChangeSceneWithAnimAndSounds("Rich_a3", () => 
                                        {
                                            TransitionManager.ChangeScene(() =>
                                            {
                                                EvNewDayBegins();
                                            });
                                        });
                                    }
                                    else
                                    {
                                        TempDataHolder.InstantiateInBedPlayer = false;

                                        PlayerInitPlacer.EvPlacePlayerInBed();
                                        EvNewDayBegins();
                                    }
                                });
                            });
                        });
                    }
                });
            }
            else
            {
                m_currentTimeWaited += Time.deltaTime;
            }
        }

        /// <summary>
        /// Hospital path. It matches the street path, but on a dream day it skips Intro_Dream when
        /// it is day 15 and pause_helper is fin, and it always loads Rich_a3.
        /// </summary>
        private void WaitToSleepInHospital()
        {
            if (m_currentTimeWaited >= m_delaySinceStopTalking)
            {
                m_newDayTransitionState = NewDayTransitionState.IDLE;
                m_currentTimeWaited = 0.0f;

                Transform playerTrans = PlayerController.Instance.transform;

                PlayerController.Instance.StopPlayer();

                playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);

                PlayerController.Instance.ResetVariables();

                TempDataHolder.InstantiateInBedPlayer = true;
                TempDataHolder.PlayerPosOffsetTransition = 0.0f;
                TempDataHolder.WakesUpAtHospital = false;
                TempDataHolder.NewDayStartedFromGame = true;

                FadeTransition.FadeToBlackCallback(() => 
                {
                    Singleton<AudioController>.Instance.StopMusic();

                    if(GlobalTime.Instance.GameDay == 20 || InkManager.Instance.GetVarState("semana_sangre_progreso").ToString() == "detenida")
                    {
                        ShowNewDayMessage(() =>
                        {
                            TempDataHolder.StartLastDay = true;
                            TempDataHolder.InstantiateInBedPlayer = false;

                            TransitionManager.ChangeSceneWithAnimAndSounds("Last_day", () => 
                            {
                                TransitionManager.ChangeScene("Last_day", () => 
                                {
                                    EvNewDayBegins();
                                });
                            });
                        });
                    }
                    else
                    {
                        // Example: on day 15 listed in m_daysHenryDreamStart with pause_helper
                        // fin, the condition is false and the city-dream or normal branch runs
                        // instead.
                        if(CheckIfHenryDreamStarts() && !(GlobalTime.Instance.GameDay == 15 && InkManager.Instance.GetVarState("pause_helper").ToString() == "fin"))
                        {
                            TransitionManager.ChangeSceneWithoutAnim("Intro_Dream");
                        }
                        else if(CheckIfDreamCityDreamedStarts())
                        {
                            Singleton<AudioController>.Instance.ChangeMusicTo("event:/Music/Places/Dream City", AudioController.MusicState.EVENTMUSIC);

                            UIManager.Instance.StartJustText("CIUDAD_SONADA", () => 
                            {
                                Singleton<AudioController>.Instance.StopMusic();

                                ShowNewDayMessage(() =>
                                {
                                    // Unlike the street path, there is no check for Rich_a3
                                    // already being active here; the scene is always loaded.
                                    TransitionManager.ChangeSceneWithAnimAndSounds("Rich_a3", () => 
                                    {
                                        TransitionManager.ChangeScene();
                                        EvNewDayBegins();
                                    });
                                });
                            });
                        }
                        else
                        {
                            Singleton<AudioController>.Instance.PlayOneShot(m_streetsNightSleepSound);

                            Sequence mySequence = DOTween.Sequence();
                            mySequence.AppendInterval(2.0f).AppendCallback(() => 
                            {
                                UIManager.Instance.StartJustText("SLEEP_IN_THE_STREETS", () =>
                                {
                                    ShowNewDayMessage(() =>
                                    {
                                        TransitionManager.ChangeSceneWithAnimAndSounds("Rich_a3", () => 
                                        {
                                            TransitionManager.ChangeScene(() =>
                                            {
                                                EvNewDayBegins();
                                            });
                                        });
                                    });
                                });
                            });
                        }
                    }

                });
            }
            else
            {
                m_currentTimeWaited += Time.deltaTime;
            }
        }

        /// <summary>
        /// Moves the player to Hospital_Room at a fixed position and fades in after two seconds. No
        /// new day is started, and the clock is left paused.
        /// </summary>
        private void TriggerWakeInHospital()
        {
            Transform playerTrans = PlayerController.Instance.transform;

            playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);

            PlayerController.Instance.StopPlayer();
            PlayerController.Instance.ResetVariables();
    
            TransitionManager.ChangeSceneWithAnimAndSounds("Hospital_Room", () => 
            {
                TransitionManager.ChangeScene();

                // Position is set after ChangeScene, while the screen is still black.
                playerTrans.position = new Vector3(157.27f, 14.94f, 0.0f);

                Sequence mySequence = DOTween.Sequence();
                mySequence.AppendInterval(2.0f).AppendCallback(() => 
                {
                    FadeTransition.FadeFromBlackCallback(() =>
                    {
                        // Time is paused here, so the clock stays stopped until something later
                        // calls SetTimePaused(false).
                        GlobalTime.Instance.SetTimePaused(true);

                        PlayerController.Instance.EnablePlayerFreeRoam();
                    });
                });
            });
        }

        /// <summary>
        /// Sends the player home to bed in Rich_a3 and starts a new day. Unlike the sleep paths, it
        /// does not set NewDayStartedFromGame, so the banner uses whatever value that flag already
        /// holds.
        /// </summary>
        private void TriggerWakeUpAtHome()
        {
            Transform playerTrans = PlayerController.Instance.transform;

            PlayerController.Instance.StopPlayer();

            playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.INTERIOR);

            PlayerController.Instance.ResetVariables();

            TempDataHolder.InstantiateInBedPlayer = true;
            TempDataHolder.WakesUpAtHospital = false;
            TempDataHolder.PlayerPosOffsetTransition = 0.0f;

            // The sleep sound plays before the fade to black begins, not after the screen is black
            // as in the sleep paths.
            Singleton<AudioController>.Instance.StopMusic();
            Singleton<AudioController>.Instance.PlayOneShot(m_goodNightSleepSound);

            FadeTransition.FadeToBlackCallback(() => 
            {
                ShowNewDayMessage(() =>
                {
                    TransitionManager.ChangeSceneWithAnimAndSounds("Rich_a3", () => 
                    {
                        TransitionManager.ChangeScene(() =>
                        {
                            EvNewDayBegins();
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Day rollover, reached only through EvNewDayBegins. The order matters: saturday state and
        /// analytics read the day before or after the advance, and the save runs after everything
        /// is reset.
        /// </summary>
        private void NewDayBegins()
        {
            // Drops any queued timed events, such as a pending tiredness prompt from the day that
            // just ended.
            TimedEventsManager.Instance.ResetEvents();
            UIManager.Instance.JustTextHasEnded();

            Singleton<SaveGameManager>.Instance.HasLeftHouse = false;
            TempDataHolder.InstantiateInitMusic = true;

            Singleton<CommerceModel>.Instance.UpdateNewDayShop();

            Singleton<MissionDataManager>.Instance.DeactivateCompletedMissions();

            // Saturday route is decided while GameDay is still 19, before advancing; the day-20
            // check in Update then reads the result.
            if(GlobalTime.Instance.GameDay == 19)
            {
                CheckIfPoorOrRichSaturdayStart();
            }

            // Everything below sees the new day number.
            Singleton<GlobalTime>.Instance.AdvanceOneDay();

            Singleton<InkManager>.Instance.NewIngameDay();

            Singleton<MissionDataManager>.Instance.CheckAllCharacterRoamings();
            Singleton<DailyNotesManager>.Instance.CheckNewDayNotes();

            Singleton<DanaPainManager>.Instance.CheckDanaPainStarts();
            Singleton<DanaPainManager>.Instance.CheckDanaPotionIsEmpty();

            HudButtons.EvSetInteriorHud();

            // GameDay is read after AdvanceOneDay, so this reports the day just begun; day_played
            // subtracts one to name the day that ended.
            AnalyticsEvent.Custom("new_day_started", new Dictionary<string, object>
            {
                {"day", GlobalTime.Instance.GameDay}
            });

            // Interface open counters are sent in two events before ResetinterfaceVariables clears
            // them, so the reports cover the whole day just played.
            AnalyticsEvent.Custom("day_resume", new Dictionary<string, object>
            {
                {"day_played", GlobalTime.Instance.GameDay - 1},
                {"seconds_played", GlobalTime.Instance.TotalDailyRealSeconds},
                {"conversations_open", UIManager.Instance.OpenConversation},
                {"description_open", UIManager.Instance.OpenDescription},
                {"document_open", UIManager.Instance.OpenDocument},
                {"inventory_open", UIManager.Instance.OpenInventory},
                {"notebook_open", UIManager.Instance.OpenNotebook},
                {"map_open", UIManager.Instance.OpenMap}
            });

            AnalyticsEvent.Custom("day_resume", new Dictionary<string, object>
            {
                {"commerce_open", UIManager.Instance.OpenCommerce},
                {"papers_open", UIManager.Instance.OpenPapersInterface},
                {"pause_open", UIManager.Instance.OpenPause},
                {"warehouse_open", UIManager.Instance.OpenWarehouse}
            });

            UIManager.Instance.ResetinterfaceVariables();

            // Saves into the slot named by the CurrentSave player preference, after all daily
            // resets.
            Singleton<SaveGameManager>.Instance.SaveGame(PlayerPrefs.GetString("CurrentSave"));

            // Tiredness times start again from the first entry for the new day.
            m_listIndex = 0;

            GlobalTime.Instance.SetTimePaused(false);

            // Cleared last, so Update's tiredness checks resume only once the rollover has
            // finished.
            m_isPlayerGoingToSleep = false;

            Singleton<AudioController>.Instance.PlayOneShot(m_wakeUpHome);
        }

        /// <summary>
        /// Builds the banner from an ink knot "NEW_DAY.D&lt;index&gt;" plus a number, fades it in
        /// over 0.2 s, holds two seconds, fades it out over 1 s, then calls the callback. It runs
        /// before the day advances, so NewDayStartedFromGame decides whether the upcoming day or
        /// the current one is named.
        /// </summary>
        private void ShowNewDayMessage(UIAnimComplete callbackAnimComplete = null)
        {
            // Day 1 chooses the index from the hour instead of from the day number.
            if(GlobalTime.Instance.GameDay == 1)
            {
                int index = 0;

                // Example: at hour 10 the index is 1 and the text ends in " 1". At hour 20 it is
                // 2, or 1 when the day did not start from game.
                if(GlobalTime.Instance.GameHours <= 13 && GlobalTime.Instance.GameHours > 4)
                {
                    index = 1;
                }
                else
                {
                    index = 2;

                    if(!TempDataHolder.NewDayStartedFromGame)
                    {
                        index = index - 1;
                    }
                }

                string labelText = "NEW_DAY.D" + index;

                m_newDayText.text = Singleton<InkManager>.Instance.GetFirstStringFromKnot(labelText).Replace("\n", string.Empty) + " " + index;
            }
            else if(GlobalTime.Instance.GameDay > 1 && GlobalTime.Instance.GameDay <= 7)
            {
                // Days 2 to 7 name the next day. Example: on day 3 from game, knot D4 and " 4";
                // otherwise D3 and " 3".
                int index = GlobalTime.Instance.GameDay + 1;

                if(!TempDataHolder.NewDayStartedFromGame)
                {
                    index = index - 1;
                }

                string labelText = "NEW_DAY.D" + index;

                m_newDayText.text = Singleton<InkManager>.Instance.GetFirstStringFromKnot(labelText).Replace("\n", string.Empty) + " " + index;
            }
            else
            {
               // From day 8 on, the knot cycles through seven labels. Example: on day 8 from game,
               // 8 % 7 + 1 = 2, giving knot D2 and number 9.
               int index = (GlobalTime.Instance.GameDay % 7) + 1;

                string labelText = string.Empty;

                if(!TempDataHolder.NewDayStartedFromGame)
                {

                    index = index - 1;
                    // Wrap so the index never reaches 0. Example: on day 14 not from game, 14 % 7
                    // + 1 = 1, minus 1 is 0, so D7 is shown with number 14.
                    if(index == 0)
                    {
                        index = 7;
                    }
                    labelText = "NEW_DAY.D" + index;

                    m_newDayText.text = Singleton<InkManager>.Instance.GetFirstStringFromKnot(labelText).Replace("\n", string.Empty) + " " + GlobalTime.Instance.GameDay;
                }
                else
                {
                    labelText = "NEW_DAY.D" + index;

                    m_newDayText.text = Singleton<InkManager>.Instance.GetFirstStringFromKnot(labelText).Replace("\n", string.Empty) + " " + (GlobalTime.Instance.GameDay + 1);
                }
            }

            // The callback runs only after the fade out completes; a null callback just ends the
            // animation.
            m_newDayText.DOFade(1.0f, 0.2f).OnComplete(() => 
            {
                Sequence mySequence = DOTween.Sequence();
                mySequence.AppendInterval(2.0f).AppendCallback(() => 
                {
                    m_newDayText.DOFade(0.0f, 1.0f).SetEase(Ease.InOutSine).OnComplete(() => 
                    {
                        if(callbackAnimComplete != null)
                        {
                            callbackAnimComplete();
                        }
                    });
                }); 
            });
        }

        /// <summary>
        /// True when the current GameDay appears in m_daysHenryDreamStart; an empty list gives
        /// false.
        /// </summary>
        private bool CheckIfHenryDreamStarts()
        {
            bool m_isDreamDay = false;

            for (int i = 0; i < m_daysHenryDreamStart.Count; i++)
            {
                if(m_daysHenryDreamStart[i] == GlobalTime.Instance.GameDay)
                {
                    m_isDreamDay = true;
                    break;
                }
                else
                {
                    m_isDreamDay = false;
                }
            }

            return m_isDreamDay;
        }

        /// <summary>
        /// True when the current GameDay appears in m_daysCityDreamsStart; an empty list gives
        /// false.
        /// </summary>
        private bool CheckIfDreamCityDreamedStarts()
        {
            bool m_isDreamDay = false;

            for (int i = 0; i < m_daysCityDreamsStart.Count; i++)
            {
                if(m_daysCityDreamsStart[i] == GlobalTime.Instance.GameDay)
                {
                    m_isDreamDay = true;
                    break;
                }
                else
                {
                    m_isDreamDay = false;
                }
            }

            return m_isDreamDay;
        }

        /// <summary>
        /// Sets the ink variable sabado from the two relationship values: whichever is strictly
        /// greater than the other and above 60 picks pobre or rico. Example: 70 and 50 give pobre;
        /// 70 and 70, or 60 and 40, give neutro.
        /// </summary>
        private void CheckIfPoorOrRichSaturdayStart()
        {
            if((int)InkManager.Instance.GetVarState("RSHIP_MYLES") > (int)InkManager.Instance.GetVarState("RSHIP_WALLACE") && (int)InkManager.Instance.GetVarState("RSHIP_MYLES") > 60)
            {
                InkManager.Instance.SetVarState<string>("sabado", "pobre");
            }
            else if((int)InkManager.Instance.GetVarState("RSHIP_WALLACE") > (int)InkManager.Instance.GetVarState("RSHIP_MYLES") && (int)InkManager.Instance.GetVarState("RSHIP_WALLACE") > 60)
            {
                InkManager.Instance.SetVarState<string>("sabado", "rico");
            }
            else
            {
                InkManager.Instance.SetVarState<string>("sabado", "neutro");
            }
        } 

        /// <summary>
        /// Adds one to m_listIndex for each tiredness entry whose time is already past when time is
        /// loaded. Example: with entries at 22:00 and 23:30 and a load at 23:00, the index grows by
        /// one.
        /// </summary>
        private void CalculateSleepIndex()
        {
            for(int i = 0; i < m_listOfTimesWhenHenryGetsTired.Count; i++)
            {
                if(TimeExtensions.IsCurrentTimeLaterThanCheckTime((int)m_listOfTimesWhenHenryGetsTired[i].hours, (int)m_listOfTimesWhenHenryGetsTired[i].minutes))
                {
                    m_listIndex++;
                }
            }
        } 
    }
}
