// Stand-in for inkle's Ink.Runtime (no ink runtime is served here): the exception thrown for story errors.

using System;

namespace Ink.Runtime
{
    /// <summary>Thrown for errors in the story text (at construction) and for misuse of the story at run time.</summary>
    public class StoryException : Exception
    {
        public StoryException()
        {
        }

        public StoryException(string message) : base(message)
        {
        }

        public StoryException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
