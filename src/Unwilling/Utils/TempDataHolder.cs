using Unwilling.Isometric;

namespace Unwilling.Utils
{
    /// <summary>
    /// Flags that one scene sets for the next: how the player is placed when a scene loads, and what the music does.
    /// </summary>
    public static class TempDataHolder
    {
        public static bool InstantiateInBedPlayer;
        public static bool InstantiateLoadPlayer;
        public static bool InstantiatePlayerAtInteriorDoor;
        public static bool InstantiateInitMusic;
        public static bool InstantiateBridgeMusic;
        public static bool NewDayStartedFromGame;
        public static bool TransitionActivated;
        public static bool TeleportActivated;
        public static bool ReactivateCamera;
        public static bool StartLastDay;
        public static bool WakesUpAtHospital;
        public static bool IsPlayerDreaming;
        public static float PlayerPosOffsetTransition;
        public static IsoVector2.IsoDir TransitionDirection;
        public static int TransitionDirectionIndex;
    }
}
