/*
 * Converts between the eight compass directions of IsoDir and unit vectors using three fixed
 * tables. One is an eight-entry isometric table whose diagonals sit 30 degrees off the horizontal.
 * The other two have sixteen entries each and add in-between angles between the diagonals and the
 * axes. Direction-to-vector lookups read a table entry directly through a switch.
 * Vector-to-direction lookups first snap the input to its nearest table entry by distance, then
 * match that entry back to a direction, folding the sixteen-entry tables down to eight. The tables
 * are built once and only read, so no state changes between calls.
 */
using UnityEngine;

namespace Unwilling.Isometric
{
    public static class IsoVector2
    {
        #region *** ENUMS ***

        /// <summary>
        /// The numeric values do not follow table order (NW is 2, E is 3), and every method here
        /// maps a direction through an explicit switch, so casting an IsoDir to an index into any
        /// table would pick the wrong entry.
        /// </summary>
        public enum IsoDir
        {
            N = 0,
            NE = 1,
            NW = 2,
            E = 3,
            W = 4,
            S = 5,
            SE = 6,
            SW = 7,
            /// <summary>
            /// Zero is the result when no direction can be chosen, such as an unrecognised string
            /// or a vector whose nearest-entry search ends on a zero vector; the vector lookups
            /// return a zero vector for it.
            /// </summary>
            Zero = 8,
        }

        #endregion

        #region *** VARS ***

        /// <summary>
        /// Sixteen unit vectors going clockwise from straight up, built from the radian angles
        /// 1.1780972 (67.5 degrees), 0.7853982 (45) and 0.2617994 (15), mirrored into every
        /// quadrant: index 0 is up, 4 right, 8 down, 12 left, and the 45-degree diagonals are at 2,
        /// 6, 10 and 14. The gaps are uneven, 22.5 degrees beside the vertical axis but 15 beside
        /// the horizontal, so the entries do not split the circle into equal sectors.
        /// </summary>
        private static readonly Vector2[] m_euclideanDirections = new Vector2[]
        {
            new Vector2(0, 1),

            new Vector2( 1f * Mathf.Cos(1.1780972f), 1f * Mathf.Sin(1.1780972f)),
            new Vector2( 1f * Mathf.Cos(0.7853982f), 1f * Mathf.Sin(0.7853982f)),
            new Vector2( 1f * Mathf.Cos(0.2617994f), 1f * Mathf.Sin(0.2617994f)),

            new Vector2(1f, 0f),

            new Vector2( 1f * Mathf.Cos(0.2617994f), 1f * -Mathf.Sin(0.2617994f)),
            new Vector2( 1f * Mathf.Cos(0.7853982f), 1f * -Mathf.Sin(0.7853982f)),
            new Vector2( 1f * Mathf.Cos(1.1780972f), 1f * -Mathf.Sin(1.1780972f)),

            new Vector2(0, -1),

            new Vector2( 1f * -Mathf.Cos(1.1780972f), 1f * -Mathf.Sin(1.1780972f)),
            new Vector2( 1f * -Mathf.Cos(0.7853982f), 1f * -Mathf.Sin(0.7853982f)),
            new Vector2( 1f * -Mathf.Cos(0.2617994f), 1f * -Mathf.Sin(0.2617994f)),

            new Vector2(-1f, 0f),

            new Vector2(1f * -Mathf.Cos(0.2617994f), 1f * Mathf.Sin(0.2617994f)),
            new Vector2(1f * -Mathf.Cos(0.7853982f), 1f * Mathf.Sin(0.7853982f)),
            new Vector2(1f * -Mathf.Cos(1.1780972f), 1f * Mathf.Sin(1.1780972f)),
        };

