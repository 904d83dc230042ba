/*
 * Holds teleport nodes, HenryPosition quadrant positions and a grid of travel costs, and can fill
 * that grid from the editor. FillTravelCosts runs a breadth-first search over the CityNodesDataSO
 * graph for each pair of node and position. It stores each path's node count times a multiplier.
 * SearchAndReturnPath records visited nodes in the shared cameFrom map, which GetPath then walks
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Unwilling.Utils;

namespace Unwilling.ScriptableObjects
{
    [CreateAssetMenu(fileName = "Map_Data", menuName = "Data (Scrip.Obj.)/Map Data", order = 10)]
    public class MapTeleportDataSO : ScriptableObject
    {
        [System.Serializable]
        public class TeleportNode
        {
            public string nameInTheMapUI;
            public string quadrantName;
            public Vector3 quadrantTeleportPosition;
        }

        [System.Serializable]
        public class HenryMapRelativePosition
        {
            public string quadrantName;
            public Vector3 henryPositionInMap;
        }

        [System.Serializable]
        public class CostToTravel
        {
            public int[] costToTravelFromA = new int[54];
        }

        [SerializeField]
        private CityNodesDataSO m_cityNodesDataSO;
        [SerializeField]
        private List<TeleportNode> m_mapNodes = new List<TeleportNode>();
        [SerializeField]
        private List<HenryMapRelativePosition> m_henryPosition = new List<HenryMapRelativePosition>();
        /// <summary>
        /// Rows index MapNodes and columns index HenryPosition, so each list needs at least as many
        /// entries as the grid has rows or columns respectively.
        /// </summary>
        [SerializeField]
        private CostToTravel[] m_ArrayToTravelFromAToB = new CostToTravel[12];
        [SerializeField]
        private int m_unitToMultiplyAllThePrices = 1;

        /// <summary>
        /// Maps each reached node to the node it was reached from; the start node maps to itself.
        /// </summary>
        private Dictionary<string, string> cameFrom = new Dictionary<string, string>();
        private Dictionary<string, float> costSoFar = new Dictionary<string, float>();
        private char m_locationSeparator = '*';

        public List<TeleportNode> MapNodes => m_mapNodes;
        public List<HenryMapRelativePosition> HenryPosition => m_henryPosition;
        public CostToTravel[] ArrayToTravelFromAToB => m_ArrayToTravelFromAToB;

        public void MakeSimmetricTheArray()
        {
            // Make the array simmetric
            for (int i = 0; i < m_ArrayToTravelFromAToB.Length; ++i)
            {
                // Only columns that are also valid row indices are mirrored. For i<j the upper
                // value wins. With [0][1]=5 and [1][0]=7, row 0 sets [1][0] to 5, and row 1 then
                // copies 5 back.
                for (int j = 0; j < m_ArrayToTravelFromAToB[i].costToTravelFromA.Length && j < m_ArrayToTravelFromAToB.Length; ++j)
                {
                    if (i != j)
                        m_ArrayToTravelFromAToB[j].costToTravelFromA[i] = m_ArrayToTravelFromAToB[i].costToTravelFromA[j];
                }
            }
        }

        [ContextMenu("PseudoFill Costs")]
        public void FillTravelCosts()
        {
            for (int i = 0; i < m_ArrayToTravelFromAToB.Length; ++i)
            {
                for (int j = 0; j < m_ArrayToTravelFromAToB[i].costToTravelFromA.Length; ++j)
                {
                    List<string> path = new List<string>();

                    // Equal quadrant names skip the search, which leaves an empty path and a cost
                    // of -1.
                    if (MapNodes[i].quadrantName != HenryPosition[j].quadrantName)
                        path = SearchAndReturnPath(m_cityNodesDataSO.CityNodes, MapNodes[i].quadrantName, HenryPosition[j].quadrantName);

                    if (path.Count == 0)
                        m_ArrayToTravelFromAToB[i].costToTravelFromA[j] = -1;
                    else
                        m_ArrayToTravelFromAToB[i].costToTravelFromA[j] = (path.Count) * m_unitToMultiplyAllThePrices;
                }
            }
        }

        public List<string> SearchAndReturnPath(List<CityNodesDataSO.CityNode> graph, string start, string goal)
        {
            cameFrom.Clear();
            costSoFar.Clear();
            // Only the first element of each parsed name is used as the node key. Names whose
            // first parts match therefore return a one-node path.
            string[] parsedStart = StringExtensions.ParseStringWithCustomChar(start, m_locationSeparator, true);
            string[] parsedGoal = StringExtensions.ParseStringWithCustomChar(goal, m_locationSeparator, true);

            var queue = new Queue<string>();
            queue.Enqueue(parsedStart[0]);
            cameFrom[parsedStart[0]] = parsedStart[0];

            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current == parsedGoal[0])
                {
                    return GetPath(parsedStart[0], parsedGoal[0]);
                }

                // First throws if the current quadrant is missing from the graph.
                foreach (var next in graph.First(node => node.quadrantName == current).quadrantNeighbours)
                {
                    // Nodes already in cameFrom are skipped, so each node is queued only once.
                    if (!cameFrom.ContainsKey(next.name))
                    {
                        queue.Enqueue(next.name);
                        cameFrom[next.name] = current;
                    }
                }
            }

            // An unreachable goal raises an exception rather than returning an empty list.
            throw new Exception("A path couldn't be found in CityPathfinder from:" + start + " to: " + goal);
        }

        private List<string> GetPath(string start, string goal)
        {
            var cur = goal;
            var results = new List<string>();
            results.Add(cur);

            // Follows parent links from the goal back to the start, where the walk stops; the list
            // is then reversed into start-to-goal order.
            while (cur != start)
            {
                cur = cameFrom[cur];
                results.Add(cur);
            }
            if (!results.Contains(start))
               results.Add(start);

            results.Reverse();

            return results;
        }
    }
}
