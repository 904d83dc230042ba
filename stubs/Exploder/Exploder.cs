// Stand-in for Exploder (mesh explosions), namespace Exploder.Utils: src only names the namespace in a using
// directive, so a placeholder type is all it needs.
namespace Exploder.Utils
{
    internal static class ExploderUtilsPlaceholder
    {
    }
}
