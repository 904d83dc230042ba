using UnityEngine;

namespace Unwilling.Example
{
    /// <summary>
    /// Every scene name that the game loads, with the builder that makes its objects.
    /// </summary>
    public static partial class Scenes
    {
        public static void RegisterAll()
        {
            Engine.RegisterScene("Init_Game", InitGame);
            Engine.RegisterScene("Logo_Studio", LogoStudio);
            Engine.RegisterScene("PersistentGameObjects", PersistentGameObjects);
            Engine.RegisterScene("Start_Menu", StartMenu);
        }
    }
}
