/*
 * Turns Unity keyboard and joystick readings into button and direction queries. Button properties
 * each check a small list of key codes, and the arrow properties also read the left-stick and DPad
 * axes. DirectionInput uses a short grace timer so that releasing the two keys of a diagonal a
 * frame apart keeps the diagonal instead of snapping to one axis. The press-once getters disarm an
 * axis when they fire, and Update re-arms it only after the axis returns near centre, so each push
 * reports one press.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Unwilling.Utils;
using UnityEngine;

namespace Unwilling.Input
{
	using Input = UnityEngine.Input;

	public class InputManager : Singleton<InputManager>
	{
		/// <summary>
		/// Each list pairs a keyboard key with a joystick button, and a property over a list is
		/// true when any code in it matches, so adding a code to a list adds a binding.
		/// </summary>
		private readonly List<KeyCode> m_A_ButtonKeys = new List<KeyCode> { KeyCode.S, KeyCode.JoystickButton0 };
		private readonly List<KeyCode> m_B_ButtonKeys = new List<KeyCode> { KeyCode.D, KeyCode.JoystickButton1 };
		private readonly List<KeyCode> m_X_ButtonKeys = new List<KeyCode> { KeyCode.A, KeyCode.JoystickButton2 };
		private readonly List<KeyCode> m_Y_ButtonKeys = new List<KeyCode> { KeyCode.W, KeyCode.JoystickButton3 };
		private readonly List<KeyCode> m_RIGHT_ButtonKeys = new List<KeyCode> { KeyCode.A, KeyCode.JoystickButton2 };
		private readonly List<KeyCode> m_START_ButtonKeys = new List<KeyCode> { KeyCode.Return, KeyCode.JoystickButton7 };
		private readonly List<KeyCode> m_SELECT_ButtonKeys = new List<KeyCode> { KeyCode.G, KeyCode.JoystickButton6 };
		private readonly List<KeyCode> m_RIGHT_BUMP_ButtonKeys = new List<KeyCode> { KeyCode.E, KeyCode.JoystickButton5 };
		private readonly List<KeyCode> m_LEFT_BUMP_ButtonKeys = new List<KeyCode> { KeyCode.Q, KeyCode.JoystickButton4 };
		private readonly List<KeyCode> m_ESCAPE_ButtonKeys = new List<KeyCode> { KeyCode.Escape };
		private readonly List<KeyCode> m_upKey = new List<KeyCode> { KeyCode.UpArrow };
		private readonly List<KeyCode> m_downKey = new List<KeyCode> { KeyCode.DownArrow };
		private readonly List<KeyCode> m_leftKey = new List<KeyCode> { KeyCode.LeftArrow };
		private readonly List<KeyCode> m_rightKey = new List<KeyCode> { KeyCode.RightArrow };

		/// <summary>
		/// Shared armed state for every press-once getter: Up and Down share the Y entries, and
		/// Left and Right share the X entries.
		/// </summary>
		private readonly PressOnceAxisHolder m_pressOnceAxisHolder = new PressOnceAxisHolder();

		/// <summary>
		/// Deflection in either direction beyond which a stick or DPad counts as pressed.
		/// </summary>
		private float m_minPressedThreshold = 0.4f;
		/// <summary>
		/// Last diagonal returned, replayed during the grace period; it is set to N once the grace
		/// period ends, which stops the release branch replaying it.
		/// </summary>
		private Vector2 m_previousDiagonalDirection = Isometric.IsoVector2.EcSW;
		private float m_maxRaiseKeyThreshold = 0.4f;
		/// <summary>
		/// Seconds since a diagonal key was released, advanced by Time.deltaTime while the other
		/// key is held.
		/// </summary>
		private float m_currentTimeKeyraised;
		/// <summary>
		/// Release state: 0 while a diagonal is held, 1 during the grace period after a release,
		/// and 3 after it expires until a new diagonal is pressed.
		/// </summary>
		private int amountOfKeysRaised;

		protected InputManager() { }

		/// <summary>
		/// Holding Down and Left returns EcSW and sets the count to 0. When Left is released, the
		/// count becomes 1, the timer resets to 0, and EcSW is returned. While Down stays held,
		/// each frame adds deltaTime and still returns EcSW. At 60 frames per second, about 24
		/// frames pass before the timer reaches 0.4, after which the raw axes are returned.
		/// </summary>
		public Vector2 DirectionInput
		{
			get
			{
				// When both Horizontal and Vertical read about zero, only the left stick drives
				// direction, and its raw values pass through.
				if (Mathf.Approximately(Input.GetAxis("Horizontal"), 0) && Mathf.Approximately(Input.GetAxis("Vertical"), 0))
				{
					return new Vector2(Input.GetAxis(m_pressOnceAxisHolder.leftJoystickXAxis.axisName), Input.GetAxis(m_pressOnceAxisHolder.leftJoystickYAxis.axisName));
				}
				else if (Down_KeyUp || Up_KeyUp || Left_KeyUp || Right_KeyUp)
				{
					if (amountOfKeysRaised == 0)
					{
						amountOfKeysRaised = 1;
						m_currentTimeKeyraised = 0;
						return m_previousDiagonalDirection;
					}
					else if (amountOfKeysRaised == 1 && m_previousDiagonalDirection != Isometric.IsoVector2.N && m_currentTimeKeyraised < m_maxRaiseKeyThreshold)
					{
						// A second release within the grace period still yields the diagonal.
						return m_previousDiagonalDirection;
					}
				}

				// The held checks also count left-stick deflection past the threshold, so a stick
				// pushed diagonally takes these branches too.
				if (Down_KeyDown || Up_KeyDown || Left_KeyDown || Right_KeyDown)
				{

					// Each diagonal branch records the diagonal and resets the count to 0, which
					// arms the grace period for the next release.
					if (Down_KeyDown && Left_KeyDown)
					{
						m_previousDiagonalDirection = Isometric.IsoVector2.EcSW;
						amountOfKeysRaised = 0;
						return Isometric.IsoVector2.EcSW;
					}
					else if (Down_KeyDown && Right_KeyDown)
					{
						m_previousDiagonalDirection = Isometric.IsoVector2.EcSE;
						amountOfKeysRaised = 0;
						return Isometric.IsoVector2.EcSE;
					}
					else if (Up_KeyDown && Left_KeyDown)
					{
						m_previousDiagonalDirection = Isometric.IsoVector2.EcNW;
						amountOfKeysRaised = 0;
						return Isometric.IsoVector2.EcNW;
					}
					else if (Up_KeyDown && Right_KeyDown)
					{
						m_previousDiagonalDirection = Isometric.IsoVector2.EcNE;
						amountOfKeysRaised = 0;
						return Isometric.IsoVector2.EcNE;
					}
					else if (amountOfKeysRaised == 1 && m_currentTimeKeyraised < m_maxRaiseKeyThreshold)
					{
						// One direction is still held after a diagonal release, so the diagonal is
						// kept while the timer advances toward the limit.
						m_currentTimeKeyraised += Time.deltaTime;
						return m_previousDiagonalDirection;
					}
					else
					{
						// When the grace period has expired or no diagonal was held, the raw axes
						// are returned, and the release branch stays blocked until a diagonal
						// resets the count.
						m_previousDiagonalDirection = Isometric.IsoVector2.N;
						amountOfKeysRaised = 3;
						return new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
					}
				}
				else return new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
			}
		}



		/// <summary>
		/// Pressed variants use GetKeyDown and are true only on the frame a key goes down; Down
		/// variants use GetKey and stay true while it is held.
		/// </summary>
		public bool A_ButtonPressed { get { return m_A_ButtonKeys.Any(Input.GetKeyDown); } }
		public bool A_ButtonDown { get { return m_A_ButtonKeys.Any(Input.GetKey); } }
		public bool B_ButtonPressed { get { return m_B_ButtonKeys.Any(Input.GetKeyDown); } }
		public bool B_ButtonDown { get { return m_B_ButtonKeys.Any(Input.GetKey); } }
		public bool X_ButtonPressed { get { return m_X_ButtonKeys.Any(Input.GetKeyDown); } }
		public bool X_ButtonDown { get { return m_X_ButtonKeys.Any(Input.GetKey); } }
		public bool Y_ButtonPressed { get { return m_Y_ButtonKeys.Any(Input.GetKeyDown); } }
		public bool Y_ButtonDown { get { return m_Y_ButtonKeys.Any(Input.GetKey); } }
		public bool START_ButtonPressed { get { return m_START_ButtonKeys.Any(Input.GetKeyDown); } }
		public bool START_ButtonDown { get { return m_START_ButtonKeys.Any(Input.GetKey); } }
		public bool ESCAPE_ButtonPressed { get { return m_ESCAPE_ButtonKeys.Any(Input.GetKeyDown); } }
		public bool ESCAPE_ButtonDown { get { return m_ESCAPE_ButtonKeys.Any(Input.GetKey); } }
		public bool SELECT_ButtonPressed { get { return m_SELECT_ButtonKeys.Any(Input.GetKeyDown); } }
		public bool SELECT_ButtonDown { get { return m_SELECT_ButtonKeys.Any(Input.GetKey); } }
		public bool RIGHT_BUMPER_ButtonPressed { get { return m_RIGHT_BUMP_ButtonKeys.Any(Input.GetKeyDown); } }
		public bool RIGHT_BUMPER_ButtonDown { get { return m_RIGHT_BUMP_ButtonKeys.Any(Input.GetKey); } }
		public bool LEFT_BUMPER_ButtonPressed { get { return m_LEFT_BUMP_ButtonKeys.Any(Input.GetKeyDown); } }
		public bool LEFT_BUMPER_ButtonDown { get { return m_LEFT_BUMP_ButtonKeys.Any(Input.GetKey); } }

		/* Keyboard */
		public bool Up_KeyPressed
		{
			// The stick or DPad fires only while armed, and firing disarms both Y entries. A held
			// push, or the other device, cannot fire again until the axis re-centres, and Down is
			// blocked in the same way.
			get
			{
				if (m_upKey.Any(Input.GetKeyDown)) return true;
				//Check If joystick or DPad
				if (Input.GetAxis(m_pressOnceAxisHolder.leftJoystickYAxis.axisName) > m_minPressedThreshold && m_pressOnceAxisHolder.leftJoystickYAxis.canCheck ||
					Input.GetAxis(m_pressOnceAxisHolder.DPadYAxis.axisName) > m_minPressedThreshold && m_pressOnceAxisHolder.DPadYAxis.canCheck)
				{
					m_pressOnceAxisHolder.leftJoystickYAxis.canCheck = false;
					m_pressOnceAxisHolder.DPadYAxis.canCheck = false;
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Not gated by press-once: true every frame the arrow is held or the left stick is past
		/// the threshold.
		/// </summary>
		public bool Up_KeyDown
		{
			get
			{
				//Check If joystick or DPad
				if (m_upKey.Any(Input.GetKey) || Input.GetAxis(m_pressOnceAxisHolder.leftJoystickYAxis.axisName) > m_minPressedThreshold)return true;
				return false;
			}
		}

		/// <summary>
		/// Only the keyboard arrow's release is detected; stick movement never sets this.
		/// </summary>
		public bool Up_KeyUp
		{
			get
			{
				if (m_upKey.Any(Input.GetKeyUp)) return true;
				return false;
			}
		}

		public bool Down_KeyPressed
		{
			get
			{
				if (m_downKey.Any(Input.GetKeyDown)) return true;
				//Check If joystick or DPad
				if (Input.GetAxis(m_pressOnceAxisHolder.leftJoystickYAxis.axisName) < -m_minPressedThreshold && m_pressOnceAxisHolder.leftJoystickYAxis.canCheck ||
					Input.GetAxis(m_pressOnceAxisHolder.DPadYAxis.axisName) < -m_minPressedThreshold && m_pressOnceAxisHolder.DPadYAxis.canCheck)
				{
					m_pressOnceAxisHolder.leftJoystickYAxis.canCheck = false;
					m_pressOnceAxisHolder.DPadYAxis.canCheck = false;
					return true;
				}
				return false;
			}
		}

		public bool Down_KeyDown
		{
			get
			{
				//Check If joystick or DPad
				if (m_downKey.Any(Input.GetKey) || Input.GetAxis(m_pressOnceAxisHolder.leftJoystickYAxis.axisName) < -m_minPressedThreshold) return true;
				return false;
			}
		}

		public bool Down_KeyUp
		{
			get
			{
				if (m_downKey.Any(Input.GetKeyUp)) return true;
				return false;
			}
		}

		public bool Left_KeyPressed
		{
			get
			{
				if (m_leftKey.Any(Input.GetKeyDown)) return true;
				//Check If joystick or DPad
				if (Input.GetAxis(m_pressOnceAxisHolder.leftJoystickXAxis.axisName) < -m_minPressedThreshold && m_pressOnceAxisHolder.leftJoystickXAxis.canCheck ||
					Input.GetAxis(m_pressOnceAxisHolder.DPadXAxis.axisName) < -m_minPressedThreshold && m_pressOnceAxisHolder.DPadXAxis.canCheck)
				{
					m_pressOnceAxisHolder.leftJoystickXAxis.canCheck = false;
					m_pressOnceAxisHolder.DPadXAxis.canCheck = false; ;
					return true;
				}
				return false;
			}
		}

		public bool Left_KeyDown
		{
			get
			{
				//Check If joystick or DPad
				if (m_leftKey.Any(Input.GetKey) || Input.GetAxis(m_pressOnceAxisHolder.leftJoystickXAxis.axisName) < -m_minPressedThreshold) return true;
				return false;
			}
		}

		public bool Left_KeyUp
		{
			get
			{
				if (m_leftKey.Any(Input.GetKeyUp)) return true;
				return false;
			}
		}

		public bool Right_KeyPressed
		{
			get
			{
				if (m_rightKey.Any(Input.GetKeyDown)) return true;
				//Check If joystick or DPad
				if (Input.GetAxis(m_pressOnceAxisHolder.leftJoystickXAxis.axisName) > m_minPressedThreshold && m_pressOnceAxisHolder.leftJoystickXAxis.canCheck ||
					Input.GetAxis(m_pressOnceAxisHolder.DPadXAxis.axisName) > m_minPressedThreshold && m_pressOnceAxisHolder.DPadXAxis.canCheck)
				{
					m_pressOnceAxisHolder.leftJoystickXAxis.canCheck = false;
					m_pressOnceAxisHolder.DPadXAxis.canCheck = false;
					return true;
				}
				return false;
			}
		}

		public bool Right_KeyDown
		{
			get
			{
				//Check If joystick or DPad
				if (m_rightKey.Any(Input.GetKey) || Input.GetAxis(m_pressOnceAxisHolder.leftJoystickXAxis.axisName) > m_minPressedThreshold) return true;
				return false;
			}
		}

		public bool Right_KeyUp
		{
			get
			{
				if (m_rightKey.Any(Input.GetKeyUp)) return true;
				return false;
			}
		}

		private void Update()
		{
			m_pressOnceAxisHolder.UpdateAxisStates();
		}

		/// <summary>
		/// An axis name plus whether a push on it may still be reported as a press; it starts
		/// armed.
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
		class PressOnceAxisHolder
		{
			/// <summary>
			/// An axis is re-armed only while its value lies strictly between -0.4 and 0.4.
			/// </summary>
			private float m_minResetThreshold = 0.4f;

			public PressOnceAxis leftJoystickXAxis = new PressOnceAxis("LeftJoystickX");
			public PressOnceAxis leftJoystickYAxis = new PressOnceAxis("LeftJoystickY");
			public PressOnceAxis DPadXAxis = new PressOnceAxis("DPadX");
			public PressOnceAxis DPadYAxis = new PressOnceAxis("DPadY");

			public PressOnceAxisHolder() { }

			public void UpdateAxisStates()
			{
				CheckIfInputBelowThreshold(ref leftJoystickXAxis);
				CheckIfInputBelowThreshold(ref leftJoystickYAxis);
				CheckIfInputBelowThreshold(ref DPadXAxis);
				CheckIfInputBelowThreshold(ref DPadYAxis);
			}
			/// <summary>
			/// The struct is passed by ref so that the field itself is re-armed; without ref only a
			/// copy would change and the getters would stay disarmed.
			/// </summary>
			private void CheckIfInputBelowThreshold(ref PressOnceAxis _axis)
			{
				if (Input.GetAxis(_axis.axisName) < m_minResetThreshold && Input.GetAxis(_axis.axisName) > -m_minResetThreshold)
				{
					_axis.canCheck = true;
				}
			}
		}
	}
}
