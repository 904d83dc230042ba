/*
 * Drives the on-screen button prompts, which swap their X, A, B and Y sprites to match the active
 * input device and show pressed art while a button is held. It also fades whole prompts, highlight
 * overlays and the HUD canvas group in response to gameplay events. Other code raises the static
 * actions declared here, which reach private handlers only while the component is enabled. The
 * input manager's device-change event reaches ChangeHUDVisuals for the component's whole lifetime.
 * Every sprite list shares one index layout: 0 X, 1 A, 2 B normally, 3 Y normally, 4 Y in a
 * document, 5 B in a document.
 */
using Rewired;
using Unwilling.Input;
using Unwilling.Utils;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.Hud
{
    public class HudButtons : MonoBehaviour
    {
        #region Globals

        [Header("HUD Button Images")]
        [SerializeField] Image m_X_Button;
        [SerializeField] Image m_A_Button;
        [SerializeField] Image m_B_Button;
        [SerializeField] Image m_Y_Button;
        [SerializeField] Image m_SELECT_Button;
        [SerializeField] Image m_X_ButtonSelectedOverlay;
        [SerializeField] Image m_A_ButtonSelectedOverlay;
        [SerializeField] Image m_B_ButtonSelectedOverlay;
        [SerializeField] Image m_Y_ButtonSelectedOverlay;
        /// <summary>
        /// Context sprites shown by SetFreeRoamHud and SetDocumentHud; the inspector values only
        /// last until ChangeHUDVisuals overwrites all four with the matching entries of the current
        /// device's list.
        /// </summary>
        [SerializeField] Sprite m_inventoryYSprite;
        [SerializeField] Sprite m_readDocumentYSprite;
        [SerializeField] Sprite m_travelBSprite;
        [SerializeField] Sprite m_closeDocumentBSprite;

        [Header("Sprites for console controllers")]
        [SerializeField] List<Sprite> m_keyboardButtons;
        [SerializeField] List<Sprite> m_keyboardPushedButtons;
        [SerializeField] List<Sprite> m_xboxButtons;
        [SerializeField] List<Sprite> m_xboxPushedButtons;
        [SerializeField] List<Sprite> m_sonyButtons;
        [SerializeField] List<Sprite> m_sonyPushedButtons;
        [SerializeField] List<Sprite> m_switchButtons;
        [SerializeField] List<Sprite> m_switchPushedButtons;

        /// <summary>
        /// Entries 0 to 3 receive the key names of the notebook, interact, cancel and inventory
        /// actions, so at least four are needed; every entry fades in on keyboard and out on any
        /// controller.
        /// </summary>
        [SerializeField] List<Text> m_keyboardButtonsText = new List<Text>();

        /// <summary>
        /// Static so callers need no reference to this component; true adds one to the count behind
        /// a highlight overlay, false takes one away.
        /// </summary>
        public static Action<bool> EvAddInteractObj;
        public static Action<bool> EvAddSelectObj;
        public static Action EvSetFreeRoamHud;
        public static Action EvSetDocumentHud;
        public static Action EvSetInteriorHud;
        public static Action EvSetExteriorHud;
        public static Action EvHideHud;
        public static Action EvShowHud;

        private Player m_player;

        /// <summary>
        /// Last device reported by ChangeHUDVisuals; until that event fires it holds the enum's
        /// default value, which decides the lists CheckButtonUpdates reads.
        /// </summary>
        private InputRewiredManager.InterfaceState m_interfaceShown;

        /// <summary>
        /// Counts of objects currently offering an interaction or a selection; the matching
        /// highlight overlay stays visible while a count is above zero, and HideHud zeroes all
        /// three.
        /// </summary>
        private int m_interactableObj; 
        private int m_selectableObj;
        private int m_contemplateObj;

        /// <summary>
        /// m_isInInterior keeps B dimmed when free roam is restored; m_isInDocument makes Y and B
        /// use the document entries 4 and 5.
        /// </summary>
        private bool m_isInInterior;
        private bool m_isInDocument;

        private CanvasGroup m_canvasGroup;
        #endregion

        #region Init
        #endregion

        #region Life Cycle

        private void Awake()
        {
            // The CanvasGroup must sit on the same GameObject; ShowHud and HideHud fade its alpha,
            // which fades every child prompt with it.
            m_canvasGroup = GetComponent<CanvasGroup>();
            // Subscribed here rather than in OnEnable so device changes are still applied while
            // the HUD is disabled; OnDestroy removes it.
            InputRewiredManager.EvChangeInterfaceButtons += ChangeHUDVisuals;
        }

        private void Update()
        {
            CheckForToggleHud();
            CheckButtonUpdates();
        }

        private void OnEnable()
        {
            // These handlers only receive events while the component is enabled; a game reset also
            // hides the HUD.
            EvAddInteractObj += UpdateInteractButtonState;
            EvAddSelectObj += UpdateSelectButtonState;
            EvSetFreeRoamHud += SetFreeRoamHud;
            EvSetDocumentHud += SetDocumentHud;
            EvSetInteriorHud += SetInteriorHud;
            EvSetExteriorHud += SetExteriorHud;
            EvHideHud += HideHud;
            EvShowHud += ShowHud;

            ResetGame.EvResetGame += HideHud;
        }

        private void OnDisable()
        {
            EvAddInteractObj -= UpdateInteractButtonState;
            EvAddSelectObj -= UpdateSelectButtonState;
            EvSetFreeRoamHud -= SetFreeRoamHud;
            EvSetDocumentHud -= SetDocumentHud;
            EvSetInteriorHud -= SetInteriorHud;
            EvSetExteriorHud -= SetExteriorHud;
            EvHideHud -= HideHud;
            EvShowHud -= ShowHud;

            ResetGame.EvResetGame -= HideHud;
        }

        private void OnDestroy()
        {
            InputRewiredManager.EvChangeInterfaceButtons -= ChangeHUDVisuals;
        }
        #endregion

        #region Methods

        private void CheckForToggleHud()
        {
        }

        /// <summary>
        /// Polls the input manager each frame: a down event shows the pushed sprite and an up event
        /// restores the normal sprite for the current device. Down is checked before up for each
        /// button, so if both arrive in one frame the normal sprite is left showing.
        /// </summary>
        private void CheckButtonUpdates()
        {
            if (InputRewiredManager.Instance.A_ButtonDown == true)
            {
                switch(m_interfaceShown)
                {
					case InputRewiredManager.InterfaceState.KEYBOARD:
						m_A_Button.sprite = m_keyboardPushedButtons[1];
						break;
					case InputRewiredManager.InterfaceState.XBOX:
						m_A_Button.sprite = m_xboxPushedButtons[1];
						break;
                    case InputRewiredManager.InterfaceState.SONY:
                        m_A_Button.sprite = m_sonyPushedButtons[1];
                        break;
					case InputRewiredManager.InterfaceState.NINTENDO:
						m_A_Button.sprite = m_switchPushedButtons[1];
						break;
				}
			}

			if (InputRewiredManager.Instance.A_ButtonUp == true)
			{
				switch (m_interfaceShown)
				{
					case InputRewiredManager.InterfaceState.KEYBOARD:
						m_A_Button.sprite = m_keyboardButtons[1];
						break;
					case InputRewiredManager.InterfaceState.XBOX:
						m_A_Button.sprite = m_xboxButtons[1];
						break;
					case InputRewiredManager.InterfaceState.SONY:
						m_A_Button.sprite = m_sonyButtons[1];
						break;
					case InputRewiredManager.InterfaceState.NINTENDO:
						m_A_Button.sprite = m_switchButtons[1];
						break;
				}
			}

			if (InputRewiredManager.Instance.X_ButtonDown == true)
			{
				switch (m_interfaceShown)
				{
					case InputRewiredManager.InterfaceState.KEYBOARD:
						m_X_Button.sprite = m_keyboardPushedButtons[0];
						break;
					case InputRewiredManager.InterfaceState.XBOX:
						m_X_Button.sprite = m_xboxPushedButtons[0];
						break;
					case InputRewiredManager.InterfaceState.SONY:
						m_X_Button.sprite = m_sonyPushedButtons[0];
						break;
					case InputRewiredManager.InterfaceState.NINTENDO:
						m_X_Button.sprite = m_switchPushedButtons[0];
						break;
				}
			}

			if (InputRewiredManager.Instance.X_ButtonUp == true)
			{
				switch (m_interfaceShown)
				{
					case InputRewiredManager.InterfaceState.KEYBOARD:
						m_X_Button.sprite = m_keyboardButtons[0];
						break;
					case InputRewiredManager.InterfaceState.XBOX:
						m_X_Button.sprite = m_xboxButtons[0];
						break;
					case InputRewiredManager.InterfaceState.SONY:
						m_X_Button.sprite = m_sonyButtons[0];
						break;
					case InputRewiredManager.InterfaceState.NINTENDO:
						m_X_Button.sprite = m_switchButtons[0];
						break;
				}
			}

			// B and Y have two roles, so m_isInDocument chooses the document entries 5 or 4
			// instead of 2 or 3; this matches what SetDocumentHud and SetFreeRoamHud display, so a
			// press shows the pushed version of the icon already on screen.
			if (InputRewiredManager.Instance.B_ButtonDown == true)
			{
				switch (m_interfaceShown)
				{
					case InputRewiredManager.InterfaceState.KEYBOARD:
						if (m_isInDocument)
							m_B_Button.sprite = m_keyboardPushedButtons[5];
						else
							m_B_Button.sprite = m_keyboardPushedButtons[2];
						break;
					case InputRewiredManager.InterfaceState.XBOX:
						if (m_isInDocument)
							m_B_Button.sprite = m_xboxPushedButtons[5];
						else
							m_B_Button.sprite = m_xboxPushedButtons[2];
						break;
					case InputRewiredManager.InterfaceState.SONY:
						if (m_isInDocument)
							m_B_Button.sprite = m_sonyPushedButtons[5];
						else
							m_B_Button.sprite = m_sonyPushedButtons[2];
						break;
					case InputRewiredManager.InterfaceState.NINTENDO:
						if (m_isInDocument)
							m_B_Button.sprite = m_switchPushedButtons[5];
						else
							m_B_Button.sprite = m_switchPushedButtons[2];
						break;
				}
			}

			if (InputRewiredManager.Instance.B_ButtonUp == true)
			{
				switch (m_interfaceShown)
				{
					case InputRewiredManager.InterfaceState.KEYBOARD:
						if (m_isInDocument)
							m_B_Button.sprite = m_keyboardButtons[5];
						else
							m_B_Button.sprite = m_keyboardButtons[2];
						break;
					case InputRewiredManager.InterfaceState.XBOX:
						if (m_isInDocument)
							m_B_Button.sprite = m_xboxButtons[5];
						else
							m_B_Button.sprite = m_xboxButtons[2];
						break;
					case InputRewiredManager.InterfaceState.SONY:
						if (m_isInDocument)
							m_B_Button.sprite = m_sonyButtons[5];
						else
							m_B_Button.sprite = m_sonyButtons[2];
						break;
					case InputRewiredManager.InterfaceState.NINTENDO:
						if (m_isInDocument)
							m_B_Button.sprite = m_switchButtons[5];
						else
							m_B_Button.sprite = m_switchButtons[2];
						break;
				}
			}

			if (InputRewiredManager.Instance.Y_ButtonDown == true)
			{
				switch (m_interfaceShown)
				{
					case InputRewiredManager.InterfaceState.KEYBOARD:
						if (m_isInDocument)
							m_Y_Button.sprite = m_keyboardPushedButtons[4];
						else
							m_Y_Button.sprite = m_keyboardPushedButtons[3];
						break;
					case InputRewiredManager.InterfaceState.XBOX:
						if (m_isInDocument)
							m_Y_Button.sprite = m_xboxPushedButtons[4];
						else
							m_Y_Button.sprite = m_xboxPushedButtons[3];
						break;
					case InputRewiredManager.InterfaceState.SONY:
						if (m_isInDocument)
							m_Y_Button.sprite = m_sonyPushedButtons[4];
						else
							m_Y_Button.sprite = m_sonyPushedButtons[3];
						break;
					case InputRewiredManager.InterfaceState.NINTENDO:
						if (m_isInDocument)
							m_Y_Button.sprite = m_switchPushedButtons[4];
						else
							m_Y_Button.sprite = m_switchPushedButtons[3];
						break;
				}
			}

			if (InputRewiredManager.Instance.Y_ButtonUp == true)
			{
				switch (m_interfaceShown)
				{
					case InputRewiredManager.InterfaceState.KEYBOARD:
						if (m_isInDocument)
							m_Y_Button.sprite = m_keyboardButtons[4];
						else
							m_Y_Button.sprite = m_keyboardButtons[3];
						break;
					case InputRewiredManager.InterfaceState.XBOX:
						if (m_isInDocument)
							m_Y_Button.sprite = m_xboxButtons[4];
						else
							m_Y_Button.sprite = m_xboxButtons[3];
						break;
					case InputRewiredManager.InterfaceState.SONY:
						if (m_isInDocument)
							m_Y_Button.sprite = m_sonyButtons[4];
						else
							m_Y_Button.sprite = m_sonyButtons[3];
						break;
					case InputRewiredManager.InterfaceState.NINTENDO:
						if (m_isInDocument)
							m_Y_Button.sprite = m_switchButtons[4];
						else
							m_Y_Button.sprite = m_switchButtons[3];
						break;
				}
			}
		}

		/// <summary>
		/// Reference count of interact targets: the overlay fades in only on the 0 to 1 step and
		/// out only on the 1 to 0 step, so three overlapping objects give one fade in and, after
		/// three removals, one fade out. A removal at zero is ignored, keeping the count from going
		/// negative. DOKill stops a fade still running so the opposite fade does not compete with
		/// it.
		/// </summary>
		private void UpdateInteractButtonState( bool addObj )
		{
			if ( addObj )
            {
				m_interactableObj++;

				if ( m_interactableObj == 1 )
                {
					m_X_ButtonSelectedOverlay.DOKill();
                    m_X_ButtonSelectedOverlay.DOFade( 1f, 0.3f );
                }
			}
            else
            {
				if ( m_interactableObj > 0 )
                {
					m_interactableObj--;

					if ( m_interactableObj <= 0 )
                    {
						m_X_ButtonSelectedOverlay.DOKill();
						m_X_ButtonSelectedOverlay.DOFade( 0f, 0.3f );
					}
				}
            }
        }

		/// <summary>
		/// Same counting as UpdateInteractButtonState, driving the A overlay from the selectable
		/// count.
		/// </summary>
		private void UpdateSelectButtonState( bool addObj )
		{
			if ( addObj )
			{
				m_selectableObj++;

				if ( m_selectableObj == 1 )
				{
					m_A_ButtonSelectedOverlay.DOKill();
					m_A_ButtonSelectedOverlay.DOFade( 1f, 0.3f );
				}
			}
			else
			{
				if ( m_selectableObj > 0 )
				{
					m_selectableObj--;

					if ( m_selectableObj <= 0 )
					{
						m_A_ButtonSelectedOverlay.DOKill();
						m_A_ButtonSelectedOverlay.DOFade( 0f, 0.3f );
					}
				}
			}
		}

		/// <summary>
		/// Restores the full HUD: Y and B get the inventory and travel sprites, and X, A and Y
		/// return to full alpha. B is only brought back to full alpha outside interiors, so an
		/// interior's dimmed B survives leaving a document.
		/// </summary>
		private void SetFreeRoamHud()
		{
			ShowHud();

			m_Y_Button.sprite = m_inventoryYSprite;
            m_B_Button.sprite = m_travelBSprite;
            m_X_Button.DOFade( 1f, 0.3f );
			m_A_Button.DOFade( 1f, 0.3f );
			m_Y_Button.DOFade( 1f, 0.3f );

			m_isInDocument = false;

			if (!m_isInInterior)
				m_B_Button.DOFade(1, 0.3f);
		}

		/// <summary>
		/// Dims X and A to 30% alpha, hides their highlight overlays and switches Y and B to the
		/// document sprites; the interact and select counts are left unchanged.
		/// </summary>
		private void SetDocumentHud()
        {
			m_X_Button.DOFade( 0.3f, 0.3f );
			m_A_Button.DOFade( 0.3f, 0.3f );
			m_X_ButtonSelectedOverlay.DOFade( 0f, 0.3f );
			m_A_ButtonSelectedOverlay.DOFade( 0f, 0.3f );
            m_B_Button.sprite = m_closeDocumentBSprite;
            m_Y_Button.sprite = m_readDocumentYSprite;

            m_isInDocument = true; 
        }

        /// <summary>
        /// Dims B to 30% alpha; the flag lets SetFreeRoamHud keep it dimmed.
        /// </summary>
        private void SetInteriorHud()
        {
            m_B_Button.DOFade(0.3f, 0.3f);
            m_isInInterior = true;
        }

        private void SetExteriorHud()
        {
            m_B_Button.DOFade(1, 0.3f);
            m_isInInterior = false;
        }

		/// <summary>
		/// Killing the canvas group's tweens first stops a running ShowHud fade from pulling alpha
		/// back up. Counts are zeroed so the next add starts again from one and fades its overlay
		/// in.
		/// </summary>
		private void HideHud()
		{
			DOTween.Kill( m_canvasGroup );
			m_canvasGroup.DOFade( 0, 0.3f );
			m_X_ButtonSelectedOverlay.DOFade( 0, 0.3f );
			m_A_ButtonSelectedOverlay.DOFade( 0, 0.3f );
			m_B_ButtonSelectedOverlay.DOFade( 0, 0.3f );

			m_interactableObj = 0;
			m_selectableObj = 0;
			m_contemplateObj = 0;
        }

		private void ShowHud()
		{
			DOTween.Kill( m_canvasGroup );
			m_canvasGroup.DOFade( 1, 0.3f );
		}

        private void ChangeHUDVisuals( InputRewiredManager.InterfaceState interfaceToChange)
		{
			// Stored first so CheckButtonUpdates picks pushed sprites from the new device's lists.
			m_interfaceShown = interfaceToChange;

			switch ( interfaceToChange )
			{
				case InputRewiredManager.InterfaceState.KEYBOARD:
					// Reads the first keyboard binding of each action for Rewired player 0 and
					// shows its KeyCode name, so a binding to the E key displays as E.
					m_player = ReInput.players.GetPlayer( 0 );
					// for each text below turn on
					m_keyboardButtonsText[0].text = ( m_player.controllers.maps.GetFirstButtonMapWithAction( ControllerType.Keyboard, "Notebook Button" ).keyCode.ToString() );
					m_keyboardButtonsText[1].text = ( m_player.controllers.maps.GetFirstButtonMapWithAction( ControllerType.Keyboard, "Interact Button" ).keyCode.ToString() );
					m_keyboardButtonsText[2].text = ( m_player.controllers.maps.GetFirstButtonMapWithAction( ControllerType.Keyboard, "Cancel Button" ).keyCode.ToString() );
					m_keyboardButtonsText[3].text = ( m_player.controllers.maps.GetFirstButtonMapWithAction( ControllerType.Keyboard, "Inventory Button" ).keyCode.ToString() );

					for ( int i = 0; i < m_keyboardButtonsText.Count; i++ )
					{
						m_keyboardButtonsText[i].DOFade( 1f, 0.1f );
					}

					m_X_Button.sprite = m_keyboardButtons[0];
					m_A_Button.sprite = m_keyboardButtons[1];

					// checks if you are in document to avoid changing the keyboard visuals when closing
					if ( m_isInDocument )
                    {
						m_Y_Button.sprite = m_keyboardButtons[4];
						m_B_Button.sprite = m_keyboardButtons[5];
                    }
					else
                    {
						m_Y_Button.sprite = m_keyboardButtons[3];
						m_B_Button.sprite = m_keyboardButtons[2];
                    }
						
					// The context sprites are repointed to this device so later SetFreeRoamHud or
					// SetDocumentHud calls show matching art.
					m_inventoryYSprite = m_keyboardButtons[3];
					m_readDocumentYSprite = m_keyboardButtons[4];
					m_travelBSprite = m_keyboardButtons[2];
					m_closeDocumentBSprite = m_keyboardButtons[5];

					break;
				// The key name labels only apply to keyboard, so every controller case fades them
				// out.
				case InputRewiredManager.InterfaceState.XBOX:
					// for each text below turn off
					for (int i = 0; i < m_keyboardButtonsText.Count; i++)
					{
						m_keyboardButtonsText[i].DOFade( 0f, 0.1f );
					}

					m_X_Button.sprite = m_xboxButtons[0];
					m_A_Button.sprite = m_xboxButtons[1];

					if ( m_isInDocument )
					{
						m_Y_Button.sprite = m_xboxButtons[4];
						m_B_Button.sprite = m_xboxButtons[5];
					}
					else
					{
						m_Y_Button.sprite = m_xboxButtons[3];
						m_B_Button.sprite = m_xboxButtons[2];
					}

					m_inventoryYSprite = m_xboxButtons[3];
					m_readDocumentYSprite = m_xboxButtons[4];
					m_travelBSprite = m_xboxButtons[2];
					m_closeDocumentBSprite = m_xboxButtons[5];

					break;
				case InputRewiredManager.InterfaceState.SONY:
					// for each text below turn off
					for (int i = 0; i < m_keyboardButtonsText.Count; i++)
					{
						m_keyboardButtonsText[i].DOFade( 0f, 0.1f );
					}

					m_X_Button.sprite = m_sonyButtons[0];
					m_A_Button.sprite = m_sonyButtons[1];

					if ( m_isInDocument )
					{
						m_Y_Button.sprite = m_sonyButtons[4];
						m_B_Button.sprite = m_sonyButtons[5];
					}
					else
					{
						m_Y_Button.sprite = m_sonyButtons[3];
						m_B_Button.sprite = m_sonyButtons[2];
					}

					m_inventoryYSprite = m_sonyButtons[3];
					m_readDocumentYSprite = m_sonyButtons[4];
					m_travelBSprite = m_sonyButtons[2];
					m_closeDocumentBSprite = m_sonyButtons[5];
					break;
				case InputRewiredManager.InterfaceState.NINTENDO:
					// for each text below turn off
					for (int i = 0; i < m_keyboardButtonsText.Count; i++)
					{
						m_keyboardButtonsText[i].DOFade( 0f, 0.1f );
					}

					m_X_Button.sprite = m_switchButtons[0];
					m_A_Button.sprite = m_switchButtons[1];

					if ( m_isInDocument )
					{
						m_Y_Button.sprite = m_switchButtons[4];
						m_B_Button.sprite = m_switchButtons[5];
					}
					else
					{
						m_Y_Button.sprite = m_switchButtons[3];
						m_B_Button.sprite = m_switchButtons[2];
					}

					m_travelBSprite = m_switchButtons[2];
					m_closeDocumentBSprite = m_switchButtons[5];

					m_inventoryYSprite = m_switchButtons[3];
					m_readDocumentYSprite = m_switchButtons[4];
					break;
				// Any other state returns before touching sprites, though m_interfaceShown has
				// already been set to it.
				default:
					return;
			}
		}

		#endregion
	}
}
