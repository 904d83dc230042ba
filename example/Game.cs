using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Unwilling.Example
{
    /// <summary>
    /// Unity's part: a fresh start of the player (every object, scene and static state as at a program's start),
    /// the scenes registered by name, and the first scene loaded.
    /// </summary>
    public static class Game
    {
        public const string FirstScene = "Init_Game";

        /// <summary>The game's static fields (its events, cross-scene flags, NewDayTransition's sleeping state...) as a new process has them.</summary>
        private static Dictionary<FieldInfo, object> m_firstValues;

        public static void Start(string dataPath = null)
        {
            Reset(dataPath);
            Scenes.RegisterAll();
            Engine.LoadFirstScene(FirstScene);
        }

        /// <summary>
        /// What a new process would have: the engine and the plug-ins reset, and the game's static events, cross-scene
        /// flags and other static fields back to their first values.
        /// </summary>
        public static void Reset(string dataPath = null)
        {
            Engine.Reset();
            if (dataPath != null)
            {
                Engine.DataPath = dataPath;
            }
            Polyglot.Localization.Reset();
            FMODUnity.RuntimeManager.Reset();
            Rewired.ReInput.Reset();
            Application.version = "1.0";

            // Read once, at the start, before the game runs (reading a type's static field gives the values of its initializer)
            if (m_firstValues == null)
            {
                Assembly game = typeof(Unwilling.ResetGame).Assembly;
                m_firstValues = game.GetTypes().Where(t => !t.IsGenericTypeDefinition)
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly)
                    .ToDictionary(f => f, f => f.GetValue(null));
            }
            foreach (KeyValuePair<FieldInfo, object> first in m_firstValues)
            {
                first.Key.SetValue(null, first.Value);
            }
        }
    }
}
