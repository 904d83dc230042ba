/*
 * Pops an NPC away from the player. When a collider tagged Player enters this trigger, the parent
 * Rigidbody2D switches to Dynamic so physics can push the bodies apart. A DOTween sequence then
 * sets it back to Kinematic after m_timeToKeepDisplacement seconds, which is 0.2 by default.
 */
using DG.Tweening;
using UnityEngine;


namespace Unwilling.Character
{
    public class CharacterSuperposition : MonoBehaviour
    {
        private Rigidbody2D m_rigidBody2D;

        [SerializeField]
        private float m_timeToKeepDisplacement = 0.2f;

        private void Start()
        {
            // GetComponentInParent also searches this object and then its parents, so the trigger
            // collider can sit on a child of the body.
            m_rigidBody2D = GetComponentInParent<Rigidbody2D>();
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            Debug.Log("Character overlap " + collision.tag);
            if (collision.CompareTag("Player"))
            {
                PopNPCOutOfCharacter();
            }
        }

        private void PopNPCOutOfCharacter()
        {
            m_rigidBody2D.bodyType = RigidbodyType2D.Dynamic;


            DG.Tweening.DOTween.Sequence().AppendInterval(m_timeToKeepDisplacement).AppendCallback(() =>
            {
                // Every player contact starts its own delayed reset, so overlapping contacts each
                // set Kinematic when their own interval ends.
                m_rigidBody2D.bodyType = RigidbodyType2D.Kinematic;

            });
        }
    }
}
