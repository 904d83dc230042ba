using System.Collections.Generic;
using UnityEngine;
using Unwilling.Environment;
using Unwilling.Interior;
using Unwilling.Isometric;
using Unwilling.ScriptableObjects;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Rich_a3's streets: the walls of Arthur's house and its door, Henrietta's letter and the newspaper in it; the
        /// edges of the quadrant with the exits to the animals' cemetery (south-west) and to Rich_c1 (south-east) (the
        /// market square's, north-east, and the theater's, north-west, are their scenes' parts); where the district's
        /// music starts; the letterbox; Emily's house (locked without her key) with a window to look through; a man in
        /// the street; a bench and a cat in the square; pigeons and a rat on the way to Rich_c1.
        /// </summary>
        static partial void BuildRichA3Parts(Quadrant quadrant, ArthurHome home)
        {
            Transform root = quadrant.Root;
            home.Exterior.gameObject.layer = Solid;
            Build.Set(home.Interior, "m_timetableOfThePlace", None<InteriorTimetableDataSO>());
            // The house's exterior stays in the street; a cover of its own hides the change to the interior
            Build.Set(home.Interior, "m_spriteRendOver", Cover("Arthur_Home_Over", home.Interior.transform.parent));
            InteriorWalls(home.FirstFloor.transform, home.Exterior.transform.position, home.Exterior.GetComponent<BoxCollider2D>().size);
            Door(home.Interior, home.FirstFloor, home.Exterior, new Vector2(4f, 0f), new Vector2(4f, 2f), "event:/Music/Interior/ArthurHome");

            // In the house: Henrietta's letter on the desk, the day's newspaper by the door
            Interactable("carta_henrietta", home.FirstFloor.transform, new Vector2(6f, 3.2f), new Vector2(1f, 0.4f), "desk_letter").IsImageDocument = true;
            Interactable("journal_dia_1", home.FirstFloor.transform, new Vector2(5.6f, 0.8f), Vector2.zero, "newspaper").IsNewspaperDocument = true;

            // The street to the market square leaves from the north of the quadrant, beyond the houses
            Edges(quadrant, Vector2.zero, 30f, (IsoVector2.IsoDir.NE, -6f));
            Exit(quadrant, "Rich_a4", IsoVector2.IsoDir.SW);
            Exit(quadrant, "Rich_c1", IsoVector2.IsoDir.SE);
            InitMusic(root, new Vector2(4f, -1.6f), new Vector2(5f, 1.6f));

            Interactable("BUZON_ARTHUR", root, new Vector2(2.6f, -0.45f), new Vector2(0.6f, 0.4f));

            Building emily = BuildBuilding(quadrant, InteriorManager.InteriorToTransition.EMILY_HOUSE, new Vector2(-6f, 2f), new Vector2(6f, 4f), null, "event:/Music/Interior/Emily");
            InteractableObject window = Interactable("VENTANA_EMILY", root, new Vector2(-3.8f, 0.3f), Vector2.zero, "window_emily");
            WindowView view = Build.Add<WindowView>("Window_View_Emily", emily.Interior.transform);
            Build.Set(view, "m_windowOpenedMusic", "event:/Music/Window");
            List<SpriteRenderer> inside = Lights(view.transform, "Window_View_Emily_Room", new Vector2(-3.8f, 1.5f));
            List<SpriteRenderer> fog = Lights(view.transform, "Window_Fog", new Vector2(-3.8f, 1.5f));
            Build.Set(view, "m_spritesToShow", inside);
            Build.Set(view, "m_fogToShow", fog);
            Build.AddTo(view, "m_windowsParallax", inside[0].gameObject.AddComponent<WindowParallax>());
            Build.Set(inside[0].GetComponent<WindowParallax>(), "m_moveModifier", 0.2f);
            window.IsWindow = true;
            window.WindowToOpen = view;

            TalkingNpc("STRANGER", root, new Vector2(-12f, -3f), "STRANGER_RICH_A3", true);

            Transform square = Build.Object("Square", root).transform;
            Bench(square, new Vector2(-6f, -7f));
            // A cat somewhere in the square, each time the player comes
            EnviromentShadowAndAnimalsGroupActivator cats = Build.Add<EnviromentShadowAndAnimalsGroupActivator>("Cats", square);
            foreach (Vector2 position in new[] { new Vector2(-4f, -6f), new Vector2(-9f, -8f), new Vector2(-7f, -4.5f) })
            {
                GameObject cat = Build.Object("Cat", cats.transform, false);
                Build.Add<SpriteRenderer>("Cat_Sprite", cat.transform).sprite = Build.Sprite("cat");
                cat.transform.position = position;
                Build.AddTo(cats, "m_groupsToActivate", cat);
            }
            // Behind Emily's house Arthur's silhouette shows through it
            BoundBoxTouching behind = Build.Add<BoundBoxTouching>("Behind_Emily_House", emily.Interior.transform);
            PolygonCollider2D behindArea = behind.gameObject.AddComponent<PolygonCollider2D>();
            behindArea.points = new[] { new Vector2(-3f, 2f), new Vector2(3f, 2f), new Vector2(3f, 4.5f), new Vector2(-3f, 4.5f) };
            behindArea.isTrigger = true;
            Build.Set(behind, "farDistance", 2f);

            // On the way to the shopping street: pigeons and a rat, that keep there half a minute unless someone comes
            Transform street = Build.Object("Street_South_East", root).transform;
            foreach (Vector2 position in new[] { new Vector2(12.5f, -7f), new Vector2(13.3f, -7.4f) })
            {
                PidgeonController pigeon = Animal<PidgeonController>("Pigeon", "pigeon", street, position, 2f, ("Start_Flight_34_f", 0.3f, "StartFlying"));
                pigeon.gameObject.AddComponent<IsometricMovingObject>();
                Build.Set(pigeon, "m_minTimeToEscape", 25);
                Build.Set(pigeon, "m_maxTimeToEscape", 30);
                Build.Set(pigeon, "m_distToDestroy", 6f);
            }
            RatController rat = Animal<RatController>("Rat", "rat", street, new Vector2(10f, -6f), 1.5f);
            Build.Set(rat, "m_minTimeToEscape", 25);
            Build.Set(rat, "m_maxTimeToEscape", 30);
            Build.Set(rat, "m_dirToEscape", IsoVector2.IsoDir.SE);
            Build.Set(rat, "m_distToDestroy", 4f);
        }
    }
}
