/*
 * Each frame, finds the non-trigger colliders on this object's layer that overlap its
 * PolygonCollider2D, and logs their count and the distance between the positions plus collider
 * offsets. When an InteractableNPC-tagged collider enters the trigger, its parent transform is
 * recorded, and that list is emptied whenever an overlap is found.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestOverlapColliders : MonoBehaviour
{

    private Transform m_trans;
    private PolygonCollider2D m_polygonCol2D;

    // Test
    [SerializeField] private LayerMask m_playerLayerMask;
    [SerializeField] private ContactFilter2D m_playerContactFilter;
    private List<Transform> m_transformCollidedWhenAutomoving = new List<Transform>();

    /// <summary>
    /// Buffer for OverlapCollider: it holds at most 16 results, and the returned count limits the
    /// loop.
    /// </summary>
    [SerializeField] private Collider2D[] m_overlappingColliders = new Collider2D[16];



    // Use this for initialization
    void Start()
    {
        m_trans = transform;
        m_polygonCol2D = GetComponent<PolygonCollider2D>();

        // This overwrites any mask set in the Inspector. On layer 8 it gives 1 << 8 = 256, so only
        // that same layer matches.
        m_playerLayerMask = 1 << this.gameObject.layer;
        m_playerContactFilter = new ContactFilter2D();
        m_playerContactFilter.useTriggers = false;
        m_playerContactFilter.SetLayerMask(m_playerLayerMask);
        m_playerContactFilter.useLayerMask = true;
    }




    private void OnTriggerEnter2D(Collider2D col)
    {
        switch (col.tag)
        {
            case "InteractableObject":

                break;

            case "InteractableNPC":
                m_transformCollidedWhenAutomoving.Add(col.transform.parent);
                break;

            case "ContemplatePoint":
                break;




            default:
                break;
        }
    }
    void Update()
    {


        int overlapColliders = Physics2D.OverlapCollider(m_polygonCol2D, m_playerContactFilter, m_overlappingColliders);

        // Runs the overlap query a second time just for the log, refilling the same buffer.
        Debug.Log("OVERLAP " + Physics2D.OverlapCollider(m_polygonCol2D, m_playerContactFilter, m_overlappingColliders) + " overlapColliders: " + overlapColliders);

        if (overlapColliders > 0)
        {
            for (int i = 0; i < overlapColliders; i++)
            {
                Debug.Log("DISTANCE: " + Vector2.Distance((Vector2)transform.position + m_polygonCol2D.offset, (Vector2)m_overlappingColliders[i].transform.position + m_overlappingColliders[i].offset));
            }

            overlapColliders = 0;
            m_transformCollidedWhenAutomoving.Clear();
        }
    }


}
