// Stand-in for the A* Pathfinding Project: the AstarPath component (in the global namespace, as in the
// plug-in), which holds the graph data. There is no graph here: loading a cached graph does nothing, and
// Seekers answer with straight paths.
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    /// <summary>The AstarPath of the scene, set when it awakes.</summary>
    public static AstarPath active;

    public AstarData data = new AstarData();

    private void Awake()
    {
        active = this;
    }

    private void OnDestroy()
    {
        if (ReferenceEquals(active, this))
        {
            active = null;
        }
    }
}

namespace Pathfinding
{
    /// <summary>The graphs of an AstarPath; here only the cached graph file that the game swaps.</summary>
    public class AstarData
    {
        /// <summary>The graph file that LoadFromCache reads.</summary>
        public TextAsset file_cachedStartup;

        /// <summary>Would load the graphs from file_cachedStartup; there are no graphs here, so nothing changes.</summary>
        public void LoadFromCache()
        {
        }
    }
}
