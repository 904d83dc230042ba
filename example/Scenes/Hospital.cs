/*
 * Builds two scenes with the quadrant helpers: the hospital's city quadrant and the hospital room.
 * In the quadrant, a PlayerInitPlacer beside the ward bed is wired to the camera, the solid
 * exterior collider, the ward floor and the between sprite. In the room, an InteriorManager set to
 * HOSPITAL and a door trigger with an InteriorChangeCollider link the room floor to the corridor
 * floor. Each scene calls AddQuadrantParts only after its own objects are built.
 */
using UnityEngine;
using Unwilling.Interior;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The hospital's quadrant: the hospital, with the bed where PlayerInitPlacer puts the player who wakes there
        /// (after a beating, or a dream that ends at the hospital).
        /// </summary>
        [Scene("Central_b4")]
        private static void CentralB4()
        {
            Quadrant quadrant = BuildQuadrant("Central_b4", new Vector2(100f, -10f), new Vector2(30f, 20f));
            Transform hospital = Build.Object("Hospital", quadrant.Root).transform;
            hospital.position = new Vector3(104f, -6f, 0f);

            SpriteRenderer over = Build.Add<SpriteRenderer>("Hospital_Exterior", hospital);
            over.sprite = Build.Sprite("hospital_exterior");
            // A solid collider, not a trigger, of 10×6. It is the one handed to the placer as
            // m_exteriorCol.
            BoxCollider2D exterior = over.gameObject.AddComponent<BoxCollider2D>();
            exterior.size = new Vector2(10f, 6f);
            SpriteRenderer between = Build.Add<SpriteRenderer>("Hospital_Between", hospital);
            between.sprite = Build.Sprite("hospital_between");
            GameObject ward = Floor("Interior_Hospital", hospital, "hospital_ward");
            SpriteRenderer bed = Build.Add<SpriteRenderer>("Hospital_Bed", ward.transform);
            bed.sprite = Build.Sprite("hospital_bed");
            // MG_Interior is the sorting layer used for both hospital beds.
            bed.sortingLayerName = "MG_Interior";
            bed.transform.localPosition = new Vector3(-2f, 1f, 0f);

            PlayerInitPlacer placer = Build.Add<PlayerInitPlacer>("PlayerInitPlacer", hospital);
            // The placer is set 0.6 right of and 0.3 below the bed's world position, so moving the
            // bed also moves where the player is put.
            placer.transform.position = bed.transform.position + new Vector3(0.6f, -0.3f, 0f);
            Build.Set(placer, "mainCamera", quadrant.Camera);
            Build.Set(placer, "m_exteriorCol", exterior);
            Build.Set(placer, "m_interior", ward);
            Build.Set(placer, "m_betweenSprite", between);
            AddQuadrantParts(quadrant);
        }

        /// <summary>
        /// The room where Arthur wakes after being taken to the hospital (NewDayTransition puts him at (157.27, 14.94)):
        /// its bed and its door, the way out of the HOSPITAL, where the nurse sends him to sleep until the morning.
        /// </summary>
        [Scene("Hospital_Room")]
        private static void HospitalRoom()
        {
            Quadrant quadrant = BuildQuadrant("Hospital_Room", new Vector2(157.27f, 14.94f), new Vector2(6f, 4f));
            GameObject room = Floor("Interior_Hospital_Room", quadrant.Root, "hospital_room");
            // Only the room is set active here. The corridor floor gets no such call.
            room.SetActive(true);
            SpriteRenderer bed = Build.Add<SpriteRenderer>("Hospital_Room_Bed", room.transform);
            bed.sprite = Build.Sprite("hospital_bed");
            bed.sortingLayerName = "MG_Interior";
            bed.transform.position = new Vector3(156.6f, 14.5f, 0f);
            GameObject corridor = Floor("Interior_Hospital_Corridor", quadrant.Root, "hospital_corridor");

            InteriorManager interior = Build.Add<InteriorManager>("InteriorManager_Hospital", quadrant.Root);
            Build.Set(interior, "m_placeToTransition", InteriorManager.InteriorToTransition.HOSPITAL);
            Build.Set(interior, "m_camManager", quadrant.CameraManager);

            // The door is built inactive and switched on only at the end, once every field of its
            // InteriorChangeCollider is set. Unity delays Awake on an inactive object until it is
            // activated.
            GameObject door = Build.Object("Hospital_Room_Door", quadrant.Root, false);
            door.transform.position = new Vector3(159.4f, 14.2f, 0f);
            door.AddComponent<SpriteRenderer>().sprite = Build.Sprite("hospital_room_door");
            BoxCollider2D doorArea = door.AddComponent<BoxCollider2D>();
            doorArea.size = new Vector2(1.2f, 1.2f);
            // The door's area is a trigger, so the player walks into it and is not stopped by it.
            doorArea.isTrigger = true;
            InteriorChangeCollider change = door.AddComponent<InteriorChangeCollider>();
            Build.Set(change, "m_interiorManager", interior);
            // The enum type is read from the field's current value and then parsed by name, so no
            // reference to that enum type is needed here. Enum.Parse throws if INTERIOR_INTERIOR
            // is not a member.
            Build.Set(change, "m_transitionType", System.Enum.Parse(Build.Get(change, "m_transitionType").GetType(), "INTERIOR_INTERIOR"));
            Build.Set(change, "m_interiorObj1", room);
            Build.Set(change, "m_interiorObj2", corridor);
            // The room's transform is the change's center, and the room is the first interior
            // object, with the corridor second.
            Build.Set(change, "m_center", room.transform);
            door.SetActive(true);
            AddQuadrantParts(quadrant);
        }
    }
}
