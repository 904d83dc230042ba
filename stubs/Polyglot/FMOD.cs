// Stand-in for Polyglot's FMOD integration (Polyglot.FMOD): src only names the namespace in a using
// directive, so a placeholder type is all it needs.
namespace Polyglot.FMOD
{
    internal static class PolyglotFmodPlaceholder
    {
    }
}
