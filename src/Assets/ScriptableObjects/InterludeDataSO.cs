/*
 * Holds the list of interlude scenes. Each entry is typed as random or story and names a scene and
 * an ink story variable. Each also has a finish time and a set of prohibited days. The asset only
 * stores this data; nothing in this file reads or checks it.
 */
using System.Collections.Generic;

using UnityEngine;

using Unwilling.Interior;
using Unwilling.Utils;

namespace Unwilling.ScriptableObjects
{
    [CreateAssetMenu(fileName = "Interlude_Data", menuName = "Data (Scrip.Obj.)/Interlude Data", order = 15)]
    public class InterludeDataSO : ScriptableObject
    {
		[System.Serializable]
		public enum InterludeTypes
		{
			RANDOM,
			STORY
		}

        public enum DaysOfTheWeek
        {
            MONDAY = 0,
            TUESDAY = 1,
            WEDNESDAY = 2,
            THURSDAY = 3,
            FRIDAY = 4,
            SATURDAY = 5,
            SUNDAY = 6
        }

		[System.Serializable]
		public class InterludeData
		{
			public InterludeTypes typeOfInterlude;
			public string interludeName = string.Empty;
			public string interludeScene = string.Empty;
			public string inkStoryVar = string.Empty;
			/// <summary>
			/// New entries finish at 9:00 by default.
			/// </summary>
			public int finishHour = 9;
			public int finishMinute = 0;
            [EnumFlag]
            public DaysOfTheWeek daysSceneIsProhibited;
		}

		[SerializeField]
		public List<InterludeData> m_interludeScenesData = new List<InterludeData>();
		public List<InterludeData> InterludeScenesData => m_interludeScenesData;
    }
}
