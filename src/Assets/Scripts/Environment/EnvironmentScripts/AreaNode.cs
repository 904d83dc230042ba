/*
 * Marks a point in the scene that other code can query for its type, name, entrance direction,
 * radius and cached position, and for nodes with a polygon collider, whether a point lies inside
 * and what its bounds are. EXIT nodes track occupancy through 2D trigger events from objects
 * tagged NPC, setting the flag on enter and clearing it on exit. Other node types change occupancy
 * only through the public setter. In the editor each type draws a wire gizmo of its own colour and
 * size.
 */
using System;
using UnityEngine;
using Unwilling.Isometric;

namespace Unwilling.Environment {

    /// <summary>
    /// Used mainly for NPCs when moving through the different areas this node acts
    /// as a boundary where they can only stay inside, as well, this node doesn't have
    /// any sprite simulating the physical limit as the sidewalks sprites
    /// does not collide with the given NPC.
    /// </summary>
    public class AreaNode : MonoBehaviour {

        public enum NodeType { EXIT, CENTER, SPAWN, HOUSE, TELEPORT };

        [SerializeField]
        PolygonCollider2D m_customCollider;
        [SerializeField]
        private CircleCollider2D m_circleCollider;

        /// <summary>
        /// Only the trigger callbacks of EXIT nodes change this automatically; for other node types
        /// it changes only through the IsNodeOccupied setter.
        /// </summary>
        private bool m_isNodeOccupied;

        [Range(0.5f, 10)]
        [SerializeField]
        float m_areaRadius = 2;

        [SerializeField]
        private string m_nodeName;

        [SerializeField]
        private NodeType m_nodeType = NodeType.CENTER;

        [SerializeField]
        private IsoVector2.IsoDir m_nodeDirectionEntrance;

        /// <summary>
        /// Captured once in Awake, so GetPosition keeps returning the start-time position even if
        /// the node is moved later.
        /// </summary>
        Vector3 m_postion;

        #region COLOR DEFINITIONS
        private Color m_exitColor = new Color(0, 0.5f, 1, 0.5f);
        private Color m_centerColor = new Color(1, 0.92f, 0.016f, 0.5f);
        private Color m_spawnColor = new Color(0, 0.92f, 0, 0.5f);
        private Color m_houseColor = new Color(0, 0.92f, 0, 0.5f);
        #endregion

        public bool IsNodeOccupied
        {
            get
            {
                return m_isNodeOccupied;
            }

            set
            {
                m_isNodeOccupied = value;
            }
        }

        public bool IsNodeNameless {
            get {
                return string.IsNullOrEmpty(m_nodeName);
            }
        }

        void OnDrawGizmos() {
            switch(m_nodeType) {
                case NodeType.CENTER:
                    Gizmos.color = m_centerColor;
                    // The polygon is optional for CENTER nodes; when one is assigned, its
                    // axis-aligned bounds are drawn alongside the radius circle.
                    if(m_customCollider != null) Gizmos.DrawWireCube(m_customCollider.bounds.center, m_customCollider.bounds.size);
                    Gizmos.DrawWireSphere(this.transform.position, m_areaRadius);
                    break;

                case NodeType.EXIT:
                    Gizmos.color = m_exitColor;
                    Gizmos.DrawWireSphere(this.transform.position, m_areaRadius);
                    break;

                case NodeType.SPAWN:
                    Gizmos.color = m_spawnColor;
                    // SPAWN and HOUSE nodes draw a fixed small marker instead of using
                    // m_areaRadius.
                    Gizmos.DrawWireSphere(this.transform.position, 0.25f);
                    break;

                case NodeType.HOUSE:
                    Gizmos.color = m_houseColor;
                    Gizmos.DrawWireSphere(this.transform.position, 0.25f);
                    break;

                case NodeType.TELEPORT:
                    Gizmos.color = Color.gray;
                    Gizmos.DrawWireSphere(this.transform.position, 0.15f);
                    break;
            }
        }

        private void Awake()
        {
            m_postion = this.GetComponent<Transform>().position;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Occupancy tracking applies only to EXIT nodes; other types ignore trigger contacts.
            if (m_nodeType == NodeType.EXIT)
            {
                // Any collider tagged NPC marks the node occupied; with two NPCs inside, the first
                // to leave clears the flag even though the other is still there.
                if (other.CompareTag("NPC"))
                    m_isNodeOccupied = true;
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (m_nodeType == NodeType.EXIT)
            {
                if (m_nodeType == NodeType.EXIT && other.CompareTag("NPC"))
                    m_isNodeOccupied = false;
            }
        }

        public NodeType GetNodeType() {
            return m_nodeType;
        }
        
        public float GetAreaRadius() {
            return m_areaRadius;
        }

        public string GetNodeName() {
            return m_nodeName;
        }

        public IsoVector2.IsoDir GetNodeDirection() {
            return m_nodeDirectionEntrance;
        }

        public Vector3 GetPosition() {
            return m_postion;
        }

        public bool IsPointOnCollider(float x, float y) {
            // Requires m_customCollider to be assigned; the point is tested in world space against
            // the polygon.
            if(m_customCollider.OverlapPoint(new Vector2(x, y))) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns world-space bounds; a node without a polygon collider logs an error and throws
        /// instead of returning a default.
        /// </summary>
        public Bounds GetPolygonBounds() {
            if(m_customCollider != null) {
                return m_customCollider.bounds;
            }
            Debug.LogError("You're using this method WITHOUT a polygon collider <3");
            throw new Exception("You're using this method WITHOUT a polygon collider <3");
        }

    }
}
