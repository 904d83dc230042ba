// Stand-in for Rewired's Player: its actions are read from the keyboard (and the pad's buttons) of the engine
// stand-in through the enabled maps it holds (player 0 holds the built-in keyboard maps, and the pad maps while a
// joystick is plugged in, see ReInput). GetButton reads Input.GetKey of the mapped key, GetButtonDown
// Input.GetKeyDown, GetButtonUp Input.GetKeyUp; axes are digital (−1, 0, 1).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        private static readonly HashSet<string> s_reportedUnknownActions = new HashSet<string>();

        internal readonly List<ControllerMap> m_maps = new List<ControllerMap>();

        internal Player(bool hasKeyboard)
        {
            if (hasKeyboard)
            {
                m_maps.AddRange(ReInput.CreateMaps(ReInput.Keyboard, ReInput.KeyboardMapTable));
            }
            controllers = new ControllerHelper(this);
        }

        public ControllerHelper controllers { get; }

        public bool GetButton(string actionName) => ActiveBindings(actionName).Any(b => b.axisContribution == Pole.Positive && Input.GetKey(b.keyCode));

        public bool GetButtonDown(string actionName) => ActiveBindings(actionName).Any(b => b.axisContribution == Pole.Positive && Input.GetKeyDown(b.keyCode));

        public bool GetButtonUp(string actionName) => ActiveBindings(actionName).Any(b => b.axisContribution == Pole.Positive && Input.GetKeyUp(b.keyCode));

        /// <summary>+1 while a positive key of the action is held, −1 while a negative one is, 0 with neither or both.</summary>
        public float GetAxis(string actionName)
        {
            float value = 0f;
            foreach (ActionElementMap binding in ActiveBindings(actionName).Where(b => Input.GetKey(b.keyCode)))
            {
                value += binding.axisContribution == Pole.Positive ? 1f : -1f;
            }
            return Mathf.Clamp(value, -1f, 1f);
        }

        /// <summary>The controllers (keyboard, then pad) holding a key of the action in an enabled map; else an empty list.</summary>
        public IList<InputActionSourceData> GetCurrentInputSources(string actionName)
        {
            List<InputActionSourceData> sources = new List<InputActionSourceData>();
            foreach (ControllerMap map in m_maps.Where(m => m.enabled))
            {
                if (map.m_elements.Any(b => b.actionName == actionName && Input.GetKey(b.keyCode))
                    && !sources.Any(s => s.controller == map.controller))
                {
                    sources.Add(new InputActionSourceData(map.controller));
                }
            }
            return sources;
        }

        /// <summary>The bindings of the action in the enabled maps; an unknown action is reported once, as an error.</summary>
        private IEnumerable<ActionElementMap> ActiveBindings(string actionName)
        {
            if (!ReInput.HasAction(actionName) && s_reportedUnknownActions.Add(actionName ?? "null"))
            {
                Debug.LogError("Rewired: the action \"" + actionName + "\" does not exist.");
            }
            return m_maps.Where(m => m.enabled).SelectMany(m => m.m_elements).Where(b => b.actionName == actionName);
        }

        internal void EnableAllMaps()
        {
            foreach (ControllerMap map in m_maps)
            {
                map.enabled = true;
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper(Player player)
            {
                maps = new MapHelper(player);
            }

            public MapHelper maps { get; }

            public sealed class MapHelper
            {
                private readonly Player m_player;

                internal MapHelper(Player player)
                {
                    m_player = player;
                }

                /// <summary>The first binding of the action in the maps of that controller type; null if there is none.</summary>
                public ActionElementMap GetFirstButtonMapWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps = true)
                {
                    return m_player.m_maps
                        .Where(m => m.controllerType == controllerType && (m.enabled || !skipDisabledMaps))
                        .SelectMany(m => m.m_elements)
                        .FirstOrDefault(b => b.actionName == actionName);
                }

                public IEnumerable<ControllerMap> GetAllMapsInCategory(string categoryName)
                {
                    return m_player.m_maps.Where(m => m.categoryName == categoryName).ToList();
                }
            }
        }
    }
}
