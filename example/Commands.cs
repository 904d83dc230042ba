using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Unwilling.Example
{
    /// <summary>
    /// The typed commands: a button name presses it for a frame; `hold BUTTON[+BUTTON...] SECONDS` holds buttons;
    /// `type TEXT` types into the focused input field; `key KEY` presses a key of the keyboard (Unity's KeyCode name)
    /// for a frame; `pad KIND` plugs in a pad, `pad BUTTON` presses its button; `click TEXT` clicks the mouse on a visible
    /// text; `wait SECONDS` runs frames; `look` prints the screen and the sounds heard; `quit` ends. Lines starting
    /// with # are comments.
    /// </summary>
    public class Commands
    {
        public const string Help = "A B X Y START SELECT ENTER ESC UP DOWN LEFT RIGHT LB RB L3 R3 | hold BUTTON[+BUTTON...] SECONDS | type TEXT | key KEY | pad xbox|sony|nintendo | pad BUTTON | click TEXT | wait SECONDS | look | quit";

        /// <summary>The pads that `pad KIND` plugs in, by the names that their drivers give (InputRewiredManager tells them apart by these).</summary>
        public static readonly Dictionary<string, string> Pads = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "xbox", "xbox controller" },
            { "sony", "Sony DualShock 4" },
            { "nintendo", "Joy-Con (R)" }
        };

        /// <summary>A pad's buttons in Unity's order: `pad A` presses joystick button 0, `pad R3` button 9.</summary>
        public static readonly string[] PadButtons = { "A", "B", "X", "Y", "LB", "RB", "SELECT", "START", "L3", "R3" };

        /// <summary>The keys of each button: the keyboard's (as the game's input map has them) and the pad's.</summary>
        public static readonly Dictionary<string, KeyCode[]> Buttons = new Dictionary<string, KeyCode[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "A", new[] { Rewired.ReInput.KeyForAction("Interact Button") } },
            { "B", new[] { Rewired.ReInput.KeyForAction("Cancel Button") } },
            { "X", new[] { Rewired.ReInput.KeyForAction("Notebook Button") } },
            { "Y", new[] { Rewired.ReInput.KeyForAction("Inventory Button") } },
            { "START", new[] { Rewired.ReInput.KeyForAction("Start Button"), KeyCode.Joystick1Button7 } },
            { "SELECT", new[] { Rewired.ReInput.KeyForAction("Select Button"), KeyCode.Joystick1Button6 } },
            { "ENTER", new[] { Rewired.ReInput.KeyForAction("Start Interface Button") } },
            { "ESC", new[] { Rewired.ReInput.KeyForAction("Escape Button") } },
            { "UP", new[] { Rewired.ReInput.KeyForAction("Move Up") } },
            { "DOWN", new[] { Rewired.ReInput.KeyForAction("Move Down") } },
            { "LEFT", new[] { Rewired.ReInput.KeyForAction("Move Left") } },
            { "RIGHT", new[] { Rewired.ReInput.KeyForAction("Move Right") } },
            { "LB", new[] { Rewired.ReInput.KeyForAction("Left Bumper"), KeyCode.Joystick1Button4 } },
            { "RB", new[] { Rewired.ReInput.KeyForAction("Right Bumper"), KeyCode.Joystick1Button5 } },
            { "L3", new[] { KeyCode.Joystick1Button8 } },
            { "R3", new[] { KeyCode.Joystick1Button9 } }
        };

        private readonly TextWriter m_output;

        public Commands(TextWriter output)
        {
            m_output = output;
        }

        /// <summary>True once the game has quit or `quit` was typed.</summary>
        public bool Finished => m_quit || Engine.QuitRequested;

        private bool m_quit;

        public void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#") || Finished)
            {
                return;
            }

            string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string command = parts[0].ToLowerInvariant();
            string argument = parts.Length > 1 ? parts[1].Trim() : "";

            switch (command)
            {
                case "look":
                    string screen = Engine.Look();
                    m_output.Write((screen.Length > 0 ? screen : "(nothing on screen)\n") + Sound());
                    break;
                case "wait":
                    if (TryParseSeconds(argument, out float seconds))
                    {
                        Engine.RunSeconds(seconds);
                    }
                    break;
                case "type":
                    if (!Engine.Type(argument))
                    {
                        m_output.WriteLine("No text field is taking input now.");
                    }
                    Engine.Step();
                    break;
                case "hold":
                    Hold(argument);
                    break;
                case "key":
                    if (Enum.TryParse(argument, true, out KeyCode key) && key != KeyCode.None)
                    {
                        Press(new[] { key }, 1);
                    }
                    else
                    {
                        m_output.WriteLine("Unknown key '" + argument + "' (a KeyCode name: F1, Tab, Space...).");
                    }
                    break;
                case "pad":
                    Pad(argument);
                    break;
                case "click":
                    if (!Engine.Click(argument))
                    {
                        m_output.WriteLine("Nothing on screen shows '" + argument + "' to click.");
                    }
                    Engine.Step();
                    break;
                case "quit":
                    m_quit = true;
                    break;
                default:
                    if (Buttons.TryGetValue(command, out KeyCode[] keys))
                    {
                        Press(keys, 1);
                    }
                    else
                    {
                        m_output.WriteLine("Unknown command '" + line + "'. Commands: " + Help);
                    }
                    break;
            }

            if (Engine.QuitRequested)
            {
                m_output.WriteLine("The game has quit.");
            }
        }

        private void Hold(string argument)
        {
            string[] parts = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2 || !TryParseSeconds(parts[1], out float seconds))
            {
                m_output.WriteLine("Usage: hold BUTTON[+BUTTON...] SECONDS");
                return;
            }

            List<KeyCode> keys = new List<KeyCode>();
            foreach (string name in parts[0].Split('+'))
            {
                if (!Buttons.TryGetValue(name, out KeyCode[] buttonKeys))
                {
                    m_output.WriteLine("Unknown button '" + name + "'. Buttons: " + string.Join(" ", Buttons.Keys));
                    return;
                }
                keys.AddRange(buttonKeys);
            }
            Press(keys, Math.Max(1, Mathf.CeilToInt(seconds / Engine.FrameTime - 0.001f)));
        }

        /// <summary>`pad KIND` plugs in a pad of that kind (in place of the one plugged in); `pad BUTTON` presses its button.</summary>
        private void Pad(string argument)
        {
            int button = Array.FindIndex(PadButtons, b => b.Equals(argument, StringComparison.OrdinalIgnoreCase));
            if (Pads.TryGetValue(argument, out string name))
            {
                Rewired.ReInput.ConnectJoystick(name);
                Engine.Step();
            }
            else if (button >= 0 && UnityEngine.Input.GetJoystickNames().Length > 0)
            {
                Press(new[] { KeyCode.Joystick1Button0 + button }, 1);
            }
            else
            {
                m_output.WriteLine("Usage: pad xbox|sony|nintendo (plugs one in), then pad BUTTON (" + string.Join(" ", PadButtons) + ")");
            }
        }

        /// <summary>Holds the keys for the frames given, then runs the frame that releases them.</summary>
        private static void Press(IEnumerable<KeyCode> keys, int frames)
        {
            foreach (KeyCode key in keys.Where(k => k != KeyCode.None))
            {
                Engine.Press(key, frames);
            }
            Engine.RunFrames(frames + 1);
        }

        /// <summary>The line that ends `look`: the FMOD events heard (started, not paused), with the "Barrio" of the district's music.</summary>
        private static string Sound()
        {
            IEnumerable<string> heard = FMODUnity.RuntimeManager.Instances.Where(i => i.Playing && !i.Paused)
                .Select(i => i.Path + (i.Parameters.TryGetValue("Barrio", out float barrio) ? " (Barrio " + barrio + ")" : ""));
            return "sound: " + (heard.Any() ? string.Join(", ", heard) : "none") + "\n";
        }

        private bool TryParseSeconds(string text, out float seconds)
        {
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0f)
            {
                return true;
            }
            m_output.WriteLine("Expected a number of seconds, not '" + text + "'.");
            return false;
        }
    }
}
