// Stand-in for BezierSolution (Bezier splines): a spline is the BezierPoint children of its GameObject,
// in sibling order. The curves' control handles are not kept here: the points are joined by straight lines.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BezierSolution
{
    /// <summary>A point of a spline, where its GameObject is.</summary>
    public class BezierPoint : MonoBehaviour
    {
        public Vector3 position => transform.position;
    }

    public class BezierSpline : MonoBehaviour, IEnumerable<BezierPoint>
    {
        /// <summary>The points: a BezierPoint on each child, in sibling order.</summary>
        private List<BezierPoint> Points
        {
            get
            {
                List<BezierPoint> points = new List<BezierPoint>();
                foreach (Transform child in transform)
                {
                    BezierPoint point = child.GetComponent<BezierPoint>();
                    if (point != null)
                    {
                        points.Add(point);
                    }
                }
                return points;
            }
        }

        /// <summary>
        /// The point of the spline nearest to worldPos (worldPos itself when the spline has no points). The
        /// lines between the points are searched exactly, so the accuracy arguments change nothing.
        /// </summary>
        public Vector3 FindNearestPointTo(Vector3 worldPos, float accuracy = 100f, int secondPassIterations = 7, float secondPassExtents = 0.025f)
        {
            List<BezierPoint> points = Points;
            if (points.Count == 0)
            {
                return worldPos;
            }
            Vector3 nearest = points[0].position;
            float nearestDistance = (worldPos - nearest).sqrMagnitude;
            for (int i = 1; i < points.Count; i++)
            {
                Vector3 candidate = NearestOnSegment(points[i - 1].position, points[i].position, worldPos);
                float distance = (worldPos - candidate).sqrMagnitude;
                if (distance < nearestDistance)
                {
                    nearest = candidate;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }

        private static Vector3 NearestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float lengthSquared = ab.sqrMagnitude;
            if (lengthSquared < 1e-12f)
            {
                return a;
            }
            Vector3 ap = p - a;
            float t = (ap.x * ab.x + ap.y * ab.y + ap.z * ab.z) / lengthSquared;
            return Vector3.Lerp(a, b, t);
        }

        public IEnumerator<BezierPoint> GetEnumerator() => Points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