        /// <summary>
        /// Same layout as the Euclidean table, except the entries beside the vertical axis sit at
        /// 1.3089969 rad (75 degrees) instead of 67.5. This moves the snapping boundary between a
        /// diagonal and the vertical from 56.25 to 60 degrees.
        /// </summary>
        private static readonly Vector2[] m_animationDirections = new Vector2[]
        {
            new Vector2(0, 1),

            new Vector2(1 * Mathf.Cos(1.3089969f), 1 * Mathf.Sin(1.3089969f)),
            new Vector2(1 * Mathf.Cos(0.7853982f), 1 * Mathf.Sin(0.7853982f)),
            new Vector2(1 * Mathf.Cos(0.2617994f), 1 * Mathf.Sin(0.2617994f)),

            new Vector2(1f, 0f),

            new Vector2(1 * Mathf.Cos(0.2617994f), 1 * -Mathf.Sin(0.2617994f)),
            new Vector2(1 * Mathf.Cos(0.7853982f), 1 * -Mathf.Sin(0.7853982f)),
            new Vector2(1 * Mathf.Cos(1.3089969f), 1 * -Mathf.Sin(1.3089969f)),

            new Vector2(0, -1),

            new Vector2(1 * -Mathf.Cos(1.3089969f), 1 * -Mathf.Sin(1.3089969f)),
            new Vector2(1 * -Mathf.Cos(0.7853982f), 1 * -Mathf.Sin(0.7853982f)),
            new Vector2(1 * -Mathf.Cos(0.2617994f), 1 * -Mathf.Sin(0.2617994f)),

            new Vector2(-1f, 0f),

            new Vector2(1 * -Mathf.Cos(0.2617994f), 1 * Mathf.Sin(0.2617994f)),
            new Vector2(1 * -Mathf.Cos(0.7853982f), 1 * Mathf.Sin(0.7853982f)),
            new Vector2(1 * -Mathf.Cos(1.3089969f), 1 * Mathf.Sin(1.3089969f))
        };

        /// <summary>
        /// Eight unit vectors clockwise from up, in the order N, NE, E, SE, S, SW, W, NW; the
        /// diagonals use 0.5235988 rad (30 degrees) from the horizontal, so NE is about (0.866,
        /// 0.5) rather than the 45-degree (0.707, 0.707).
        /// </summary>
        private static readonly Vector2[] m_isometricDirections = new Vector2[]
        {
            new Vector2(0, 1),      // N
            new Vector2(1 * Mathf.Cos(0.5235988f), 1 * Mathf.Sin(0.5235988f)),

            new Vector2(1, 0),      // E
            new Vector2(1 * Mathf.Cos(0.5235988f), 1 * -Mathf.Sin(0.5235988f)),

            new Vector2(0, -1),     // S
            new Vector2(1 * -Mathf.Cos(0.5235988f), 1 * -Mathf.Sin(0.5235988f)),

            new Vector2(-1, 0),     // W
            new Vector2(1 * -Mathf.Cos(0.5235988f), 1 * Mathf.Sin(0.5235988f))
        };

        #endregion

        #region *** GETTERS ***

        /// <summary>
        /// Each isometric getter returns its direction's entry from the eight-entry table, so the
        /// diagonal getters give the flattened 30-degree vectors, for example NE.y is 0.5.
        /// </summary>
        public static Vector2 N
        {
            get
            {
                return m_isometricDirections[0];
            }
        }

        public static Vector2 NE
        {
            get
            {
                return m_isometricDirections[1];
            }
        }

        public static Vector2 E
        {
            get
            {
                return m_isometricDirections[2];
            }
        }

        public static Vector2 SE
        {
            get
            {
                return m_isometricDirections[3];
            }
        }

        public static Vector2 S
        {
            get
            {
                return m_isometricDirections[4];
            }
        }

        public static Vector2 SW
        {
            get
            {
                return m_isometricDirections[5];
            }
        }

        public static Vector2 W
        {
            get
            {
                return m_isometricDirections[6];
            }
        }

        public static Vector2 NW
        {
            get
            {
                return m_isometricDirections[7];
            }
        }

        #endregion

        #region *** EUCLIDEAN DIRECTIONS ***

        /// <summary>
        /// The Ec getters read only the even indices of the sixteen-entry table, giving the axes
        /// and 45-degree diagonals; within this class the odd in-between entries are reached only
        /// through the snapping search and the folding in GetEuclideanDirectionFromVector.
        /// </summary>
        public static Vector2 EcN
        {
            get
            {
                return m_euclideanDirections[0];
            }
        }

        public static Vector2 EcNE
        {
            get
            {
                return m_euclideanDirections[2];
            }
        }

        public static Vector2 EcE
        {
            get
            {
                return m_euclideanDirections[4];
            }
        }

        public static Vector2 EcSE
        {
            get
            {
                return m_euclideanDirections[6];
            }
        }

        public static Vector2 EcS
        {
            get
            {
                return m_euclideanDirections[8];
            }
        }

