/*
 * Floating text on a commerce screen: StartAnimation jitters it by a random offset and fires its
 * animator trigger, while MovePrefab puts it back on its cached x and z at a chosen height.
 */
namespace Unwilling.UI.Commerce
{
    using UnityEngine;

    public class CommerceFloatingText : MonoBehaviour
    {
        #region Private Variables
        private RectTransform m_transform;
        private Animator m_animator;

        private Vector3 m_initialPosition;
        #endregion

        #region Unity Callbacks
        private void Start()
        {
            m_transform = GetComponent<RectTransform>();
            m_animator = GetComponentInChildren<Animator>();
            // Cached once in Start. MovePrefab uses it to undo the horizontal jitter added by
            // StartAnimation.
            m_initialPosition = m_transform.position;
        }
        #endregion

        #region Public Methods
        public void StartAnimation()
        {
            // A random point inside a sphere of radius 15, so each axis shifts by at most 15
            // units.
            Vector3 randomPosSphere = UnityEngine.Random.insideUnitSphere * 15.0f;

            m_transform.position += randomPosSphere;
            m_animator.SetTrigger("TriggerFloatingText");
        }

        public void MovePrefab(float verticalDistance)
        {
            // Only the vertical coordinate comes from the argument; x and z return to the cached
            // start position.
            m_transform.position = new Vector3(m_initialPosition.x, verticalDistance, m_initialPosition.z);
        }
        #endregion
    }
}
