using UnityEngine;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The dream: Henry lies dead before the player, who speaks with him; when the story's sueno_henry is
        /// "completado" the player wakes (in bed in Arthur's house, or at the hospital).
        /// </summary>
        [Scene("Intro_Dream")]
        private static void IntroDream()
        {
            Vector2 center = new Vector2(117.68f, -21.28f);
            Quadrant dream = BuildQuadrant("Intro_Dream", center, new Vector2(15f, 10f));
            dream.CameraManager.ClampPosToBounds = false;

            IntroDreamManager manager = Build.Add<IntroDreamManager>("IntroDreamManager", dream.Root);
            Build.Set(manager, "m_inkVarToCheck", "sueno_henry");
            Build.Set(manager, "npcInitDeadHenry", BuildNpc("HENRY", dream.Root, center + new Vector2(1.5f, -0.8f), "INTRO_DREAM_HENRY", true));
            Build.Set(manager, "m_dreamCamera", dream.CameraManager);
            Build.Set(manager, "m_exitDreamStart", "event:/SFX/Exterior/Introduction/ExitDream");
            BuildIntroDreamParts(dream);
            AddQuadrantParts(dream);
        }

        /// <summary>The dream's other parts: its shadows, its places.</summary>
        static partial void BuildIntroDreamParts(Quadrant dream);
    }
}
