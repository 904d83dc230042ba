using UnityEngine;
using Unwilling.Save;
using Unwilling.Utils;

namespace Unwilling.Timer
{
    /// <summary>
    /// The game clock: the day and the time of day in game seconds, which run while the time is not paused,
    /// and the real seconds played in the session and in the day. A new game starts on day 1 at the wake-up time.
    /// </summary>
    public class GlobalTime : Singleton<GlobalTime>
    {
        private const float SecondsInADay = 86400f;

        #region Serialized Fields

        [SerializeField]
        private int m_wakeUpHour = 8;

        [SerializeField]
        private int m_wakeUpMinutes = 0;

        [Tooltip("Game minutes that pass in one real second")]
        [SerializeField]
        private float m_gameMinutesPerRealSecond = 1f;

        #endregion

        private int m_gameDay = 1;
        private float m_totalDaySeconds;
        private float m_originalWakeUpSeconds;
        private float m_secondsToSave;
        private float m_secondsPassed;
        private bool m_isTimePaused = true;
        private float m_totalRealSeconds;
        private float m_totalDailyRealSeconds;

        protected GlobalTime() { }

        #region Properties

        public int GameDay => m_gameDay;

        public int GameHours => (int)(m_totalDaySeconds / 3600f) % 24;

        public int GameMinutes => (int)(m_totalDaySeconds / 60f) % 60;

        /// <summary>Game seconds since the day's midnight.</summary>
        public float TotalDaySeconds => m_totalDaySeconds;

        /// <summary>Game seconds that passed in the last frame.</summary>
        public float SecondsPassed => m_secondsPassed;

        /// <summary>The time of day that a save keeps: the current one, or the wake-up time after SetOriginalWakeUpTime.</summary>
        public float SecondsToSave => m_secondsToSave;

        public bool IsTimePaused => m_isTimePaused;

        /// <summary>Real seconds played in this session.</summary>
        public float TotalRealSeconds => m_totalRealSeconds;

        /// <summary>Real seconds played since the day began.</summary>
        public float TotalDailyRealSeconds => m_totalDailyRealSeconds;

        public int RealMinutes => (int)(m_totalRealSeconds / 60f);

        public int RealSeconds => (int)m_totalRealSeconds % 60;

        private float WakeUpSeconds => m_wakeUpHour * 3600f + m_wakeUpMinutes * 60f;

        #endregion

        private void Awake()
        {
            SetDaySeconds(WakeUpSeconds);
            m_originalWakeUpSeconds = WakeUpSeconds;
            SaveGameManager.SaveLoaded += LoadTimeFromSave;
            ResetGame.EvResetGame += ResetClock;
        }

        private void Update()
        {
            m_totalRealSeconds += Time.unscaledDeltaTime;
            m_totalDailyRealSeconds += Time.unscaledDeltaTime;

            if (m_isTimePaused)
            {
                m_secondsPassed = 0f;
                return;
            }

            m_secondsPassed = Time.deltaTime * m_gameMinutesPerRealSecond * 60f;
            SetDaySeconds(m_totalDaySeconds + m_secondsPassed);
        }

        protected override void OnDestroy()
        {
            SaveGameManager.SaveLoaded -= LoadTimeFromSave;
            ResetGame.EvResetGame -= ResetClock;
            base.OnDestroy();
        }

        #region Public Functions

        public void SetTimePaused(bool isPaused)
        {
            m_isTimePaused = isPaused;
        }

        public void SetHourAndMinutes(float hours, float minutes)
        {
            SetDaySeconds(hours * 3600f + minutes * 60f);
        }

        /// <summary>
        /// Moves the clock forward; the days roll over past midnight (7200 minutes are five days).
        /// </summary>
        public void AdvanceGameMinutes(float minutes)
        {
            float seconds = m_totalDaySeconds + minutes * 60f;
            m_gameDay += (int)(seconds / SecondsInADay);
            SetDaySeconds(seconds % SecondsInADay);
        }

        /// <summary>
        /// The next day begins at the wake-up time.
        /// </summary>
        public void AdvanceOneDay()
        {
            m_gameDay++;
            m_totalDailyRealSeconds = 0f;
            ResetIngameTime();
        }

        public void DebugAdvanceDay(int day)
        {
            m_gameDay = day;
            m_totalDailyRealSeconds = 0f;
        }

        /// <summary>
        /// Back to the wake-up time of the current day.
        /// </summary>
        public void ResetIngameTime()
        {
            m_originalWakeUpSeconds = WakeUpSeconds;
            SetDaySeconds(WakeUpSeconds);
        }

        /// <summary>
        /// The next save keeps the time at which the player woke up this day instead of the current one.
        /// </summary>
        public void SetOriginalWakeUpTime()
        {
            m_secondsToSave = m_originalWakeUpSeconds;
        }

        public void ResetSessionTime()
        {
            m_totalRealSeconds = 0f;
        }

        public int GetHourFromSecondsSaved(float secondsSaved)
        {
            return (int)(secondsSaved / 3600f) % 24;
        }

        public int GetMinutesFromSecondsSaved(float secondsSaved)
        {
            return (int)(secondsSaved / 60f) % 60;
        }

        #endregion

        #region Private Functions

        private void SetDaySeconds(float seconds)
        {
            m_totalDaySeconds = seconds;
            m_secondsToSave = seconds;
        }

        private void LoadTimeFromSave(SaveGameData saveGameData)
        {
            m_gameDay = saveGameData.GameDay;
            m_totalRealSeconds = saveGameData.SessionTime;
            m_totalDailyRealSeconds = 0f;
            m_originalWakeUpSeconds = saveGameData.DayTime;
            SetDaySeconds(saveGameData.DayTime);
        }

        private void ResetClock()
        {
            m_gameDay = 1;
            m_totalDailyRealSeconds = 0f;
            ResetIngameTime();
        }

        #endregion
    }
}
