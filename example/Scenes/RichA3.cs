using UnityEngine;
using Unwilling.Interior;

namespace Unwilling.Example
{
    /// <summary>What Arthur's house holds: its exterior collider and its floors, and where the bed is.</summary>
    public sealed class ArthurHome
    {
        public Collider2D Exterior;
        public GameObject FirstFloor;
        public GameObject SecondFloor;
        public InteriorManager Interior;
        public PlayerInitPlacer Bed;
    }

    public static partial class Scenes
    {
        /// <summary>The quadrant of Arthur's house, where the player wakes in bed each morning.</summary>
        [Scene("Rich_a3")]
        private static void RichA3()
        {
            Quadrant quadrant = BuildQuadrant("Rich_a3", new Vector2(0f, 0f), new Vector2(30f, 20f));
            ArthurHome home = BuildArthurHome(quadrant, new Vector2(4f, 2f));
            quadrant.Home = home;
            BuildRichA3Parts(quadrant, home);
            AddQuadrantParts(quadrant);

            // The quadrant stands where its bed is at (-61.94, -32.1), the place where NewDayTransition wakes Arthur after a night in it
            Vector3 offset = new Vector3(-61.94f, -32.1f, 0f) - home.Bed.transform.position;
            quadrant.Root.position += offset;
            quadrant.Camera.transform.position += offset;
        }

        /// <summary>Rich_a3's other parts: its streets and exits, its other buildings, its NPCs.</summary>
        static partial void BuildRichA3Parts(Quadrant quadrant, ArthurHome home);

        /// <summary>
        /// Arthur's house: the exterior (its collider is off while the player is inside), the first floor with the
        /// bed where PlayerInitPlacer puts the player, the second floor, and the InteriorManager of ARTHUR_HOME.
        /// </summary>
        public static ArthurHome BuildArthurHome(Quadrant quadrant, Vector2 position)
        {
            ArthurHome home = new ArthurHome();
            Transform root = Build.Object("Arthur_Home", quadrant.Root).transform;
            root.position = position;

            SpriteRenderer over = Build.Add<SpriteRenderer>("Arthur_Home_Exterior", root);
            over.sprite = Build.Sprite("arthur_home_exterior");
            over.transform.localPosition = Vector3.zero;
            BoxCollider2D exterior = over.gameObject.AddComponent<BoxCollider2D>();
            exterior.size = new Vector2(6f, 4f);
            home.Exterior = exterior;
            SpriteRenderer between = Build.Add<SpriteRenderer>("Arthur_Home_Between", root);
            between.sprite = Build.Sprite("arthur_home_between");
            between.transform.localPosition = Vector3.zero;

            home.FirstFloor = Floor("Interior_Prota_Floor_1", root, "arthur_home_floor_1");
            SpriteRenderer bed = Build.Add<SpriteRenderer>("Bed_Henry", home.FirstFloor.transform);
            bed.sprite = Build.Sprite("bed_henry");
            bed.sortingLayerName = "MG_Interior";
            bed.transform.localPosition = new Vector3(-1.5f, 0.5f, 0f);
            home.SecondFloor = Floor("Interior_Prota_Floor_2", root, "arthur_home_floor_2");

            home.Interior = Build.Add<InteriorManager>("InteriorManager_Arthur_Home", root);
            Build.Set(home.Interior, "m_placeToTransition", InteriorManager.InteriorToTransition.ARTHUR_HOME);
            Build.Set(home.Interior, "m_spriteRendBetween", between);
            Build.Set(home.Interior, "m_spriteRendOver", over);
            Build.Set(home.Interior, "m_camManager", quadrant.CameraManager);
            Build.Set(home.Interior, "m_exteriorEnviromentToDeactiveWhileInAInterior", Build.Object("Exterior_Environment", quadrant.Root));

            home.Bed = Build.Add<PlayerInitPlacer>("PlayerInitPlacer", home.FirstFloor.transform.parent);
            home.Bed.transform.position = bed.transform.position + new Vector3(0.6f, -0.3f, 0f);
            Build.Set(home.Bed, "mainCamera", quadrant.Camera);
            Build.Set(home.Bed, "m_exteriorCol", exterior);
            Build.Set(home.Bed, "m_interior", home.FirstFloor);
            Build.Set(home.Bed, "m_extraArthurHouseInterior", home.SecondFloor);
            Build.Set(home.Bed, "m_betweenSprite", between);
            return home;
        }

        private static GameObject Floor(string name, Transform parent, string sprite)
        {
            GameObject floor = Build.Object(name, parent, false);
            SpriteRenderer renderer = floor.AddComponent<SpriteRenderer>();
            renderer.sprite = Build.Sprite(sprite);
            renderer.sortingLayerName = "MG_Interior";
            return floor;
        }
    }
}
