/*
 * Stores nine tunable floats, named for camera offsets while moving or still, look smoothing times
 * and a speed threshold, in an asset created from the editor's Create menu. Values are edited in
 * the Inspector and read through getter-only properties, so runtime code cannot change the asset
 * through them.
 */
using UnityEngine;

namespace Unwilling.ScriptableObjects
{
    /// <summary>
    /// order = 1 sorts this entry within the "Data (Scrip.Obj.)" submenu.
    /// </summary>
    [CreateAssetMenu(fileName = "Camera_Data", menuName = "Data (Scrip.Obj.)/Camera", order = 1)]
    public class CameraDataSO : ScriptableObject
    {
        #region Fields
        /// <summary>
        /// Range only clamps the Inspector slider to 0.1–5.0; values set any other way are not
        /// checked. The initializer is the default for a newly created asset, and the tooltip shows
        /// the recommended value.
        /// </summary>
        [Range(0.1f, 5.0f)]
        [Tooltip("Recommended value = 2")]
        [SerializeField]
        private float m_verticalOffsetMoving = 2.0f;

        [Range(0.1f, 5.0f)]
        [Tooltip("Recommended value = 2")]
        [SerializeField]
        private float m_horizontalOffsetMoving = 2.0f;

        [Range(0.1f, 5.0f)]
        [Tooltip("Recommended value = 2")]
        [SerializeField]
        private float m_diagonalOffsetMoving = 2.0f;

        [Range(0.1f, 5.0f)]
        [Tooltip("Recommended value = 1")]
        [SerializeField]
        private float m_verticalOffsetStatic = 1.0f;

        [Range(0.1f, 5.0f)]
        [Tooltip("Recommended value = 1")]
        [SerializeField]
        private float m_horizontalOffsetStatic = 1.0f;

        [Range(0.1f, 5.0f)]
        [Tooltip("Recommended value = 1")]
        [SerializeField]
        private float m_diagonalOffsetStatic = 1.0f;

        [Range(0.1f, 5.0f)]
        [Tooltip("Recommended value = 0.5")]
        [SerializeField]
        private float m_lookSmoothTimeMoving = 0.5f;

        [Range(0.1f, 5.0f)]
        [Tooltip("Recommended value = 1")]
        [SerializeField]
        private float m_lookSmoothTimeStatic = 1.0f;

        [Range(0.1f, 5.0f)]
        [Tooltip("Recommended value = 1")]
        [SerializeField]
        private float m_minSpeedToConsiderMoving = 1.0f;
        #endregion

        #region Properties
        /// <summary>
        /// Each property returns its field unchanged and has no setter.
        /// </summary>
        public float VerticalOffsetMoving
        {
            get { return m_verticalOffsetMoving; }
        }

        public float HorizontalOffsetMoving
        {
            get { return m_horizontalOffsetMoving; }
        }

        public float DiagonalOffsetMoving
        {
            get { return m_diagonalOffsetMoving; }
        }

        public float VerticalOffsetStatic
        {
            get { return m_verticalOffsetStatic; }
        }

        public float HorizontalOffsetStatic
        {
            get { return m_horizontalOffsetStatic; }
        }

        public float DiagonalOffsetStatic
        {
            get { return m_diagonalOffsetStatic; }
        }

        public float LookSmoothTimeMoving
        {
            get { return m_lookSmoothTimeMoving; }
        }

        public float LookSmoothTimeStatic
        {
            get { return m_lookSmoothTimeStatic; }
        }

        public float MinSpeedToConsiderMoving
        {
            get { return m_minSpeedToConsiderMoving; }
        }
        #endregion
    }
}
