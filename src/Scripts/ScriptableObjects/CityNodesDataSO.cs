using System.Collections.Generic;
using UnityEngine;
using Unwilling.Isometric;

namespace Unwilling.ScriptableObjects
{
    [CreateAssetMenu(fileName = "City_Data", menuName = "Data (Scrip.Obj.)/City Data", order = 9)]
    public class CityNodesDataSO : ScriptableObject
    {

        /// <summary>
        /// Neighbours refer to nodes by name, so every CityNodeNeighbours.name must equal some
        /// node's quadrantName exactly, including case.
        /// </summary>
        [SerializeField] private List<CityNode> m_cityNodes = new List<CityNode>();

        /* List of the cityNodes
         * 
         * string quadrantName : Name of the quadrant
         * float quadrantWeight : Weight of the node (how many steps it takes to walk through it)
         * List<struct> quadrantNeighbours => IsoDir direction: Direction of the neighbour Node
         *                                    string neighbour: Name of the neighbour node
         */


        #region Properties
        public List<CityNode> CityNodes { get { return m_cityNodes; } }

        [System.Serializable]
        public class CityNode
        {
            public string quadrantName;
            public float quadrantWeight = 4f; //Initialized it here just in case a value is not assigned
            public List<CityNodeNeighbours> quadrantNeighbours = new List<CityNodeNeighbours>();

            [System.Serializable]
            public struct CityNodeNeighbours
            {
                public string name;
                /// <summary>
                /// Direction from this node to the named neighbour. A link in one direction does
                /// not create the reverse one.
                /// </summary>
                public IsoVector2.IsoDir direction;
            }
        }

        #endregion
    }
}
