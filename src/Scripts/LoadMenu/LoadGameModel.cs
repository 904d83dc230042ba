/*
 * Builds and keeps the list of save files shown in the load menu, reading each file's header data
 * through SaveGameManager. The indices that LoadSelectedSaveGame and DeleteSaveFile take are
 * positions in the list built by the most recent LoadSavedGames call. That call must therefore
 * come first, and an index outside the list throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Unwilling.Menu;
using Unwilling.Save;
using Unwilling.Scenes;
using Unwilling.Transitions;
using Unwilling.UI.Pause;
using Unwilling.Utils;
using UnityEngine;

namespace Unwilling.LoadMenu
{
    public class LoadGameModel : Singleton<LoadGameModel>
    {
        [Serializable]
        public class RuntimeSavedFiles
        {
            public string saveFileName;
            public string characterName;
            public bool isCharacterMale;
            public float savedTime;
            public int savedDay;

            public RuntimeSavedFiles(string _saveFileName, string _characterName, bool _isCharacterAGirl, float _savedTime, int _savedDay)
            {
                saveFileName = _saveFileName;
                characterName = _characterName;
                // The fifth constructor argument is stored as isCharacterMale, and that field
                // picks the gender sprite in the file entry.
                isCharacterMale = _isCharacterAGirl;
                savedTime = _savedTime;
                savedDay = _savedDay;
            }
        }

        /// <summary>
        /// Shared by all three public methods. It is rebuilt only in LoadSavedGames.
        /// </summary>
        private List<RuntimeSavedFiles> m_listOfSavedGames = new List<RuntimeSavedFiles>();

        /// <summary>
        /// Protected so instances come through the Singleton base rather than outside construction.
        /// </summary>
        protected LoadGameModel() { }

        /// <summary>
        /// Returns the same list object each time, cleared and refilled, so a list the caller kept
        /// from an earlier call changes too.
        /// </summary>
        public List<RuntimeSavedFiles> LoadSavedGames()
        {
            m_listOfSavedGames.Clear();
            string[] fileSaves = Singleton<SaveGameManager>.Instance.GetAllSaveFileNames();

            for (int i = 0; i < fileSaves.Length; i++)
            {
                string fileName = Path.GetFileName(fileSaves[i]);
                // Replace removes every ".sav" occurrence, so "slot1.sav" becomes "slot1". That
                // stripped name is what LoadGame and DeleteSaveGame receive.
                fileName = fileName.Replace(".sav", string.Empty);
                SaveGameData gameData = Singleton<SaveGameManager>.Instance.DeserializeGameFile(fileSaves[i]);

                m_listOfSavedGames.Add(new RuntimeSavedFiles(
                    fileName,
                    gameData.PlayerName,
                    gameData.IsPlayerGenderMale,
                    gameData.DayTime,
                    gameData.GameDay));
            }

            return m_listOfSavedGames;
        }

        public void LoadSelectedSaveGame(int indexOfSave)
        {
            IntroLogoCanvas.EvShutUpLogoSound();

            FadeTransition.FadeToBlackCallback(() =>
            {
                PauseController.EvStartGame();
                Singleton<GameSceneManager>.Instance.ActiveSceneGraphics = "Start_Menu";
                // The index is looked up when the fade callback runs, so the list contents at that
                // moment decide which save loads.
                Singleton<SaveGameManager>.Instance.LoadGame(m_listOfSavedGames[indexOfSave].saveFileName);
            });
        }

        public void DeleteSaveFile(int indexOfTheSave)
        {
            // The entry stays in m_listOfSavedGames, so indices do not shift until LoadSavedGames
            // is called again.
            Singleton<SaveGameManager>.Instance.DeleteSaveGame(m_listOfSavedGames[indexOfTheSave].saveFileName);
        }
    }
}
