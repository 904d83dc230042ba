/*
 * Removes a police NPC once an ink variable shows the player has talked to it. If the variable is
 * already true at start, the NPC is destroyed at once. Otherwise Update polls the variable each
 * frame. Once it is true and the UI is outside dialogue, the NPC's colliders are disabled and its
 * sprites fade over one second before the NPC is destroyed.
 */
using UnityEngine;
using DG.Tweening;
using Unwilling.Utils;
using Unwilling.Ink;
using Unwilling.UI;

namespace Unwilling
{
    public class PoliceMissionDemo : MonoBehaviour
    {

        
        [SerializeField] private GameObject m_policiaNpcGameObject;
        [SerializeField] private string m_talkedWithPoliciaVariable;

        private bool m_talkedWithPolicia;


        // Use this for initialization
        void Start()
        {
            if(System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState(m_talkedWithPoliciaVariable)))
            {
                Destroy(m_policiaNpcGameObject);
            }
        }

        // Update is called once per frame
        void Update()
        {
            CheckIfTalkedWithPolicia();
        }

        private void CheckIfTalkedWithPolicia()
        {
            if(System.Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState(m_talkedWithPoliciaVariable))
                && Singleton<UIManager>.Instance.State != UIManager.UIState.DIALOGUE
                && m_talkedWithPolicia == false)
            {
                // Set first so the colliders, fades and destroy callbacks are started only once.
                m_talkedWithPolicia = true;

                // Hide colliders
                foreach (var item in m_policiaNpcGameObject.GetComponentsInChildren<Collider2D>())
                {
                    item.enabled = false;
                }

                // Fade out sprites and destroy policia
                foreach (var item in m_policiaNpcGameObject.GetComponentsInChildren<SpriteRenderer>())
                {
                    // Each sprite's tween destroys the same NPC root when it completes.
                    item.DOFade(0, 1).OnComplete(() => 
                    {
                        Destroy(m_policiaNpcGameObject);
                    });
                }
            }
        }
    }
}
