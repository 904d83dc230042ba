// Stand-in for the A* Pathfinding Project (Pathfinding): the Seeker component, which asks for a path and answers
// through pathCallback, on the frame after the request (the real one answers later). It does the plug-in's work on a
// grid graph: a grid over the scene's bounds (the box round its walls), laid from the start point along the axes and the
// isometric diagonals (cos 30°, 0.5) that the characters walk; a cell is blocked where the box round the seeker's feet
// (its solid colliders and the start point), with a little room to spare, would meet a wall: a solid collider without a
// rigid body, as the physics stand-in's walls are (triggers and the moving characters are not in the graph). On open
// ground the path goes along a diagonal, then straight; else A* over the free cells, turning as little as it can, finds
// it. It ends at the end point, or at the free cell nearest to it when the end is blocked or can't be reached.
using System;
using System.Collections.Generic;
using System.Linq;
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

        /// <summary>The grid's step along a diagonal, and its steps along the axes.</summary>
        private const float Cell = 0.5f;
        private const float StepX = Cell * 0.8660254f;
        private const float StepY = Cell * 0.5f;

        /// <summary>The room kept between a seeker's colliders and the walls.</summary>
        private const float Room = 0.15f;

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
            foreach (Vector3 point in Search(start, m_pendingEnd))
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
        /// The points of the path from start to end on the grid laid from the start (cell (i, j) at start + (i·StepX,
        /// j·StepY)): the start, the cells where it turns, and the end or the free cell nearest to it.
        /// </summary>
        private List<Vector3> Search(Vector3 start, Vector3 end)
        {
            List<Collider2D> walls = FindObjectsOfType<Collider2D>().Where(c => c.IsLive && !c.isTrigger && c.attachedRigidbody == null).ToList();
            Vector2 sceneMin = new Vector2(float.PositiveInfinity, float.PositiveInfinity), sceneMax = -sceneMin;
            foreach (Collider2D wall in walls)
            {
                wall.WorldPaths();
                sceneMin = new Vector2(Mathf.Min(sceneMin.x, wall.m_min.x), Mathf.Min(sceneMin.y, wall.m_min.y));
                sceneMax = new Vector2(Mathf.Max(sceneMax.x, wall.m_max.x), Mathf.Max(sceneMax.y, wall.m_max.y));
            }
            // The box round the seeker's feet, relative to the start, with room to spare
            Vector2 feetMin = Vector2.zero, feetMax = Vector2.zero;
            foreach (Collider2D own in GetComponents<Collider2D>().Where(c => !c.isTrigger))
            {
                Bounds bounds = own.bounds;
                feetMin = new Vector2(Mathf.Min(feetMin.x, bounds.min.x - start.x), Mathf.Min(feetMin.y, bounds.min.y - start.y));
                feetMax = new Vector2(Mathf.Max(feetMax.x, bounds.max.x - start.x), Mathf.Max(feetMax.y, bounds.max.y - start.y));
            }
            feetMin -= new Vector2(Room, Room);
            feetMax += new Vector2(Room, Room);

            bool Clear(Vector2 at)
            {
                Vector2 min = at + feetMin, max = at + feetMax;
                List<Vector2[]> box = new List<Vector2[]> { new[] { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) } };
                return at.x >= sceneMin.x && at.x <= sceneMax.x && at.y >= sceneMin.y && at.y <= sceneMax.y
                    && !walls.Any(w => w.m_min.x <= max.x && w.m_max.x >= min.x && w.m_min.y <= max.y && w.m_max.y >= min.y && Geometry.Overlap(box, w.WorldPaths()));
            }
            bool ClearAlong(Vector2 from, Vector2 to)
            {
                float length = (to - from).magnitude;
                for (float done = StepY; done < length + StepY; done += StepY)
                {
                    if (!Clear(from + (to - from) * Mathf.Min(done / length, 1f)))
                    {
                        return false;
                    }
                }
                return true;
            }
            Dictionary<(int, int), bool> free = new Dictionary<(int, int), bool>();
            bool Free((int i, int j) cell)
            {
                if (!free.TryGetValue(cell, out bool isFree))
                {
                    isFree = cell == (0, 0) || Clear(Position(start, cell));
                    free[cell] = isFree;
                }
                return isFree;
            }

            // On open ground, the grid's path: along a diagonal, then straight
            Vector3 corner = Corner(start, end);
            if (ClearAlong(start, corner) && ClearAlong(corner, end))
            {
                return new List<Vector3> { start, corner, end };
            }

            // The goal: the cell of the end, or the free one nearest to it
            Vector2 endPoint = end;
            (int, int) goal = (Mathf.RoundToInt((end.x - start.x) / StepX), Mathf.RoundToInt((end.y - start.y) / StepY));
            bool endIsFree = Free(goal);
            for (int ring = 1; !Free(goal) && ring < 200; ring++)
            {
                (int gi, int gj) = goal;
                goal = Ring(gi, gj, ring).Where(Free).OrderBy(c => (Position(start, c) - endPoint).sqrMagnitude).DefaultIfEmpty(goal).First();
            }

            // A*, each turn costing a step more; where the goal can't be reached, the cell reached nearest to it
            Vector2 goalPosition = Position(start, goal);
            Dictionary<(int, int), float> cost = new Dictionary<(int, int), float> { [(0, 0)] = 0f };
            Dictionary<(int, int), (int, int)> from = new Dictionary<(int, int), (int, int)>();
            Dictionary<(int, int), (int, int)> heading = new Dictionary<(int, int), (int, int)> { [(0, 0)] = (0, 0) };
            PriorityQueue<(int, int), float> open = new PriorityQueue<(int, int), float>();
            open.Enqueue((0, 0), 0f);
            (int, int) reached = (0, 0);
            HashSet<(int, int)> closed = new HashSet<(int, int)>();
            while (open.TryDequeue(out (int i, int j) cell, out _))
            {
                if (!closed.Add(cell))
                {
                    continue;
                }
                if ((Position(start, cell) - goalPosition).sqrMagnitude < (Position(start, reached) - goalPosition).sqrMagnitude)
                {
                    reached = cell;
                }
                if (cell == goal)
                {
                    break;
                }
                for (int di = -1; di <= 1; di++)
                {
                    for (int dj = -1; dj <= 1; dj++)
                    {
                        (int, int) next = (cell.i + di, cell.j + dj);
                        if ((di == 0 && dj == 0) || closed.Contains(next) || !Free(next))
                        {
                            continue;
                        }
                        float step = new Vector2(di * StepX, dj * StepY).magnitude + (heading[cell] == (di, dj) || heading[cell] == (0, 0) ? 0f : Cell);
                        if (!cost.TryGetValue(next, out float known) || cost[cell] + step < known)
                        {
                            cost[next] = cost[cell] + step;
                            from[next] = cell;
                            heading[next] = (di, dj);
                            open.Enqueue(next, cost[next] + (Position(start, next) - goalPosition).magnitude);
                        }
                    }
                }
            }

            List<Vector3> points = new List<Vector3>();
            if (reached == goal && endIsFree)
            {
                points.Add(end);
                points.Add(Corner(goalPosition, end));
            }
            points.Add(Position(start, reached));
            for ((int, int) cell = reached; from.TryGetValue(cell, out (int, int) previous); cell = previous)
            {
                if (heading[cell] != heading[previous])
                {
                    points.Add(Position(start, previous));
                }
            }
            points.Add(start);
            points.Reverse();
            return points;
        }

        /// <summary>Where a cell of the grid laid from the start is.</summary>
        private static Vector2 Position(Vector3 start, (int i, int j) cell) => new Vector2(start.x + cell.i * StepX, start.y + cell.j * StepY);

        /// <summary>The cells at that many steps round a cell.</summary>
        private static IEnumerable<(int, int)> Ring(int i, int j, int ring)
        {
            for (int d = -ring; d <= ring; d++)
            {
                yield return (i + d, j - ring);
                yield return (i + d, j + ring);
                if (Mathf.Abs(d) != ring)
                {
                    yield return (i - ring, j + d);
                    yield return (i + ring, j + d);
                }
            }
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
