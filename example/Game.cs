using System;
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

        public static void Start(string dataPath = null)
        {
            Reset(dataPath);
            Scenes.RegisterAll();
            Engine.LoadFirstScene(FirstScene);
        }

        /// <summary>
        /// What a new process would have: the engine and the plug-ins reset, and the game's static events and
        /// cross-scene flags back to their first values.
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

            Assembly game = typeof(Unwilling.ResetGame).Assembly;
            foreach (Type type in game.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsLiteral && !field.IsInitOnly && (typeof(Delegate).IsAssignableFrom(field.FieldType) || type == typeof(Unwilling.Utils.TempDataHolder)))
                    {
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                    }
                }
            }
        }
    }
}
