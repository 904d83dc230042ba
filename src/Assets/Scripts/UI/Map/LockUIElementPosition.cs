/*
 * Pins a UI element to the world position it had in Awake by writing that position back in every
 * LateUpdate. On a frame where the screen size has changed, it skips the write-back and adopts the
 * element's current position and the new size instead.
 */
using UnityEngine;

namespace Unwilling.UI
{
    public class LockUIElementPosition : MonoBehaviour
    {
        #region Instance Properties
        private Vector3 m_position;
        private RectTransform m_rectTransform;
        private Vector2 resolution;
        #endregion Instance Properties

        #region Unity Methods

        private void Awake()
        {
            m_rectTransform = GetComponent<RectTransform>();
            m_position = m_rectTransform.position;

            resolution = new Vector2(Screen.width, Screen.height);
        }

        private void LateUpdate()
        {
            if (resolution.x != Screen.width || resolution.y != Screen.height)
            {
                m_position = m_rectTransform.position;

                resolution.x = Screen.width;
                resolution.y = Screen.height;
            }
            else
            {
                m_rectTransform.position = m_position;
            }
        }
        #endregion Unity Methods
    }
}
