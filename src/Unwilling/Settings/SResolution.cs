using System;

namespace Unwilling.Settings
{
    /// <summary>
    /// Tells the screen's elements that the resolution has changed.
    /// </summary>
    public static class SResolution
    {
        public static Action EvResolutionHasChanged;
    }
}
