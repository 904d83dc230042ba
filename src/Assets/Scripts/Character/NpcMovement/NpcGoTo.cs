/*
 * On start, puts this NPC into the ROAMING state and sends it through NpcRoaming to the serialized
 * m_destination with the ENTERING_TO_POINT state and the "EXTERIOR" label, passing
 * NpcController.StopMovement as the final argument.
 */
using UnityEngine;

namespace Unwilling.Character
{
    public class NpcGoTo : MonoBehaviour
    {

        [SerializeField] private Vector3 m_destination;
        private Isometric.IsoVector2.IsoDir m_directionToLookWhenArrive;

        NpcRoaming m_npcRoaming;
        public Vector3 Destination { get => m_destination; set => m_destination = value; }

        void Start()
        {
            // NpcRoaming and NpcController must both be on this GameObject, because both are
            // fetched with GetComponent from it.
            m_npcRoaming = GetComponent<NpcRoaming>();
            m_npcRoaming.GetComponent<NpcController>().SetNpcState(NpcController.NpcState.ROAMING);
            m_npcRoaming.SetPointAsDestination(m_destination, NpcRoaming.RoamState.ENTERING_TO_POINT, "EXTERIOR",
                m_npcRoaming.GetComponent<NpcController>().StopMovement);
        }

    }

}
