using UnityEngine;

namespace Unwilling.Utils
{
    /// <summary>
    /// Marks an enum field as a set of flags (the inspector shows it as a mask of days).
    /// </summary>
    public class EnumFlagAttribute : PropertyAttribute
    {
    }
}
