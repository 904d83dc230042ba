using Unwilling.Utils;

namespace Unwilling.Inventory
{
    /// <summary>
    /// The transition shown when the coat opens; the coat activates its object.
    /// </summary>
    public class IntroTransitionController : Singleton<IntroTransitionController>
    {
        protected IntroTransitionController() { }
    }
}
