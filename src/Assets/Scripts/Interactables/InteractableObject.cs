using System.Collections.Generic;
using UnityEngine;
using Unwilling.Character;
using DG.Tweening;
using Unwilling.ScriptableObjects;

namespace Unwilling.Environment
{
    /// <summary>
    /// Interaction settings for a scene object, plus a highlight effect. SetEffect fades the
    /// renderers under the same parent whose material has "_Fade".
    /// </summary>
    public class InteractableObject : MonoBehaviour
    {
        /// <summary>
        /// Used by the upper and lower seat settings below.
        /// </summary>
        public enum PlacesItCanBeSat
        {
            None,
            NorthToEast,
            EastToSouth,
            SouthToWest,
            WestToNorth
        }
        [SerializeField] //Is the object an image -? if true will open an image document panel
        bool m_isImageDocument;
        [SerializeField] //Is the object an newspaper -> if true will open an newspaper document panel
        bool m_isImageNewspaper;
        [SerializeField] //Is the object a panel opener? true if it is, false if it opens scenes/music/credits etc
        bool m_isWindow;
        [SerializeField] //If its a window, which one?
        WindowView m_windowToOpen;
        public bool IsImageDocument { get => m_isImageDocument; set => m_isImageDocument = value; }
        public bool IsNewspaperDocument { get => m_isImageNewspaper; set => m_isImageNewspaper = value; }
        public bool IsWindow { get => m_isWindow; set => m_isWindow = value; }
        public WindowView WindowToOpen { get => m_windowToOpen; set => m_windowToOpen = value; }
        [Header("Used for missions")]
        [SerializeField] //If its true, will go to the npc ink
        bool m_isNPCInteraction;
        [SerializeField] //If its npc interaction, which one? which npc shadow object will be talking with ink
        NpcController m_NPCInteractionObject;
        public bool IsNPCInteraction { get => m_isNPCInteraction; set => m_isNPCInteraction = value; }
        public NpcController NpcToInteract { get => m_NPCInteractionObject; set => m_NPCInteractionObject = value; }

        [Header("Used for chairs/benchs")]
        [SerializeField] //Upper place it can be sat from WHICH WHERE 
        PlacesItCanBeSat m_upperPlaceToSit;
        [SerializeField] //Lower place it can be sat from WHICH WHERE
        PlacesItCanBeSat m_bottomPlaceToSit;
        public PlacesItCanBeSat UpperPlaceToSit { get => m_upperPlaceToSit; set => m_upperPlaceToSit = value; }
        public PlacesItCanBeSat BottomPlaceToSit { get => m_bottomPlaceToSit; set => m_bottomPlaceToSit = value; }

        /// <summary>
        /// These offsets are local to this object's position. OnDrawGizmos draws them as white
        /// (center), green (sit up) and yellow (sit bottom) spheres.
        /// </summary>
        [SerializeField] 
        Vector2 m_objectCenter;
        [SerializeField] //Teleport position when the player sits up
        Vector2 m_sitUpTeleport;
        [SerializeField] //Teleport position when the player sits bottom
        Vector2 m_sitBottomTeleport;
        public Vector2 Center { get => m_objectCenter; }
        public Vector2 SitUpTeleport { get => m_sitUpTeleport; }
        public Vector2 SitBottomTeleport { get => m_sitBottomTeleport; }

        //If its true will go to the interface part
        bool m_isInterface;
        /// <summary>
        /// Not serialized, so it starts false and is set only through this property at runtime.
        /// </summary>
        public bool IsInterface { get => m_isInterface; set => m_isInterface = value; }

        [Header("Item Variables")]
        [SerializeField]
        string m_objectName = string.Empty;

        public string ObjectName { get => m_objectName; set => m_objectName = value; }

        /// <summary>
        /// Filled once in Init. Renderers added under the parent later are not faded.
        /// </summary>
        List<Renderer> m_renderers = new List<Renderer>();
        //Value of fading that indicates the object is able to interact with
        private float m_endFadeValue = 0.32f;
        /// <summary>
        /// Current highlight strength, tweened between 0 and m_endFadeValue (0.32) over
        /// m_fadeDuration (0.4 s).
        /// </summary>
        private float m_effectFadeValue = 0f;
        private float m_fadeDuration = 0.4f;

