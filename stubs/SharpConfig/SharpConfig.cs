// Stand-in for SharpConfig (configuration files): src only names the namespace in a using directive, so a
// placeholder type is all it needs.
namespace SharpConfig
{
    /// <summary>
    /// Unlike SharpConfig, which has types such as Configuration, this holds none.
    /// </summary>
    internal static class SharpConfigPlaceholder
    {
    }
}
