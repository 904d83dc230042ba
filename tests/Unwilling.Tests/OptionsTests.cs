/*
 * Drives the game through scripted input to check the options menu: the language row, then the
 * video, sound and credits rows, and which choices persist to the next start. Each test opens a
 * GameSession and reaches a row with ToOptions and OpenRow. It then asserts on the screen text,
 * Unity and FMOD state, and the singletons. Persistence is checked by opening a second GameSession
 * on the first one's DataPath while the first is still open, so the second start reads what the
 * first wrote.
 */
using System.IO;
using FMODUnity;
using Polyglot;
using UnityEngine;
using Unwilling.Ink;
using Unwilling.MenuSettings;
using Unwilling.Settings;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>The options (language, video, sound, credits), kept for the next start.</summary>
    public class OptionsTests
    {
        /// <summary>From the start to the options menu (main menu option 3), its first row selected.</summary>
        private static void ToOptions(GameSession game)
        {
            // Two DOWN presses from the first main menu entry land on the third; each wait lets a
            // move finish before the next input.
            game.ToMainMenu();
            game.Run("DOWN", "wait 0.5", "DOWN", "wait 0.5", "A", "wait 2");
        }

        /// <summary>From the options menu into its row (1 video, 2 sound, 3 credits).</summary>
        private static void OpenRow(GameSession game, int row)
        {
            // Each press moves one row down from the first, so row 2 takes two presses before A
            // opens the sound menu.
            for (int i = 0; i < row; i++)
            {
                game.Run("DOWN", "wait 0.5");
            }
            game.Run("A", "wait 2");
        }

        [Fact]
        public void LanguageChangesTheTextsAndTheStoryAndIsKeptForTheNextStart()
        {
            using (GameSession first = new GameSession())
            {
                ToOptions(first);
                // RIGHT on the first row switches the language, and the asserts expect Spanish in
                // both the menu texts and the Ink story strings read straight from their knots.
                first.Run("RIGHT", "wait 1");
                string screen = first.Look();
                Assert.Contains("\"Español\"", screen);
                Assert.Contains("\"Sonido\"", screen);
                Assert.Contains("Doris tuvo la última palabra.", InkManager.Instance.GetFirstStringFromKnot("ENDING_DORIS"));
                Assert.Contains("La última mañana. El banco está frío y la plaza, vacía.", InkManager.Instance.GetFirstStringFromKnot("BANCO_FINAL"));
                first.Run("B", "wait 2");
                Assert.Contains("\"Nueva partida\"", first.Look());
                Assert.Empty(first.Exceptions);

                // Reusing the first session's data path means this start must read Spanish back in
                // the menu, the Localization singleton and the story.
                using (GameSession second = new GameSession(first.DataPath))
                {
                    second.ToMainMenu();
                    Assert.Contains("\"Nueva partida\"", second.Look());
                    Assert.Equal(Language.Spanish, Localization.Instance.SelectedLanguage);
                    Assert.Contains("Doris tuvo la última palabra.", InkManager.Instance.GetFirstStringFromKnot("ENDING_DORIS"));
                }
            }
        }

        [Fact]
        public void VideoSaveAppliesTheSettingsAndTheNextStartReadsThemBack()
        {
            using (GameSession first = new GameSession())
            {
                ToOptions(first);
                OpenRow(first, 1);
                // 1920x1080 is the last distinct resolution: Right wraps to the first
                first.Run("RIGHT", "wait 0.5", "DOWN", "wait 0.5", "RIGHT", "wait 0.5", "DOWN", "wait 0.5", "LEFT", "wait 0.5", "DOWN", "wait 0.5", "RIGHT", "wait 0.5");
                // The screen already shows 1280x720 but Screen.width is still 1920, because
                // stepping the rows changes nothing until Save.
                Assert.Contains("\"1280x720\"", first.Look());
                Assert.Equal(1920, Screen.width);
                // The row below the last setting is Save, and only after A do the resolution,
                // windowed mode, vSync count 0 and effects off take hold.
                first.Run("DOWN", "wait 0.5", "A", "wait 2");
                Assert.Equal(new[] { 1280, 720 }, new[] { Screen.width, Screen.height });
                Assert.False(Screen.fullScreen);
                Assert.Equal(0, QualitySettings.vSyncCount);
                Assert.False(SettingsManager.Instance.Effects);
                Assert.Contains("\"Video\"", first.Look());

                using (GameSession second = new GameSession(first.DataPath))
                {
                    // These are checked before any menu opens, so the new start must apply the
                    // saved video settings by itself.
                    second.Run("wait 1");
                    Assert.Equal(new[] { 1280, 720 }, new[] { Screen.width, Screen.height });
                    Assert.False(Screen.fullScreen);
                    Assert.Equal(0, QualitySettings.vSyncCount);
                    ToOptions(second);
                    OpenRow(second, 1);
                    string screen = second.Look();
                    Assert.Contains("\"1280x720\"", screen);
                    Assert.DoesNotContain("\"Yes\"", screen);
                }
            }
        }

        [Fact]
        public void ResolutionWrapsBothWaysOverTheDistinctOnesAndBackKeepsTheOldOne()
        {
            using (GameSession game = new GameSession())
            {
                ToOptions(game);
                OpenRow(game, 1);
                string[] seen = new string[5];
                // Four LEFT presses from 1920x1080 give 1600x900, 1366x768 and 1280x720, then wrap
                // to 1920x1080; after each press the label is read through the view's private text
                // field.
                for (int i = 0; i < 4; i++)
                {
                    game.Run("LEFT", "wait 0.5");
                    seen[i] = GameSession.Field<UnityEngine.UI.Text>(GameSession.Find<OptionsVideoView>(), "m_resolutionsText").text;
                }
                // One RIGHT from 1920x1080 wraps forward to 1280x720, the first entry.
                game.Run("RIGHT", "wait 0.5");
                seen[4] = GameSession.Field<UnityEngine.UI.Text>(GameSession.Find<OptionsVideoView>(), "m_resolutionsText").text;
                Assert.Equal(new[] { "1600x900", "1366x768", "1280x720", "1920x1080", "1280x720" }, seen);

                // B leaves without saving, so the width stays 1920 and no Settings.json appears
                // under the data path.
                game.Run("B", "wait 2");
                Assert.Equal(1920, Screen.width);
                Assert.False(File.Exists(Path.Combine(game.DataPath, "Settings.json")));
            }
        }

        [Fact]
        public void SoundVolumesSetTheVcasAndBackKeepsThemForTheNextStart()
        {
            using (GameSession first = new GameSession())
            {
                ToOptions(first);
                OpenRow(first, 2);
                // Each hold lowers one slider, with a DOWN between holds: master for 1 s, music
                // for 2 s and SFX for 0.5 s. The expected 0.85, 0.70 and 0.925 each fall below 1
                // by 0.15 per second held.
                first.Run("hold LEFT 1", "DOWN", "wait 0.5", "hold LEFT 2", "DOWN", "wait 0.5", "hold LEFT 0.5");
                // The third argument is the number of decimal places compared, so float drift past
                // three places is ignored.
                Assert.Equal(0.85f, SettingsManager.Instance.MasterVolume, 3);
                Assert.Equal(0.70f, SettingsManager.Instance.MusicVolume, 3);
                Assert.Equal(0.925f, SettingsManager.Instance.SFXVolume, 3);
                // A VCA's volume is master times its own slider: music is 0.85 × 0.70 = 0.595, and
                // SFX is 0.85 × 0.925 = 0.78625.
                Assert.Equal(0.85f * 0.70f, RuntimeManager.VcaVolume("vca:/Music"), 3);
                Assert.Equal(0.85f * 0.925f, RuntimeManager.VcaVolume("vca:/SFX"), 3);
                // A on a slider leaves the menu open
                first.Run("A", "wait 1");
                // The slider still reads 0.70 after A, and B then leaves with no separate Save
                // step, yet the second start still has the volumes.
                Assert.Contains("[Music_Volume 0.70]", first.Look());
                first.Run("B", "wait 2");

                using (GameSession second = new GameSession(first.DataPath))
                {
                    // Three seconds in, the InitVideoAudio object's AudioSource must play at the
                    // music VCA's 0.595.
                    second.Run("wait 3");
                    Assert.Equal(0.85f * 0.70f, RuntimeManager.VcaVolume("vca:/Music"), 3);
                    Assert.Equal(0.85f * 0.925f, RuntimeManager.VcaVolume("vca:/SFX"), 3);
                    Assert.Equal(0.85f * 0.70f, GameSession.Find<InitVideoAudio>().GetComponent<AudioSource>().volume, 3);
                }
            }
        }

        [Fact]
        public void CreditsSpeedUpPauseAndLeaveToTheTitle()
        {
            using (GameSession game = new GameSession())
            {
                ToOptions(game);
                OpenRow(game, 3);
                game.Run("wait 1");
                Assert.Contains("Credits", GameSession.LoadedScenes);
                Assert.DoesNotContain("Start_Menu", GameSession.LoadedScenes);
                Assert.Contains(RuntimeManager.Instances, i => i.Path == "event:/Music/Credits");
                Transform content = GameSession.Find<UnityEngine.UI.ScrollRect>().content;

                // Speed is the rise of the scroll content's local y over one second; normal is the
                // baseline.
                float before = content.localPosition.y;
                game.Run("wait 1");
                float normal = content.localPosition.y - before;
                // A doubles the scroll speed, and the check compares to one decimal place.
                game.Run("A");
                before = content.localPosition.y;
                game.Run("wait 1");
                Assert.Equal(2f * normal, content.localPosition.y - before, 1);
                before = content.localPosition.y;
                // Holding X pauses the scroll, so over one held second it may move at most a tenth
                // of normal.
                game.Run("hold X 1");
                Assert.InRange(content.localPosition.y - before, 0f, normal / 10f);

                game.Run("B", "wait 8");
                Assert.DoesNotContain("Credits", GameSession.LoadedScenes);
                Assert.Contains("\"Press start\"", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void CreditsThatReachTheirEndGoBackToTheTitleByThemselves()
        {
            using (GameSession game = new GameSession())
            {
                ToOptions(game);
                OpenRow(game, 3);
                // The closing line is absent at 10 s but shown by 18 s, and by 30 s the credits
                // have closed by themselves and the title is back.
                game.Run("wait 10");
                Assert.DoesNotContain("\"Thanks for playing\"", game.Look());
                game.Run("wait 8");
                Assert.Contains("\"Thanks for playing\"", game.Look());
                game.Run("wait 12");
                Assert.DoesNotContain("Credits", GameSession.LoadedScenes);
                Assert.Contains("\"Press start\"", game.Look());
            }
        }
    }
}
