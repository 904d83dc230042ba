/*
 * Turns a Rewired player's actions into per-button properties, and also tracks which controller
 * family the on-screen button prompts should show. The Pressed properties are true only on the
 * frame an action goes down, and most of them also check which device produced it; the Down and Up
 * properties report held and released states. The left stick is also read through Unity's legacy
 * axes, with a latch that makes a tilt count as one press until the stick returns near centre,
 * re-armed in Update. The interface state is set in Start from the first joystick name, then
 * changed by connect and disconnect events and by presses from another device, and each change
 * invokes EvChangeInterfaceButtons. m_player is assigned in Awake, so no property can be read
 * before Awake runs.
 */
using Rewired;
using System;
using System.Collections.Generic;
using UnityEngine;

using Unwilling.Isometric;
using Unwilling.Utils;

namespace Unwilling.Input
{
	public class InputRewiredManager : Singleton<InputRewiredManager>
	{
		/// <summary>
		/// Called with the new state from Init, both controller event handlers and
		/// CheckInterfaceHasToChange, each time m_currentInterfaceState is assigned a family.
		/// </summary>
		public static Action<InterfaceState> EvChangeInterfaceButtons;

		/// <summary>
		/// Pairs a legacy Unity axis name with a latch; while canCheck is true, the next crossing
		/// of the press threshold counts as a single press.
		/// </summary>
		public struct PressOnceAxis
		{
			public string axisName;
			public bool canCheck;

			public PressOnceAxis(string _axisName)
			{
				axisName = _axisName;
				canCheck = true;
			}
		}

		/// <summary>
		/// PressOnceAxis is a struct, so the latches live as fields here and are changed by ref or
		/// through these fields directly, never through a copy.
		/// </summary>
		private class PressOnceAxisHolder
		{
			public PressOnceAxis leftJoystickXAxis = new PressOnceAxis("LeftJoystickX");
			public PressOnceAxis leftJoystickYAxis = new PressOnceAxis ("LeftJoystickY");

			/// <summary>
			/// Re-arm band: an axis must lie strictly between -0.4 and 0.4 for its latch to reset.
			/// </summary>
			private float m_minResetThreshold = 0.4f;

			public void UpdateAxisStates ()
			{
				CheckIfInputBelowThreshold (ref leftJoystickXAxis);
				CheckIfInputBelowThreshold (ref leftJoystickYAxis);
			}

			/// <summary>
			/// This only sets canCheck back to true; the *_KeyPressed properties clear it. Example:
			/// a stick at 0.9 fires Up_KeyPressed once and clears the latch, which stays false
			/// until an Update sees the axis at, say, 0.3.
			/// </summary>
			private void CheckIfInputBelowThreshold (ref PressOnceAxis _axis)
			{
				if (UnityEngine.Input.GetAxis (_axis.axisName) < m_minResetThreshold && UnityEngine.Input.GetAxis (_axis.axisName) > - m_minResetThreshold)
				{
					_axis.canCheck = true;
				}
			}
		}

