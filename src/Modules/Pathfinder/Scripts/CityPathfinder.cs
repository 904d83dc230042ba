/*
 * Finds a route between two city quadrants with a breadth-first search over nodes and their
 * neighbour names, and returns the quadrant names from start to goal. The search stores each
 * quadrant's predecessor in a dictionary field, and GetPath walks that dictionary back from the
 * goal. This state is cleared on every call, so searches must not overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Utils;
using System.Linq;
using Unwilling.ScriptableObjects;

namespace Unwilling.Pathfinder
{
    public class CityPathfinder : Singleton<CityPathfinder>
    {
        Dictionary<string, string> cameFrom = new Dictionary<string, string>();
        Dictionary<string, float> costSoFar = new Dictionary<string, float>();

        char m_locationSeparator = '*';

        protected CityPathfinder()
        {

        }

        public List<string> SearchAndReturnPath(List<CityNodesDataSO.CityNode> graph, string start, string goal)
        {
            cameFrom.Clear();
            costSoFar.Clear();

            // Only element 0 of each parsed string is used as the quadrant name.
            string[] parsedStart = start.ParseStringWithCustomChar(m_locationSeparator, true);
            string[] parsedEnd = goal.ParseStringWithCustomChar(m_locationSeparator, true);

            Queue<string> frontier = new Queue<string>();
            frontier.Enqueue(parsedStart[0]);
            // Mapping the start to itself marks it as visited and gives GetPath its stopping
            // point.
            cameFrom[parsedStart[0]] = parsedStart[0];

            while (frontier.Count > 0)
            {
                string current = frontier.Dequeue();

                if(current == parsedEnd[0])
                {
                    //found
                    return GetPath(parsedStart[0], parsedEnd[0]);
                }

                // First throws if a dequeued quadrant has no node in the graph. Example: with A
                // linked to B and B linked to C, a search from A to C records B from A, then C
                // from B, and returns A, B, C.
                foreach (CityNodesDataSO.CityNode.CityNodeNeighbours neighbour in graph.First(node => node.quadrantName == current).quadrantNeighbours)
                {
                    if(!cameFrom.ContainsKey(neighbour.name))
                    {
                        frontier.Enqueue(neighbour.name);
                        cameFrom[neighbour.name] = current;
                    }
                }
            }

            throw new System.Exception("A path couldn't be found in CityPathfinder from:" + start + " to: " + goal);
        }

        List<string> GetPath(string start, string goal)
        {
            List<string> visitedPositions = new List<string>();
            string current = goal;

            visitedPositions.Add(current);

            // Breadth-first order makes this back-walk give a path with the fewest hops. When
            // start equals goal, the loop does not run and the path holds only that quadrant.
            while (current != start)
            {
                current = cameFrom[current];
                visitedPositions.Add(current);
            }

            if (!visitedPositions.Contains(start))
            {
                visitedPositions.Add(start);
            }

            visitedPositions.Reverse();
            return visitedPositions;
        }
    }
}
