/*
 * Stores named NPC schedules as lists of times and location strings. It looks them up by exact,
 * case-sensitive name and returns the first match or null.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Unwilling.Utils;

namespace Unwilling.ScriptableObjects
{
	[CreateAssetMenu(fileName = "RoamingNPC_Data", menuName = "Data (Scrip.Obj.)/Roaming NPC Data")]
	public class RoamingNPCDataSO : ScriptableObject
	{
		[System.Serializable]
		public class RoamingNPCData
		{
			[System.Serializable]
			public class HourAndLocation
			{
				public int hour = 9;
                public int minute = 0;
                public string location = "Neighbourhood_Cuadrant(*node)";
            }

			public string name = "Insert Roaming Data Name Here";
			public List<HourAndLocation> hoursAndLocations = new List<HourAndLocation>(1);

            /// <summary>
            /// Each new entry starts with one default stop at 9:00, so a schedule is never created
            /// empty; the 1 given to the list sets only its capacity.
            /// </summary>
            public RoamingNPCData()
            {
                hoursAndLocations.Add(new HourAndLocation());
            }
        }

		[SerializeField]
		public List<RoamingNPCData> m_roamingNpcData = new List<RoamingNPCData>();
		public List<RoamingNPCData> RoamingNpcData => m_roamingNpcData;

		public RoamingNPCData GetRoamingDataFromName(string roamingDataName)
		{
			return m_roamingNpcData.Where(data => data.name == roamingDataName)
				.FirstOrDefault();
		}
	}
}
