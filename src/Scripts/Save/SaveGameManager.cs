/*
 * Gathers the current state of many singleton managers into one SaveGameData, turns it into JSON
 * with JsonUtility, encrypts it and writes it as Base64 text to "<name>.sav" under
 * Application.persistentDataPath. Loading runs the same path backwards: read, decrypt, parse, copy
 * three flags back into this manager, then raise the static SaveLoaded event so subscribers such
 * as GameSceneManager rebuild their own state from the data. Public methods take a save name with
 * or without the ".sav" suffix, strip it and let GetSavePath add it back. EncryptString and
 * DecryptString must keep identical key, mode and padding settings or existing files stop loading.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Unwilling.Inventory;
using Unwilling.Missions;
using Unwilling.Scenes;
using Unwilling.UI.Map;
using Unwilling.UI.Notebook;
using Unwilling.Utils;
using Unwilling.UI.Commerce;
using UnityEngine;
using Unwilling.Ink;
using Unwilling.Character;
using Unwilling.Interlude;
using Unwilling.Environment;
using Unwilling.Timer;
using Unwilling.Audio;

namespace Unwilling.Save
{
    /// <summary>
    /// Manage all the data recieved to be saved, the saving proccess and the loading proccess.
    /// It is stored the saved info of all the inventory and notebook, the state of the mission, 
    /// the name of the player, the amount of money, the daily notes, documents and newspapers,
    /// the counter object and the data of the city shops (prices and state).
    /// </summary>
    public class SaveGameManager : Singleton<SaveGameManager>
    {
        //OBSERVER PATTERN ACTIONS
        public static Action<SaveGameData> SaveLoaded;


        /// <summary>
        /// Holds the data most recently read by LoadGame or DeserializeGameFile; SaveGame builds
        /// its own local object and never updates this field, so GetLoadedSave reflects the last
        /// read, not the last write.
        /// </summary>
        public SaveGameData m_SaveGameData;
        private bool m_canSaveAnywhere;
        /// <summary>
        /// Stays true until LoadGame copies IsPlayerGenderMale over it.
        /// </summary>
        private bool m_isPlayerMale = true;
        private bool m_hasLeftHouse;
        /// <summary>
        /// Written into ProNoun by SaveGame; LoadGame restores only the three bool flags, so this
        /// keeps whatever value was last set through PlayerPronoun.
        /// </summary>
        private string m_playerPronoun = "NB";

        /// <summary>
        /// The MD5 hash of this passphrase becomes the TripleDES key in both EncryptString and
        /// DecryptString; changing it makes every previously written .sav file fail to decrypt.
        /// </summary>
        private string m_EncryptionKey = "unwilling";

        protected SaveGameManager()
        {
        }

        public bool CanSaveAnywhere
        {
            get { return m_canSaveAnywhere; }
            set { m_canSaveAnywhere = value; }
        }

        public bool IsPlayerMale
        {
            get { return m_isPlayerMale; }
            set { m_isPlayerMale = value; }
        }
        public string PlayerPronoun
        {
            get { return m_playerPronoun; }
            set { m_playerPronoun = value; }
        }

        public bool HasLeftHouse
        {
            get { return m_hasLeftHouse; }
            set { m_hasLeftHouse = value; }
        }

        void Awake()
        {
            // Sets MONO_REFLECTION_SERIALIZER for the whole running process as soon as this
            // component wakes, ahead of any save or load this object performs afterwards.
            System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }
        /// <summary>
        /// Save the game using the string name as a ruote/save name. Store all the data in an encrypted file.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool SaveGame(string name)
        {
            //Save last .sav file played to load it at next start up
            PlayerPrefs.SetString("CurrentSave", name);

            // Replace drops every ".sav" occurrence, so "slot1.sav" and "slot1" both become
            // "slot1" and GetSavePath writes "slot1.sav"; the preference above keeps the name
            // exactly as passed in.
            name = name.Replace(".sav", string.Empty);

            // Runs before the snapshot below reads GlobalTime, so whatever this call changes in
            // the clock is what gets stored while the player has not yet left the house.
            if (!m_hasLeftHouse)
                Singleton<GlobalTime>.Instance.SetOriginalWakeUpTime();

            // Every field is read from its singleton at this instant; collections go in by
            // reference, but ToJson runs straight after, so later changes to them never reach the
            // file. The stored Y is the player's position minus the collider offset, e.g. position
            // y 3.0 with offset y 0.5 saves 2.5, and GameSceneManager later assigns this X/Y
            // directly to the player transform.
            SaveGameData saveGameData = new SaveGameData()
            {
                PlayerName = Singleton<PlayerController>.Instance.GetPlayerName(),
                ProNoun = m_playerPronoun,
                PlayerCanSaveAnywhere = m_canSaveAnywhere,
                IsPlayerGenderMale = m_isPlayerMale,

                Money = Singleton<InventoryModel>.Instance.Money,

                ObjectQuantities = Singleton<InventoryModel>.Instance.ObjectQuantities,
                ObjectLastPriceBought = Singleton<InventoryModel>.Instance.ObjectLastPriceBought,
                ObjectNames = Singleton<InventoryModel>.Instance.ObjectNames,
                DocumentNames = Singleton<InventoryModel>.Instance.DocumentNames,
                NewspaperNames = Singleton<InventoryModel>.Instance.NewspaperNames,
                NotesToRead = Singleton<DailyNotesManager>.Instance.NotesToReadToday,
                DocumentsToSave = Singleton<InventoryModel>.Instance.DocumentsData,
                NewspapaersToSave = Singleton<InventoryModel>.Instance.NewspaperData,
                CityShopsData = Singleton<CommerceModel>.Instance.CityShopsData,
                PriceOfObjectsEveryDay = Singleton<CommerceModel>.Instance.PriceForItemsEveryday,

                ObjectsSoldDaily = Singleton<CommerceModel>.Instance.ObjectsSoldDaily,
                AmountOfItemsBoughtToday = Singleton<InventoryModel>.Instance.TotalOfItemsBoughtToday,

                InterludesRuntimeData = Singleton<InterludeManager>.Instance.RuntimeInterludesList,
                ActiveInterludes = Singleton<InterludeManager>.Instance.ActiveInterludes,
                ChanceForAnInterludeToSpawn = Singleton<InterludeManager>.Instance.ChanceForAnInterludeToSpawn,
                HasInterludeBeenSeen = Singleton<InterludeManager>.Instance.HasInterludeBeenSeen,

                StoryState = Singleton<InkManager>.Instance.SaveStoryState(),

                MissionsToDeactivateAtTheEndOfTheDayData = Singleton<MissionDataManager>.Instance.MissionsToDeactivateAtTheEndOfTheDay,

                IndexOfNextDanaPoisonMessage = Singleton<DanaPainManager>.Instance.IndexOfRecursiveAdvise,
                SecondsPassedUntilNextMessageDanaPain = Singleton<DanaPainManager>.Instance.SecondsPassed,

                NotebookData = Singleton<NotebookModel>.Instance.NotebookMissionData,
                MapPlacesUnlocked = Singleton<MapModel>.Instance.RuntimeMapPlaces,

                SessionTime = Singleton<GlobalTime>.Instance.TotalRealSeconds,
                GameDay = Singleton<GlobalTime>.Instance.GameDay,
                DayTime = Singleton<GlobalTime>.Instance.SecondsToSave,

                ActiveShadowsInInterior = Singleton<ShadowInteriorManager>.Instance.IndexSubsetInteriorShadowUsed,
                CurrentSceneQuadrant = Singleton<GameSceneManager>.Instance.ActiveSceneGraphics,
                CurrentInterior = Singleton<PlayerController>.Instance.CurrentInterior,

                PlayerHasLeftHouse = m_hasLeftHouse,
                IsSleepingAtHome = TempDataHolder.WakesUpAtHospital,
                IsInTheMiddleOfADream = TempDataHolder.IsPlayerDreaming,

                CurrentPlayerPostionX = Singleton<PlayerController>.Instance.GetPlayerPosition().x,
                CurrentPlayerPostionY = Singleton<PlayerController>.Instance.GetPlayerPosition().y - Singleton<PlayerController>.Instance.GetPlayerColliderOffset().y,
            };

            // JsonUtility only writes fields it can serialize (public or [SerializeField], of
            // Unity-serializable types); anything else in SaveGameData is left out of the file.
            string data = JsonUtility.ToJson(saveGameData);
            string encryptedData = EncryptString(data, m_EncryptionKey);

            // Overwrites any existing file of that name; IO errors propagate as exceptions rather
            // than turning the result false.
            File.WriteAllText(GetSavePath(name), encryptedData);

            // Reached only after a successful write, so the method never returns false.
            return true;
        }
        /// <summary>
        /// Load the game with the data stored with the string name.
        /// </summary>
        /// <param name="name"></param>
        public void LoadGame(string name)
        {
            //Save last .sav file played to load it at next start up
            PlayerPrefs.SetString("CurrentSave", name);

            // Stripped before the existence check because DoesSaveGameExist does not strip the
            // suffix itself.
            name = name.Replace(".sav", string.Empty);

            // A missing file returns silently: flags and m_SaveGameData keep their old values and
            // SaveLoaded is not raised, although the CurrentSave preference has already been
            // overwritten.
            if (!DoesSaveGameExist(name))
                return;

            string encryptedData = File.ReadAllText(GetSavePath(name));
            string decryptedData = DecryptString(encryptedData, m_EncryptionKey);

            m_SaveGameData = new SaveGameData();
            // The fresh instance above is replaced at once by the one FromJson creates.
            m_SaveGameData = JsonUtility.FromJson<SaveGameData>(decryptedData);

            // Only these three flags are restored here; every other part of the save is applied by
            // SaveLoaded subscribers.
            m_hasLeftHouse = m_SaveGameData.PlayerHasLeftHouse;
            m_canSaveAnywhere = m_SaveGameData.PlayerCanSaveAnywhere;
            m_isPlayerMale = m_SaveGameData.IsPlayerGenderMale;

            //OBSERVER PATTERN INVOKE SAVE LOADED
            if (SaveLoaded != null)
            {
                // Subscribers run synchronously here, in subscription order, all receiving the
                // same data object.
                SaveLoaded(m_SaveGameData);
            }
        }

        /// <summary>
        /// Reads and decrypts a save without touching PlayerPrefs, the flags or SaveLoaded, yet
        /// still replaces m_SaveGameData, so GetLoadedSave returns this file afterwards; with no
        /// existence check, a missing file throws FileNotFoundException from File.ReadAllText.
        /// </summary>
        public SaveGameData DeserializeGameFile(string name)
        {
            name = name.Replace(".sav", string.Empty);

            string encryptedData = File.ReadAllText(GetSavePath(name));
            string decryptedData = DecryptString(encryptedData, m_EncryptionKey);

            m_SaveGameData = new SaveGameData();
            m_SaveGameData = JsonUtility.FromJson<SaveGameData>(decryptedData);

            return m_SaveGameData;
        }

        /// <summary>
        /// Return the current save game data.
        /// </summary>
        /// <returns></returns>
        public SaveGameData GetLoadedSave()
        {
            return m_SaveGameData;
        }


        /// <summary>
        /// Delete the save game data stored in the string name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool DeleteSaveGame(string name)
        {
            name = name.Replace(".sav", string.Empty);

            try
            {
                // File.Delete does not throw when the file is absent, so deleting a name that was
                // never saved still returns true; false comes only from exceptions such as IO or
                // permission errors.
                File.Delete(GetSavePath(name));
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Checker of the string name. 
        /// Return true if exists.
        /// Return false otherwise.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool DoesSaveGameExist(string name)
        {
            // Expects the bare name: passing "slot1.sav" here checks for "slot1.sav.sav".
            return File.Exists(GetSavePath(name));
        }

        /// <summary>
        /// Get all save files in the path defuned in GetSavePath
        /// </summary>
        /// <returns></returns>
        public string[] GetAllSaveFileNames()
        {
            // Returns full paths, newest write first. Passing one back to the other methods works
            // because Path.Combine returns its second argument unchanged when that argument is
            // rooted, so GetSavePath rebuilds the same full path.
            return Directory.GetFiles(Application.persistentDataPath, "*.sav").OrderByDescending(d => new FileInfo(d).LastWriteTime).ToArray<string>();
        }

        #region Encryption
        /// <summary>
        /// Rewrites the file in place as plain JSON; LoadGame on that file then fails in
        /// Convert.FromBase64String until EncryptFile is run on it.
        /// </summary>
        public void DecryptFile(string name)
        {
            name = name.Replace(".sav", string.Empty);
            string encryptedData = File.ReadAllText(GetSavePath(name));
            string decryptedData = DecryptString(encryptedData, m_EncryptionKey);
            File.WriteAllText(GetSavePath(name), decryptedData);
        }

        /// <summary>
        /// Encrypts the file's current text in place; on a file that is already encrypted it adds a
        /// second layer, which a single DecryptString does not undo.
        /// </summary>
        public void EncryptFile(string name)
        {
            name = name.Replace(".sav", string.Empty);
            string decryptedData = File.ReadAllText(GetSavePath(name));
            string encryptedData = EncryptString(decryptedData, m_EncryptionKey);
            File.WriteAllText(GetSavePath(name), encryptedData);
        }

        /// <summary>
        /// UTF-8 bytes of the message are encrypted with TripleDES using the 16-byte MD5 hash of
        /// the passphrase as key, ECB mode and PKCS7 padding, then Base64-encoded. Padding rounds
        /// up to the 8-byte block, e.g. 20 bytes of JSON become 24 encrypted bytes and 32 Base64
        /// characters; ECB uses no IV, so identical input always produces identical output.
        /// </summary>
        private string EncryptString(string Message, string Passphrase)
        {
            byte[] Results;
            UTF8Encoding UTF8 = new UTF8Encoding();

            MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(Passphrase));

            TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();

            TDESAlgorithm.Key = TDESKey;
            TDESAlgorithm.Mode = CipherMode.ECB;
            TDESAlgorithm.Padding = PaddingMode.PKCS7;
            byte[] DataToEncrypt = UTF8.GetBytes(Message);
            try
            {
                ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();
                Results = Encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
            }
            finally
            {
                // Clear runs in finally so both providers release their key material even when the
                // transform throws.
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }
            return Convert.ToBase64String(Results);

        }

        /// <summary>
        /// Mirror of EncryptString: Base64-decode, decrypt with the same key, mode and padding,
        /// decode as UTF-8. Text that is not Base64 throws FormatException; a wrong key normally
        /// fails the PKCS7 padding check with a CryptographicException.
        /// </summary>
        private string DecryptString(string Message, string Passphrase)
        {

            byte[] Results;
            UTF8Encoding UTF8 = new UTF8Encoding();

            MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
            byte[] TDESKey = HashProvider.ComputeHash(UTF8.GetBytes(Passphrase));

            TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();
            TDESAlgorithm.Key = TDESKey;
            TDESAlgorithm.Mode = CipherMode.ECB;
            TDESAlgorithm.Padding = PaddingMode.PKCS7;
            byte[] DataToDecrypt = Convert.FromBase64String(Message);

            try
            {
                ICryptoTransform Encryptor = TDESAlgorithm.CreateDecryptor();
                Results = Encryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
            }
            finally
            {
                TDESAlgorithm.Clear();
                HashProvider.Clear();
            }
            return UTF8.GetString(Results);
        }
        #endregion
        /// <summary>
        /// Get the path with the string saveName
        /// </summary>
        /// <param name="saveName"></param>
        /// <returns></returns>
        private string GetSavePath(string saveName)
        {
            // Adds the suffix and places the file in Application.persistentDataPath; the name is
            // not validated, so path separators in it reach Path.Combine unchanged.
            return Path.Combine(Application.persistentDataPath, saveName + ".sav");
        }

    }
}
