/*
 * Wraps one Ink story runtime for the game. It builds the story from the compiled asset for the
 * current language, or from a JSON file under streaming assets when no main asset is assigned. It
 * binds game functions the script can call, and exposes continue, choice, knot and variable
 * operations on that story. Awake builds the story and subscribes to save-load and reset events.
 * Start raises InkStoryAwaken, which must have a subscriber by then or the call throws. A language
 * change rebuilds the story and fires the reset and init events, and a save load overwrites the
 * current story's state and then raises InkStoryLoaded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Ink.Runtime;

using Unwilling.Utils;
using Unwilling.Transitions;
using Unwilling.Timer;
using Unwilling.Inventory;
using Unwilling.Save;
using Polyglot;
using Unwilling.Settings;
using Unwilling.Missions;
using Unwilling.Character;
using Unwilling.UI.Notebook;
using Unwilling.Environment;

namespace Unwilling.Ink
{
    public class InkManager : Singleton<InkManager>, ILocalize
    {
        /// <summary>
        /// Same signature as Story.VariableObserver, so SetVarListener can rebuild one from the
        /// other's target and method.
        /// </summary>
        public delegate void VarListener(string varName, object varValue);
        /// <summary>
        /// Used for every language without its own case. Whether it is null also decides between
        /// the inspector assets and the streaming-assets file.
        /// </summary>
        [SerializeField] private TextAsset m_masterInkAsset;
        [SerializeField] private TextAsset m_masterInkAsset_ES;
        [SerializeField] private TextAsset m_masterInkAsset_FR;
        [SerializeField] private TextAsset m_masterInkAsset_IT;
        [SerializeField] private TextAsset m_masterInkAsset_GR;
        [SerializeField] private TextAsset m_masterInkAsset_CH;
        [SerializeField] private TextAsset m_masterInkAsset_KR;
        [SerializeField] private TextAsset m_masterInkAsset_JP;
        /// <summary>
        /// Replaced with a new instance on every init, reset or localize, so observers and state on
        /// the old instance are dropped.
        /// </summary>
        private Story m_inkStory;

        /// <summary>
        /// Raised after a save's story state and player name have been applied.
        /// </summary>
        public static Action InkStoryLoaded;
        public static Action InkStoryAwaken;

        protected InkManager() { }

        private void Awake()
        {
            // The story is built before subscribing to SaveLoaded, so a load never reaches a null
            // story.
            InitInk();

            // Registers this object so OnLocalize runs when the language changes.
            Localization.Instance.AddOnLocalizeEvent(this);

            SaveGameManager.SaveLoaded += LoadStoryFromSaveData;
            ResetGame.EvResetGame += ResetStory;
        }

        void Start()
        {
            // Invoking with no subscriber throws a NullReferenceException, so listeners must
            // subscribe in their own Awake.
            InkStoryAwaken();
        }

        #region CICLOS

        private void OnDestroy()
        {
            SaveGameManager.SaveLoaded -= LoadStoryFromSaveData;
            ResetGame.EvResetGame -= ResetStory;
            base.OnDestroy();
        }

        #endregion

        #region FUNCIONES PÚBLICAS

        public bool CanContinueStory()
        {
            return m_inkStory.canContinue;
        }

        public int GetAmountOfChoices()
        {
            return m_inkStory.currentChoices.Count;
        }

        public List<string> GetChoices()
        {
            return m_inkStory.currentChoices.Select(choice => choice.text).ToList();
        }

        public string GetNextStoryText()
        {
            // Advances one line only. Callers should check CanContinueStory first.
            return m_inkStory.Continue();
        }

        /// <summary>
        /// Returns the literal string "null", not a null reference, when nothing can be continued.
        /// Callers compare against that text.
        /// </summary>
        public string GetTextsToEnd()
        {
            if (m_inkStory.canContinue)
            {
                // Concatenates every line up to the next choice or the end of the flow.
                return m_inkStory.ContinueMaximally();
            }
            else if (m_inkStory.hasError && m_inkStory.currentErrors.Count > 0)
            {
                // Errors are only logged here and are left on the story.
                for (int errorIndex = 0; errorIndex < m_inkStory.currentErrors.Count; errorIndex++)
                {
                    Debug.LogWarning("ERROR in continueMaimally: " + m_inkStory.currentErrors[errorIndex]);
                }
            }
            return "null";
        }

        /// <summary>
        /// The index is zero-based, in the same order as GetChoices and GetAmountOfChoices.
        /// </summary>
        public void SelectChoice(int choice)
        {
            m_inkStory.ChooseChoiceIndex(choice);
        }

        public bool GoToKnot(string knotName)
        {
            try
            {
                // Spaces become underscores, so "day one" targets the path "day_one". An invalid
                // path throws and is reported as false.
                m_inkStory.ChoosePathString(knotName.Replace(' ', '_'));
                return true;
            }
            catch (Exception)
            {
                Debug.LogError("Knot with name " + knotName + " does not exist.");
                return false;
            }
        }

        /// <summary>
        /// Has two failure values: a null reference when the knot is missing, and the string "null"
        /// when the knot exists but yields no continuable text.
        /// </summary>
        public string GetFirstStringFromKnot(string knotName)
        {
            if (GoToKnot(knotName))
            {
                return GetTextsToEnd();
            }
            else
            {
                return null;
            }
        }

        public int GetAmountOfErrors()
        {
            if (!m_inkStory.hasError)
            {
                return 0;
            }
            else
            {
                return m_inkStory.currentErrors.Count;
            }
        }

        public List<string> GetCurrentErrors()
        {
            return m_inkStory.currentErrors;
        }

        public int GetCountKnotVisited(string knotName)
        {
            // The name is passed unchanged, unlike GoToKnot, so names with spaces must already use
            // underscores.
            return m_inkStory.state.VisitCountAtPathString(knotName);
        }

        #endregion

        #region Variables Ink

        public object GetVarState(string varName)
        {
            try
            {
                // Any exception from the lookup maps to null, so null can mean either an unset or
                // a failed read.
                return m_inkStory.variablesState[varName];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public VariablesState GetVariablesState()
        {
            return m_inkStory.variablesState;
        }

        public void SetVarState<T>(string varName, T varValue) //float,int,bool,string,list
        {
            m_inkStory.variablesState[varName] = varValue;
        }

        public void SetVarListener(string varName, VarListener callback)
        {
            // Converts the VarListener into a VariableObserver with the same target and method.
            // RemoveVarListener matches by that pair, so callers remove it by passing an observer
            // built on the same method and object.
            m_inkStory.ObserveVariable(varName, (Story.VariableObserver)Delegate.CreateDelegate(typeof(Story.VariableObserver), callback.Target, callback.Method));
        }

        public void RemoveVarListener(string varName, Story.VariableObserver callback)
        {
            m_inkStory.RemoveVariableObserver(callback, varName);
        }

        #endregion

        #region RESET GAME FUNCTIONS

        /// <summary>
        /// Picks the language asset the same way InitInk does. When no main asset is assigned, it
        /// defers entirely to InitInk's file path.
        /// </summary>
        public void ResetStory()
        {
            if (m_masterInkAsset == null)
            {
                InitInk();
                return;
            }
            // For example, Language.French uses the FR asset, and any language without a case uses
            // the default asset.
            switch (SettingsManager.Instance.GameLanguageConfig)
            {
                case Language.French:
                    m_inkStory = new Story(m_masterInkAsset_FR.text);
                    break;
                case Language.Spanish:
                    m_inkStory = new Story(m_masterInkAsset_ES.text);
                    break;
                case Language.Greek:
                    m_inkStory = new Story(m_masterInkAsset_GR.text);
                    break;
                case Language.Italian:
                    m_inkStory = new Story(m_masterInkAsset_IT.text);
                    break;
                case Language.Japanese:
                    m_inkStory = new Story(m_masterInkAsset_JP.text);
                    break;
                case Language.Chinese:
                    m_inkStory = new Story(m_masterInkAsset_CH.text);
                    break;
                case Language.Korean:
                    m_inkStory = new Story(m_masterInkAsset_KR.text);
                    break;
                default:
                    m_inkStory = new Story(m_masterInkAsset.text);
                    break;
            }
            // Bindings belong to a Story instance, so they must be re-added after each rebuild.
            SetExternalBindingFunctions();
        }

        public void LoadStoryFromSaveData(SaveGameData saveGameData)
        {
            // The state is loaded into whichever story instance is current, so it should match the
            // language's compiled story.
            LoadStoryState(saveGameData.StoryState);
            PlayerController.Instance.SetPlayerName(saveGameData.PlayerName);
            InkStoryLoaded();
        }

        public void LoadStoryState(string storyState)
        {
            // LoadJson replaces the whole runtime state: position, visit counts and variables.
            m_inkStory.state.LoadJson(storyState);
        }

        public string SaveStoryState()
        {
            return m_inkStory.state.ToJson();
        }

        //Conseguir el knot actual
        public string GetCurrentKnotString()
        {
            return m_inkStory.state.currentPathString;
        }

        /// <summary>
        /// The ContextMenu attribute lets the editor trigger a new day from the component's
        /// inspector menu.
        /// </summary>
        [ContextMenu("NEW DAY")]
        public void NewIngameDay()
        {
            // Takes the day number from GlobalTime and resets the per-day counters and flags. Each
            // name must match a global variable in the ink script.
            SetVarState("day", GlobalTime.Instance.GameDay);
            SetVarState("TIRED", 0);
            SetVarState("dailyjournal", false);
            SetVarState("dailyunion", false);

            // Each TOLD_ variable returns to the string value "inicio" every day.
            SetVarState("TOLD_FLORENCE", "inicio");
            SetVarState("TOLD_GAIL", "inicio");
            SetVarState("TOLD_HARRIET", "inicio");
            SetVarState("TOLD_LLOYD", "inicio");
            SetVarState("TOLD_THOMAS", "inicio");

            SetVarState("FREE_FLORENCE", false);
            SetVarState("FREE_GAIL", false);
            SetVarState("FREE_HARRIET", false);
            SetVarState("FREE_LLOYD", false);
            SetVarState("FREE_THOMAS", false);

            SetVarState("SKIP_AUGUST", false);
            SetVarState("SKIP_DANA", false);
            SetVarState("SKIP_DORIS", false);
            SetVarState("SKIP_EMILY", false);
            SetVarState("SKIP_FLORENCE", false);
            SetVarState("SKIP_GAIL", false);
            SetVarState("SKIP_GILES", false);
            SetVarState("SKIP_HARRIET", false);
            SetVarState("SKIP_JULIET", false);
            SetVarState("SKIP_LLOYD", false);
            SetVarState("SKIP_LUCAS", false);
            SetVarState("SKIP_MYLES", false);
            SetVarState("SKIP_SAUL", false);
            SetVarState("SKIP_THOMAS", false);
            SetVarState("SKIP_WALLACE", false);
        }

        /// <summary>
        /// Función que se ejecuta cuando se produce el evento de cambio de idioma.
        /// </summary>
        public void OnLocalize()
        {
            // The language change discards all story progress. The reset event then also runs
            // ResetStory through the subscription made in Awake, which rebuilds the story a second
            // time before the init event fires.
            InitInk();
            ResetGame.EvResetGame();
            ResetGame.EvInitGame();
        }

        #endregion

        #region FUNCIONES PRIVADAS

        /// <summary>
        /// Función que inicializa las variables de ink.
        /// </summary>
        private void InitInk()
        {
            // The same switch as ResetStory. Both must be edited together when adding a language.
            if (m_masterInkAsset != null)
            {
                switch (SettingsManager.Instance.GameLanguageConfig)
                {
                    case Language.French:
                        m_inkStory = new Story(m_masterInkAsset_FR.text);
                        break;
                    case Language.Spanish:
                        m_inkStory = new Story(m_masterInkAsset_ES.text);
                        break;
                    case Language.Greek:
                        m_inkStory = new Story(m_masterInkAsset_GR.text);
                        break;
                    case Language.Italian:
                        m_inkStory = new Story(m_masterInkAsset_IT.text);
                        break;
                    case Language.Japanese:
                        m_inkStory = new Story(m_masterInkAsset_JP.text);
                        break;
                    case Language.Chinese:
                        m_inkStory = new Story(m_masterInkAsset_CH.text);
                        break;
                    case Language.Korean:
                        m_inkStory = new Story(m_masterInkAsset_KR.text);
                        break;
                    default:
                        m_inkStory = new Story(m_masterInkAsset.text);
                        break;
                }
                SetExternalBindingFunctions();
            }
            else
            {
                // Reads Master.json from the streaming assets folder. Missing files throw from
                // File.ReadAllText.
                m_inkStory = new Story(LoadResourceTextfile(Application.streamingAssetsPath + "/Master.json"));
                SetExternalBindingFunctions();
            }
        }

        /// <summary>
        /// Each name must match an EXTERNAL declaration in the ink script. The lambda parameter
        /// types decide how ink arguments are converted.
        /// </summary>
        private void SetExternalBindingFunctions()
        {
            #region PHRASE

            m_inkStory.BindExternalFunction("addQuest", (string arg1, string arg2) =>
            {
                NotebookModel.Instance.UpdateMission(arg1, arg2);
            });

            m_inkStory.BindExternalFunction("AddDailyNote", (string arg1) =>
            {
                DailyNotesManager.Instance.AddDailyNote(arg1);
            });

            #endregion

            #region NewDayTransition

            m_inkStory.BindExternalFunction("SleepInBed", () =>
            {
                NewDayTransition.SleepInBed();
            });

            m_inkStory.BindExternalFunction("SleepInTheStreets", () =>
            {
                NewDayTransition.SleepInTheStreets();
            });

            m_inkStory.BindExternalFunction("SleepInTheHospital", () =>
            {
                NewDayTransition.SleepInHospital();
            });

            #endregion

            #region Items

            m_inkStory.BindExternalFunction("CheckAmountOfItems", (int arg1, int arg2) =>
            {
               // This is the only binding shown that returns a value to the ink script.
               return InventoryModel.Instance.CheckInventoryAmountOfItem(arg1, arg2);
            });

            m_inkStory.BindExternalFunction("RemoveAmountOfItems", (int arg1, int arg2) =>
            {
                InventoryModel.Instance.RemoveAmountOfItemsFromInventory(arg1, arg2);
            });

            #endregion

            #region Mision 3

            m_inkStory.BindExternalFunction("TakePotionSip", () =>
            {
                DanaPainManager.Instance.TakePotionSip();
            });

            m_inkStory.BindExternalFunction("EraseShadow", () =>
            {
                AncientLairScene.EvEliminateShadow();
            });

            #endregion

            #region Randomiza 

            // Returns nothing to ink. The result is written to RANDOM_INK instead, so the script
            // reads that variable after the call.
            m_inkStory.BindExternalFunction("MakeRandomNumber", (int arg1, int arg2) =>
            {
                RandomInk(arg1,arg2);
            });
            #endregion


        }
        #endregion

        private void RandomInk(int x , int y)
        {
            int number;
            // The integer overload excludes the maximum, so Range(1, 4) yields 1, 2 or 3, and
            // Range(5, 5) yields 5.
            number = UnityEngine.Random.Range(x,y);
            SetVarState("RANDOM_INK", number);
        }
        #region Cargar Archivos de ink

        public static string LoadResourceTextfile(string path)
        {
            // Reads the whole file synchronously. This works for streaming assets on desktop,
            // where the path is a plain folder.
            string targetFile = System.IO.File.ReadAllText(path); ;
            return targetFile;
        }

        #endregion
    }
}
