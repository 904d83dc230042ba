using System;
using System.Reflection;
using UnityEngine;

namespace Unwilling.Example
{
    /// <summary>Marks a builder of the scene of that name (a builder may make several scenes).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class SceneAttribute : Attribute
    {
        public readonly string Name;

        public SceneAttribute(string name) { Name = name; }
    }

    /// <summary>
    /// Marks a method `static void (Quadrant)` that adds its area's objects (NPCs, mission objects, triggers...) to the
    /// city scenes that it knows by their name; each city scene's builder calls them all at its end.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class QuadrantPartAttribute : Attribute
    {
    }

    /// <summary>
    /// Every scene name that the game loads, with the builder that makes its objects (the methods marked [Scene]).
    /// </summary>
    public static partial class Scenes
    {
        public static void RegisterAll()
        {
            foreach (MethodInfo method in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (SceneAttribute scene in method.GetCustomAttributes<SceneAttribute>())
                {
                    Engine.RegisterScene(scene.Name, (Action)Delegate.CreateDelegate(typeof(Action), method));
                }
            }
        }

        /// <summary>Lets every area add its objects to a city scene being built.</summary>
        public static void AddQuadrantParts(Quadrant quadrant)
        {
            foreach (MethodInfo method in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.IsDefined(typeof(QuadrantPartAttribute)))
                {
                    method.Invoke(null, new object[] { quadrant });
                }
            }
        }
    }
}
