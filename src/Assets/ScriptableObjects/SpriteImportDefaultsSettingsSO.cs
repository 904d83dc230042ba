/*
 * Stores two sprite import flags, both true by default; the asset holds the values and has no
 * logic of its own.
 */
using UnityEngine;

using Unwilling.Utils;

namespace Unwilling.ScriptableObjects
{
    [CreateAssetMenu(fileName = "SpriteImportSettings", menuName = "Data (Scrip.Obj.)/Sprite Import Settings", order = 7)]
    public class SpriteImportDefaultsSettingsSO : ScriptableObject
    {
        public bool m_dontApplyImportSettingsOverride = true;
        public bool m_askToApplySettings = true;
    }
}
