// Stand-in for Rewired's Unity UI integration (namespace Rewired.Integration.UnityUI): the game only names the
// namespace in a using directive, so it holds one placeholder type; nothing here drives the UI's event system.
using UnityEngine;

namespace Rewired.Integration.UnityUI
{
    /// <summary>Placeholder for Rewired's input module of the UI event system; it does nothing.</summary>
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
    }
}
