using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Ink;
using Unwilling.Interlude;
using Unwilling.Inventory;
using Unwilling.Interior;
using Unwilling.Save;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.UI;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>What the days of a game go through: a new game for Ana, awake in Arthur's house, then the clock set
    /// near the hour that each test needs (as the hours of a whole day would bring it).</summary>
    internal static class Day
    {
        public static GameSession AtHome()
        {
            GameSession game = new GameSession();
            game.ToMainMenu();
            // The presses and waits follow the intro's screens one by one; a change to the intro's
            // texts or timing needs this list changed.
            game.Run("A", "wait 3", "A", "wait 3", "type Ana", "START", "wait 3", "A", "wait 2", "A", "wait 2", "A", "wait 6", "A", "wait 1", "A", "wait 5");
            // At most 20 presses, about 30 seconds. If Rich_a3 never loads, the FREE_ROAM
            // assertion fails.
            for (int i = 0; i < 20 && !GameSession.LoadedScenes.Contains("Rich_a3"); i++)
            {
                game.Run("A", "wait 1.5");
            }
            game.Run("wait 6");
            Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
            return game;
        }

        public static (int, int) Clock => (GlobalTime.Instance.GameHours, GlobalTime.Instance.GameMinutes);

        public static int Minutes => GlobalTime.Instance.GameHours * 60 + GlobalTime.Instance.GameMinutes;

        public static UIManager.UIState UI => UIManager.Instance.State;

        public static object Ink(string name) => InkManager.Instance.GetVarState(name);

        /// <summary>The clock a minute before the hour given, and the two seconds that bring it past.</summary>
        public static void At(GameSession game, int hour, int minute = 0)
        {
            // The hour's events are tested as the clock passes the mark, so the clock is set a
            // minute short. For minute 0 this passes -1 as the minutes. Two seconds of play carry
            // the clock over, at about a game minute per second.
            GlobalTime.Instance.SetHourAndMinutes(hour, minute - 1);
            game.Run("wait 2");
        }

        /// <summary>Waits until the screen shows the text.</summary>
        public static void See(GameSession game, string text)
        {
            // At most eight half-second waits, so four seconds, then the failure message shows the
            // whole screen.
            for (int i = 0; i < 8 && !game.Look().Contains(text); i++)
            {
                game.Run("wait 0.5");
            }
            Assert.True(game.Look().Contains(text), "Not on screen: " + text + "\n" + game.Look());
        }

        /// <summary>Presses A (a second apart) until the screen shows the text.</summary>
        public static void ReadUntil(GameSession game, string text)
        {
            for (int i = 0; i < 8 && !game.Look().Contains(text); i++)
            {
                game.Run("A", "wait 1");
            }
            Assert.True(game.Look().Contains(text), "Not on screen: " + text + "\n" + game.Look());
        }

        /// <summary>Presses A until the text on screen is read and the player walks again.</summary>
        public static void Read(GameSession game)
        {
            // The loop stops only when both the UI is off and the player roams, but the assertion
            // checks only the UI.
            for (int i = 0; i < 8 && (UI != UIManager.UIState.OFF || PlayerController.Instance.State != PlayerController.PlayerState.FREE_ROAM); i++)
            {
                game.Run("A", "wait 1");
            }
            Assert.Equal(UIManager.UIState.OFF, UI);
        }

        /// <summary>Turns from where he wakes to the bed beside him, says yes to sleep, and goes through the night
        /// (A on every text) until the next day has begun; returns the screens seen on the way.</summary>
        public static string SleepInBed(GameSession game)
        {
            // The short hold assumes he stands where he wakes, with the bed up and to the left.
            game.Run("hold UP+LEFT 0.1", "wait 0.5");
            return Night(game);
        }

        /// <summary>Presses A a second apart until the next day has begun; returns the screens seen on the way.</summary>
        public static string Night(GameSession game)
        {
            int day = GlobalTime.Instance.GameDay;
            string seen = "";
            // At most 40 presses. Every screen is kept so that banners shown only briefly, such as
            // the day's name, can be found by the caller.
            for (int i = 0; i < 40 && GlobalTime.Instance.GameDay == day; i++)
            {
                game.Run("A", "wait 1");
                seen += game.Look();
            }
            Assert.Equal(day + 1, GlobalTime.Instance.GameDay);
            // The two seconds let the morning settle before the caller checks state.
            game.Run("wait 2");
            return seen;
        }

        /// <summary>
        /// This reads the autosave straight from the CurrentSave key in PlayerPrefs, not from the
        /// live game.
        /// </summary>
        public static SaveGameData Autosave => SaveGameManager.Instance.DeserializeGameFile(PlayerPrefs.GetString("CurrentSave"));
    }

    /// <summary>The clock; tiredness, sleep and the new day; deferred events; daily notes and interludes.</summary>
    public class DaysTests
    {
        private static void AssertAngle(float expected, float actual)
        {
            // Euler angles read back in 0..360, so -300° comes back as 60°; the difference taken
            // into 0..360 lets a match land near 0 or near 360. For example, 60 - (-300) = 360
            // gives 0.
            float difference = ((actual - expected) % 360f + 360f) % 360f;
            Assert.True(difference < 0.01f || difference > 359.99f, "expected " + expected + "°, was " + actual + "°");
        }

        [Fact]
        public void TheClockRunsInFreeRoamAndStopsInTheCoatAndInThePause()
        {
            using (GameSession game = Day.AtHome())
            {
                GlobalTime.Instance.SetHourAndMinutes(9, 30.5f);
                game.Run("wait 0.1");
                TownHallClock townHall = GameSession.Find<TownHallClock>();
                AssertAngle(-300f, GameSession.Field<Transform>(townHall, "m_needleHours").localEulerAngles.z);
                // The half minute does not move this needle: 30 minutes give -6 × 30 = -180°.
                AssertAngle(-180f, GameSession.Field<Transform>(townHall, "m_needleMinutes").localEulerAngles.z);

                game.Run("wait 20");
                // About a game minute goes by per second of free roam: 30.5 plus 20 makes 50.5,
                // which reads as (9, 50).
                Assert.Equal((9, 50), Day.Clock);

                // The coat's watch tells the time, which stands still while the coat is open
                game.Run("Y", "wait 2");
                (int hours, int minutes) = Day.Clock;
                InventoryWatch watch = GameSession.Find<InventoryWatch>();
                // The watch turns -30° per whole hour and -6° per minute. At 9:50 that is -270°
                // and -300°.
                AssertAngle(-30f * hours, GameSession.Field<RectTransform>(watch, "m_needleHours").localEulerAngles.z);
                AssertAngle(-6f * minutes, GameSession.Field<RectTransform>(watch, "m_needleMinutes").localEulerAngles.z);
                game.Run("wait 10");
                Assert.Equal((hours, minutes), Day.Clock);
                game.Run("B", "wait 3", "wait 5");
                Assert.True(Day.Minutes > hours * 60 + minutes);

                // The pause stops it too, and tells the story the time
                game.Run("START", "wait 1");
                (hours, minutes) = Day.Clock;
                game.Run("wait 10");
                Assert.Equal((hours, minutes), Day.Clock);
                Assert.Equal(hours, Day.Ink("tiempo_horas"));
                Assert.Equal(minutes, Day.Ink("tiempo_minutos"));
                game.Run("A", "wait 2", "wait 5");
                Assert.True(Day.Minutes > hours * 60 + minutes);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void TiredAtTenArthurSleepsInHisBedAndTheNewDayIsSaved()
        {
            using (GameSession game = Day.AtHome())
            {
                Day.At(game, 22);
                Day.See(game, "\"It's getting late. I should go home to bed.\"");
                Day.Read(game);
                Assert.Equal(1, Day.Ink("TIRED"));

                game.Run("hold UP+LEFT 0.1", "wait 0.5");
                Day.ReadUntil(game, "\"Go to sleep\"");
                // Eleven strikes while he chooses: that tiredness is for tonight, not for the morning
                Day.At(game, 23);
                Day.ReadUntil(game, "\"Arthur sleeps. The city goes on without him until the morning.\"");
                Assert.Contains("event:/SFX/Sleep/Home", FMODUnity.RuntimeManager.OneShots);
                Day.ReadUntil(game, "\"Tuesday 2\"");
                game.Run("wait 5");

                Assert.Equal(2, GlobalTime.Instance.GameDay);
                Assert.Equal(8, GlobalTime.Instance.GameHours);
                Assert.False(GlobalTime.Instance.IsTimePaused);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
                Assert.Equal(UIManager.UIState.OFF, Day.UI);
                Assert.True(Vector2.Distance(GameSession.Find<PlayerInitPlacer>().transform.position, PlayerController.Instance.GetPlayerPosition()) < 0.001f);
                Assert.Equal(2, Day.Ink("day"));
                Assert.Equal(0, Day.Ink("TIRED"));
                Assert.Contains("event:/SFX/WakeUp/Home", FMODUnity.RuntimeManager.OneShots);

                SaveGameData save = Day.Autosave;
                Assert.Equal(2, save.GameDay);
                // Day time is stored in seconds: 8 × 3600 = 28800 for eight o'clock.
                Assert.Equal(8 * 3600f, save.DayTime);
                Assert.False(save.PlayerHasLeftHouse);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void TirednessWaitsForTheTextOnScreenAndQueuedEventsRunOneByOne()
        {
            using (GameSession game = Day.AtHome())
            {
                // Ten o'clock strikes while Arthur looks at his bed: he is tired once that text is read
                GlobalTime.Instance.SetHourAndMinutes(21, 58.5f);
                game.Run("hold UP+LEFT 0.1", "wait 0.5", "A", "wait 3");
                Assert.Equal(22, GlobalTime.Instance.GameHours);
                Assert.Contains("\"Henry's old bed. It's too early to sleep.\"", game.Look());
                Assert.Equal(0, Day.Ink("TIRED"));
                Day.ReadUntil(game, "\"It's getting late. I should go home to bed.\"");
                Assert.Equal(1, Day.Ink("TIRED"));
                Day.Read(game);

                // Two events queued while a text is open (each stops the player for its own text, as the game's do):
                // the first runs once that text is read, the second once the first's is
                List<string> ran = new List<string>();
                // The test opens a text the way the game's events do, so the events added next are
                // held until it is read and are not run at once.
                PlayerController.Instance.StopPlayer();
                UIManager.Instance.StartJustText("SLEEPING_IN_BED");
                foreach (string knot in new[] { "CIUDAD_SONADA", "SLEEP_IN_THE_STREETS" })
                {
                    // The lambda captures the foreach variable, which is a fresh one per
                    // iteration, so each event records its own knot and not the last.
                    TimedEventsManager.Instance.AddEvent(() =>
                    {
                        ran.Add(knot);
                        PlayerController.Instance.StopPlayer();
                        UIManager.Instance.StartJustText(knot);
                    });
                }
                game.Run("wait 2");
                Assert.Empty(ran);
                Day.ReadUntil(game, "\"Arthur dreams of the city. Every street of it is his, and every street is empty.\"");
                Assert.Equal(new[] { "CIUDAD_SONADA" }, ran);
                Day.ReadUntil(game, "\"Arthur sleeps. He wakes at home, and can't remember the way back.\"");
                Assert.Equal(new[] { "CIUDAD_SONADA", "SLEEP_IN_THE_STREETS" }, ran);
                Day.Read(game);
                // Once the last queued text is read, nothing is left waiting for a dialogue to
                // end.
                Assert.False(TimedEventsManager.Instance.WillEventsBeCalledAfterDialogue);
            }
        }

        [Fact]
        public void YesterdaysNotesAreForTodayAndReadAtTheDoor()
        {
            using (GameSession game = Day.AtHome())
            {
                GlobalTime.Instance.DebugAdvanceDay(4);
                Day.At(game, 22);
                Day.Read(game);
                const string note = "I was out until late last night. Tonight I must be in bed before ten.";
                // A note is not for the day it is written; it appears only after the night.
                Assert.Empty(DailyNotesManager.Instance.NotesToReadToday);

                // The night in bed; the morning after it
                Day.SleepInBed(game);
                Assert.Equal(5, GlobalTime.Instance.GameDay);
                // The note shows up in three places at once: the manager's list, the Ink variable
                // and the morning's autosave.
                Assert.Equal(new List<string> { note }, DailyNotesManager.Instance.NotesToReadToday);
                Assert.True(DailyNotesManager.Instance.HasNotesToRead);
                Assert.Equal(note, Day.Ink("notas_new_day"));
                Assert.Equal(new List<string> { note }, Day.Autosave.NotesToRead);

                // Read at the door as he leaves the house
                game.Run("hold RIGHT 0.22", "hold DOWN 0.6", "A", "wait 3");
                Day.See(game, "\"From my notes of yesterday: " + note + "\"");
                Day.Read(game);
                Assert.False(DailyNotesManager.Instance.HasNotesToRead);
                Assert.Equal("EXTERIOR", PlayerController.Instance.InteriorName);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void TheBannerNamesTheDayThatBeginsFromAMondayAndTheDayThatALoadedMorningIs()
        {
            using (GameSession game = Day.AtHome())
            {
                // Days 2 to 7 are counted to the day that begins, later days by the week
                GlobalTime.Instance.DebugAdvanceDay(7);
                Day.At(game, 22);
                Day.Read(game);
                Assert.Contains("\"Monday 8\"", Day.SleepInBed(game));
                GlobalTime.Instance.DebugAdvanceDay(13);
                Day.At(game, 22);
                Day.Read(game);
                Assert.Contains("\"Sunday 14\"", Day.SleepInBed(game));

                // The morning's save, continued from the menu, shows its own day
                game.Run("START", "wait 2", "DOWN", "wait 1", "DOWN", "wait 1", "A", "wait 12");
                game.ToMainMenu();
                string seen = "";
                for (int i = 0; i < 8; i++)
                {
                    // Only the first pass presses A; the rest wait and collect screens, so the
                    // day's banner is caught while it shows.
                    game.Run(i == 0 ? "A" : "wait 0", "wait 1");
                    seen += game.Look();
                }
                Assert.Contains("\"Sunday 14\"", seen);
                Assert.Equal(14, GlobalTime.Instance.GameDay);
            }
        }

        [Fact]
        public void TheSaturdayIsThePoorsOrTheRichsByWhomArthurIsCloserToAboveSixty()
        {
            using (GameSession game = Day.AtHome())
            {
                // The title's rule is "above sixty": 70 against 50 gives the poor, 50 against 70
                // the rich, and 58 gives neither.
                foreach ((int myles, int wallace, string saturday) in new[] { (70, 50, "pobre"), (50, 70, "rico"), (58, 50, "neutro") })
                {
                    // Every case rewinds to day 19, so each night ends on day 20, the Saturday.
                    GlobalTime.Instance.DebugAdvanceDay(19);
                    // Clearing sabado makes each assertion see the value set by that night, not by
                    // the case before.
                    InkManager.Instance.SetVarState("sabado", "");
                    InkManager.Instance.SetVarState("RSHIP_MYLES", myles);
                    InkManager.Instance.SetVarState("RSHIP_WALLACE", wallace);
                    Day.At(game, 22);
                    Day.Read(game);
                    Day.SleepInBed(game);
                    Assert.Equal(20, GlobalTime.Instance.GameDay);
                    Assert.Equal(saturday, Day.Ink("sabado"));
                }
            }
        }

        [Fact]
        public void AwayFromHomeArthurSleepsWhereTheTirednessOrTheHospitalLeavesHimAndWakesInHisBed()
        {
            using (GameSession game = Day.AtHome())
            {
                // In the hospital's quadrant: tired at ten and at eleven, at a quarter to twelve he can't go on
                GameSceneManager.Instance.LoadSceneGraphics("Central_b4");
                game.Run("wait 1");
                // He is placed outside and set down directly in the quadrant, so the night counts
                // as one in the street, with its own sound and no walk.
                PlayerController.Instance.SetInterior(InteriorManager.InteriorToTransition.EXTERIOR);
                PlayerController.Instance.transform.position = new Vector3(96f, -14f, 0f);
                foreach ((int hour, int minute) in new[] { (22, 0), (23, 0) })
                {
                    Day.At(game, hour, minute);
                    Day.Read(game);
                }
                Day.At(game, 23, 45);
                Day.See(game, "\"I can't take one more step.\"");
                Day.ReadUntil(game, "\"Lie down where I am\"");
                Assert.Contains("\"Arthur sleeps. He wakes at home, and can't remember the way back.\"", Day.Night(game));
                Assert.Contains("event:/SFX/Sleep/Street", FMODUnity.RuntimeManager.OneShots);
                Assert.Equal("Rich_a3", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.True(Vector2.Distance(GameSession.Find<PlayerInitPlacer>().transform.position, PlayerController.Instance.GetPlayerPosition()) < 0.001f);
                Assert.Equal(InteriorManager.InteriorToTransition.ARTHUR_HOME, PlayerController.Instance.CurrentInterior);

                // Taken to the hospital (as after a beating): the time stands still there, and the nurse sends him to bed
                NewDayTransition.EvTriggerWakeUpHospital();
                game.Run("wait 5");
                Assert.Equal("Hospital_Room", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.True(GlobalTime.Instance.IsTimePaused);
                game.Run("hold RIGHT 0.6", "wait 0.5", "A", "wait 2");
                Day.See(game, "\"The nurse stops me at the door: not before a night's rest.\"");
                // The street night already brought day 2, so the hospital's night brings Wednesday
                // 3.
                Assert.Contains("\"Wednesday 3\"", Day.Night(game));
                Assert.Equal("Rich_a3", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Equal(PlayerController.PlayerState.FREE_ROAM, PlayerController.Instance.State);
                Assert.Equal(3, Day.Autosave.GameDay);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void AfterADreamTheStoryInterludeComesFirstThenARandomOneByAChanceThatGrowsButNeverOnAForbiddenDay()
        {
            using (GameSession game = Day.AtHome())
            {
                InterludeManager interludes = InterludeManager.Instance;
                Assert.Empty(interludes.ActiveInterludes);
                Assert.Equal(0.25f, interludes.ChanceForAnInterludeToSpawn);

                // After the dream of the seventh night (Monday 8 begins): none on a Monday
                GlobalTime.Instance.DebugAdvanceDay(7);
                interludes.CheckActivateInterlude();
                Assert.Empty(interludes.ActiveInterludes);
                Assert.Equal(0.25f, interludes.ChanceForAnInterludeToSpawn);

                // After the eighth: the story's, on the ninth
                GlobalTime.Instance.DebugAdvanceDay(8);
                interludes.CheckActivateInterlude();
                Assert.Equal("INTERLUDIO_CORTEJO", Assert.Single(interludes.ActiveInterludes).interludeData.interludeName);
                Assert.Equal(true, Day.Ink("interludio_cortejo"));

                // Seen on its day, it is over the next; then only the random one is left, more likely each time it doesn't come
                GlobalTime.Instance.DebugAdvanceDay(9);
                // One short wait lets the day change be handled before the interlude state is
                // read.
                game.Run("wait 0.1");
                Assert.True(interludes.HasInterludeBeenSeen);
                GlobalTime.Instance.DebugAdvanceDay(10);
                game.Run("wait 0.1");
                Assert.Empty(interludes.ActiveInterludes);
                Assert.Equal(false, Day.Ink("interludio_cortejo"));
                float chance = interludes.ChanceForAnInterludeToSpawn;
                for (int i = 0; i < 4 && interludes.ActiveInterludes.Count == 0; i++)
                {
                    interludes.CheckActivateInterlude();
                    if (interludes.ActiveInterludes.Count == 0)
                    {
                        // Each miss adds 0.25 up to 1, so the chance goes 0.25, 0.5, 0.75, 1. Four
                        // checks are enough for the last one to run at a chance of 1.
                        Assert.Equal(Mathf.Min(1f, chance + 0.25f), interludes.ChanceForAnInterludeToSpawn);
                        chance = interludes.ChanceForAnInterludeToSpawn;
                    }
                }
                Assert.Equal("INTERLUDIO_PREGONERO", Assert.Single(interludes.ActiveInterludes).interludeData.interludeName);
                // It is spawned for day 11, the day after the current one.
                Assert.Equal(11, interludes.ActiveInterludes[0].day);
                // Once a random interlude spawns, the chance drops back to its starting 0.25.
                Assert.Equal(0.25f, interludes.ChanceForAnInterludeToSpawn);
                Assert.Equal(true, Day.Ink("interludio_pregonero"));
            }
        }
    }
}
