/*
 * Lists missions by name. Each mission has start and end times, a finished-mission image, and
 * per-character and per-object changes given as strings. GetRoamingDataFromName finds a mission by
 * exact, case-sensitive name and returns the first match or null.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Unwilling.ScriptableObjects
{
	[CreateAssetMenu(fileName = "Missions_Data", menuName = "Data (Scrip.Obj.)/Missions Data")]
	public class MissionsDataSO : ScriptableObject
	{
		[System.Serializable]
		public class MissionData
		{
			[System.Serializable]
			public class HourAndDay
			{
				/// <summary>
				/// New entries default to day 1 at 9:00, so start and end are equal until someone
				/// edits them.
				/// </summary>
				public int day = 1;
				public int hour = 9;
				public int minute = 0;
			}

			[System.Serializable]
			public class CharacterModifications
			{
				public string name;
				public string roam = string.Empty;
				public string ink = string.Empty;

				public CharacterModifications()
				{
					// New entries carry this placeholder until a real character name is entered.
					name = "Insert Character Name Here";
				}
			}

			[System.Serializable]
			public class ObjectModifications
			{
				public string name = string.Empty;
				public string state = string.Empty;
			}

			public Sprite misionFinishedImg;
			public string name = "Insert Mission Name Here";
			public HourAndDay start = new HourAndDay();
			public HourAndDay end = new HourAndDay();

			public List<CharacterModifications> characterModifications = new List<CharacterModifications>();
            public List<ObjectModifications> objectModifications = new List<ObjectModifications>();
        }

		[SerializeField]
		public List<MissionData> m_missionsData = new List<MissionData>();
		public List<MissionData> MissionsData => m_missionsData;

		public MissionData GetRoamingDataFromName(string missionDataName)
		{
			return m_missionsData.Where (data => data.name == missionDataName)
				.FirstOrDefault ();
		}
	}
}
