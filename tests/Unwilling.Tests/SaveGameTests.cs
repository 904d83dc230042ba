/*
 * Drives a GameSession with scripted input ("A", "DOWN", "wait 3", "type …", "hold …") and then
 * checks the loaded scenes, PlayerPrefs, the game's singletons and the .sav files in the session's
 * DataPath. The helpers chain into the flows the tests share. NewGame fills in the passport, and
 * WakeUp clicks through the dream until Rich_a3 loads. SaveAndExit goes back to the title through
 * the pause menu, and Keep copies the data folder so that a second GameSession can start from it.
 * Read and Decrypt turn a .sav file back into SaveGameData, so the tests check what was written to
 * disk and not only what the screen shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Interior;
using Unwilling.Inventory;
using Unwilling.LoadMenu;
using Unwilling.Menu;
using Unwilling.Save;
using Unwilling.Timer;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>The new game, saving, continuing, loading and deleting a saved game.</summary>
    public class SaveGameTests
    {
        /// <summary>
        /// The file name is the player's name plus the save index: the first game gives Ana0, and
        /// SaveIndexAux moves on to 1. "Ana!?" comes back as "Ana" because the punctuation is
        /// dropped. The two RIGHT keys move the photo and pronoun choices off their defaults, and
        /// this pronoun reaches the story as "el" and the save as "MAN".
        /// </summary>
        [Fact]
        public void NewGameSavesThePassportAndWakesInArthursBed()
        {
            using (GameSession game = new GameSession())
            {
                // NewGame reads m_canContinue from the MainMenuController it finds, so the menu
                // has to be loaded before it runs.
                game.ToMainMenu();
                NewGame(game, "Ana!?", "RIGHT", "RIGHT");

                Assert.Contains("Intro_Dream", GameSession.LoadedScenes);
                // The save file already exists before WakeUp, so the new game writes it on its way
                // into the dream.
                Assert.True(File.Exists(Path.Combine(game.DataPath, "Ana0.sav")));
                Assert.Equal("Ana0", PlayerPrefs.GetString("CurrentSave"));
                Assert.Equal(1, PlayerPrefs.GetInt("SaveIndexAux"));
                Assert.Equal("Ana", InkManager.Instance.GetVarState("PLAYER_NAME"));
                Assert.Equal("el", InkManager.Instance.GetVarState("pronombre"));
                Assert.True(SaveGameManager.Instance.IsPlayerMale);
                Assert.Equal("MAN", SaveGameManager.Instance.PlayerPronoun);
                // saveAnywhere is left false, so NewGame leaves the saving mode on its first
                // entry, and that entry does not allow saving anywhere.
                Assert.False(SaveGameManager.Instance.CanSaveAnywhere);

                WakeUp(game);
                PlayerInitPlacer bed = GameSession.Find<PlayerInitPlacer>();
                // The transform's position is offset from the feet by the collider offset, while
                // the bed placer marks where the feet go. The sum of the two is therefore what
                // must equal the placer's position.
                Vector3 feet = PlayerController.Instance.transform.position + (Vector3)PlayerController.Instance.GetPlayerColliderOffset();
                Assert.Equal(bed.transform.position, feet);
                Assert.Equal(InteriorManager.InteriorToTransition.ARTHUR_HOME, PlayerController.Instance.CurrentInterior);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
                // The file is read again after waking, and by then it must already hold the
                // house's quadrant.
                Assert.Equal("Rich_a3", Read(game, "Ana0").CurrentSceneQuadrant);
                // game.Exceptions collects whatever the game threw during the session, so an empty
                // list means the whole flow ran without one.
                Assert.Empty(game.Exceptions);
            }
        }

        /// <summary>
        /// The file is decrypted here rather than by the game's own loader, so the test fixes the
        /// on-disk format as well as the values. 8 * 3600f = 28800 seconds is 08:00, the first
        /// day's starting time. 300 and day 1 are the values a new game starts with.
        /// </summary>
        [Fact]
        public void SaveAndExitWritesTheGameEncryptedWithTheKeysMd5()
        {
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                NewGame(game, "Cleo", saveAnywhere: true);
                WakeUp(game);
                // One second of walking right moves the player off the spawn point, so the stored
                // X shows the position at the time of the save.
                game.Run("hold RIGHT 1", "wait 0.5");
                Vector2 place = PlayerController.Instance.GetPlayerPosition();
                SaveAndExit(game);

                string text = File.ReadAllText(Path.Combine(game.DataPath, "Cleo0.sav"));
                SaveGameData data = JsonUtility.FromJson<SaveGameData>(Decrypt(text));
                Assert.Equal("Cleo", data.PlayerName);
                // No pronoun key is passed, so the default choice is kept, and it is stored as
                // "WOMAN".
                Assert.Equal("WOMAN", data.ProNoun);
                Assert.True(data.PlayerCanSaveAnywhere);
                Assert.Equal(300, data.Money);
                Assert.Equal(1, data.GameDay);
                Assert.Equal(8 * 3600f, data.DayTime);
                Assert.Equal("Rich_a3", data.CurrentSceneQuadrant);
                Assert.Equal(place.x, data.CurrentPlayerPostionX);
                Assert.Contains("\"PLAYER_NAME\":\"Cleo\"", data.StoryState);
                // Only the title scene and the two persistent ones stay loaded after Save and
                // exit.
                Assert.Equal(new[] { "DontDestroyOnLoad", "PersistentGameObjects", "Start_Menu" }, GameSession.LoadedScenes);
            }
        }

        /// <summary>
        /// The test runs two sessions on one data folder. The first session saves a game that was
        /// changed by hand, and Keep copies its files. The second session starts from that copy and
        /// presses Continue.
        /// </summary>
        [Fact]
        public void ContinuePutsThePlayerWhereTheSaveLeftHimWithHisNameAndMoney()
        {
            string folder;
            Vector2 place;
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                NewGame(game, "Dora", saveAnywhere: true);
                WakeUp(game);
                // Out in the street at half past ten, after a purchase and with a note for the day
                SaveGameManager.Instance.HasLeftHouse = true;
                PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.EXTERIOR);
                PlayerController.Instance.transform.position = new Vector3(-6f, 4f, 0f);
                place = PlayerController.Instance.GetPlayerPosition();
                InventoryModel.Instance.Money = 120;
                GlobalTime.Instance.SetHourAndMinutes(10, 30);
                DailyNotesManager.Instance.AddDailyNote("NOTE_BAKERY");
                // NotesToReadToday, the list compared after loading, is checked only after this
                // call, so the note added above must have reached it by then.
                DailyNotesManager.Instance.CheckNewDayNotes();
                SaveAndExit(game);
                // The copy is made inside the using block, while game.DataPath still belongs to a
                // live session.
                folder = Keep(game);
            }

            using (GameSession game = new GameSession(folder))
            {
                game.ToMainMenu();
                // With a current save, Continue is the first menu entry, so a single A starts it,
                // without the DOWN that NewGame adds.
                Assert.Contains("\"Continue\"", game.Look());
                game.Run("A", "wait 8");

                Assert.Contains("Rich_a3", GameSession.LoadedScenes);
                Assert.DoesNotContain("Start_Menu", GameSession.LoadedScenes);
                Assert.Equal("Dora", PlayerController.Instance.GetPlayerName());
                Assert.Equal(120, InventoryModel.Instance.Money);
                // The game was saved at 10:30, so the hour must come back as 10. The minutes are
                // not checked.
                Assert.Equal(1, GlobalTime.Instance.GameDay);
                Assert.Equal(10, GlobalTime.Instance.GameHours);
                Assert.Equal(new List<string> { "NOTE_BAKERY" }, DailyNotesManager.Instance.NotesToReadToday);
                Assert.Equal(place, PlayerController.Instance.GetPlayerPosition());
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
                Assert.Empty(game.Exceptions);
            }
        }

        /// <summary>
        /// TwoSavedGames sets Ana0.sav one minute older than Bob1.sav, so newest first means Bob1
        /// and then Ana0.
        /// </summary>
        [Fact]
        public void LoadListsTheSavesNewestFirstAndLoadsTheOneChosen()
        {
            using (GameSession game = new GameSession(TwoSavedGames()))
            {
                game.ToMainMenu();
                // From Continue at the top, two DOWN presses reach Load game, and the final wait
                // lets the list of saves fill.
                game.Run("DOWN", "wait 0.5", "DOWN", "wait 0.5", "A", "wait 3");
                List<LoadGameModel.RuntimeSavedFiles> list = GameSession.Field<List<LoadGameModel.RuntimeSavedFiles>>(GameSession.Find<LoadGameModel>(), "m_listOfSavedGames");
                Assert.Equal(new[] { "Bob1", "Ana0" }, list.Select(f => f.saveFileName));
                string screen = game.Look();
                Assert.Contains("\"Bob\"", screen);
                // The entry shows day 1 and the hour in the list's own spacing: two spaces after
                // the day, and spaces around the colon.
                Assert.Contains("\"1  08 : 00\"", screen);

                // DOWN moves from Bob1 to Ana0, and A opens that entry's options, where Load is
                // selected first.
                game.Run("DOWN", "wait 1", "A", "wait 1");
                Assert.Contains("\"Load\"", game.Look());
                game.Run("A", "wait 8");
                Assert.Contains("Rich_a3", GameSession.LoadedScenes);
                Assert.Equal("Ana", PlayerController.Instance.GetPlayerName());
                // Loading a save makes it the current one in PlayerPrefs, replacing Bob1.
                Assert.Equal("Ana0", PlayerPrefs.GetString("CurrentSave"));
                Assert.Equal(InteriorManager.InteriorToTransition.ARTHUR_HOME, PlayerController.Instance.CurrentInterior);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void DeleteAsksToConfirmThenRemovesTheFile()
        {
            using (GameSession game = new GameSession(TwoSavedGames()))
            {
                game.ToMainMenu();
                // The keys go to Load game and then open Bob1's options. RIGHT moves from Load to
                // the delete option, and A asks for confirmation.
                game.Run("DOWN", "wait 0.5", "DOWN", "wait 0.5", "A", "wait 3", "A", "wait 1", "RIGHT", "wait 1", "A", "wait 1");
                Assert.Contains("\"Delete this game?\"", game.Look());

                // "No" first, then "Yes"
                game.Run("A", "wait 1");
                Assert.True(File.Exists(Path.Combine(game.DataPath, "Bob1.sav")));
                // A opens the question again, DOWN moves to "Yes", and A confirms. The longer wait
                // gives the file time to be removed and the list time to be rebuilt.
                game.Run("A", "wait 1", "DOWN", "wait 1", "A", "wait 3");
                Assert.False(File.Exists(Path.Combine(game.DataPath, "Bob1.sav")));
                List<LoadGameModel.RuntimeSavedFiles> list = GameSession.Field<List<LoadGameModel.RuntimeSavedFiles>>(GameSession.Find<LoadGameModel>(), "m_listOfSavedGames");
                // The model's own list is rebuilt without the deleted entry, so the removal goes
                // further than the screen.
                Assert.Equal(new[] { "Ana0" }, list.Select(f => f.saveFileName));

                // Back in the main menu there is nothing to continue: the current save was the one deleted
                game.Run("B", "wait 3");
                Assert.DoesNotContain("\"Continue\"", game.Look());
                Assert.Contains("\"Load game\"", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        /// <summary>
        /// The name field takes letters, digits and spaces. B at the pronoun clears the name, and
        /// LEFT from the first pronoun wraps to the last.
        /// </summary>
        [Fact]
        public void TheNameKeepsLettersDigitsAndSpacesBStepsBackAndThePronounWraps()
        {
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                // In a fresh folder there is nothing to continue, so the first A is New game and
                // the second A passes the photo. The "type" command then writes the name, and the
                // hyphen, the apostrophe and "!" are dropped on the way.
                game.Run("A", "wait 3", "A", "wait 3", "type Mary-Ann O'Neil 2!", "wait 0.5");
                Assert.Contains("\"MaryAnn ONeil 2\"", game.Look());

                // B at the pronoun steps back to the name, written anew
                game.Run("START", "wait 3", "B", "wait 2");
                Assert.DoesNotContain("\"MaryAnn ONeil 2\"", game.Look());
                // After "type Zoe 2" and START, LEFT wraps from the first pronoun to the last,
                // which the story stores as "elle". The rest is NewGame's closing sequence.
                game.Run("type Zoe 2", "START", "wait 3", "LEFT", "wait 1", "A", "wait 2", "A", "wait 2", "A", "wait 6", "A", "wait 1", "A", "wait 5");
                Assert.Equal("Zoe 2", PlayerController.Instance.GetPlayerName());
                Assert.Equal("elle", InkManager.Instance.GetVarState("pronombre"));
                // The space stays in the file name: "Zoe 2" plus save index 0.
                Assert.True(File.Exists(Path.Combine(game.DataPath, "Zoe 20.sav")));
            }
        }

        [Fact]
        public void AContinueThatCantBeReadLeavesThePlayerInTheMenu()
        {
            // The test builds a folder by hand with a .sav that is not Base64 and a
            // PlayerPrefs.json naming it as the current save, so the menu offers Continue for a
            // file that cannot be read.
            string folder = Path.Combine(Path.GetTempPath(), "unwilling-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Broken.sav"), "this is not a saved game");
            File.WriteAllText(Path.Combine(folder, "PlayerPrefs.json"), "{\"CurrentSave\":\"Broken\"}");
            using (GameSession game = new GameSession(folder))
            {
                game.ToMainMenu();
                game.Run("A", "wait 5");
                // Convert.FromBase64String throws FormatException for this text. The test only
                // needs the exception in the log and the game still in the menu.
                Assert.Contains(game.Log, l => l.Contains("FormatException"));
                Assert.DoesNotContain("Rich_a3", GameSession.LoadedScenes);
                Assert.Contains("\"Continue\"", game.Look());
            }
        }

        /// <summary>From the main menu through the passport (a photo, the name, a pronoun, the saving mode, the
        /// signature) and the intro video, skipped, into the dream.</summary>
        private static void NewGame(GameSession game, string name, string photo = null, string pronoun = null, bool saveAnywhere = false)
        {
            // The commands are collected into one list so that the optional steps are only added
            // when asked for, and then run in a single call.
            List<string> commands = new List<string>();
            // m_canContinue is read by reflection. When it is true, Continue is the first entry
            // and a DOWN is needed to reach New game, as in TwoSavedGames' second game.
            if (GameSession.Field<bool>(GameSession.Find<MainMenuController>(), "m_canContinue"))
            {
                commands.AddRange(new[] { "DOWN", "wait 0.5" });
            }
            commands.AddRange(new[] { "A", "wait 3" });
            if (photo != null)
            {
                // photo is a direction key that moves the photo choice, and null keeps the first
                // photo.
                commands.AddRange(new[] { photo, "wait 2" });
            }
            // A moves from the photo to the name, "type" writes it and START confirms it.
            commands.AddRange(new[] { "A", "wait 3", "type " + name, "START", "wait 3" });
            if (pronoun != null)
            {
                commands.AddRange(new[] { pronoun, "wait 1" });
            }
            // A confirms the pronoun, whether it is the default or the one moved to.
            commands.AddRange(new[] { "A", "wait 2" });
            if (saveAnywhere)
            {
                // DOWN moves the saving mode to its second entry, the one that allows saving
                // anywhere.
                commands.AddRange(new[] { "DOWN", "wait 1" });
            }
            // The last four A presses go through the remaining passport screens and the skipped
            // video into the dream, and each is followed by the time its screen needs.
            commands.AddRange(new[] { "A", "wait 2", "A", "wait 6", "A", "wait 1", "A", "wait 5" });
            game.Run(commands.ToArray());
        }

        /// <summary>Through the dream's conversation (A to go on) until Arthur wakes in his house.</summary>
        private static void WakeUp(GameSession game)
        {
            // The loop stops as soon as Rich_a3 is loaded and allows at most 20 presses. A
            // conversation that never ends then fails the later asserts instead of hanging the
            // test.
            for (int i = 0; i < 20 && !GameSession.LoadedScenes.Contains("Rich_a3"); i++)
            {
                game.Run("A", "wait 1.5");
            }
            // The scene shows up in LoadedScenes before the player is placed, so the extra wait
            // lets the placing finish before tests read the position.
            game.Run("wait 6");
        }

        /// <summary>The pause menu's third option, then back to the title.</summary>
        private static void SaveAndExit(GameSession game)
        {
            // START opens the pause menu, and two DOWN presses reach its third option. The
            // 12-second wait covers the save and the return to the title.
            game.Run("START", "wait 2", "DOWN", "wait 1", "DOWN", "wait 1", "A", "wait 12");
        }

        /// <summary>A copy of the session's data folder, for the next run.</summary>
        private static string Keep(GameSession game)
        {
            // Every call gets a new random folder under the temp path, so runs never share files.
            string copy = Path.Combine(Path.GetTempPath(), "unwilling-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(copy);
            foreach (string file in Directory.GetFiles(game.DataPath))
            {
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
                // The last write time is set again from the source, because the load list orders
                // saves by that time and the copy must keep the same order.
                File.SetLastWriteTimeUtc(Path.Combine(copy, Path.GetFileName(file)), File.GetLastWriteTimeUtc(file));
            }
            return copy;
        }

        /// <summary>A data folder with two new games: Ana's, then Bob's (the current save).</summary>
        private static string TwoSavedGames()
        {
            using (GameSession game = new GameSession())
            {
                game.ToMainMenu();
                NewGame(game, "Ana");
                WakeUp(game);
                // Out of the house before leaving the game: the next new game starts at home all the same
                game.Run("hold DOWN 0.6", "hold RIGHT 0.3", "A", "wait 4", "A", "wait 1");
                SaveAndExit(game);
                game.Run("A", "wait 2");
                NewGame(game, "Bob");
                // The index counts across names, not per name: the second game is Bob1, and
                // SaveIndexAux moves to 2.
                Assert.Equal("Bob1", PlayerPrefs.GetString("CurrentSave"));
                Assert.Equal(2, PlayerPrefs.GetInt("SaveIndexAux"));
                WakeUp(game);
                Assert.Equal("Rich_a3", Read(game, "Bob1").CurrentSceneQuadrant);
                // Ana0.sav is moved one minute back, so the two saves never share a write time and
                // Bob1 always sorts first.
                File.SetLastWriteTimeUtc(Path.Combine(game.DataPath, "Ana0.sav"), DateTime.UtcNow.AddMinutes(-1));
                return Keep(game);
            }
        }

        private static SaveGameData Read(GameSession game, string name)
        {
            // name is given without the extension: "Bob1" reads Bob1.sav.
            return JsonUtility.FromJson<SaveGameData>(Decrypt(File.ReadAllText(Path.Combine(game.DataPath, name + ".sav"))));
        }

        /// <summary>The save file's text: Base64 of TripleDES (ECB, PKCS7) keyed by the MD5 of "unwilling".</summary>
        private static string Decrypt(string text)
        {
            using (TripleDES des = TripleDES.Create())
            {
                // MD5 yields 16 bytes, a key length that TripleDES accepts.
                des.Key = MD5.HashData(Encoding.UTF8.GetBytes("unwilling"));
                // ECB takes no IV, and each 8-byte block is decrypted on its own.
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                byte[] data = Convert.FromBase64String(text);
                // The whole text is decrypted in one TransformFinalBlock call, which also strips
                // the PKCS7 padding. A file that is not Base64 fails earlier, in FromBase64String.
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
