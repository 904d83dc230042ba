using BezierSolution;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Isometric;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Rich_a4, the animals' cemetery on the cliff: its exit back to Rich_a3 (north-east), a grave, a bench to
        /// contemplate the sea and the lighthouse from, the seagulls of the shore and the sound of the sea along it,
        /// the cliff's edge that Arthur turns back from, and the place of Saul's grave.
        /// </summary>
        [Scene("Rich_a4")]
        private static void RichA4()
        {
            Quadrant quadrant = BuildQuadrant("Rich_a4", Vector2.zero, new Vector2(20f, 14f));
            Transform root = quadrant.Root;
            Edges(quadrant, Vector2.zero, 20f);
            Exit(quadrant, "Rich_a3", IsoVector2.IsoDir.NE);

            Interactable("TUMBA_MASCOTA", root, new Vector2(4f, 3f), new Vector2(1f, 0.4f), "grave");

            InteractableObject bench = Bench(root, new Vector2(-4f, -2f), true);
            Build.Set(Build.Add<ContemplateEffect>("Contemplate_Effect", bench.transform.parent), "m_effectRenderer", bench.transform.parent.GetComponentInChildren<SpriteRenderer>());
            Contemplate(root, new Vector2(-4f, -2f), new Vector2(-12f, -8f), 7f, "event:/Music/Contemplate");

            SpriteRenderer lighthouse = Build.Add<SpriteRenderer>("Lighthouse", root);
            lighthouse.sprite = Build.Sprite("lighthouse");
            lighthouse.transform.position = new Vector2(-12f, -8f);
            SpriteRenderer beam = Build.Add<SpriteRenderer>("Lighthouse_Light", lighthouse.transform);
            beam.sprite = Build.Sprite("lighthouse_light");
            Build.Set(lighthouse.gameObject.AddComponent<LighthouseLightMovement>(), "m_lighthouseLight", beam.transform);

            Transform shore = Build.Object("Shore", root).transform;
            foreach (Vector2 position in new[] { new Vector2(-8f, -4f), new Vector2(-7f, -4.5f) })
            {
                SeagullController seagull = Animal<SeagullController>("Seagull", "seagull", shore, position, 2f, ("Start_Flight_34_f", 0.3f, "StartFlying"));
                Build.Set(seagull, "m_wingFlapSound", "event:/SFX/Animals/Seagull");
                Build.Set(seagull, "m_distToDestroy", 8f);
            }
            AudioSpline sea = Build.Add<AudioSpline>("Sea_Sound", shore);
            PolygonCollider2D coast = sea.gameObject.AddComponent<PolygonCollider2D>();
            coast.points = new[] { new Vector2(-20f, 0f), new Vector2(0f, -11.5f), new Vector2(0f, -7f), new Vector2(-12f, 0f) };
            coast.isTrigger = true;
            Transform spline = Build.Add<BezierSpline>("Sea_Spline", sea.transform).transform;
            foreach (float x in new[] { -20f, -10f, 0f })
            {
                Build.Add<BezierPoint>("Point", spline).transform.position = new Vector2(x, -11.5f - x * 0.577f);
            }
            Build.Set(sea, "FMODStudioEventEmitter", Build.Object("Sea_Emitter", sea.transform).transform);
            // The cliff's edge: Arthur steps back from it
            TurnAroundPlayerWhenEnter cliff = Trigger<TurnAroundPlayerWhenEnter>("Cliff_Edge", root, new Vector2(-6f, -7.5f), new Vector2(8f, 0.8f));
            Build.Set(cliff, "m_movePlayerInDir", IsoVector2.IsoDir.NE);
            Build.Set(cliff, "inkKnotTarget", "ACANTILADO");
            AddQuadrantParts(quadrant);

            // The quadrant stands where the place under the tree, by the graves, is at (-93.03, -55.16): where the
            // burial's end (BurialPlayManager) brings the player
            Vector2 underTheTree = new Vector2(-93.03f, -55.16f);
            Vector3 offset = underTheTree - new Vector2(3f, 0.5f);
            quadrant.Root.position += offset;
            quadrant.Camera.transform.position += offset;
            SaulsGrave(quadrant, underTheTree);
        }
    }
}
