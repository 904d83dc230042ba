// Stand-in for the A* Pathfinding Project (Pathfinding): the paths that a Seeker answers with: the points to
// walk through in vectorPath (the start, where the path turns, the end) and a PointNode for each in path.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>Called with a path once it has been computed.</summary>
    public delegate void OnPathDelegate(Path p);

    /// <summary>A node of the graph that a path goes through.</summary>
    public abstract class GraphNode
    {
        /// <summary>The node's tag (0 to 31), which Seeker.traversableTags may allow or not.</summary>
        public uint Tag { get; set; }
    }

    /// <summary>A node at a point in space: a point of a path.</summary>
    public class PointNode : GraphNode
    {
        public PointNode(Vector3 position)
        {
            this.position = position;
        }

        public Vector3 position { get; }
    }

    public abstract class Path
    {
        private readonly List<object> m_claims = new List<object>();

        /// <summary>The points to walk through, start first.</summary>
        public List<Vector3> vectorPath = new List<Vector3>();

        /// <summary>The nodes the path goes through, start first.</summary>
        public List<GraphNode> path = new List<GraphNode>();

        /// <summary>True when the path could not be computed (or its request was cancelled); see errorLog.</summary>
        public bool error { get; internal set; }

        public string errorLog { get; internal set; } = "";

        /// <summary>Keeps the path for the claimer until it releases it (the real plug-in pools released paths).</summary>
        public void Claim(object o)
        {
            if (o == null)
            {
                throw new System.ArgumentNullException(nameof(o));
            }
            if (m_claims.Contains(o))
            {
                Debug.LogError("You have already claimed the path with that object (" + o + "). Are you claiming the path with the same object twice?");
                return;
            }
            m_claims.Add(o);
        }

        public void Release(object o, bool silent = false)
        {
            if (!m_claims.Remove(o) && !silent)
            {
                Debug.LogError("You are releasing a path which is not claimed by this object (" + o + ").");
            }
        }

        internal void Fail(string message)
        {
            error = true;
            errorLog = message;
        }
    }

    /// <summary>A path from a point A to a point B.</summary>
    public class ABPath : Path
    {
    }
}
