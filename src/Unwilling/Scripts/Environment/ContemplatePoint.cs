/*
 * Marks a contemplation spot by exposing a world-space camera target, a camera size and an FMOD
 * event reference. In the editor, it draws the area that a camera of that size would frame.
 */
using System;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace Unwilling.Environment
{
    public class ContemplatePoint : MonoBehaviour
    {

        /// <summary>
        /// The stored point is an offset from the object, e.g. position (3,1) plus offset (0,2)
        /// gives (3,3).
        /// </summary>
        public Vector2 ContemplatePos => m_contemplatePoint + (Vector2)transform.position;

        public float ContemplateCamSize => m_contemplateCamSize;

        public string ContemplateMusic => m_contemplateMusic;

        [SerializeField]
        private Vector2 m_contemplatePoint;

        [EventRef]
        [SerializeField]
        private string m_contemplateMusic;

        [SerializeField]
        private float m_contemplateCamSize = 5;

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            
            // Orthographic size is half the view height, so size 5 frames a height of 10, and an
            // aspect of 16:9 gives a width of about 17.8.
            float camSize = m_contemplateCamSize * 2;
            float camWidth = (m_contemplateCamSize * 2) * UnityEngine.Camera.main.aspect;
            
            Gizmos.DrawWireCube((Vector3)((Vector2)transform.position + m_contemplatePoint), new Vector3(camWidth, camSize, 0.2f));
            Gizmos.DrawWireCube(transform.position, (Vector3.one / 3));
            // A box at 10% scale marks the centre of the framed area.
            Gizmos.DrawWireCube((Vector3)((Vector2)transform.position + m_contemplatePoint), new Vector3(camWidth, camSize, 0.2f) * 0.1f);
            
            
            // Joins the object origin to its contemplation point.
            Gizmos.DrawLine(transform.position, (Vector3)((Vector2)transform.position + m_contemplatePoint));
        }
    }
}
