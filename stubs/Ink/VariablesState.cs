// Stand-in for inkle's Ink.Runtime (no ink runtime is served here): the story's global variables (see Story.cs).

using System.Collections;
using System.Collections.Generic;

namespace Ink.Runtime
{
    /// <summary>The story's global variables (VAR), by name. Enumerating gives the names in declaration order.</summary>
    public class VariablesState : IEnumerable<string>
    {
        private readonly Story m_story;

        internal VariablesState(Story story)
        {
            m_story = story;
        }

        /// <summary>
        /// Get: the value (boxed int, float, string or bool), or null when the variable isn't declared.
        /// Set: stores the value as given (double becomes float, long becomes int) and calls the variable's
        /// observers at once when it changed; throws StoryException for an undeclared variable.
        /// </summary>
        public object this[string variableName]
        {
            get { return m_story.GetVariable(variableName); }
            set { m_story.SetVariableFromCode(variableName, value); }
        }

        public IEnumerator<string> GetEnumerator()
        {
            return m_story.VariableNames().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
