/*
 * Shifts a sprite away from its starting local position, opposite to the player's input, to give a
 * parallax look. Start stores the start position. ApplyParallax reacts only after ActivateParallax
 * sets MOVING, and stops reacting after DeactivateParallax. Direction-key presses and releases
 * tween the sprite out and back, while analog axes set its position directly each frame.
 */
using DG.Tweening;
using UnityEngine;
using Unwilling.Input;
using Unwilling.Utils;

namespace Unwilling.Environment
{
    public class WindowParallax : MonoBehaviour
    {
        public enum ParallaxState
        {
            MOVING,
            STOP
        }
        private ParallaxState m_parallaxState = ParallaxState.STOP;
        
        private Vector3 m_cursorPostion;
        private Vector3 m_initialSpritePosition;

        /// <summary>
        /// Marks that the analog axes moved the sprite, so one later frame can snap it back when
        /// they return to zero.
        /// </summary>
        private bool m_isJoystickUsed = false;

        private Transform m_spriteTransform;

        /// <summary>
        /// Distance in local units for a unit-length input; the sprite moves by -input *
        /// m_moveModifier.
        /// </summary>
        [SerializeField]
        private float m_moveModifier;

        void Start()
        {
            m_spriteTransform = GetComponent<Transform>();
            m_initialSpritePosition = m_spriteTransform.localPosition;
        }

        private void Update()
        {
            ApplyParallax();
        }
        public void ActivateParallax()
        {
            m_parallaxState = ParallaxState.MOVING;
        }
        /// <summary>
        /// The sprite keeps its current position, and any tween already running still finishes.
        /// </summary>
        public void DeactivateParallax()
        {
            m_parallaxState = ParallaxState.STOP;

        }
        private void ApplyParallax()
        {
            switch (m_parallaxState)
            {
                case ParallaxState.MOVING:
                    // Normalized, so a diagonal press moves the same distance as a straight one.
                    m_cursorPostion = new Vector2(Singleton<InputRewiredManager>.Instance.DirectionInput.x, Singleton<InputRewiredManager>.Instance.DirectionInput.y).normalized;
                    if (Singleton<InputRewiredManager>.Instance.Down_KeyDown 
                        || Singleton<InputRewiredManager>.Instance.Up_KeyDown 
                        || Singleton<InputRewiredManager>.Instance.Left_KeyDown 
                        || Singleton<InputRewiredManager>.Instance.Right_KeyDown)
                    {
                        // With start (2, 1, 0), modifier 0.5 and input to the right, the target is
                        // (1.5, 1, 0); z is set to 0 here rather than kept from the start.
                        m_spriteTransform.DOLocalMove(new Vector3(m_initialSpritePosition.x + m_cursorPostion.x * -m_moveModifier, m_initialSpritePosition.y + m_cursorPostion.y * -m_moveModifier, 0f),
                            0.5f).SetEase(Ease.InOutSine);
                    }
                    else if (Singleton<InputRewiredManager>.Instance.Up_KeyUp ||
                            Singleton<InputRewiredManager>.Instance.Down_KeyUp ||
                            Singleton<InputRewiredManager>.Instance.Left_KeyUp ||
                            (Singleton<InputRewiredManager>.Instance.Right_KeyUp  && !Singleton<InputRewiredManager>.Instance.Down_KeyDown && !Singleton<InputRewiredManager>.Instance.Up_KeyDown && !Singleton<InputRewiredManager>.Instance.Left_KeyDown && !Singleton<InputRewiredManager>.Instance.Right_KeyDown))
                    {
                        m_spriteTransform.DOLocalMove(m_initialSpritePosition,
                            0.5f).SetEase(Ease.InOutSine);
                    }
                    else if (!Mathf.Approximately(UnityEngine.Input.GetAxis("Horizontal"), 0.0f) && (!Mathf.Approximately(UnityEngine.Input.GetAxis("Vertical"), 0.0f)))
                    {
                        m_isJoystickUsed = true;
                        m_cursorPostion = new Vector3(UnityEngine.Input.GetAxis("Horizontal"), UnityEngine.Input.GetAxis("Vertical"), 0f);
                        m_spriteTransform.localPosition = new Vector3(m_initialSpritePosition.x + m_cursorPostion.x * -m_moveModifier, m_initialSpritePosition.y + m_cursorPostion.y * -m_moveModifier, 0f);
                    }
                    else if (m_isJoystickUsed)
                    {
                        m_cursorPostion = Vector3.zero;
                        m_isJoystickUsed = false;
                        m_spriteTransform.localPosition = new Vector3(m_initialSpritePosition.x + m_cursorPostion.x * -m_moveModifier, m_initialSpritePosition.y + m_cursorPostion.y * -m_moveModifier, 0f);
                    }
                    break;
                case ParallaxState.STOP:
                    break;
                default:
                    break;
            }
        }
    }
}
