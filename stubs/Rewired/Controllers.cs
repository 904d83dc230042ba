// Stand-in for Rewired's controllers and maps (see ReInput for the built-in configuration): the controllers here
// are the keyboard of the engine stand-in and the joystick that the host plugs in; a ControllerMap holds a
// controller's bindings of actions to keys (a pad's buttons are keys of UnityEngine.Input too).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick,
        Custom
    }

    /// <summary>Which way a binding drives its action: a button is Positive; an axis has a key each way.</summary>
    public enum Pole
    {
        Positive,
        Negative
    }

    public class Controller
    {
        internal Controller(int id, ControllerType type, string name)
        {
            this.id = id;
            this.type = type;
            this.name = name;
        }

        public int id { get; }

        public ControllerType type { get; }

        public string name { get; }
    }

    /// <summary>One binding of a map: an action and the key that drives it.</summary>
    public class ActionElementMap
    {
        internal ActionElementMap(string actionName, KeyCode keyCode, Pole axisContribution)
        {
            this.actionName = actionName;
            this.keyCode = keyCode;
            this.axisContribution = axisContribution;
        }

        public string actionName { get; }

        public KeyCode keyCode { get; }

        public Pole axisContribution { get; }

        public override string ToString() => actionName + " -> " + keyCode + (axisContribution == Pole.Negative ? " (negative)" : "");
    }

    /// <summary>The bindings of one controller in one category; a disabled map gives no input.</summary>
    public class ControllerMap
    {
        internal readonly List<ActionElementMap> m_elements;

        internal ControllerMap(Controller controller, string categoryName, IEnumerable<ActionElementMap> elements)
        {
            this.controller = controller;
            this.categoryName = categoryName;
            m_elements = elements.ToList();
        }

        internal Controller controller { get; }

        public ControllerType controllerType => controller.type;

        public string categoryName { get; }

        public bool enabled { get; set; } = true;
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        internal ControllerStatusChangedEventArgs(Controller controller)
        {
            this.controller = controller;
        }

        public Controller controller { get; }
    }

    /// <summary>A controller that drives an action this frame.</summary>
    public struct InputActionSourceData
    {
        internal InputActionSourceData(Controller controller)
        {
            this.controller = controller;
            controllerType = controller.type;
        }

        public Controller controller { get; }

        public ControllerType controllerType { get; }
    }
}
