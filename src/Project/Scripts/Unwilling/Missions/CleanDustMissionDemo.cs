/*
 * Fades out every sprite under this object once the Ink variable named by m_cleanedDustVariable
 * converts to true, and toggles m_defaultCollider from the "harriet_limpiar" Ink value. Start
 * disables the collider when that value reads "on" and builds a Sprites/Default material. Update
 * checks both conditions every frame, and m_dustCleaned limits the fade to one run.
 */
using System;
using UnityEngine;
using Unwilling.Ink;
using Unwilling.Utils;
using DG.Tweening;
using Unwilling.Environment;
using Unwilling.Transitions;
using Unwilling.Character;
using Unwilling.Hud;
using Unwilling.Audio;
using FMODUnity;
using Rewired.Integration.UnityUI;
using Unwilling.Camera;
using Unwilling.Save;
using Unwilling.UI;
using UnwillingEnvironmentInterior = Unwilling.Interior;
using UnwillingTimer = Unwilling.Timer;

namespace Unwilling.Missions
{
    public class CleanDustMissionDemo : MonoBehaviour
    {
        private GameObject m_dustToCleanGameobject;

        [SerializeField] 
        private string m_cleanedDustVariable = null;

        [SerializeField] 
        private PolygonCollider2D m_defaultCollider = null;

        private Material m_defaultSpriteMaterial;

        private bool m_dustCleaned;
        
        private void Start()
        {
            m_dustToCleanGameobject = this.gameObject;
            
            // just demo
            if (InkManager.Instance.GetVarState("harriet_limpiar").ToString() == "on")
            {
                // The collider starts disabled while "harriet_limpiar" reads "on".
                m_defaultCollider.enabled = false;
            }
            
            m_defaultSpriteMaterial = new Material(Shader.Find("Sprites/Default"));
        }

        private void Update()
        {
            CheckIfDustCleaned();
        }

        private void CheckIfDustCleaned()
        {
            // The Ink state goes through Convert.ToBoolean. Setting the flag first makes later
            // frames skip this block.
            if (Convert.ToBoolean(InkManager.Instance.GetVarState(m_cleanedDustVariable)) && !m_dustCleaned)
            {
                m_dustCleaned = true;
                
                var l_spriteRendererList = m_dustToCleanGameobject.GetComponentsInChildren<SpriteRenderer>();
                foreach (var l_sprite in l_spriteRendererList)
                {
                    // A single Sprites/Default material instance is shared by every child renderer
                    // before its 1-second fade to zero alpha.
                    l_sprite.material = m_defaultSpriteMaterial;
                    l_sprite.DOFade(0f,1f).OnComplete(() =>
                    {
                    });
                }
            }
            
            // just demo
            if (m_defaultCollider.isActiveAndEnabled == false && 
                InkManager.Instance.GetVarState("harriet_limpiar").ToString() != "on" &&
                InkManager.Instance.GetVarState("harriet_limpiar").ToString() != "off")
            {
                m_defaultCollider.enabled = true;
            }
        }
    }
}
