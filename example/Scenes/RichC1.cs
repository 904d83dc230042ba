using System.Collections.Generic;
using UnityEngine;
using Unwilling.Environment;
using Unwilling.Interior;
using Unwilling.Isometric;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Rich_c1, the shopping street: its exit back to Rich_a3 (north-west), Gail's antiques shop (open from eight
        /// to eight but on Sundays, with its customers' shadows inside) and Thomas's shop (from half past nine to
        /// seven, later while Thomas's club is on), their lit windows, Gail's alley grille, a bench, a carriage horse,
        /// a flower stall that isn't there on Sundays and the bridge towards the centre.
        /// </summary>
        [Scene("Rich_c1")]
        private static void RichC1()
        {
            Quadrant quadrant = BuildQuadrant("Rich_c1", Vector2.zero, new Vector2(24f, 16f));
            Transform root = quadrant.Root;
            Edges(quadrant, Vector2.zero, 24f);
            Exit(quadrant, "Rich_a3", IsoVector2.IsoDir.NW);

            Building gail = BuildBuilding(quadrant, InteriorManager.InteriorToTransition.GAIL_ANTIQUES, new Vector2(-5f, 3f), new Vector2(6f, 4f),
                Timetable("Interior_Timetable_Gail_Antiques"), "event:/Music/Interior/Antiques");
            Interactable("VITRINA_ANTIGUEDADES", gail.Floor.transform, new Vector2(-6.5f, 4f), new Vector2(1.2f, 0.4f), "antiques_showcase");
            InteriorShadowGroupsChecker customers = Build.Add<InteriorShadowGroupsChecker>("Customers", gail.Floor.transform);
            for (int i = 0; i < 3; i++)
            {
                GameObject group = Build.Object("Customers_" + i, customers.transform, false);
                Build.Add<SpriteRenderer>("Shadow", group.transform).sprite = Build.Sprite("shadow_customer_" + i);
                group.transform.position = new Vector2(-3.5f, 3.5f);
                Build.AddTo(customers, "m_shadowSubgroups", group);
            }
            ShopWindows(gail, new Vector2(-7f, 1.2f));
            GailAlleyGrille grille = Build.Add<GailAlleyGrille>("Gail_Alley_Grille", root);
            Build.Set(grille, "m_windowOn", Lights(grille.transform, "Alley_Grille_On", new Vector2(-9f, 1.2f))[0]);
            Build.Set(grille, "m_lightOn", Lights(grille.transform, "Alley_Light_On", new Vector2(-9f, 0.5f))[0]);

            Building thomas = BuildBuilding(quadrant, InteriorManager.InteriorToTransition.THOMAS_SHOP, new Vector2(5f, 3f), new Vector2(6f, 4f),
                Timetable("Interior_Timetable_Thomas_Shop"), "event:/Music/Interior/Thomas");
            SwapTimetable club = thomas.Interior.gameObject.AddComponent<SwapTimetable>();
            Build.Set(club, "m_timetableToSwap", Timetable("Interior_Timetable_Thomas_Shop_Club"));
            Build.Set(club, "m_inkVariableToCheck", "thomas_club");
            ShopWindows(thomas, new Vector2(3f, 1.2f));

            Bench(root, new Vector2(0f, -3f));

            HorseController horse = Build.Add<HorseController>("Carriage_Horse", root);
            horse.transform.position = new Vector2(6f, -6f);
            foreach (string part in new[] { "Front", "Back" })
            {
                Animator animator = Build.Add<Animator>("Horse_" + part, horse.transform);
                animator.gameObject.AddComponent<SpriteRenderer>().sprite = Build.Sprite("horse_" + part.ToLowerInvariant());
                // The parameters of its animator controller: the moves that it picks from
                animator.ResetTrigger("Idle");
                animator.ResetTrigger("Move");
                Build.Set(horse, "m_" + part.ToLowerInvariant() + "Animator", animator);
            }

            SpriteRenderer stall = Build.Add<SpriteRenderer>("Flower_Stall", root);
            stall.sprite = Build.Sprite("flower_stall");
            stall.transform.position = new Vector2(-9f, -3f);
            Build.Set(stall.gameObject.AddComponent<DeactivateObjectCertainDays>(), "m_daysToDeactivateThisObject", new List<int> { 7, 14, 21 });

            BridgeMusic bridge = Trigger<BridgeMusic>("Bridge", root, new Vector2(11f, -5f), new Vector2(5f, 3f));
            Build.Set(bridge, "m_bridgeMusic", "event:/Music/Bridge");
            Build.Set(Trigger<BridgeMusicChangeParam>("Bridge_Middle", root, new Vector2(11f, -5f), new Vector2(5f, 0.6f)), "m_bridgeMusic", bridge);
            AddQuadrantParts(quadrant);
        }

        /// <summary>A shop's windows, lit while it is open (TurnLightsOnAndOff on its timetable).</summary>
        private static void ShopWindows(Building shop, Vector2 position)
        {
            TurnLightsOnAndOff lights = shop.Interior.gameObject.AddComponent<TurnLightsOnAndOff>();
            Build.Set(lights, "m_timetableOfThePlace", shop.Interior.TimetableOfThePlace);
            Build.Set(lights, "m_lightsToTurnOnAndOffEntirely", Lights(shop.Interior.transform, "Shop_Window_Light", position, position + new Vector2(4f, 0f)));
        }
    }
}
