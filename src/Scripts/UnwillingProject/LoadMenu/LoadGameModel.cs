/*
 * Connects the load menu to SaveDataHandler and GameSaveManager. It builds one display record per
 * save slot, loads a chosen slot into the game, and deletes a slot's file. Slot indices are passed
 * straight through as file indices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.DataPersistence;
using Unwilling.Level;
using Unwilling.Timer;

namespace Unwilling.LoadMenu
{
    public class LoadGameModel : MonoBehaviour
    {
        public int GetAmountOfFiles()
        {
            return SaveDataHandler.NumberOfSaveFiles;
        }

        /// <summary>
        /// A display snapshot of one slot. Location and day are already text, and hours and minutes
        /// stay numeric for the view to format. [Serializable] lets Unity serialize it.
        /// </summary>
        [Serializable]
        public class RuntimeSavedFiles
        {
            public int IndexInArray;
            public string location;
            public string day;
            public int hours;
            public int minutes;
            public string date;

            public RuntimeSavedFiles(int indexInArray, string location, string day, int hours, int minutes, string date)
            {
                IndexInArray = indexInArray;
                this.location = location;
                this.day = day;
                this.hours = hours;
                this.minutes = minutes;
                this.date = date;
            }
        }

        /// <summary>
        /// Goes through every slot from 0 to NumberOfSaveFiles - 1. A slot with no file gets a
        /// placeholder record, so the list length always equals the slot count and entry i has
        /// IndexInArray i. With zero slots it returns an empty list.
        /// </summary>
        public List<RuntimeSavedFiles> LoadSavedGames()
        {
            int numberOfFiles = SaveDataHandler.NumberOfSaveFiles;
            List<RuntimeSavedFiles> gamesSaveData = new List<RuntimeSavedFiles>();

            for (int i = 0; i < numberOfFiles; i++)
            {
                if (SaveDataHandler.FileExists(i))
                {
                    gamesSaveData.Add(LoadGameSaveFromFile(i));
                }
                else
                {
                    gamesSaveData.Add(new RuntimeSavedFiles(i, "-----", "0", 0, 0, ""));
                }
            }
            return gamesSaveData;
        }

        /// <summary>
        /// Returns all the necessary information about an existing file
        /// </summary>
        public RuntimeSavedFiles LoadGameSaveFromFile(int fileIndex)
        {
            // The file name is built from the index. The location text comes from casting the
            // stored LocationIndex to LocationManager.LevelLocation and passing it to the save's
            // own Location method.
            GameSaveInfo gameSaveInfo = SaveDataHandler.Load<GameSaveInfo>("/gamefile" + fileIndex + ".dat");

            return new RuntimeSavedFiles(fileIndex, gameSaveInfo.Location((LocationManager.LevelLocation)gameSaveInfo.LocationIndex),
            gameSaveInfo.DayOnText, gameSaveInfo.GameHours, gameSaveInfo.GameMinutes, gameSaveInfo.DateOfSave);
        }

        /// <summary>
        /// Loads a saved game from a file
        /// </summary>
        public void LoadSelectedSaveGame(int fileIndex)
        {
            // Hands the slot index to the GameSaveManager singleton, which does the actual
            // loading.
            GameSaveManager.Instance.LoadGameDataFromGameIndex(fileIndex);
        }

        public void DeleteSaveFile(int fileIndex)
        {
            SaveDataHandler.DeleteFileWithIndex(fileIndex);
        }
    }
}
