// Stand-in for the A* Pathfinding Project (Pathfinding): the Seeker component, which asks for a path and
// answers through pathCallback. With no graph here, the answer is the path that the game's isometric grid
// graph gives on open ground: along one of its diagonals (the isometric directions), then straight along
// an axis, to the end; it comes in the Seeker's Update on the frame after the request, as the real one answers later.
using System;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>Adjusts the ends of the paths that a Seeker answers with (each Seeker has its own, copied with it).</summary>
    [Serializable]
    public class StartEndModifier
    {
        /// <summary>When set, gives the start point of the path (called when the path is answered).</summary>
        public Func<Vector3> adjustStartPoint;
    }

    public class Seeker : MonoBehaviour
    {
        /// <summary>Called with each path answered.</summary>
        public OnPathDelegate pathCallback;

        public StartEndModifier startEndModifier = new StartEndModifier();

        /// <summary>The node tags that paths may go through, a bit for each tag (all by default).</summary>
        public int traversableTags = -1;

        private ABPath m_pending;
        private Vector3 m_pendingStart;
        private Vector3 m_pendingEnd;
        private int m_requestFrame;

        /// <summary>
        /// Asks for a path from start to end; pathCallback gets it on the next frame. The returned path is
        /// empty until then. A new request replaces one still waiting, whose answer never comes.
        /// </summary>
        public Path StartPath(Vector3 start, Vector3 end)
        {
            if (m_pending != null)
            {
                m_pending.Fail("Canceled path because a new one was requested.");
            }
            m_pending = new ABPath();
            m_pendingStart = start;
            m_pendingEnd = end;
            m_requestFrame = Time.frameCount;
            return m_pending;
        }

        /// <summary>Drops the path request still waiting, if any: its answer never comes.</summary>
        public void CancelCurrentPathRequest(bool pool = true)
        {
            if (m_pending != null)
            {
                m_pending.Fail("Canceled by script (Seeker.CancelCurrentPathRequest)");
                m_pending = null;
            }
        }

        private void Update()
        {
            if (m_pending == null || Time.frameCount <= m_requestFrame)
            {
                return;
            }
            ABPath answer = m_pending;
            m_pending = null;
            Vector3 start = startEndModifier?.adjustStartPoint != null ? startEndModifier.adjustStartPoint() : m_pendingStart;
            foreach (Vector3 point in new[] { start, Corner(start, m_pendingEnd), m_pendingEnd })
            {
                if (answer.vectorPath.Count == 0 || (point - answer.vectorPath[answer.vectorPath.Count - 1]).sqrMagnitude > 1e-6f)
                {
                    answer.vectorPath.Add(point);
                    answer.path.Add(new PointNode(point));
                }
            }
            if (answer.vectorPath.Count == 1)
            {
                answer.vectorPath.Add(m_pendingEnd);
                answer.path.Add(new PointNode(m_pendingEnd));
            }
            pathCallback?.Invoke(answer);
        }

        /// <summary>
        /// Where a grid path turns: the end of the stretch along the isometric diagonal (cos 30°, 0.5) that leaves
        /// only a horizontal or a vertical stretch to the end.
        /// </summary>
        private static Vector3 Corner(Vector3 start, Vector3 end)
        {
            Vector3 delta = end - start;
            float cos30 = Mathf.Cos(30f * Mathf.Deg2Rad);
            float steps = Mathf.Min(Mathf.Abs(delta.y) / 0.5f, Mathf.Abs(delta.x) / cos30);
            return start + new Vector3(Mathf.Sign(delta.x) * cos30 * steps, Mathf.Sign(delta.y) * 0.5f * steps, 0f);
        }
    }
}
