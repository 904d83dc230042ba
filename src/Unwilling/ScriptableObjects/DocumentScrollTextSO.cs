/*
 * Exposes tuning values for scrolling document text as read-only properties.
 */
using UnityEngine;

namespace Unwilling.ScriptableObjects
{

    [CreateAssetMenu(fileName = "Document Scroll Text Data", menuName = "Data (Scrip.Obj.)/Document Scroll Text", order = 0)]
    public class DocumentScrollTextSO : ScriptableObject
    {
        /// <summary>
        /// Range keeps the inspector value between 1 and 50; the default is 20.
        /// </summary>
        [Range(1f, 50f)]
        [Tooltip("Recommended value = 20")]
        [SerializeField]
        private float m_scrollSpeed = 20f;
        /// <summary>
        /// Limited to 0–3 in the inspector, with a default of 0.5.
        /// </summary>
        [Range(0f, 3f)]
        [Tooltip("Recommended value = 0.5")]
        [SerializeField]
        private float m_scrollSmoothTime = 0.5f;

        public float ScrollSpeed => m_scrollSpeed;
        public float ScrollSmoothTime => m_scrollSmoothTime;
    }
}
