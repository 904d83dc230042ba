/*
 * Activates one randomly chosen background from the serialized list when the scene starts; the
 * list must not be empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Unwilling.Menu
{
    public class ActivateIntroBackground : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> m_backgroundsToActivate = new List<GameObject>();

        void Start()
        {
            m_backgroundsToActivate[Random.Range(0, m_backgroundsToActivate.Count)].SetActive(true);
        }
    }
}
