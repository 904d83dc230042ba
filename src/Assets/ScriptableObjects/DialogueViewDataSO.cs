/*
 * Holds the list of dialogue characters and looks them up by name. Each character has a name, a
 * shadow name, open-eye and closed-eye portraits, and an FMOD talk event path. Each lookup scans
 * the list in order, matching charName exactly and case-sensitively. It returns the requested
 * field of the first matching entry, or null when no entry matches.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Unwilling.Utils;
using Unwilling.Save;
using FMODUnity;

namespace Unwilling.ScriptableObjects
{
	[CreateAssetMenu(fileName = "DialogueView_Data", menuName = "Data (Scrip.Obj.)/Dialogue View", order = 3)]
	public class DialogueViewDataSO : ScriptableObject
	{
		[System.Serializable]
		public class CharacterData
		{
			public Sprite charPortraitSprite;
			public Sprite charPortraitClosedEyesSprite;
			public string charName = string.Empty;
			public string charShadowName = string.Empty;
			[EventRef]
			public string characterTalkSound = string.Empty;

            /// <summary>
            /// Every parameter is optional, so an entry can be built from a name alone; sprites
            /// left unset stay null and the strings stay empty.
            /// </summary>
            public CharacterData( string _charName = "", string _charShadowName = "", Sprite _charPortraitSprite = null,
                Sprite _charPortraitClosedEyesSprite = null, string _characterTalkSound = "" )
            {
                charName = _charName;
                charShadowName = _charShadowName;
                charPortraitSprite = _charPortraitSprite;
                charPortraitClosedEyesSprite = _charPortraitClosedEyesSprite;
                characterTalkSound = _characterTalkSound;
            }
        }

		[SerializeField]
		public List<CharacterData> m_charData = new List<CharacterData>();
		/// <summary>
		/// Returns the same list object as the public field, so an edit made through either one
		/// changes the asset.
		/// </summary>
		public List<CharacterData> CharData => m_charData;

		public Sprite GetCharPortraitSpriteFromName(string charName)
		{
			return m_charData.Where (character => character.charName == charName)
					   .Select (character => character.charPortraitSprite)
					   .FirstOrDefault ();
		}

		public Sprite GetCharPortraitClosedEyesSpriteFromName(string charName)
		{
			return m_charData.Where (character => character.charName == charName)
				.Select (character => character.charPortraitClosedEyesSprite)
				.FirstOrDefault ();
		}

		public string GetCharTalkSoundFromName(string charName)
		{
			return m_charData.Where(character => character.charName == charName)
				.Select(character => character.characterTalkSound)
				.FirstOrDefault();
		}
	}
}
