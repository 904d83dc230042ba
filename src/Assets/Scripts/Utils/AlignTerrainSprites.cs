/*
 * Context-menu helper that lays out terrain transforms in a grid of 6 columns and 3 rows, spaced
 * 20.48 units apart.
 */
using System.Collections.Generic;
using UnityEngine;

public class AlignTerrainSprites : MonoBehaviour
{
    [SerializeField]
    private List<Transform> m_terrainTransforms = new List<Transform>();

    [ContextMenu("Order Sprites")]
    private void OrderSprites()
    {

        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 6; i++)
            {
                // Row-major index; element 7 (j=1, i=1) goes to (20.48, 20.48, 0). The list needs
                // at least 18 entries.
                m_terrainTransforms[j * 6 + i].position = new Vector3(20.48f * i, 20.48f * j, 0);
            }
        }
    }
}
