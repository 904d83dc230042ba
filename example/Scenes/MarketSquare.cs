using UnityEngine;
using Unwilling.Environment;
using Unwilling.Isometric;
using Unwilling.Missions;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The market square (a quadrant of the centre): Harriet's stall, north of where the carriage stops, and the
        /// street to Arthur's quarter at the south-west. Only what the shop and the map's travels need. The square's
        /// middle is at (73.54, 149.48), where NewDayTransition puts Arthur for the Saturday's gathering.
        /// </summary>
        [Scene("Central_b2")]
        private static void MarketSquare()
        {
            Quadrant quadrant = BuildQuadrant("Central_b2", new Vector2(0f, 0f), new Vector2(20f, 15f));

            GameObject stall = Build.Object("Harriet_Stall", quadrant.Root);
            stall.transform.position = new Vector3(0f, 1.5f, 0f);
            stall.AddComponent<SpriteRenderer>().sprite = Build.Sprite("harriet_stall");
            GameObject counter = Build.Object("Counter", stall.transform);
            counter.tag = "InteractableObject";
            BoxCollider2D counterCollider = counter.AddComponent<BoxCollider2D>();
            counterCollider.isTrigger = true;
            counterCollider.size = new Vector2(3f, 3f);
            Build.Set(counter.AddComponent<InteractableObject>(), "m_objectName", "harriet_stall");

            Edges(quadrant, Vector2.zero, 20f);
            Exit(quadrant, "Rich_a3", IsoVector2.IsoDir.SW);
            AddQuadrantParts(quadrant);

            Vector3 offset = new Vector3(73.54f, 149.48f, 0f);
            quadrant.Root.position += offset;
            quadrant.Camera.transform.position += offset;
        }

        /// <summary>
        /// Harriet's crates beside her stall, under their dust (CleanDustMissionDemo): looked at, the dust; while her
        /// mission harriet_limpiar is on, its own place to wipe it off instead, which fades it.
        /// </summary>
        [QuadrantPart]
        private static void HarrietsDust(Quadrant quadrant)
        {
            if (quadrant.Name != "Central_b2")
            {
                return;
            }
            Transform crates = Build.Object("Harriet_Crates", quadrant.Root).transform;
            crates.position = new Vector3(2.6f, 1f, 0f);
            crates.gameObject.AddComponent<SpriteRenderer>().sprite = Build.Sprite("harriet_crates");
            GameObject dust = Build.Object("Dust", crates, false);
            Build.Add<SpriteRenderer>("Dust_Sprite", dust.transform).sprite = Build.Sprite("crates_dust");
            GameObject look = Build.Object("Dust_Look", dust.transform);
            look.tag = "InteractableObject";
            PolygonCollider2D area = look.AddComponent<PolygonCollider2D>();
            area.isTrigger = true;
            area.points = new[] { new Vector2(-0.9f, -0.9f), new Vector2(0.9f, -0.9f), new Vector2(0.9f, 0.9f), new Vector2(-0.9f, 0.9f) };
            Build.Set(look.AddComponent<InteractableObject>(), "m_objectName", "POLVO_HARRIET");
            CleanDustMissionDemo cleaning = dust.AddComponent<CleanDustMissionDemo>();
            Build.Set(cleaning, "m_cleanedDustVariable", "harriet_polvo_limpio");
            Build.Set(cleaning, "m_defaultCollider", area);
            dust.SetActive(true);

            MissionObjectsManager missionObjects = Build.Add<MissionObjectsManager>("MissionObjectsManager", quadrant.Root);
            GameObject wipe = Build.Object("POLVO_HARRIET_LIMPIAR", crates, false);
            wipe.tag = "InteractableObject";
            BoxCollider2D wipeArea = wipe.AddComponent<BoxCollider2D>();
            wipeArea.isTrigger = true;
            wipeArea.size = new Vector2(1.8f, 1.8f);
            Build.Set(wipe.AddComponent<InteractableObject>(), "m_objectName", "POLVO_HARRIET_LIMPIAR");
            MissionObject missionObject = wipe.AddComponent<MissionObject>();
            Build.Set(missionObject, "m_missionObjectName", "POLVO_HARRIET_LIMPIAR");
            Build.AddTo(missionObjects, "m_SceneMissionObjects", missionObject);
        }

        /// <summary>Arthur's quarter: its street to the market square, at its north-east edge.</summary>
        [QuadrantPart]
        private static void StreetToTheMarket(Quadrant quadrant)
        {
            if (quadrant.Name == "Rich_a3")
            {
                Exit(quadrant, "Central_b2", IsoVector2.IsoDir.NE);
            }
        }
    }
}