        public static Vector2 EcSW
        {
            get
            {
                return m_euclideanDirections[10];
            }
        }

        public static Vector2 EcW
        {
            get
            {
                return m_euclideanDirections[12];
            }
        }

        public static Vector2 EcNW
        {
            get
            {
                return m_euclideanDirections[14];
            }
        }
        #endregion

        #region *** CONVERT DIRECTION TO VECTOR ***

        /// <summary>
        /// IsoDir.Zero, or any integer cast into the enum outside its named members, matches no
        /// case and falls through to the zero vector below.
        /// </summary>
        public static Vector2 GetVectorFromDirection(IsoDir direction)
        {
            switch (direction)
            {
                case IsoDir.N:
                    return m_isometricDirections[0];

                case IsoDir.NE:
                    return m_isometricDirections[1];

                case IsoDir.E:
                    return m_isometricDirections[2];

                case IsoDir.SE:
                    return m_isometricDirections[3];

                case IsoDir.S:
                    return m_isometricDirections[4];

                case IsoDir.SW:
                    return m_isometricDirections[5];

                case IsoDir.W:
                    return m_isometricDirections[6];

                case IsoDir.NW:
                    return m_isometricDirections[7];
            }
            // Vector3.zero converts implicitly to Vector2.zero here.
            return Vector3.zero;
        }

        /// <summary>
        /// Maps onto the even indices of the sixteen-entry table, so the diagonals come out at 45
        /// degrees: NE gives about (0.707, 0.707) where GetVectorFromDirection gives (0.866, 0.5).
        /// </summary>
        public static Vector2 GetEuclideanVectorFromDirection(IsoDir direction)
        {
            switch (direction)
            {
                case IsoDir.N:
                    return m_euclideanDirections[0];

                case IsoDir.NE:
                    return m_euclideanDirections[2];

                case IsoDir.E:
                    return m_euclideanDirections[4];

                case IsoDir.SE:
                    return m_euclideanDirections[6];

                case IsoDir.S:
                    return m_euclideanDirections[8];

                case IsoDir.SW:
                    return m_euclideanDirections[10];

                case IsoDir.W:
                    return m_euclideanDirections[12];

                case IsoDir.NW:
                    return m_euclideanDirections[14];
            }

            return Vector3.zero;
        }

        #endregion

        #region *** CONVERT VECTOR TO DIRECTION ***

        /// <summary>
        /// The equality checks match because the search returns the table entry itself. For
        /// example, (1, 0.1) is 1.345 from N, 0.422 from NE and 0.1 from E, so it snaps to E. When
        /// the search returns a zero vector, no entry matches and the result is Zero.
        /// </summary>
        public static IsoDir GetDirectionFromVector(Vector2 vector)
        {
            Vector2 closestVector = GetClosestIsoVectorToVector(vector);

            if (closestVector == m_isometricDirections[0])
                return IsoDir.N;
            else if (closestVector == m_isometricDirections[1])
                return IsoDir.NE;
            else if (closestVector == m_isometricDirections[2])
                return IsoDir.E;
            else if (closestVector == m_isometricDirections[3])
                return IsoDir.SE;
            else if (closestVector == m_isometricDirections[4])
                return IsoDir.S;
            else if (closestVector == m_isometricDirections[5])
                return IsoDir.SW;
            else if (closestVector == m_isometricDirections[6])
                return IsoDir.W;
            else if (closestVector == m_isometricDirections[7])
                return IsoDir.NW;

            return IsoDir.Zero;
        }

