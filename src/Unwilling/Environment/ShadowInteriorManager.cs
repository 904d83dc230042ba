/*
 * Keeps one shadow-variant index per entry of the shadow-groups asset. Each index is rolled at
 * random on Awake and rerolled for every entry at the start of each new day. Entries match by
 * position: index i belongs to DailyShadowGroups[i], which names its interior.
 * InteriorShadowGroupsChecker asks for its interior's index when it is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Interior;
using Unwilling.ScriptableObjects;
using Unwilling.Transitions;
using Unwilling.Utils;
using static Unwilling.Interior.InteriorManager;

namespace Unwilling.Environment
{
    public class ShadowInteriorManager : Singleton<ShadowInteriorManager>
    {
        [SerializeField] private InteriorShadowGroupsSO m_shadowGroupsSO;

        private List<int> m_indexSubsetInteriorShadowUsed = new List<int>();
        public List<int> IndexSubsetInteriorShadowUsed => m_indexSubsetInteriorShadowUsed;

        protected ShadowInteriorManager() { }

        private void Awake()
        {
            InitGroupList();
            NewDayTransition.EvNewDayBegins += NewDayBegins;
        }

        private void OnDestroy()
        {
            NewDayTransition.EvNewDayBegins -= NewDayBegins;
        }

        /// <summary>
        /// Returns the index of the first asset entry whose interior matches.
        /// </summary>
        public int GetIndexOfShadowsActiveForThisShop(InteriorToTransition interior)
        {
            for (int i = 0; i < m_shadowGroupsSO.DailyShadowGroups.Count; i++)
            {
                if (m_shadowGroupsSO.DailyShadowGroups[i].enumInterior == interior)
                {
                    return m_indexSubsetInteriorShadowUsed[i];
                }
            }
            // Interiors without an entry get variant 0.
            return 0;
        }

        private void InitGroupList()
        {
            for (int i = 0; i < m_shadowGroupsSO.DailyShadowGroups.Count; i++)
            {
                // The int overload of Random.Range excludes the upper bound, so each value is 0, 1
                // or 2.
                m_indexSubsetInteriorShadowUsed.Add(Random.Range(0, 3));
            }
        }

        private void LoadDataFromSave(Save.SaveGameData saveGameData)
        {
            // Replaces the list with the saved one, so its length then follows the save rather
            // than the asset.
            m_indexSubsetInteriorShadowUsed = saveGameData.ActiveShadowsInInterior;
        }

        private void NewDayBegins()
        {
            for (int i = 0; i < m_indexSubsetInteriorShadowUsed.Count; i++)
            {
                m_indexSubsetInteriorShadowUsed[i] = Random.Range(0, 3);
            }
        }
    }
}