		private readonly PressOnceAxisHolder	m_pressOnceAxisHolder = new PressOnceAxisHolder();
		/// <summary>
		/// Matches the reset band, so an axis at exactly 0.4 neither fires nor re-arms.
		/// </summary>
		private float							m_minPressedThreshold = 0.4f; // The amount that has to be crossed to consider the axis as a press once type
		/// <summary>
		/// Seconds spent in DirectionInput's grace branch, compared against m_maxRaiseKeyThreshold.
		/// </summary>
		private float							m_currentTimeKeyraised;
		/// <summary>
		/// Used as a flag: DirectionInput sets it to 0 on a diagonal and to 3 on a straight
		/// direction, and only the value 1 enables the grace branch.
		/// </summary>
		private int								amountOfKeysRaised;
		/// <summary>
		/// The last diagonal returned, which the grace branch returns again.
		/// </summary>
		private Vector2							m_previousDiagonalDirection = IsoVector2.EcSW;
		/// <summary>
		/// When both Rewired move axes are about zero, the raw legacy stick is returned. Otherwise
		/// held direction pairs map to the four isometric diagonals, and anything else returns the
		/// Rewired move axes. Example: holding Down and Left returns EcSW and stores it as the
		/// previous diagonal.
		/// </summary>
		public Vector2 DirectionInput
		{
			get
			{
				if (Mathf.Approximately (m_player.GetAxis ("Move Horizontal"), 0f) 
					&& Mathf.Approximately (m_player.GetAxis ("Move Vertical"), 0f))
				{
					return new Vector2 (UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickXAxis.axisName),
										UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickYAxis.axisName));
				}
				else 
				{
					if (Down_KeyDown || Up_KeyDown || Left_KeyDown || Right_KeyDown)
					{
						if (Down_KeyDown && Left_KeyDown)
						{
							m_previousDiagonalDirection = IsoVector2.EcSW;
							amountOfKeysRaised = 0;
							return IsoVector2.EcSW;
						}
						else if (Down_KeyDown && Right_KeyDown)
						{
							m_previousDiagonalDirection = IsoVector2.EcSE;
							amountOfKeysRaised = 0;
							return IsoVector2.EcSE;
						}
						else if(Up_KeyDown && Left_KeyDown)
						{
							m_previousDiagonalDirection = IsoVector2.EcNW;
							amountOfKeysRaised = 0;
							return IsoVector2.EcNW;
						}
						else if(Up_KeyDown && Right_KeyDown)
						{
							m_previousDiagonalDirection = IsoVector2.EcNE;
							amountOfKeysRaised = 0;
							return IsoVector2.EcNE;
						}
						else if (amountOfKeysRaised == 1 && m_currentTimeKeyraised < m_maxRaiseKeyThreshold)
						{
							m_currentTimeKeyraised += Time.deltaTime;
							return m_previousDiagonalDirection;
						}
						else
						{
							m_previousDiagonalDirection = IsoVector2.N;
							amountOfKeysRaised = 3;
							CheckInterfaceHasToChange ("Move Horizontal");
							return new Vector2(m_player.GetAxis ("Move Horizontal"), m_player.GetAxis ("Move Vertical"));
						}
					}
					else
					{
						CheckInterfaceHasToChange ("Move Horizontal");
						return new Vector2(m_player.GetAxis ("Move Horizontal"), m_player.GetAxis ("Move Vertical"));
					}
				}
			}
		}

		/// <summary>
		/// Reads the legacy stick only when Move Horizontal and Zoom Map are both about zero.
		/// Otherwise it returns just the zoom value on y, with x forced to 0.
		/// </summary>
		public Vector2 LeftJoystickInput
		{
			get
			{
				if (Mathf.Approximately (m_player.GetAxis ("Move Horizontal"), 0f)
					&& Mathf.Approximately (m_player.GetAxis ("Zoom Map"), 0f))
				{
					return new Vector2 (UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickXAxis.axisName),
										UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickYAxis.axisName));
				}
				else 
				{
					return new Vector2 (0f, m_player.GetAxis ("Zoom Map"));
				}
			}
		}

		//COMMON BUTTONS
		public bool A_ButtonPressed
		{
			// Every Pressed property works this way: it is true only on the frame Rewired reports
			// the action going down, and that same frame it lets CheckInterfaceHasToChange switch
			// the prompt family to the device that pressed.
			get
			{	
				if (m_player.GetButtonDown ("Interact Button"))
				{
					CheckInterfaceHasToChange ("Interact Button");
					return true;
				}

				return false;
			}
		}

		public bool A_ButtonDown
		{
			get
			{
				return m_player.GetButton ("Interact Button");
			}
		}

		public bool A_ButtonUp
		{
			get
			{
				return m_player.GetButtonUp ("Interact Button");
			}
		}

		public bool B_ButtonPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Cancel Button"))
				{
					CheckInterfaceHasToChange ("Cancel Button");
					return true;
				}

				return false;
			}
		}

		public bool B_ButtonDown
		{
			get
			{
				return m_player.GetButton ("Cancel Button");
			}
		}

		public bool B_ButtonUp
		{
			get
			{
				return m_player.GetButtonUp ("Cancel Button");
			}
		}

		public bool X_ButtonPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Notebook Button"))
				{
					CheckInterfaceHasToChange ("Notebook Button");
					return true;
				}

				return false;
			}
		}

		public bool X_ButtonDown
		{
			get
			{
				return m_player.GetButton ("Notebook Button");
			}
		}

		public bool X_ButtonUp
		{
			get
			{
				return m_player.GetButtonUp ("Notebook Button");
			}
		}

		public bool Y_ButtonPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Inventory Button"))
				{
					CheckInterfaceHasToChange ("Inventory Button");
					return true;
				}

				return false;
			}
		}

		public bool Y_ButtonDown
		{
			get
			{
				return m_player.GetButton ("Inventory Button");
			}
		}

		public bool Y_ButtonUp
		{
			get
			{
				return m_player.GetButtonUp ("Inventory Button");
			}
		}

		public bool START_ButtonPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Start Button"))
				{
					CheckInterfaceHasToChange ("Start Button");
					return true;
				}

				return false;
			}
		}

		public bool START_ButtonDown
		{
			get
			{
				return m_player.GetButton ("Start Button");
			}
		}

		//KEYBOARD BUTTONS
		public bool ENTER_ButtonPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Start Interface Button"))
				{
					CheckInterfaceHasToChange ("Start Interface Button");
					return true;
				}

				return false;
			}
		}

		public bool ENTER_ButtonDown
		{
			get
			{
				return m_player.GetButton ("Start Interface Button");
			}
		}

		public bool ESCAPE_ButtonPressed
		{
			// Unlike the other Pressed properties, this one does not check the input device.
			get
			{
				return m_player.GetButtonDown ("Escape Button");
			}
		}

		public bool ESCAPE_ButtonDown
		{
			get
			{
				return m_player.GetButton ("Escape Button");
			}
		}

		public bool SELECT_ButtonPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Select Button"))
				{
					CheckInterfaceHasToChange ("Select Button");
					return true;
				}

				return false;
			}
		}

		public bool SELECT_ButtonDown
		{
			get
			{
				return m_player.GetButton ("Select Button");
			}
		}

		// XBOX BUTTONS
		public bool RIGHT_BUMPER_ButtonPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Right Bumper"))
				{
					CheckInterfaceHasToChange ("Right Bumper");
					return true;
				}

				return false;
			}
		}

		public bool RIGHT_BUMPER_ButtonDown
		{
			get
			{
				return m_player.GetButton ("Right Bumper");
			}
		}

		public bool RIGHT_BUMPER_ButtonUp
		{
			get
			{
				return m_player.GetButtonUp ("Right Bumper");
			}
		}

		public bool LEFT_BUMPER_ButtonPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Left Bumper"))
				{
					CheckInterfaceHasToChange ("Left Bumper");
					return true;
				}

				return false;
			}
		}

		public bool LEFT_BUMPER_ButtonDown
		{
			get
			{
				return m_player.GetButton ("Left Bumper");
			}
		}

		public bool LEFT_BUMPER_ButtonUp
		{
			get
			{
				return m_player.GetButtonUp ("Left Bumper");
			}
		}

		//LEFT JOYSTICK AND UP DOWN LOFT RIGHT

		public bool Up_KeyPressed
		{
			// The Rewired button is checked first. Failing that, a stick tilt above 0.4 counts
			// once, while the latch is armed, and clears the latch. Up and Down share the Y latch,
			// and Left and Right share the X latch. The stick path never changes the interface
			// state.
			get
			{
				if (m_player.GetButtonDown ("Move Up"))
				{
					CheckInterfaceHasToChange ("Move Up");
					return true;
				}
				else 
				{
					if (UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickYAxis.axisName) > m_minPressedThreshold
						&& m_pressOnceAxisHolder.leftJoystickYAxis.canCheck)
					{
						m_pressOnceAxisHolder.leftJoystickYAxis.canCheck = false;
						return true;
					}

					return false;
				}
			}
		}

		public bool Up_KeyDown
		{
			// No latch here, so a tilt past 0.4 stays true on every frame it is held.
			get
			{
				if (m_player.GetButton ("Move Up") ||
					UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickYAxis.axisName) > m_minPressedThreshold)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Grace period, in seconds, for DirectionInput to keep returning the last diagonal.
		/// </summary>
		private float m_maxRaiseKeyThreshold = 0.4f;

		public bool Up_KeyUp
		{
			get
			{
				if (m_player.GetButtonUp ("Move Up"))
				{
					return true;
				}

				return false;
			}
		}

		public bool Down_KeyPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Move Down"))
				{
					CheckInterfaceHasToChange ("Move Down");
					return true;
				}
				else 
				{
					// Same as Up_KeyPressed but on the negative side: the Y axis must drop below
					// -0.4.
					if (UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickYAxis.axisName) < -m_minPressedThreshold
						&& m_pressOnceAxisHolder.leftJoystickYAxis.canCheck)
					{
						m_pressOnceAxisHolder.leftJoystickYAxis.canCheck = false;
						return true;
					}

					return false;
				}
			}
		}

		public bool Down_KeyDown
		{
			get
			{
				if (m_player.GetButton ("Move Down") ||
					UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickYAxis.axisName) < -m_minPressedThreshold)
				{
					return true;
				}

				return false;
			}
		}

		public bool Down_KeyUp
		{
			get
			{
				if (m_player.GetButtonUp ("Move Down"))
				{
					return true;
				}

				return false;
			}
		}

		public bool Left_KeyPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Move Left"))
				{
					CheckInterfaceHasToChange ("Move Left");
					return true;
				}
				else 
				{
					// Left uses the negative side of the X axis, and Right uses the positive side.
					if (UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickXAxis.axisName) < -m_minPressedThreshold
						 && m_pressOnceAxisHolder.leftJoystickXAxis.canCheck)
					{
						m_pressOnceAxisHolder.leftJoystickXAxis.canCheck = false;
						return true;
					}

					return false;
				}
			}
		}

		public bool Left_KeyDown
		{
			get
			{
				if (m_player.GetButton ("Move Left") ||
					UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickXAxis.axisName) < -m_minPressedThreshold)
				{
					return true;
				}

				return false;			
			}
		}

		public bool Left_KeyUp
		{
			get
			{
				if (m_player.GetButtonUp ("Move Left"))
				{
					return true;
				}

				return false;			
			}
		}

		public bool Right_KeyPressed
		{
			get
			{
				if (m_player.GetButtonDown ("Move Right"))
				{
					CheckInterfaceHasToChange ("Move Right");
					return true;
				}
				else 
				{
					if (UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickXAxis.axisName) > m_minPressedThreshold
						&& m_pressOnceAxisHolder.leftJoystickXAxis.canCheck)
					{
						m_pressOnceAxisHolder.leftJoystickXAxis.canCheck = false;
						return true;
					}

					return false;
				}
			}
		}

		public bool Right_KeyDown
		{
			get
			{
				if (m_player.GetButton ("Move Right") ||
					UnityEngine.Input.GetAxis (m_pressOnceAxisHolder.leftJoystickXAxis.axisName) > m_minPressedThreshold)
				{

					return true; 
				}
				
				return false;
				
			}
		}

		public bool Right_KeyUp
		{
			get
			{
				if (m_player.GetButtonUp ("Move Right"))
				{

					return true; 
				}

				return false;

			}
		}

		/// <summary>
		/// The explicit values make the cast to int line up with the order of the four prompt
		/// families.
		/// </summary>
		public enum InterfaceState
		{
			KEYBOARD = 0,
			XBOX	 = 1,
			SONY     = 2,
			NINTENDO = 3
		}

		private InterfaceState m_currentInterfaceState;
		public InterfaceState CurrentInterfaceState
		{ 
			get
			{
				return m_currentInterfaceState;
			}
		}

		private int 	m_playerId;
		private Player	m_player;

		/// <summary>
		/// Protected so the class is only reached through the Singleton base's instance.
		/// </summary>
		protected InputRewiredManager() {}

		private void Awake ()
		{
			// Must run before any property is read, because every action query goes through
			// m_player.
			m_player = ReInput.players.GetPlayer (m_playerId);
			ReInput.ControllerConnectedEvent += ControllerConected;
			ReInput.ControllerDisconnectedEvent += ControllerDisconected;
		}

		void Start ()
		{
			Init();
		}

		void Update ()
		{
			// Latches re-arm here once per frame, so a latch cleared by a press can only re-arm on
			// a later Update that sees the stick back inside the band.
			m_pressOnceAxisHolder.UpdateAxisStates ();
		}

		private void OnDestroy ()
		{
			// Removes the handlers from the static ReInput events so they no longer point at this
			// destroyed object.
			ReInput.ControllerConnectedEvent -= ControllerConected;
			ReInput.ControllerDisconnectedEvent -= ControllerDisconected;
		}

		/// <summary>
		/// The controller name comes from Unity's joystick name array, indexed by Rewired's
		/// controller id, so the two numberings must agree. The case-sensitive checks pick Nintendo
		/// first, then Sony, and otherwise Xbox.
		/// </summary>
		private void ControllerConected(ControllerStatusChangedEventArgs eventArgs)
		{
			string controllerName = UnityEngine.Input.GetJoystickNames () [eventArgs.controller.id];
			Debug.Log ("controllerName " + UnityEngine.Input.GetJoystickNames () [eventArgs.controller.id]);
			if (controllerName.Contains ("nintendo") || controllerName.Contains ("Joy"))
			{
				m_currentInterfaceState = InterfaceState.NINTENDO;
				EvChangeInterfaceButtons (InterfaceState.NINTENDO);
			}
			else if (controllerName.Contains ("dualshock") || controllerName.Contains ("Sony") || controllerName.Contains ("PS3"))
			{
				m_currentInterfaceState = InterfaceState.SONY;
				EvChangeInterfaceButtons (InterfaceState.SONY);
			}
			else
			{
				m_currentInterfaceState = InterfaceState.XBOX;
				EvChangeInterfaceButtons (InterfaceState.XBOX);
			}
		}

		private void ControllerDisconected(ControllerStatusChangedEventArgs eventArgs)
		{
			// Any disconnect switches to the keyboard prompts, even if another pad stays
			// connected.
			m_currentInterfaceState = InterfaceState.KEYBOARD;
			EvChangeInterfaceButtons (InterfaceState.KEYBOARD);
		}

		/// <summary>
		/// Walks every source currently feeding the action; source types other than keyboard and
		/// joystick are skipped. A joystick moves KEYBOARD to SONY or XBOX, XBOX only to SONY, and
		/// SONY only to XBOX when its name contains "xbox". The NINTENDO state is left unchanged.
		/// This Sony list also matches "play", which Init and ControllerConected do not check.
		/// </summary>
		private void CheckInterfaceHasToChange(string actionname)
		{
			IList<InputActionSourceData> sources = m_player.GetCurrentInputSources(actionname);
			foreach (InputActionSourceData source in sources)
			{
				string controllerName;
				// The state check stops the keyboard event from firing again on every key press.
				if (source.controllerType == ControllerType.Keyboard && m_currentInterfaceState != InterfaceState.KEYBOARD)
				{
					m_currentInterfaceState = InterfaceState.KEYBOARD;
					EvChangeInterfaceButtons (InterfaceState.KEYBOARD);
				}
				else  if (source.controllerType == ControllerType.Joystick)
				{
					controllerName = UnityEngine.Input.GetJoystickNames () [source.controller.id];
					switch (m_currentInterfaceState)
					{
						case InterfaceState.KEYBOARD:
						{
							if (controllerName.Contains ("play") ||
								controllerName.Contains ("dualshock") ||
								controllerName.Contains ("Sony") ||
								controllerName.Contains ("PS3"))
							{
								m_currentInterfaceState = InterfaceState.SONY;
								EvChangeInterfaceButtons (InterfaceState.SONY);
							}
							else 
							{
								m_currentInterfaceState = InterfaceState.XBOX;
								EvChangeInterfaceButtons (InterfaceState.XBOX);
							}
						}
						break;
						case InterfaceState.XBOX:
						{
							if (controllerName.Contains ("play") ||
								controllerName.Contains ("dualshock") ||
								controllerName.Contains ("Sony") ||
								controllerName.Contains ("PS3"))
							{
								m_currentInterfaceState = InterfaceState.SONY;
								EvChangeInterfaceButtons (InterfaceState.SONY);
							}
						}
						break;
						case InterfaceState.SONY:
						{
							if (controllerName.Contains ("xbox"))
							{
								m_currentInterfaceState = InterfaceState.XBOX;
								EvChangeInterfaceButtons (InterfaceState.XBOX);
							}
						}
						break;
						case InterfaceState.NINTENDO:
						{
						}
						break;
					}
				}
			}
		}

		private void Init()
		{
			// Only the first joystick slot decides the state; no entries or an empty first name
			// means KEYBOARD.
			string[] controllerNames = UnityEngine.Input.GetJoystickNames ();

			if(controllerNames.Length > 0 && !string.IsNullOrEmpty(controllerNames[0]))
			{
				if (controllerNames [0].Contains ("nintendo") || controllerNames [0].Contains ("Joy"))
				{
					m_currentInterfaceState = InterfaceState.NINTENDO;
					EvChangeInterfaceButtons (InterfaceState.NINTENDO);
				}
				else if (controllerNames [0].Contains ("dualshock") || 
						controllerNames [0].Contains ("Sony") || 
						controllerNames [0].Contains ("PS3"))
				{
					m_currentInterfaceState = InterfaceState.SONY;
					EvChangeInterfaceButtons (InterfaceState.SONY);
				}
				else
				{
					m_currentInterfaceState = InterfaceState.XBOX;
					EvChangeInterfaceButtons (InterfaceState.XBOX);
				}
			}
			else 
			{
				m_currentInterfaceState = InterfaceState.KEYBOARD;
				EvChangeInterfaceButtons (InterfaceState.KEYBOARD);
			}
		}
	}
}
