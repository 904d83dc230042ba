// Stand-in for the A* Pathfinding Project: the AstarPath component (in the global namespace, as in the
// plug-in), which holds the graph data. No graph is kept or cached here: each Seeker lays its grid over the
// scene's walls as they stand when it is asked for a path (see Seeker.cs), so loading a cached graph changes nothing.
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

        /// <summary>Would load the graphs from file_cachedStartup; the Seekers make theirs from the scene, so nothing changes.</summary>
        public void LoadFromCache()
        {
        }
    }
}
