/*
 * When a shadow holder under an interior is enabled, it asks the shared shadow manager which
 * variant index is in use for that interior today and shows only the matching child group. If the
 * place has a timetable and its closing hour has passed, the groups are left unchanged.
 */
using System.Collections.Generic;
using Unwilling.Interior;
using Unwilling.Timer;
using Unwilling.Utils;
using UnityEngine;

namespace Unwilling.Environment
{
    public class InteriorShadowGroupsChecker : MonoBehaviour
    {
        [SerializeField] private List<GameObject> m_shadowSubgroups = new List<GameObject>();

        /// <summary>
        /// Cached from the parent InteriorManager on each enable and used as the lookup key for
        /// this interior's variant index.
        /// </summary>
        private InteriorManager.InteriorToTransition myInterior;

        private void OnEnable()
        {
            myInterior = GetComponentInParent<InteriorManager>().PlaceToTransition;
            
            // GameDay is used as 1-based, so day 1 reads timetable entry 0.
            if (GetComponentInParent<InteriorManager>().TimetableOfThePlace != null &&
                Singleton<GlobalTime>.Instance.GameHours <= GetComponentInParent<InteriorManager>().TimetableOfThePlace.DailyTimeTable[Singleton<GlobalTime>.Instance.GameDay - 1].closingHour)
            {
                CheckWhichShadowGroupActivate();
            }
            else if (GetComponentInParent<InteriorManager>().TimetableOfThePlace == null)
            {
                CheckWhichShadowGroupActivate();
            }
        }

        private void CheckWhichShadowGroupActivate()
        {
            int indexShadowInUse = Singleton<ShadowInteriorManager>.Instance.GetIndexOfShadowsActiveForThisShop(myInterior);
            foreach (GameObject subgroup in m_shadowSubgroups) subgroup.SetActive(false);
            // An index past the end falls back to the last group: index 2 with two groups
            // activates group 1.
            if (indexShadowInUse < m_shadowSubgroups.Count) m_shadowSubgroups[indexShadowInUse].SetActive(true);
            else m_shadowSubgroups[m_shadowSubgroups.Count-1].SetActive(true);
        }
    }
}
