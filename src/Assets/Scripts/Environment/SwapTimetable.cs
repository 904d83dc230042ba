/*
 * At Start, gives the InteriorManager on the same GameObject the timetable m_timetableToSwap when
 * the Ink variable m_inkVariableToCheck reads "on"; any other value keeps its current timetable.
 * GetComponent is not null-checked, so an InteriorManager must be on this object.
 */
using UnityEngine;
using Unwilling.ScriptableObjects;
using Unwilling.Utils;
using Unwilling.Interior;
using Unwilling.Ink;

namespace Unwilling.Environment
{
    public class SwapTimetable : MonoBehaviour
    {
        InteriorManager m_interiorToManage; 

        [SerializeField]
        //Interior timetable to swap
        InteriorTimetableDataSO m_timetableToSwap;
        [SerializeField]
        string m_inkVariableToCheck;

        void Start()
        {
            m_interiorToManage = GetComponent<InteriorManager>();
            if(Singleton<InkManager>.Instance.GetVarState(m_inkVariableToCheck).ToString() == "on")
            {
                m_interiorToManage.TimetableOfThePlace = m_timetableToSwap;
            }
        }
    }
}
