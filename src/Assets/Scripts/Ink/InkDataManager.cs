/*
 * Keeps, for each character name, the ink knot that character currently uses, plus a default knot
 * to fall back on. Awake copies every default into the active slot so the scene starts from the
 * defaults. The four accessors then look characters up by name to set or read those slots.
 */
using UnityEngine;
using Unwilling.Utils;
using System.Linq;
using System.Collections.Generic;

namespace Unwilling.Ink
{
    public class InkDataManager : Singleton<InkDataManager>
    {
        [System.Serializable]
        public class CharacterInkData
        {
            public string characterName = string.Empty;
            public string defaultInkKnotName = string.Empty;
            public string activeInkKnotName = string.Empty;
        }

        [SerializeField] private List<CharacterInkData> m_characterInkDatas = new List<CharacterInkData>();

        protected InkDataManager()
        {
        }

        private void Awake()
        {
            foreach (CharacterInkData characterInkData in m_characterInkDatas)
            {
                characterInkData.activeInkKnotName = characterInkData.defaultInkKnotName;
            }
        }

        public void SetCharacterInk(string character, string inkKnot)
        {
            // First throws InvalidOperationException when no entry has this name. With duplicate
            // names, only the earliest entry is read or changed, and this holds for all four
            // accessors.
            CharacterInkData characterInkData = m_characterInkDatas.First(x => x.characterName == character);
            characterInkData.activeInkKnotName = inkKnot;
        }

        public void SetCharacterDefaultInk(string character)
        {
            CharacterInkData characterInkData = m_characterInkDatas.First(x => x.characterName == character);
            characterInkData.activeInkKnotName = characterInkData.defaultInkKnotName;
        }

        public string GetCharacterActiveInk(string character)
        {
            CharacterInkData characterInkData = m_characterInkDatas.First(x => x.characterName == character);
            return characterInkData.activeInkKnotName;
        }

        public string GetCharacterDefaultInk(string character)
        {
            CharacterInkData characterInkData = m_characterInkDatas.First(x => x.characterName == character);
            return characterInkData.defaultInkKnotName;
        }
    }
}
