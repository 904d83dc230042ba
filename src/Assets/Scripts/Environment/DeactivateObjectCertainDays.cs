using System.Collections.Generic;
using UnityEngine;
using Unwilling.Utils;
using Unwilling.Timer;

namespace Unwilling.Environment
{
    /// <summary>
    /// Reads the game day once at Start. Day changes while the object stays alive are not picked
    /// up.
    /// </summary>
    public class DeactivateObjectCertainDays: MonoBehaviour
    {
        GameObject m_objectToDeactivate;

        [SerializeField]
        //Marcar si este objeto se deberá activar o desactivar por los días
        bool m_activateCertainDays;

        [SerializeField] //Días donde deberá desactivar este objeto
        List<int> m_daysToDeactivateThisObject;

        //To actie if m_daysToDeactivateThisObject is false the next days
        [SerializeField]
        GameObject m_objectToActivate;
        // Start is called before the first frame update
        void Start()
        {
            m_objectToDeactivate = this.gameObject;
            CheckIfWeHaveToDeactivateThis();
        }

        void CheckIfWeHaveToDeactivateThis()
        {
            // An empty day list leaves both objects untouched.
            if (m_daysToDeactivateThisObject.Count > 0)
            {
                // When true, m_objectToActivate is switched on for a listed day and this object is
                // left alone. When false, this object is switched off for a listed day.
                if(m_activateCertainDays)
                {
                    for (int i = 0; i < m_daysToDeactivateThisObject.Count; i++)
                    {
                        if (m_daysToDeactivateThisObject[i] == Singleton<GlobalTime>.Instance.GameDay)
                        {
                            m_objectToActivate.SetActive(true);
                        }
                    }
                }
                else 
                {
                    for(int i = 0; i < m_daysToDeactivateThisObject.Count; i++)
                    {
                        if(m_daysToDeactivateThisObject[i] == Singleton<GlobalTime>.Instance.GameDay)
                        {
                            m_objectToDeactivate.SetActive(false);
                        }
                    }
                }
            }
        }
    }
}
