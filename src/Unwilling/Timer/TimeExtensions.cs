using Unwilling.Utils;

namespace Unwilling.Timer
{
    /// <summary>
    /// Comparisons of the game clock's hour and minute with a time of day.
    /// </summary>
    public static class TimeExtensions
    {
        private static int CurrentMinuteOfDay => Singleton<GlobalTime>.Instance.GameHours * 60 + Singleton<GlobalTime>.Instance.GameMinutes;

        /// <summary>True from that time on.</summary>
        public static bool IsCurrentTimeLaterThanCheckTime(int hour, int minute)
        {
            return CurrentMinuteOfDay >= hour * 60 + minute;
        }

        /// <summary>True until that time.</summary>
        public static bool IsCurrentTimeSoonerThanCheckTime(int hour, int minute)
        {
            return CurrentMinuteOfDay < hour * 60 + minute;
        }

        /// <summary>True from a minute before that time on.</summary>
        public static bool IsCurrentTimeAMinuteEarlierThanCurrentTime(int hour, int minute)
        {
            return CurrentMinuteOfDay >= hour * 60 + minute - 1;
        }
    }
}
