// Stand-in for inkle's Ink.Runtime (no ink runtime is served here): a choice offered by the story (see Story.cs).

namespace Ink.Runtime
{
    /// <summary>A choice offered in Story.currentChoices; pass its index to Story.ChooseChoiceIndex.</summary>
    public class Choice : Object
    {
        /// <summary>The choice's text as offered (variables already filled in).</summary>
        public string text { get; set; }

        /// <summary>The choice's position in Story.currentChoices.</summary>
        public int index { get; internal set; }

        // The story instruction that offered this choice (it knows the choice's lines and divert).
        internal int instruction;
    }
}