        void Start()
        {
            Init();
        }

        void Update()
        {
            // The fade value is pushed to every material each frame. Reading Renderer.material
            // gives each renderer its own material instance, so the effect does not spread to
            // other objects sharing that material.
            foreach (var r in m_renderers)
            {
                r.material.SetFloat("_Fade", m_effectFadeValue);
                // Below 0.05 the tint resets to white. Above it, only objects named "contemplate"
                // are tinted yellow, and others keep their current colour.
                if (m_effectFadeValue < 0.05f)
                {
                    r.material.SetColor("_ColorModifier", Color.white);
                }
                else
                {
                    if(ObjectName == "contemplate")
                    {
                        r.material.SetColor("_ColorModifier", Color.yellow);
                    }
                }
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.white;
            Gizmos.DrawWireSphere(transform.position + (Vector3)m_objectCenter, 0.1f);
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position + (Vector3)m_sitUpTeleport, 0.08f);
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position + (Vector3)m_sitBottomTeleport, 0.08f);
        }

        public void SetEffect(bool active)
        {
            if (active)
            {
                // Turning on always restarts from 0, so the highlight fades in fully. Turning off
                // fades from the current value down to 0.
                m_effectFadeValue = 0;
            }
            DOTween.Kill(m_effectFadeValue);
            DOTween.To(() => m_effectFadeValue, (value) => { m_effectFadeValue = value; }, active ? m_endFadeValue : 0, m_fadeDuration);
        }

        void Init()
        {
            // Requires a parent, because the search starts at transform.parent, so sibling
            // objects' renderers are included too. Only materials with a "_Fade" property are
            // kept.
            if (transform.parent.GetComponentsInChildren<Renderer>() != null)
            {
                foreach (Renderer r in transform.parent.GetComponentsInChildren<Renderer>())
                {
                    if (r.material.HasProperty("_Fade"))
                    {
                        m_renderers.Add(r); 
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Plain class that mirrors the interaction flags of InteractableObject, without the seat
    /// positions or the highlight effect. Its enum is a separate type from
    /// InteractableObject.PlacesItCanBeSat.
    /// </summary>
    public class InteractableScriptObjectClass
    {
        public enum PlacesItCanBeSat
        {
            None,
            NorthToEast,
            EastToSouth,
            SouthToWest,
            WestToNorth
        }
        [SerializeField] //Is the object an image -? if true will open an image document panel
        bool m_isImageDocument;
        [SerializeField] //Is the object an newspaper -> if true will open an newspaper document panel
        bool m_isImageNewspaper;
        [SerializeField] //Is the object a panel opener? true if it is, false if it opens scenes/music/credits etc
        bool m_isWindow;
        [SerializeField] //If its a window, which one?
        WindowView m_windowToOpen;
        public bool IsImageDocument { get => m_isImageDocument; set => m_isImageDocument = value; }
        public bool IsNewspaperDocument { get => m_isImageNewspaper; set => m_isImageNewspaper = value; }
        public bool IsWindow { get => m_isWindow; set => m_isWindow = value; }
        public WindowView WindowToOpen { get => m_windowToOpen; set => m_windowToOpen = value; }
        [Header("Used for missions")]
        [SerializeField] //If its true, will go to the npc ink
        bool m_isNPCInteraction;
        [SerializeField] //If its npc interaction, which one? which npc shadow object will be talking with ink
        NpcController m_NPCInteractionObject;
        public bool IsNPCInteraction { get => m_isNPCInteraction; set => m_isNPCInteraction = value; }
        public NpcController NpcToInteract { get => m_NPCInteractionObject; set => m_NPCInteractionObject = value; }

        //If its true will go to the interface part
        bool m_isInterface;
        public bool IsInterface { get => m_isInterface; set => m_isInterface = value; }

        [Header("Item Variables")]
        [SerializeField]
        string m_objectName = string.Empty;

        public string ObjectName { get => m_objectName; set => m_objectName = value; }
    }
}
