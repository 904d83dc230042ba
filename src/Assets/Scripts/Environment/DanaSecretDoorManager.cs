/*
 * Fires the "OpenDoor" trigger on a door Animator from two sources: once at Start if the Ink
 * variable "is_dana_secret_door_open" reads true, and whenever the static EvCheckDanaSecretDoor
 * event is invoked, with no Ink check.
 */
using UnityEngine;
using Unwilling.Utils;
using Unwilling.Ink;
using System;

namespace Unwilling.Environment
{
    public class DanaSecretDoorManager : MonoBehaviour
    {
        /// <summary>
        /// Subscribed in Awake and removed in OnDestroy, so invoking it reaches every live instance
        /// of this component.
        /// </summary>
        public static Action EvCheckDanaSecretDoor;

        [SerializeField]
        Animator m_danaSecretDoorAnimator;

        string m_danaDoorInkVariable = "is_dana_secret_door_open";
        void Awake()
        {
            EvCheckDanaSecretDoor += OpenDanaSecretDoor;
        }
        // Start is called before the first frame update
        void Start()
        {
            CheckIfDoorIsOpen();
        }
        void OnDestroy()
        {
            EvCheckDanaSecretDoor -= OpenDanaSecretDoor;
        }
        void OpenDanaSecretDoor()
        {
            m_danaSecretDoorAnimator.SetTrigger("OpenDoor");
        }
        void CheckIfDoorIsOpen()
        {
            // A null Ink value counts as false. A string value must read "true" or "false", in any
            // letter case, or Convert throws.
            if(Convert.ToBoolean(Singleton<InkManager>.Instance.GetVarState(m_danaDoorInkVariable)))
            {
                m_danaSecretDoorAnimator.SetTrigger("OpenDoor");
            }
        }
    }
}