        /// <summary>
        /// Extension method on Vector2 that folds sixteen entries into eight, sending each
        /// in-between entry to the nearer axis. Because every entry has length one, a nonzero input
        /// snaps to the entry at the smallest angle from it. N therefore covers 56.25 to 123.75
        /// degrees, E covers -30 to 30, and NE only 30 to 56.25, so a vector at 58 degrees gives N.
        /// </summary>
        public static IsoDir GetEuclideanDirectionFromVector(this Vector2 vector)
        {
            Vector2 closestVector = GetClosestEuclideanVectorToVector(vector);

            if (closestVector == m_euclideanDirections[0])      //N
                return IsoDir.N;
            else if(closestVector == m_euclideanDirections[1])  // NNE
                return IsoDir.N;
            else if(closestVector == m_euclideanDirections[2])  //NE
                return IsoDir.NE;
            else if(closestVector == m_euclideanDirections[3])  // ENE
                return IsoDir.E;
            else if(closestVector == m_euclideanDirections[4])  // E
                return IsoDir.E;
            else if(closestVector == m_euclideanDirections[5])  // ESE
                return IsoDir.E;
            else if(closestVector == m_euclideanDirections[6])  // SE
                return IsoDir.SE;
            else if(closestVector == m_euclideanDirections[7])  // SSE
                return IsoDir.S;
            else if(closestVector == m_euclideanDirections[8])  // S
                return IsoDir.S;
            else if(closestVector == m_euclideanDirections[9])  // SSW
                return IsoDir.S;
            else if(closestVector == m_euclideanDirections[10]) // SW
                return IsoDir.SW;
            else if(closestVector == m_euclideanDirections[11]) // WSW
                return IsoDir.W;
            else if (closestVector == m_euclideanDirections[12]) // W
                return IsoDir.W;
            else if (closestVector == m_euclideanDirections[13]) // WNW
                return IsoDir.W;
            else if (closestVector == m_euclideanDirections[14]) // NW
                return IsoDir.NW;
            else if (closestVector == m_euclideanDirections[15]) // NNW
                return IsoDir.N;

            return IsoDir.Zero;
        }

        /// <summary>
        /// Folds the animation table the same way. With its 75-degree entries, each diagonal sector
        /// widens to 30 degrees (NE covers 30 to 60) and N narrows to 60 to 120, so the 58-degree
        /// vector that the Euclidean version reports as N gives NE here.
        /// </summary>
        public static IsoDir GetAnimationDirectionFromVector(Vector2 vector)
        {
            Vector2 closestVector = GetClosestAnimationVectorToVector(vector);

            if (closestVector == m_animationDirections[0])      //N
                return IsoDir.N;
            else if(closestVector == m_animationDirections[1])  // NNE
                return IsoDir.N;
            else if(closestVector == m_animationDirections[2])  //NE
                return IsoDir.NE;
            else if(closestVector == m_animationDirections[3])  // ENE
                return IsoDir.E;
            else if(closestVector == m_animationDirections[4])  // E
                return IsoDir.E;
            else if(closestVector == m_animationDirections[5])  // ESE
                return IsoDir.E;
            else if(closestVector == m_animationDirections[6])  // SE
                return IsoDir.SE;
            else if(closestVector == m_animationDirections[7])  // SSE
                return IsoDir.S;
            else if(closestVector == m_animationDirections[8])  // S
                return IsoDir.S;
            else if(closestVector == m_animationDirections[9])  // SSW
                return IsoDir.S;
            else if(closestVector == m_animationDirections[10]) // SW
                return IsoDir.SW;
            else if(closestVector == m_animationDirections[11]) // WSW
                return IsoDir.W;
            else if (closestVector == m_animationDirections[12]) // W
                return IsoDir.W;
            else if (closestVector == m_animationDirections[13]) // WNW
                return IsoDir.W;
            else if (closestVector == m_animationDirections[14]) // NW
                return IsoDir.NW;
            else if (closestVector == m_animationDirections[15]) // NNW
                return IsoDir.N;

            return IsoDir.Zero;
        }

        #endregion

        #region *** CONVERT STRING TO DIRECTION ***

        /// <summary>
        /// Exact, case-sensitive match on the eight abbreviations; anything else, including
        /// lowercase, padded text or null, reaches default and gives Zero.
        /// </summary>
        public static IsoDir GetDirectionFromString(string direction)
        {
            switch(direction)
            {
                case "N":
                    return IsoDir.N;
                case "NE":
                    return IsoDir.NE;
                case "E":
                    return IsoDir.E;
                case "SE":
                    return IsoDir.SE;
                case "S":
                    return IsoDir.S;
                case "SW":
                    return IsoDir.SW;
                case "W":
                    return IsoDir.W;
                case "NW":
                    return IsoDir.NW;
                default:
                    return IsoDir.Zero;
            }
        }

        #endregion

        #region *** GET CLOSEST VECTOR ***

