using System;
using System.Linq;

namespace Unwilling.Utils
{
    public static class StringExtensions
    {
        /// <summary>
        /// Splits a string by a custom separator ("Rich_a1*INTERIOR" by '*'), leaving out empty parts when asked.
        /// </summary>
        public static string[] ParseStringWithCustomChar(this string stringToParse, char separator, bool removeEmptyEntries)
        {
            return stringToParse.Split(new[] { separator }, removeEmptyEntries ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
        }

        /// <summary>
        /// Keeps only letters, digits and spaces, so that a player's name can also name a save file.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            return new string(str.Where(c => char.IsLetterOrDigit(c) || c == ' ').ToArray());
        }
    }
}
