// Stand-in for inkle's Ink.Runtime (no ink runtime is served here): the base class of the runtime's objects.

namespace Ink.Runtime
{
    /// <summary>Base class of the story's runtime objects (Story, Choice), as in ink.</summary>
    public class Object
    {
    }
}