        /// <summary>
        /// Linear search for the isometric entry nearest the input, seeded with the distance to
        /// entry 0 (N). closestDir starts as a zero vector and is set only when an entry is
        /// strictly nearer, or at i == 1 when NE is strictly farther than N.
        /// </summary>
        public static Vector2 GetClosestIsoVectorToVector(Vector2 targetDir)
        {
            // Unity's Vector2 equality tolerates tiny differences, so an input almost equal to N
            // also returns here, unchanged, skipping the search.
            if (targetDir == m_isometricDirections[0])
                return targetDir;

            Vector2 closestDir = Vector2.zero;
            float shortestDistance = Vector2.Distance(m_isometricDirections[0], targetDir);

            for(int i = 1; i < m_isometricDirections.Length; i++)
            {
                float dist = Vector2.Distance(m_isometricDirections[i], targetDir);

                if (dist < shortestDistance)
                {
                    shortestDistance = dist;
                    closestDir = m_isometricDirections[i];
                }
                else
                {
                    // Applies only on the first pass: NE strictly farther than N makes N the best
                    // so far, so it is recorded, and later entries replace it only if strictly
                    // nearer. On an exact tie this is skipped, and if nothing later is nearer the
                    // method returns a zero vector.
                    if(i == 1 && dist > shortestDistance)
                        closestDir = m_isometricDirections[0];
                }
            }

            return closestDir;
        }

        /// <summary>
        /// Same search over the sixteen-entry table, also usable as an extension method on Vector2.
        /// </summary>
        public static Vector2 GetClosestEuclideanVectorToVector(this Vector2 targetDir)
        {
            if (targetDir == m_euclideanDirections[0])
                return targetDir;

            Vector2 closestDir = Vector2.zero;
            float shortestDistance = Vector2.Distance(m_euclideanDirections[0], targetDir);

            for (int i = 1; i < m_euclideanDirections.Length; i++)
            {
                float dist = Vector2.Distance(m_euclideanDirections[i], targetDir);

                // Distances within float tolerance of 1 become exactly 1. For a zero input, the
                // seed distance to entry 0 is exactly 1 and every entry's distance snaps to 1, so
                // nothing is strictly nearer and the i == 1 fallback does not fire. The zero
                // vector comes back, and GetEuclideanDirectionFromVector turns it into Zero.
                if (Mathf.Approximately(dist, 1))
                {
                    dist = 1;
                }

                if (dist < shortestDistance)
                {
                    shortestDistance = dist;
                    closestDir = m_euclideanDirections[i];
                }
                else
                {
                    if(i == 1 && dist > shortestDistance)
                        closestDir = m_euclideanDirections[0];
                }
            }

            return closestDir;
        }

        /// <summary>
        /// Same search over the animation table with the same snapping of near-1 distances, so a
        /// zero input here also yields a zero vector and thus IsoDir.Zero.
        /// </summary>
        public static Vector2 GetClosestAnimationVectorToVector(Vector2 targetDir)
        {
            if (targetDir == m_animationDirections[0])
                return targetDir;

            Vector2 closestDir = Vector2.zero;
            float shortestDistance = Vector2.Distance(m_animationDirections[0], targetDir);

            for(int i = 1; i < m_animationDirections.Length; i++)
            {
                float dist = Vector2.Distance(m_animationDirections[i], targetDir);

                if(Mathf.Approximately(dist, 1))
                    dist = 1;

                if (dist < shortestDistance)
                {
                    shortestDistance = dist;
                    closestDir = m_animationDirections[i];
                }
                else
                {
                    if(i == 1 && dist > shortestDistance)
                        closestDir = m_animationDirections[0];
                }
            }
            return closestDir;
        }

        #endregion

        #region *** GET OPPOSITE ***

        /// <summary>
        /// Pairs each named direction with the one half a turn away; Zero, or any unnamed value,
        /// falls through to N.
        /// </summary>
        public static IsoDir GetOppositeDir(IsoDir direction)
        {
            switch(direction)
            {
                case IsoDir.N:
                    return IsoDir.S;
                case IsoDir.NE:
                    return IsoDir.SW;
                case IsoDir.E:
                    return IsoDir.W;
                case IsoDir.SE:
                    return IsoDir.NW;
                case IsoDir.S:
                    return IsoDir.N;
                case IsoDir.SW:
                    return IsoDir.NE;
                case IsoDir.W:
                    return IsoDir.E;
                case IsoDir.NW:
                    return IsoDir.SE;
            }
            return IsoDir.N;
        }

        #endregion
    }
}
