/*
 * Keeps one additively loaded graphics scene current alongside a set of additively loaded audio
 * scenes. LoadSceneGraphics loads the new scene, waits for SceneManager.sceneLoaded to report that
 * exact name, then a coroutine unloads the previous one and only afterwards calls the caller's
 * callback. LoadSceneAudio diffs the requested audio scene names against the ones it tracks,
 * loading and unloading only the difference. When SaveGameManager raises SaveLoaded,
 * LoadSceneFromSave sets TempDataHolder flags and the player, picks the scene from the saved
 * quadrant and sets music parameters; reset events unload audio scenes or load a named scene.
 */
using Unwilling.Audio;
using Unwilling.Character;
using Unwilling.Interior;
using Unwilling.Inventory;
using Unwilling.Save;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.UI;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Unwilling.Scenes
{
    /// <summary>
    /// Manage the loading and unloading of scenes and the state of the currently active graphic scene.
    /// Manage the loading of audio scenes via SceneManager and declare audio scenes needed to be active.
    /// </summary>
    public class GameSceneManager : Singleton<GameSceneManager>
    {
        protected GameSceneManager() { }

        /// <summary>
        /// The city's quadrant scenes that the missions take the player to, by their scene names.
        /// </summary>
        public enum Scene
        {
            Central_c2, Central_d3, Poor_d2
        }

        public enum SortingLayerNames
        {
            MG_Interior
        }

        private readonly string m_persistentGameObjectsScene = "PersistentGameObjects";

        /// <summary>
        /// Music event path and the three parameter names handed to
        /// AudioController.SetMusicParamWithName: Barrio selects the district (0, 1 or 2 below),
        /// Day and Hour take GlobalTime values.
        /// </summary>
        private const string MainMusic = "event:/Music/MainMusic";
        private const string barrio = "Barrio";
        private const string dia = "Day";
        private const string hora = "Hour";

        /// <summary>
        /// Names of audio scenes this manager loaded; it is the baseline LoadSceneAudio diffs
        /// against and UnloadAllAudioScenes empties. Scenes loaded by other code are not in it.
        /// </summary>
        private List<string> m_activeScenesAudio = new List<string>();

        /// <summary>
        /// A single slot: a second LoadSceneGraphics call before the first unload finishes replaces
        /// it, and each coroutine invokes whatever is stored when its unload completes.
        /// </summary>
        private TransitionManager.OnSceneLoaded m_sceneLoadedCallback;

        /// <summary>
        /// Name of the graphics scene currently shown; it is what the next UnloadSceneCoroutine
        /// unloads, and SaveGameManager stores it as CurrentSceneQuadrant.
        /// </summary>
        private string m_activeSceneGraphics;
        private string m_sceneGraphicsToLoad;
        private string m_sceneUnloaded;

        private AsyncOperation asyncOperationUnload;

        #region Properties
        public string ActiveSceneGraphics
        {
            get { return m_activeSceneGraphics; }
            set { m_activeSceneGraphics = value; }
        }

        public string SceneGraphicsToLoad
        {
            get { return m_sceneGraphicsToLoad; }
            set { m_sceneGraphicsToLoad = value; }
        }
        #endregion
        private void Awake()
        {
            // SaveLoaded is static, so the handler must be removed in OnDestroy; otherwise the
            // event would keep a reference to this destroyed object and call into it on the next
            // load.
            SaveGameManager.SaveLoaded += LoadSceneFromSave;
            ResetGame.EvResetGame += UnloadAllAudioScenes;
            // EvResetWithString passes a scene name straight to LoadSceneGraphics, which then runs
            // with no callback.
            ResetGame.EvResetWithString += LoadSceneGraphics; //para ResetToSaveAudio
        }

        private void OnDestroy()
        {
            SaveGameManager.SaveLoaded -= LoadSceneFromSave;
            ResetGame.EvResetGame -= UnloadAllAudioScenes;
            ResetGame.EvResetWithString -= LoadSceneGraphics; //para ResetToSaveAudio
            // Lets the Singleton base do its own teardown after the handlers are detached.
            base.OnDestroy();
        }


        /// <summary>
        /// Load persistent game object scene preeliminary step for restart the game.
        /// </summary>
        public void LoadPersistentGameObjectsScene()
        {
            // Additive, so the scenes already open remain loaded.
            SceneManager.LoadSceneAsync(m_persistentGameObjectsScene, LoadSceneMode.Additive);
        }

        /// <summary>
        /// Unload persistent game object scene preeliminary step for restart the game.
        /// </summary>
        public void UnloadPersistentGameObjectsScene()
        {
            SceneManager.UnloadSceneAsync(m_persistentGameObjectsScene);
        }

        /// <summary>
        /// Load a graphic scene from the parameters gotten. It uses a callback to indicate when the next scene 
        /// has been complety loaded in scene delegated event. 
        /// </summary>
        /// <param name="sceneName"></param>
        /// <param name="callbackWhenLoaded"></param>
        public void LoadSceneGraphics(string sceneName, TransitionManager.OnSceneLoaded callbackWhenLoaded = null)
        {
            // The target name and callback are stored because OnSceneLoaded and
            // UnloadSceneCoroutine read them later from fields, not from parameters.
            m_sceneGraphicsToLoad = sceneName;
            m_sceneLoadedCallback = callbackWhenLoaded;
            m_sceneUnloaded = m_activeSceneGraphics;

            // Only "Rich_a1" and "Last_day" load asynchronously; every other name goes through
            // LoadScene, which in additive mode still finishes on the next frame, so in both cases
            // the handler registered below is attached before the scene reports loaded.
            if (sceneName == "Rich_a1" || sceneName == "Last_day")
            {
                SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            }
            else
            {
                SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            }

            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
        {
            // Other scenes, such as audio scenes loaded additively, also raise sceneLoaded; the
            // name check ignores them and keeps the handler subscribed until the target arrives.
            if (scene.name == m_sceneGraphicsToLoad)
            {
                SceneManager.sceneLoaded -= OnSceneLoaded;


                // StartCoroutine runs UnloadSceneCoroutine up to its first yield immediately, so
                // UnloadSceneAsync is issued with the previous scene name before the assignment
                // below; moving that assignment above this line would unload the scene that just
                // arrived.
                StartCoroutine("UnloadSceneCoroutine");

                if (m_sceneGraphicsToLoad == "Rich_a1" || m_sceneGraphicsToLoad == "Last_day")
                {
                    // Only the two asynchronously loaded scenes become Unity's active scene, which
                    // decides where newly created objects go and whose lighting settings apply;
                    // other loads leave the active scene unchanged.
                    SceneManager.SetActiveScene(SceneManager.GetSceneByName(m_sceneGraphicsToLoad));
                }
                m_activeSceneGraphics = m_sceneGraphicsToLoad;
            }
        }

        /// <summary>
        /// Async load and unload the scenes for the audio scenes needed to be active.
        /// It uses the scenes week from the EnviromentManager.
        /// </summary>
        /// <param name="audioSceneNames"></param>
        public void LoadSceneAudio(List<string> audioSceneNames)
        {
            // Set difference in both directions by name: with [A, B] tracked and [B, C] requested,
            // A is unloaded, C is loaded and B is untouched. Duplicate names in the request are
            // loaded once per occurrence.
            List<string> scenesToUnload = m_activeScenesAudio.Where(oldScene => audioSceneNames.All(newScene => oldScene != newScene)).ToList();

            List<string> scenesToLoad = audioSceneNames.Where(newScene => m_activeScenesAudio.All(oldScene => newScene != oldScene)).ToList();

            foreach (var item in scenesToUnload)
            {
                // The list is updated right away even though the unload finishes later.
                SceneManager.UnloadSceneAsync(item);
                m_activeScenesAudio.Remove(item);
            }


            foreach (var item in scenesToLoad)
            {
                SceneManager.LoadScene(item, LoadSceneMode.Additive);
                m_activeScenesAudio.Add(item);
            }
        }

        /// <summary>
        /// Unload all audio scenes active when needed to clean the state of active audio scenes. 
        /// It uses the list m_activeScenesAudio for this.
        /// </summary>
        public void UnloadAllAudioScenes()
        {
            // Iterates a copy because removing from m_activeScenesAudio while enumerating it
            // directly would throw InvalidOperationException.
            string[] tempSceneStrings = new string[m_activeScenesAudio.Count];
            m_activeScenesAudio.CopyTo(tempSceneStrings);

            foreach (var scene in tempSceneStrings)
            {
                SceneManager.UnloadSceneAsync(scene); //dont break because of empty strings
                m_activeScenesAudio.Remove(scene);
            }
        }

        /// <summary>
        /// Two paths on PlayerHasLeftHouse: if the player had left, they are restored at a saved
        /// position or interior door and music is set per district; otherwise they spawn in bed
        /// with notes to read and only the scene is chosen.
        /// </summary>
        private void LoadSceneFromSave(SaveGameData saveGameData)
        {

            TempDataHolder.NewDayStartedFromGame = false;

            if (saveGameData.PlayerHasLeftHouse)
            {

                Transform Player = PlayerController.Instance.transform;


                // Moves every child sprite on the "MG_Interior" sorting layer to "Mid-Ground" and
                // switches step sounds to exterior, so the player renders and sounds as outdoors
                // before being placed.
                SpriteRenderer[] InteriorSprites = Player.GetComponentsInChildren<SpriteRenderer>();

                foreach (var item in InteriorSprites)
                {
                    if (item.sortingLayerName == "MG_Interior")
                    {
                        item.sortingLayerName = "Mid-Ground";
                    }
                }

                Player.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.EXTERIOR);

                PlayerController.Instance.ResetVariables();

                TempDataHolder.InstantiateInBedPlayer = false;

                // Saved inside an interior: "Abdul_Hut" spawns the player in bed with notes
                // pending, any other interior spawns at its door. Saved outdoors, the stored X/Y
                // are applied directly to the transform, the Y already having had the collider
                // offset subtracted when saved.
                if (saveGameData.CurrentInterior != InteriorManager.InteriorToTransition.EXTERIOR)
                {
                    if (saveGameData.CurrentSceneQuadrant == "Abdul_Hut")
                    {
                        DailyNotesManager.Instance.HasNotesToRead = true;
                        TempDataHolder.TransitionActivated = false;
                        TempDataHolder.InstantiateInBedPlayer = true;
                    }
                    else
                    {
                        TempDataHolder.TransitionActivated = false;
                        TempDataHolder.InstantiateLoadPlayer = true;
                        TempDataHolder.InstantiatePlayerAtInteriorDoor = true;
                    }

                }
                else
                {
                    Player.position = new Vector2(saveGameData.CurrentPlayerPostionX, saveGameData.CurrentPlayerPostionY);
                    TempDataHolder.TransitionActivated = false;
                    TempDataHolder.InstantiateLoadPlayer = true;

                }



                // Start_Menu and Abdul_Hut load "Rich_a3" right away with Barrio 0; Ancient_Lair
                // and every other quadrant wait for the new-day message. In the default case
                // Barrio follows the quadrant name, e.g. "Poor_d2" gives 2; a name containing none
                // of Rich, Central or Poor keeps only the ChangeMusicTo call.
                switch (saveGameData.CurrentSceneQuadrant)
                {
                    case "Start_Menu":
                        LoadSceneGraphics("Rich_a3");
                        AudioController.Instance.SetMusicParamWithName(MainMusic, barrio, 0);
                        break;
                    case "Ancient_Lair":

                        // The load is wrapped in a lambda handed to the event; it runs only when a
                        // subscriber of EvNewDayMessageAppear calls it, so the scene may appear
                        // after the lines below have already run.
                        NewDayTransition.EvNewDayMessageAppear.Invoke(() =>
                        {
                            LoadSceneGraphics("Central_a2");
                            AudioController.Instance.SetMusicParamWithName(MainMusic, barrio, 1);
                        });
                        break;
                    case "Abdul_Hut":
                        LoadSceneGraphics("Rich_a3");
                        AudioController.Instance.SetMusicParamWithName(MainMusic, barrio, 0);
                        break;

                    default:

                        NewDayTransition.EvNewDayMessageAppear.Invoke(() =>
                        {
                            LoadSceneGraphics(saveGameData.CurrentSceneQuadrant);
                            AudioController.Instance.ChangeMusicTo(MainMusic, AudioController.MusicState.RICHMUSIC);//TAMBIEN MUSICA NO DIEGETICA
                            
                            if(saveGameData.CurrentSceneQuadrant.Contains("Rich"))
                            {
                                AudioController.Instance.SetMusicParamWithName(MainMusic, barrio, 0);
                            }
                            else if(saveGameData.CurrentSceneQuadrant.Contains("Central"))
                            {
                                AudioController.Instance.SetMusicParamWithName(MainMusic, barrio, 1);
                            }
                            else if(saveGameData.CurrentSceneQuadrant.Contains("Poor"))
                            {
                                AudioController.Instance.SetMusicParamWithName(MainMusic, barrio, 2);
                            }

                        });

                        break;

                }


                // Day and Hour are read from GlobalTime at this moment, not from saveGameData, and
                // are set before any deferred load above runs.
                AudioController.Instance.SetMusicParamWithName(MainMusic, dia, Singleton<GlobalTime>.Instance.GameDay);
                AudioController.Instance.SetMusicParamWithName(MainMusic, hora, Singleton<GlobalTime>.Instance.GameHours);

            }
            else
            {
                Transform Player = PlayerController.Instance.transform;
                PlayerController.Instance.ResetVariables();
                DailyNotesManager.Instance.HasNotesToRead = true;

                TempDataHolder.TransitionActivated = false;
                TempDataHolder.InstantiateInBedPlayer = true;

                // Only a save made mid-dream on day 4, 8, 12 or 18 reopens "Intro_Dream"; dreaming
                // on any other day, e.g. day 5, falls through to the quadrant switch, where a
                // saved "Intro_Dream" quadrant maps to "Rich_a3".
                if (saveGameData.IsInTheMiddleOfADream && (
                        saveGameData.GameDay == 4       ||   // Intro - Misión 1
                        saveGameData.GameDay == 8       ||   // Intro - Misión 2
                        saveGameData.GameDay == 12      ||   // Intro - Misión 3
                        saveGameData.GameDay == 18))         // Varias misiones - Dana
                {
                    LoadSceneGraphics("Intro_Dream");
                }
                else
                {
                    switch (saveGameData.CurrentSceneQuadrant)
                    {
                        case "Start_Menu":
                            LoadSceneGraphics("Rich_a3");
                            break;
                        case "Ancient_Lair":
                            LoadSceneGraphics("Central_a2");
                            break;
                        case "Abdul_Hut":
                            LoadSceneGraphics("Rich_a3");
                            break;
                        case "Last_day":
                            // The last day overrides the in-bed spawn set above.
                            TempDataHolder.StartLastDay = true;
                            TempDataHolder.InstantiateInBedPlayer = false;
                            LoadSceneGraphics("Last_day");
                            break;
                        case "Intro_Dream":
                            LoadSceneGraphics("Rich_a3"); // DEFAULT (por si se queda pillado en el sueño)
                            break;
                        default:
                            LoadSceneGraphics(saveGameData.CurrentSceneQuadrant);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Coroutine to unload the current active graphic scene.
        /// </summary>
        /// <returns></returns>
        private IEnumerator UnloadSceneCoroutine()
        {
            // Unloads whatever m_activeSceneGraphics names when the coroutine starts, then polls
            // once per frame until the operation finishes.
            asyncOperationUnload = SceneManager.UnloadSceneAsync(m_activeSceneGraphics);

            while (!asyncOperationUnload.isDone)
            {
                if (asyncOperationUnload.progress > 0.5f)
                {
                    Debug.Log("Progres unloading > 50%");
                }
                yield return null;
            }

            // The callback runs only after the old scene is fully unloaded; it is not cleared
            // here, so it stays stored until the next LoadSceneGraphics.
            if (asyncOperationUnload.isDone && m_sceneLoadedCallback != null)
            {
                m_sceneLoadedCallback();
            }
        }

    }
}
