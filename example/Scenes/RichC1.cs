/*
 * Builds the Rich_c1 scene with the shared quadrant helpers: the base quadrant comes first, every
 * part is parented under its Root, and AddQuadrantParts is called once the parts are in place.
 * Gail's and Thomas's shops are built as Building values, and later steps reuse their Floor,
 * Interior, Exterior and Door for the customers' shadows, the lit windows and the Tophats club.
 * TophatsClub places a second interior over Thomas's shop and links it to the shop's own door, so
 * it must run after that shop is built. ShopWindows reads the timetable from the shop's
 * InteriorManager, so it also needs the building first.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Environment;
using Unwilling.Interior;
using Unwilling.Isometric;
using Unwilling.ScriptableObjects;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Rich_c1, the shopping street: its exit back to Rich_a3 (north-west), Gail's antiques shop (open from eight
        /// to eight but on Sundays, with its customers' shadows inside) and Thomas's shop (from half past nine to
        /// seven, later while Thomas's club is on) with the Tophats club at its back, their lit windows, Gail's alley
        /// (lit some nights), a bench, a carriage horse, a chicken, a flower stall that isn't there on Sundays and the
        /// bridge towards the centre.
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
            // The checker gets its shadow groups by name through m_shadowSubgroups rather than by
            // searching its children.
            InteriorShadowGroupsChecker customers = Build.Add<InteriorShadowGroupsChecker>("Customers", gail.Floor.transform);
            // With i from 0 to 2 the groups use the sprites shadow_customer_0, _1 and _2, all
            // placed at the same point (-3.5, 3.5), so they show as alternatives in one spot.
            for (int i = 0; i < 3; i++)
            {
                // Each group is created with false, as in NpcBody, so it starts inactive until the
                // checker handles it.
                GameObject group = Build.Object("Customers_" + i, customers.transform, false);
                Build.Add<SpriteRenderer>("Shadow", group.transform).sprite = Build.Sprite("shadow_customer_" + i);
                group.transform.position = new Vector2(-3.5f, 3.5f);
                Build.AddTo(customers, "m_shadowSubgroups", group);
            }
            ShopWindows(gail, new Vector2(-7f, 1.2f));
            GailAlleyGrille grille = Build.Add<GailAlleyGrille>("Gail_Alley_Grille", root);
            // Lights returns a list, and the grille only keeps its first renderer for each of its
            // two fields.
            Build.Set(grille, "m_windowOn", Lights(grille.transform, "Alley_Grille_On", new Vector2(-9f, 1.2f))[0]);
            Build.Set(grille, "m_lightOn", Lights(grille.transform, "Alley_Light_On", new Vector2(-9f, 0.5f))[0]);
            // The dialogue area is keyed on the Ink variable gail_seguir_iluminado and sends the
            // conversation to the CALLEJON_GAIL knot.
            StartDialogueArea alley = Trigger<StartDialogueArea>("Gail_Alley", root, new Vector2(-9f, 0f), new Vector2(2f, 1.6f));
            Build.Set(alley, "m_inkVariableToCheck", "gail_seguir_iluminado");
            Build.Set(alley, "m_inkKnotTarget", "CALLEJON_GAIL");

            Building thomas = BuildBuilding(quadrant, InteriorManager.InteriorToTransition.THOMAS_SHOP, new Vector2(5f, 3f), new Vector2(6f, 4f),
                Timetable("Interior_Timetable_Thomas_Shop"), "event:/Music/Interior/Thomas");
            // SwapTimetable sits on the same object as Thomas's InteriorManager and holds the club
            // timetable, with thomas_club as the Ink variable that it checks.
            SwapTimetable club = thomas.Interior.gameObject.AddComponent<SwapTimetable>();
            Build.Set(club, "m_timetableToSwap", Timetable("Interior_Timetable_Thomas_Shop_Club"));
            Build.Set(club, "m_inkVariableToCheck", "thomas_club");
            ShopWindows(thomas, new Vector2(3f, 1.2f));
            // TophatsClub reads thomas.Exterior, Floor and Door, so the shop must be fully built
            // before this call.
            TophatsClub(quadrant, thomas);

            Bench(root, new Vector2(0f, -3f));

            HorseController horse = Build.Add<HorseController>("Carriage_Horse", root);
            horse.transform.position = new Vector2(6f, -6f);
            // The loop fills two fields by composed name: "Front" gives m_frontAnimator with
            // sprite horse_front, and "Back" gives m_backAnimator with sprite horse_back.
            foreach (string part in new[] { "Front", "Back" })
            {
                Animator animator = Build.Add<Animator>("Horse_" + part, horse.transform);
                animator.gameObject.AddComponent<SpriteRenderer>().sprite = Build.Sprite("horse_" + part.ToLowerInvariant());
                // The parameters of its animator controller: the moves that it picks from
                animator.ResetTrigger("Idle");
                animator.ResetTrigger("Move");
                Build.Set(horse, "m_" + part.ToLowerInvariant() + "Animator", animator);
            }

            Animal<ChickenController>("Chicken", "chicken", root, new Vector2(-8f, -5f), 0f, ("Peck", 0.5f, null));
            SpriteRenderer stall = Build.Add<SpriteRenderer>("Flower_Stall", root);
            stall.sprite = Build.Sprite("flower_stall");
            stall.transform.position = new Vector2(-9f, -3f);
            // The stall is turned off on the listed days, 7, 14 and 21, which are seven days
            // apart.
            Build.Set(stall.gameObject.AddComponent<DeactivateObjectCertainDays>(), "m_daysToDeactivateThisObject", new List<int> { 7, 14, 21 });

            BridgeMusic bridge = Trigger<BridgeMusic>("Bridge", root, new Vector2(11f, -5f), new Vector2(5f, 3f));
            Build.Set(bridge, "m_bridgeMusic", "event:/Music/Bridge");
            // The narrow middle strip has the same centre and width as the bridge, but it is 0.6
            // tall, and it is handed the outer BridgeMusic component instead of an event path.
            Build.Set(Trigger<BridgeMusicChangeParam>("Bridge_Middle", root, new Vector2(11f, -5f), new Vector2(5f, 0.6f)), "m_bridgeMusic", bridge);
            AddQuadrantParts(quadrant);
        }

        /// <summary>
        /// Thomas's club (the Tophats), through the back door of his shop: its doorman lets in who has Thomas's card,
        /// and everyone on a night of the club (Ink thomas_club on).
        /// </summary>
        private static void TophatsClub(Quadrant quadrant, Building shop)
        {
            // The club takes the shop exterior's centre and size, so it lies on the same
            // footprint.
            Vector2 center = shop.Exterior.transform.position, size = shop.Exterior.size;
            Transform root = Build.Object("TOPHATS_CLUB", quadrant.Root).transform;
            root.position = center;
            SpriteRenderer between = Build.Add<SpriteRenderer>("TOPHATS_CLUB_Between", root);
            // An alpha of 0 makes the club's between sprite invisible.
            between.color = new Color(1f, 1f, 1f, 0f);
            GameObject club = Floor("Interior_TOPHATS_CLUB", root, "tophats_club_floor");
            InteriorWalls(club.transform, center, size);
            InteriorManager manager = root.gameObject.AddComponent<InteriorManager>();
            Build.Set(manager, "m_placeToTransition", InteriorManager.InteriorToTransition.TOPHATS_CLUB);
            Build.Set(manager, "m_spriteRendBetween", between);
            Build.Set(manager, "m_spriteRendOver", Cover("TOPHATS_CLUB_Over", root));
            Build.Set(manager, "m_camManager", quadrant.CameraManager);
            Build.Set(manager, "m_timetableOfThePlace", None<InteriorTimetableDataSO>());
            Build.Set(manager, "m_exteriorEnviromentToDeactiveWhileInAInterior", ExteriorEnvironment(quadrant));

            // The doorman stands inside the shop floor, and his roaming state names that floor as
            // his current interior.
            NpcController doorman = TalkingNpc("STRANGER", shop.Floor.transform, center + new Vector2(1.6f, 1.6f), "TOPHATS_CLUB_PUERTA", true);
            Build.Set(doorman.GetComponent<NpcRoaming>(), "m_currentInterior", shop.Floor.name);
            // The back door is at the top edge of the footprint: a size of (6, 4) gives center +
            // (0, 2), and the trigger sits 0.2 lower, at center + (0, 1.8).
            Vector2 backDoor = center + new Vector2(0f, size.y / 2f);
            InteriorChangeCollider door = Trigger<InteriorChangeCollider>("Door_TOPHATS_CLUB", root, backDoor - new Vector2(0f, 0.2f), new Vector2(1.2f, 0.8f));
            Build.Set(door, "m_interiorManager", manager);
            // TransitionType is a non-public nested enum of InteriorChangeCollider, so the code
            // finds it by reflection and parses it from its name.
            Build.Set(door, "m_transitionType", System.Enum.Parse(typeof(InteriorChangeCollider).GetNestedType("TransitionType", System.Reflection.BindingFlags.NonPublic), "INTERIOR_INTERIOR"));
            // Passing the shop's own door as the collider to swap, with the shop floor and the
            // club floor as the two interiors, ties the two doors together.
            Build.Set(door, "m_interiorChangeColliderToSwap", shop.Door);
            Build.Set(door, "m_interiorObj1", shop.Floor);
            Build.Set(door, "m_interiorObj2", club);
            Build.Set(door, "m_npcControllerToTalk", doorman);
            Build.Set(door, "m_enterInteriorMusic", "event:/Music/Interior/Club");
            Build.Set(door, "m_exitInteriorMusic", "event:/Music/Interior/Thomas");
            Build.Set(door, "m_enterDir", IsoVector2.IsoDir.S);
            Build.Set(door, "m_exitDir", IsoVector2.IsoDir.S);
            Build.Set(door, "m_enterPos", new Vector2(0f, -0.6f));
            Build.Set(door, "m_exitPos", new Vector2(0f, -0.6f));
            Build.Set(door, "m_center", club.transform);
            // These are the camera bounds while in the club, ±10 by ±6 around the club floor,
            // which are smaller than the quadrant's ±24 by ±16.
            Build.Set(door, "m_rightSideBounds", 10f);
            Build.Set(door, "m_leftSideBounds", -10f);
            Build.Set(door, "m_topSideBounds", 6f);
            Build.Set(door, "m_bottomSideBounds", -6f);
        }

        /// <summary>A shop's windows, lit while it is open (TurnLightsOnAndOff on its timetable).</summary>
        private static void ShopWindows(Building shop, Vector2 position)
        {
            TurnLightsOnAndOff lights = shop.Interior.gameObject.AddComponent<TurnLightsOnAndOff>();
            // The lights use the same timetable that the shop's InteriorManager holds, so they
            // follow its opening hours.
            Build.Set(lights, "m_timetableOfThePlace", shop.Interior.TimetableOfThePlace);
            // The two window lights stand 4 apart, so for Gail's shop they are at (-7, 1.2) and
            // (-3, 1.2).
            Build.Set(lights, "m_lightsToTurnOnAndOffEntirely", Lights(shop.Interior.transform, "Shop_Window_Light", position, position + new Vector2(4f, 0f)));
        }
    }
}
