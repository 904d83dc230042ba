/*
 * While enabled, this component reacts to every character move reported by InteriorChangeCollider
 * by looking up the NPC registered as "WALLACE" through AreaRoamManager. If that NPC's roaming
 * interior matches the configured one, the target object is activated and the interior is reset to
 * "outside". If the NPC is in some other interior, the object is deactivated.
 */
using System;
using Unwilling.Character;
using Unwilling.Interior;
using UnityEngine;

namespace Unwilling.Environment
{
    public class CheckIfNPCIsInRoom : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_npcToActivate;

        [SerializeField]
        private string m_interiorToCheck;

        private NpcController m_npcController;
        
        private void OnEnable()
        {
            // The subscription is paired with the removal in OnDisable, so a disabled component
            // gets no moves.
            InteriorChangeCollider.EvCharacterHasMoved += OnInteriorChanged;
        }

        private void OnDisable()
        {
            InteriorChangeCollider.EvCharacterHasMoved -= OnInteriorChanged;
        }
        
        private void OnInteriorChanged()
        {
            m_npcController = AreaRoamManager.EvReturnNpcControllerInScene.Invoke("WALLACE");

            // When no controller is returned, neither branch runs and the object keeps its state.
            if (m_npcController != null && m_npcController.GetComponent<NpcRoaming>().GetInterior() == m_interiorToCheck)
            {
                m_npcToActivate.SetActive(true);
                // With m_interiorToCheck "kitchen", the next move finds "outside", which matches
                // neither branch, so the object stays active.
                m_npcController.GetComponent<NpcRoaming>().SetInterior("outside");
            }
            else if(m_npcController != null && m_npcController.GetComponent<NpcRoaming>().GetInterior() != "outside")
            {
                m_npcToActivate.SetActive(false);
            }
        }
    }
}
