/*
 * After a 0.2 second delay at start, looks up an NPC by name through AreaRoamManager and shows one
 * of the sprites in m_cartSpriteOnAndOff, chosen from that NPC's state, the in-game day and an Ink
 * variable. If the NPC is not roaming but is standing or entering an interior or point, a recheck
 * runs 30 seconds later and repeats every 15 seconds until the NPC roams again, then cross-fades
 * to sprite 0. The list needs at least four sprites when m_isEmilysCart is set and at least two
 * otherwise.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Timer;
using Unwilling.Utils;

namespace Unwilling.Environment
{
    public class CartSpritesManager : MonoBehaviour
    {
        /// <summary>
        /// When true, a roaming NPC's cart picks among sprites 0, 2 and 3 by day and Ink state
        /// instead of always using sprite 0.
        /// </summary>
        [SerializeField]
        bool m_isEmilysCart;
        [SerializeField]
        SpriteRenderer m_cartRenderer;
        [SerializeField]
        List<Sprite> m_cartSpriteOnAndOff = new List<Sprite>();

        [SerializeField]
        string m_characterToCheck;
        /// <summary>
        /// Kept after the lookup so the delayed CheckIfNPCHasStopped callbacks can poll the same
        /// controller.
        /// </summary>
        NpcController m_npcControllerToCheck;

        void Start()
        {
            // The lookup runs from a DOTween callback 0.2 seconds after Start rather than inside
            // it, and CheckCartStatus runs once per Start.
            DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() =>
            {
                CheckCartStatus();
            });
        }

        void CheckCartStatus()
        {
            m_npcControllerToCheck = AreaRoamManager.EvReturnNpcControllerInScene(m_characterToCheck);
            if(m_npcControllerToCheck != null)
            {
                if(m_npcControllerToCheck.GetNpcState()== NpcController.NpcState.ROAMING)
                {
                    if(m_isEmilysCart)
                    {
                        // The three day branches cover every value, so one of them always sets the
                        // sprite. Example: day 15 with "emily_cometa" equal to "completado" gives
                        // sprite 3, day 15 with any other value gives sprite 2, and day 14 gives
                        // sprite 0.
                        if(Singleton<GlobalTime>.Instance.GameDay > 14 && Singleton<InkManager>.Instance.GetVarState("emily_cometa").ToString() == "completado")
                        {
                            m_cartRenderer.sprite = m_cartSpriteOnAndOff[3];
                        }
                        else if(Singleton<GlobalTime>.Instance.GameDay > 14 && Singleton<InkManager>.Instance.GetVarState("emily_cometa").ToString() != "completado")
                        {
                            m_cartRenderer.sprite = m_cartSpriteOnAndOff[2];
                        }
                        else if(Singleton<GlobalTime>.Instance.GameDay <= 14)
                        {
                            m_cartRenderer.sprite = m_cartSpriteOnAndOff[0];
                        }
                    }
                    else
                    {
                        m_cartRenderer.sprite = m_cartSpriteOnAndOff[0];
                    }
                }
                else
                {
                    // Only the three listed roam states arm the recheck; in any other roam state
                    // sprite 1 stays until the next Start.
                    m_cartRenderer.sprite = m_cartSpriteOnAndOff[1];
                    if(m_npcControllerToCheck.GetComponent<NpcRoaming>().GetRoamState()== NpcRoaming.RoamState.STANDING || m_npcControllerToCheck.GetComponent<NpcRoaming>().GetRoamState() == NpcRoaming.RoamState.ENTERING_TO_INTERIOR ||
                        m_npcControllerToCheck.GetComponent<NpcRoaming>().GetRoamState() == NpcRoaming.RoamState.ENTERING_TO_POINT)
                    {
                        DOTween.Sequence().AppendInterval(30).AppendCallback(() =>
                        {
                            CheckIfNPCHasStopped();
                        });
                    }
                }
            }
            else
            {
                // No NPC with this name in the scene: sprite 1, and no recheck is scheduled.
                m_cartRenderer.sprite = m_cartSpriteOnAndOff[1];
            }
        }

        /// <summary>
        /// Once the controller reports ROAMING, fades to half alpha over 0.4 s, swaps to sprite 0
        /// when that fade ends, then fades back to full over 0.4 s. Otherwise it reschedules itself
        /// 15 seconds later, with no limit on retries.
        /// </summary>
        void CheckIfNPCHasStopped()
        {
            if (m_npcControllerToCheck.GetNpcState() == NpcController.NpcState.ROAMING)
            {
                m_cartRenderer.DOFade(0.5f, 0.4f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    m_cartRenderer.sprite = m_cartSpriteOnAndOff[0];
                    m_cartRenderer.DOFade(1, 0.4f).SetEase(Ease.Linear);
                });
            }
            else
            {
                DOTween.Sequence().AppendInterval(15).AppendCallback(() =>
                {
                    CheckIfNPCHasStopped();
                });
            }
        }
    }
}
