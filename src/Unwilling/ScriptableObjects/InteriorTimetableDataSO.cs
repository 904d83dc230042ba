/*
 * Stores one interior's opening and closing times per day, plus an optional later opening. Two
 * inspector context-menu commands fill the list. InitList builds 21 default days. CopyFirstDayHour
 * copies the first day's times onto the others. Run InitList first on an empty or short list.
 */
using System.Collections.Generic;

using UnityEngine;

using Unwilling.Interior;

namespace Unwilling.ScriptableObjects
{
    [CreateAssetMenu(fileName = "Interior_Timetable_Data", menuName = "Data (Scrip.Obj.)/Interior Timetable Data", order = 11)]
    public class InteriorTimetableDataSO : ScriptableObject
    {
        [System.Serializable]
        public class DailyTimes
        {
            public string dayName = string.Empty;
            public int currentDay = 0;
            /// <summary>
            /// New entries default to 9:00–19:00 with the later opening switched off and set to
            /// 22:00.
            /// </summary>
            public int openingHour = 9;
            public int openingMinute = 0;
            public int closingHour = 19;
            public int closingMinute = 0;
            public bool shopOpensLater = false;
            public int laterOpeningHour = 22;
            public int laterOpeningMinute = 0;
        }

        [SerializeField]
        private InteriorManager.InteriorToTransition m_interiorName;

        [SerializeField]
        private List<DailyTimes> m_dailyTimeTable = new List<DailyTimes>();

        public InteriorManager.InteriorToTransition InteriorName => m_interiorName;
        public List<DailyTimes> DailyTimeTable => m_dailyTimeTable;

        [ContextMenu("Init List")]
        public void InitList()
        {
            // Existing entries are discarded, so any hand-edited times are lost.
            if (m_dailyTimeTable.Count > 0)
                m_dailyTimeTable.Clear();

            // Builds days numbered 1 to 21, named "Day 1" to "Day 21", each with the default
            // times.
            for(int i = 0; i < 21; i++)
            {
                DailyTimes tempData = new DailyTimes();
                tempData.currentDay = i + 1;
                tempData.dayName = "Day " + (i + 1).ToString();

                m_dailyTimeTable.Add(tempData);
            }
        }

        [ContextMenu("Copy First Day Hour ")]
        public void CopyFirstDayHour()
        {
            // Runs from index 1 to 20, so the list needs at least 21 entries or this throws.
            // currentDay is not copied, and each name is reset to "Day n".
            for (int i = 1; i < 21; i++)
            {
                m_dailyTimeTable[i].openingHour = m_dailyTimeTable[0].openingHour;
                m_dailyTimeTable[i].openingMinute = m_dailyTimeTable[0].openingMinute;
                m_dailyTimeTable[i].closingHour = m_dailyTimeTable[0].closingHour;
                m_dailyTimeTable[i].closingMinute = m_dailyTimeTable[0].closingMinute;
                m_dailyTimeTable[i].shopOpensLater = m_dailyTimeTable[0].shopOpensLater;
                m_dailyTimeTable[i].laterOpeningHour = m_dailyTimeTable[0].laterOpeningHour;
                m_dailyTimeTable[i].laterOpeningMinute = m_dailyTimeTable[0].laterOpeningMinute;
                m_dailyTimeTable[i].dayName = "Day " + (i + 1).ToString();
            }
        }
    }
}
