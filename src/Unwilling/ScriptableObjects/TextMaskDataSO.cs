/*
 * Holds values set on an asset made from the editor's Create menu and exposes each one through a
 * read-only property. Nothing in the class changes them at runtime, so every reader gets the
 * values saved in the asset.
 */
using UnityEngine;

namespace Unwilling.ScriptableObjects
{
    /// <summary>
    /// Settings of the dialogue texts' reveal: the mask, its speeds and the pauses at stops and line ends.
    /// </summary>
    [CreateAssetMenu(fileName = "Text_Mask_Data", menuName = "Data (Scrip.Obj.)/Text Mask Data")]
    public class TextMaskDataSO : ScriptableObject
    {
        /// <summary>
        /// The mask texture and shader both stay null until they are assigned on the asset.
        /// </summary>
        [SerializeField] private Texture2D m_maskTexture = null;
        [SerializeField] private Shader m_shader = null;
        [SerializeField] private float m_textAnimationDefaultSpeed = 1000f;
        /// <summary>
        /// With the defaults, the fast speed is 2.4 times the default one (2400 against 1000).
        /// </summary>
        [SerializeField] private float m_textAnimationFastSpeed = 2400f;
        [SerializeField] private float m_timeToWaitInEachCharStop = 0.05f;
        [SerializeField] private float m_timeToWaitInEachLineStop = 0.1f;
        [SerializeField] private float m_maskWidth = 75f;
        /// <summary>
        /// The two fade widths pair with the two speeds, 150 for the default one and 250 for the
        /// fast one.
        /// </summary>
        [SerializeField] private float m_colorFadeWidthDefault = 150f;
        [SerializeField] private float m_colorFadeWidthFast = 250f;

        public Texture2D MaskTexture => m_maskTexture;
        public Shader Shader => m_shader;
        public float TextAnimationDefaultSpeed => m_textAnimationDefaultSpeed;
        public float TextAnimationFastSpeed => m_textAnimationFastSpeed;
        public float TimeToWaitInEachCharStop => m_timeToWaitInEachCharStop;
        public float TimeToWaitInEachLineStop => m_timeToWaitInEachLineStop;
        public float MaskWidth => m_maskWidth;
        public float ColorFadeWidthDefault => m_colorFadeWidthDefault;
        public float ColorFadeWidthFast => m_colorFadeWidthFast;
    }
}
