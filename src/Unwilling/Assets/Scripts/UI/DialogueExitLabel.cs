using DG.Tweening;
using Rewired;
using System.Collections.Generic;
using Unwilling.Input;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.UI.Dialogue
{
    /// <summary>
    /// <see cref="Unwilling.UI.Dialogue.DialogueExitLabel"/> class.
    /// Manages the open and close animation for the exit button of the dialogue. Communicates when the animations end.
    /// </summary>
    public class DialogueExitLabel : MonoBehaviour
    {
        #region Private variables
        /// <summary> Animation complete event. </summary>
        private UIExtensions.UIAnimComplete animComplete = default;
        /// <summary> State of the button label.  </summary>
        private ButtonState m_buttonState = ButtonState.OPENING;
        /// <summary> Reference to the <see cref="UnityEngine.Animator"/> component of the object. </summary>
        private Animator m_animator = default;
        /// <summary> Indicates if the keyboard visual info is active or not.  </summary>
        private bool m_isKeyboardActive = false;
        /// <summary> Reference to this label <see cref="UnityEngine.UI.Image"/> button. </summary>
        [SerializeField]
        private Image m_buttonImage = default;
        /// <summary> Reference to this label <see cref="UnityEngine.UI.Text"/> keyboard key name. </summary>
        [SerializeField]
        private Text m_buttonKeyboardKeyText = default;
        /// <summary> Reference to the Rewired players. </summary>
        private Player m_player = default;
        /// <summary> List with the button sprites. <br/>
        /// 0: Keyboard <br/>
        /// 1: Xbox_one <br/>
        /// 2: PS4 <br/>
        /// 3: Switch
        /// </summary>
        [SerializeField]
        private List<Sprite> m_buttonControllerSprites = new List<Sprite>();
        #endregion Private variables

        #region Unity methods

        // Called by Unity when the script instance is being loaded
        // Return: void
        private void Awake()
        {
            m_animator = GetComponent<Animator>();
            // Subscribed in Awake and removed in OnDestroy, so the label keeps updating while
            // disabled.
            InputRewiredManager.EvChangeInterfaceButtons += ChangeExitButtons;
        }

        // This function is called when the object becomes enabled and active
        // Return: void
        private void OnEnable()
        {
            // Refreshed on enable so the label matches the current device even if it changed while
            // hidden.
            ChangeExitButtons(InputRewiredManager.Instance.CurrentInterfaceState);
        }

        // Called by Unity when the script is unloading
        // Return: void
        private void OnDestroy()
        {
            InputRewiredManager.EvChangeInterfaceButtons -= ChangeExitButtons;
        }
        #endregion Unity methods

        #region Public methods

        /// <summary>
        /// Starts the animation to open the button.
        /// </summary>
        /// <param name="callback"> Callback to call once the animation ends. </param>
        // Return: void
        public void OpenButton(UIExtensions.UIAnimComplete callback = null)
        {
            animComplete = callback;
            m_buttonState = ButtonState.OPENING;
            if (m_isKeyboardActive)
            {
                // The key name fades in after a 0.6 s delay over 0.3 s, fully visible at 0.9 s.
                DOTween.Sequence().AppendInterval(0.6f).AppendCallback(() => { m_buttonKeyboardKeyText.DOFade(1, 0.3f); });
            }
            m_animator.SetTrigger("Open_Button");
        }

        /// <summary>
        /// Starts the animation to close the button.
        /// </summary>
        /// <param name="callback"> Callback to call once the animation ends. </param>
        // Return: void
        public void CloseButton(UIExtensions.UIAnimComplete callback = null)
        {
            // A repeated close request is ignored while closing, keeping the first callback.
            // OpenButton has no such guard and always replaces the callback.
            if (m_buttonState != ButtonState.CLOSING)
            {
                animComplete = callback;
                m_buttonState = ButtonState.CLOSING;
                if (m_isKeyboardActive)
                {
                    m_buttonKeyboardKeyText.DOFade(0, 0.3f);
                }
                m_animator.SetTrigger("Close_Button");
            }
        }

        #endregion Public methods

        #region Animation end callbacks

        // Called by the open animation when is ending
        // Return: void
        private void AnimOpenEnded()
        {
            // Both animation end events call back into this label. The state check runs the
            // callback only for the latest request, so an open animation ending after CloseButton
            // is ignored. The callback is not cleared and runs again if the same event fires
            // again.
            if (m_buttonState == ButtonState.OPENING && animComplete != null)
            {
                animComplete();
            }
        }

        // Called by the close animation when is ending
        // Return: void
        private void AnimClosedEnded()
        {
            if (m_buttonState == ButtonState.CLOSING && animComplete != null)
            {
                animComplete();
            }
        }
        #endregion Animation end callbacks

        // Called when changing the active interface
        private void ChangeExitButtons(InputRewiredManager.InterfaceState interfaceToChange)
        {
            // Only player 0 is read.
            m_player = ReInput.players.GetPlayer(0);
            switch (interfaceToChange)
            {
                case InputRewiredManager.InterfaceState.KEYBOARD:
                    // Sprite indices must match the list order: 0 keyboard, 1 Xbox, 2 PS4, 3
                    // Switch.
                    m_buttonImage.sprite = m_buttonControllerSprites[0];
                    // Requires player 0 to have a keyboard mapping for "Cancel Button". The shown
                    // key is the first such mapping found.
                    m_buttonKeyboardKeyText.text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Cancel Button", true).keyCode.ToString();
                    m_buttonKeyboardKeyText.DOFade(1, 0.1f);
                    m_isKeyboardActive = true;
                    break;
                case InputRewiredManager.InterfaceState.XBOX:
                    m_buttonImage.sprite = m_buttonControllerSprites[1];
                    m_buttonKeyboardKeyText.DOFade(0, 0.1f);
                    m_isKeyboardActive = false;
                    break;
                case InputRewiredManager.InterfaceState.SONY:
                    m_buttonImage.sprite = m_buttonControllerSprites[2];
                    m_buttonKeyboardKeyText.DOFade(0, 0.1f);
                    m_isKeyboardActive = false;
                    break;
                case InputRewiredManager.InterfaceState.NINTENDO:
                    m_buttonImage.sprite = m_buttonControllerSprites[3];
                    m_buttonKeyboardKeyText.DOFade(0, 0.1f);
                    m_isKeyboardActive = false;
                    break;
                // Any other state leaves the sprite, text and keyboard flag unchanged.
                default:
                    break;
            }
        }

        /// <summary> States of the button label animation. </summary>
        private enum ButtonState
        {
            OPENING = 0,
            CLOSING = 1,
        }
    }
}
