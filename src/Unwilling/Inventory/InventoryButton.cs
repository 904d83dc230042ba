/*
 * Swaps a UI button's icon and keyboard label whenever the game announces a new input interface.
 * On Awake the component caches its Image and subscribes to
 * InputRewiredManager.EvChangeInterfaceButtons. Each notification stores the interface, picks the
 * matching "off" sprite by index, and either writes the key bound to m_keycodeActionToGet on
 * player 0's keyboard or fades that label out. OnDestroy removes the subscription.
 */
using System.Collections.Generic;
using Unwilling.Input;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Rewired;
using FMODUnity;

namespace Unwilling.Inventory
{
    public class InventoryButton : MonoBehaviour
    {
        //Guarda la imagen del boton a acrualizar
        [SerializeField] private Text m_buttonKeyboardKeyText;
        /// <summary>
        /// Rewired action name. ChangeInventoryButton uses it to find the keyboard key that is
        /// shown in m_buttonKeyboardKeyText.
        /// </summary>
        [SerializeField] private string m_keycodeActionToGet;
        /// <summary>
        /// Pressed-state sprites, in the same index order as the released list below.
        /// </summary>
        [SerializeField] private List<Sprite> m_buttonControllerSpritesOn = new List<Sprite>();
        /// <summary>
        /// Released-state sprites, indexed by interface: 0 keyboard, 1 Xbox, 2 Sony, 3 Nintendo. It
        /// needs at least four entries, otherwise a change to Nintendo indexes past the end. For
        /// example, with three entries, index 3 throws ArgumentOutOfRangeException.
        /// </summary>
        [SerializeField] private List<Sprite> m_buttonControllerSpritesOff = new List<Sprite>();

        //Comprobar cual es la interfaz que esta enseñando para saber que boton mostrar
        private InputRewiredManager.InterfaceState m_interfaceShown;

        //Control del input
        private Player m_player;
        //Elemento control boton
        private Image m_buttonImage;

        // Use this for initialization
        void Awake()
        {
            // The Image is expected on the same GameObject. It must be cached before the first
            // interface-change event, because the handler writes its sprite directly.
            m_buttonImage = GetComponent<Image>();
            // Subscribing here, and not in OnEnable, means the button keeps reacting to interface
            // changes while it is disabled. Its icon is then already correct when it is shown
            // again.
            InputRewiredManager.EvChangeInterfaceButtons += ChangeInventoryButton;
        }

        void Update()
        {
        }

        private void OnDestroy()
        {
            // The static event keeps a reference to this handler. Without this removal, later
            // interface changes would call into a destroyed component and touch its destroyed
            // Image.
            InputRewiredManager.EvChangeInterfaceButtons -= ChangeInventoryButton;
        }

