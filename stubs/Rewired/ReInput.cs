// Stand-in for Rewired's entry point (ReInput) and for its input configuration, which is made in Rewired's editor
// and which we don't have: here it is a built-in default, the keyboard maps of KeyboardMapTable below, read from the
// keyboard of the engine stand-in (UnityEngine.Input), and the pad maps of PadMapTable for the one joystick that the
// host plugs in (ConnectJoystick), read from its buttons there. Host-facing (not part of Rewired): KeyForAction,
// ConnectJoystick, Reset.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        /// <summary>
        /// The built-in input configuration: player 0's keyboard maps, action → key. The interface keys (Start Button,
        /// Start Interface Button, Escape Button) are in a map of category "Interface", which stays enabled while the
        /// game disables the "Default" map to let the player type a name (its help shows Enter and Esc then);
        /// the others are in category "Default".
        /// Buttons read their key through UnityEngine.Input; an axis is +1 while its positive key is held,
        /// −1 while its negative key is, 0 with neither or both.
        /// <code>
        /// Interact Button         S
        /// Cancel Button           D
        /// Notebook Button         A
        /// Inventory Button        W
        /// Start Button            Return
        /// Start Interface Button  KeypadEnter
        /// Escape Button           Escape
        /// Select Button           G
        /// Right Bumper            E
        /// Left Bumper             Q
        /// Move Up                 UpArrow
        /// Move Down               DownArrow
        /// Move Left               LeftArrow
        /// Move Right              RightArrow
        /// Move Horizontal (axis)  RightArrow +1, LeftArrow −1
        /// Move Vertical (axis)    UpArrow +1, DownArrow −1
        /// Zoom Map (axis)         Z +1, X −1   (Rewired's PageUp/PageDown; KeyCode here has no page keys)
        /// Interaction Button      S            (not in InputRewiredManager: the action name that InventoryButton
        ///                                       compares its inspector field with; mapped like Interact Button)
        /// </code>
        /// </summary>
        internal static readonly (string action, KeyCode key, Pole pole)[] KeyboardMapTable =
        {
            ("Interact Button", KeyCode.S, Pole.Positive),
            ("Cancel Button", KeyCode.D, Pole.Positive),
            ("Notebook Button", KeyCode.A, Pole.Positive),
            ("Inventory Button", KeyCode.W, Pole.Positive),
            ("Start Button", KeyCode.Return, Pole.Positive),
            ("Start Interface Button", KeyCode.KeypadEnter, Pole.Positive),
            ("Escape Button", KeyCode.Escape, Pole.Positive),
            ("Select Button", KeyCode.G, Pole.Positive),
            ("Right Bumper", KeyCode.E, Pole.Positive),
            ("Left Bumper", KeyCode.Q, Pole.Positive),
            ("Move Up", KeyCode.UpArrow, Pole.Positive),
            ("Move Down", KeyCode.DownArrow, Pole.Positive),
            ("Move Left", KeyCode.LeftArrow, Pole.Positive),
            ("Move Right", KeyCode.RightArrow, Pole.Positive),
            ("Move Horizontal", KeyCode.RightArrow, Pole.Positive),
            ("Move Horizontal", KeyCode.LeftArrow, Pole.Negative),
            ("Move Vertical", KeyCode.UpArrow, Pole.Positive),
            ("Move Vertical", KeyCode.DownArrow, Pole.Negative),
            ("Zoom Map", KeyCode.Z, Pole.Positive),
            ("Zoom Map", KeyCode.X, Pole.Negative),
            ("Interaction Button", KeyCode.S, Pole.Positive)
        };

        /// <summary>
        /// The built-in pad maps: action → the joystick's button, numbered as Unity numbers a pad's (the game's other
        /// input map, InputManager, has them so): A 0, B 1, X 2, Y 3, LB 4, RB 5, Back 6, Start 7.
        /// The first joystick's buttons are read through UnityEngine.Input as KeyCode.Joystick1Button0 on.
        /// </summary>
        private static readonly (string action, KeyCode key, Pole pole)[] PadMapTable =
        {
            ("Interact Button", KeyCode.Joystick1Button0, Pole.Positive),
            ("Cancel Button", KeyCode.Joystick1Button1, Pole.Positive),
            ("Notebook Button", KeyCode.Joystick1Button2, Pole.Positive),
            ("Inventory Button", KeyCode.Joystick1Button3, Pole.Positive),
            ("Start Button", KeyCode.Joystick1Button7, Pole.Positive),
            ("Select Button", KeyCode.Joystick1Button6, Pole.Positive),
            ("Right Bumper", KeyCode.Joystick1Button5, Pole.Positive),
            ("Left Bumper", KeyCode.Joystick1Button4, Pole.Positive),
            ("Interaction Button", KeyCode.Joystick1Button0, Pole.Positive)
        };

        /// <summary>The category of the built-in keyboard map.</summary>
        public const string DefaultCategory = "Default";

        /// <summary>The category of the keyboard map of the interface keys.</summary>
        public const string InterfaceCategory = "Interface";

        private static readonly string[] InterfaceActions = { "Start Button", "Start Interface Button", "Escape Button" };

        private static readonly PlayerHelper s_players = new PlayerHelper();

        internal static readonly Controller Keyboard = new Controller(0, ControllerType.Keyboard, "Keyboard");

        /// <summary>The joystick plugged in (id 0, the first of UnityEngine.Input's joysticks); null with none.</summary>
        private static Controller s_joystick;

        public static PlayerHelper players => s_players;

        /// <summary>Raised when the host plugs a joystick in.</summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        /// <summary>Raised when the joystick is unplugged (another one plugged in its place).</summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        /// <summary>The key bound to the action (its negative key for Pole.Negative), KeyCode.None if there is none.</summary>
        public static KeyCode KeyForAction(string action, Pole pole = Pole.Positive)
        {
            foreach ((string action, KeyCode key, Pole pole) row in KeyboardMapTable)
            {
                if (row.action == action && row.pole == pole)
                {
                    return row.key;
                }
            }
            return KeyCode.None;
        }

        /// <summary>Whether the configuration has this action.</summary>
        internal static bool HasAction(string action) => KeyboardMapTable.Any(row => row.action == action);

        /// <summary>
        /// Plugs in a joystick of that name (UnityEngine.Input.GetJoystickNames answers it), with player 0's pad maps,
        /// in place of the one plugged in (which is unplugged first); the controller events are raised as Rewired does.
        /// </summary>
        public static void ConnectJoystick(string name)
        {
            Player player = s_players.GetPlayer(0);
            if (s_joystick != null)
            {
                Controller unplugged = s_joystick;
                player.m_maps.RemoveAll(m => m.controller == unplugged);
                s_joystick = null;
                Input.s_joystickNames = new string[0];
                ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(unplugged));
            }
            s_joystick = new Controller(0, ControllerType.Joystick, name);
            Input.s_joystickNames = new[] { name };
            player.m_maps.AddRange(CreateMaps(s_joystick, PadMapTable));
            ControllerConnectedEvent?.Invoke(new ControllerStatusChangedEventArgs(s_joystick));
        }

        /// <summary>
        /// A new start: every map enabled again (the game disables the keyboard map while the player types a name), no
        /// joystick plugged in, and no handler left on the controller events.
        /// </summary>
        public static void Reset()
        {
            s_players.ResetMaps();
            if (s_joystick != null)
            {
                s_players.GetPlayer(0).m_maps.RemoveAll(m => m.controller == s_joystick);
                s_joystick = null;
            }
            Input.s_joystickNames = new string[0];
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }

        internal static IEnumerable<ControllerMap> CreateMaps(Controller controller, (string action, KeyCode key, Pole pole)[] table)
        {
            foreach (string category in new[] { DefaultCategory, InterfaceCategory })
            {
                yield return new ControllerMap(controller, category, table
                    .Where(row => InterfaceActions.Contains(row.action) == (category == InterfaceCategory))
                    .Select(row => new ActionElementMap(row.action, row.key, row.pole)));
            }
        }

        public sealed class PlayerHelper
        {
            private readonly Dictionary<int, Player> m_players = new Dictionary<int, Player>();

            internal PlayerHelper()
            {
            }

            /// <summary>The same Player for the same id; only player 0 has the keyboard. Null for a negative id.</summary>
            public Player GetPlayer(int playerId)
            {
                if (playerId < 0)
                {
                    return null;
                }
                if (!m_players.TryGetValue(playerId, out Player player))
                {
                    player = new Player(playerId == 0);
                    m_players[playerId] = player;
                }
                return player;
            }

            internal void ResetMaps()
            {
                foreach (Player player in m_players.Values)
                {
                    player.EnableAllMaps();
                }
            }
        }
    }
}