        void CheckButtonUpdates()
        {
            switch(m_keycodeActionToGet)
            {
                case "Interaction Button":
                    if(Singleton<InputRewiredManager>.Instance.A_ButtonDown)
                    {
                        switch(m_interfaceShown)
                        {
                            case InputRewiredManager.InterfaceState.KEYBOARD:
                                m_buttonImage.sprite = m_buttonControllerSpritesOn[0];
                                break;
                            case InputRewiredManager.InterfaceState.XBOX:
                                m_buttonImage.sprite = m_buttonControllerSpritesOn[1];
                                break;
                            case InputRewiredManager.InterfaceState.SONY:
                                m_buttonImage.sprite = m_buttonControllerSpritesOn[2];
                                break;
                            case InputRewiredManager.InterfaceState.NINTENDO:
                                m_buttonImage.sprite = m_buttonControllerSpritesOn[3];
                                break;
                        }

                        
                    }

                    if(Singleton<InputRewiredManager>.Instance.A_ButtonUp)
                    {
                        switch (m_interfaceShown)
                        {
                            case InputRewiredManager.InterfaceState.KEYBOARD:
                                m_buttonImage.sprite = m_buttonControllerSpritesOff[0];
                                break;
                            case InputRewiredManager.InterfaceState.XBOX:
                                m_buttonImage.sprite = m_buttonControllerSpritesOff[1];
                                break;
                            case InputRewiredManager.InterfaceState.SONY:
                                m_buttonImage.sprite = m_buttonControllerSpritesOff[2];
                                break;
                            case InputRewiredManager.InterfaceState.NINTENDO:
                                m_buttonImage.sprite = m_buttonControllerSpritesOff[3];
                                break;
                        }
                    }
                    break;

                case "Cancel Button":
                    if(Singleton<InputRewiredManager>.Instance.B_ButtonDown)
                    {
                        switch (m_interfaceShown)
                        {
                            case InputRewiredManager.InterfaceState.KEYBOARD:
                                m_buttonImage.sprite = m_buttonControllerSpritesOn[0];
                                break;
                            case InputRewiredManager.InterfaceState.XBOX:
                                m_buttonImage.sprite = m_buttonControllerSpritesOn[1];
                                break;
                            case InputRewiredManager.InterfaceState.SONY:
                                m_buttonImage.sprite = m_buttonControllerSpritesOn[2];
                                break;
                            case InputRewiredManager.InterfaceState.NINTENDO:
                                m_buttonImage.sprite = m_buttonControllerSpritesOn[3];
                                break;
                        }
                    }

                    if (Singleton<InputRewiredManager>.Instance.B_ButtonUp)
                    {
                        switch (m_interfaceShown)
                        {
                            case InputRewiredManager.InterfaceState.KEYBOARD:
                                m_buttonImage.sprite = m_buttonControllerSpritesOff[0];
                                break;
                            case InputRewiredManager.InterfaceState.XBOX:
                                m_buttonImage.sprite = m_buttonControllerSpritesOff[1];
                                break;
                            case InputRewiredManager.InterfaceState.SONY:
                                m_buttonImage.sprite = m_buttonControllerSpritesOff[2];
                                break;
                            case InputRewiredManager.InterfaceState.NINTENDO:
                                m_buttonImage.sprite = m_buttonControllerSpritesOff[3];
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the button's resting look for the chosen interface. Every branch uses the "off"
        /// sprite, because a change of interface is not a press. The stored m_interfaceShown
        /// records which sprite index is current.
        /// </summary>
        void ChangeInventoryButton(InputRewiredManager.InterfaceState interfaceToChange)
        {
            //Obtenemso el Player del Rewired
            m_player = ReInput.players.GetPlayer(0);

            //Guardar el interface elegido para poder cambiar despues el boton que se ve
            m_interfaceShown = interfaceToChange;

            // An interface state outside these four cases leaves both the sprite and the label as
            // they were.
            switch(interfaceToChange)
            {
                case InputRewiredManager.InterfaceState.KEYBOARD:
                    m_buttonImage.sprite = m_buttonControllerSpritesOff[0];
                    // Looks up the first button map on player 0's keyboard that carries the
                    // action, skipping disabled maps, and prints its KeyCode name, for example "E"
                    // or "Space". The action must have a keyboard binding, or no map is returned
                    // to read keyCode from.
                    m_buttonKeyboardKeyText.text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, m_keycodeActionToGet, true).keyCode.ToString();
                    // DOTween fades the label's alpha to 1 over 0.1 seconds, so the key name
                    // appears on top of the keyboard sprite.
                    m_buttonKeyboardKeyText.DOFade(1, 0.1f);
                    break;
                case InputRewiredManager.InterfaceState.XBOX:
                    m_buttonImage.sprite = m_buttonControllerSpritesOff[1];
                    // Controller interfaces show the key glyph in the sprite itself, so the text
                    // label is faded to alpha 0 over 0.1 seconds. The same applies to the Sony and
                    // Nintendo branches below.
                    m_buttonKeyboardKeyText.DOFade(0, 0.1f);
                    break;
                case InputRewiredManager.InterfaceState.SONY:
                    m_buttonImage.sprite = m_buttonControllerSpritesOff[2];
                    m_buttonKeyboardKeyText.DOFade(0, 0.1f);
                    break;
                case InputRewiredManager.InterfaceState.NINTENDO:
                    m_buttonImage.sprite = m_buttonControllerSpritesOff[3];
                    m_buttonKeyboardKeyText.DOFade(0, 0.1f);
                    break;
            }
        }
    }
}
