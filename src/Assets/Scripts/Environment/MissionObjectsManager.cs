/*
 * Holds the scene's MissionObject components and exposes static events, so other code can
 * activate, deactivate, look up or hot-swap them by name without a reference to this component. On
 * enable it restores the objects that ObjectDataManager records as "on", subject to an optional
 * Ink variable condition on each object. Handlers are added in Awake and removed in OnDestroy.
 * With two managers alive, each Action event reaches both, while a Func event returns only the
 * last subscriber's result.
 */
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Utils;
using Unwilling.Ink;
using Unwilling.Character;
using System.Linq;
using System;

namespace Unwilling.Environment
{
    public class MissionObjectsManager : MonoBehaviour
    {
        public static Action EvCheckSwapSprite;
        public static Action<string> EvDeactivateObject;
        public static Action<string> EvActivateObject;
        public static Func<string, NpcController> EvReturnNpcController;
        public static Func<string, ObjectData> EvReturnObject;


        /// <summary>
        /// Searched by MissionObjectName with duplicates allowed: activate and deactivate affect
        /// every match, GetNpcControllerToTalk uses the last match and GetObjectData the first.
        /// </summary>
        [SerializeField]
        List<MissionObject> m_SceneMissionObjects = new List<MissionObject>();

        //Hotswap stuff
        [SerializeField]
        List<CheckVariableToActivate> m_hotswapVariablesToActivate = new List<CheckVariableToActivate>();

        void Awake()
        {
            EvCheckSwapSprite += CheckVariablesToActivate;
            EvDeactivateObject += DeactivateObject;
            EvActivateObject += ActivateObject;
            EvReturnNpcController += GetNpcControllerToTalk;
            EvReturnObject += GetObjectData;
        }

        /// <summary>
        /// Runs on every enable, not once, and only ever activates objects; it never deactivates
        /// any.
        /// </summary>
        void OnEnable()
        {
            CheckObjectsHaveToActivate();
        }

        void OnDestroy()
        {
            EvCheckSwapSprite -= CheckVariablesToActivate;
            EvDeactivateObject -= DeactivateObject;
            EvActivateObject -= ActivateObject;
            EvReturnNpcController -= GetNpcControllerToTalk;
            EvReturnObject -= GetObjectData;
        }

        void CheckObjectsHaveToActivate()
        {
            foreach(MissionObject obj in m_SceneMissionObjects)
            {
                // Names missing from ObjectDataManager return null and are skipped, so only an
                // explicit "on" restores an object.
                if(Singleton<ObjectDataManager>.Instance.GetObjectActiveStateData(obj.MissionObjectName) == "on")
                {
                    // For an object saved as "on": when InkVariableActivates is false, it
                    // activates if the Ink value differs from AdditionalInkVariableState; when
                    // true, it activates if they match; with an empty name, it always activates.
                    // Example: the expected state is "done", InkVariableActivates is false and the
                    // Ink value is "pending", so the object activates.
                    if (!obj.InkVariableActivates && obj.AdditionalInkVariableName != string.Empty && Singleton<InkManager>.Instance.GetVarState(obj.AdditionalInkVariableName).ToString() != obj.AdditionalInkVariableState)
                    {//The ink variable doesnt have to change
                        obj.ActivateObject();
                    }
                    else if (obj.InkVariableActivates && obj.AdditionalInkVariableName != string.Empty && Singleton<InkManager>.Instance.GetVarState(obj.AdditionalInkVariableName).ToString() == obj.AdditionalInkVariableState)
                    {
                        obj.ActivateObject();
                    }
                    else if(string.IsNullOrEmpty(obj.AdditionalInkVariableName))
                    {
                        obj.ActivateObject();
                    }
                }
            }
        }
        void DeactivateObject(string objectToDeactivate)
        {
            foreach(MissionObject obj in m_SceneMissionObjects.Where(myObject => myObject.MissionObjectName == objectToDeactivate))
            {
                obj.DeactivateObject();
            }
        }
        void ActivateObject(string objectToActivate)
        {
            foreach (MissionObject obj in m_SceneMissionObjects.Where(myObject => myObject.MissionObjectName == objectToActivate))
            {
                obj.ActivateObject();
            }
        }
        /// <summary>
        /// Returns the ShadowToSpeak of the last object with this name. If no object matches, or
        /// the match has no shadow, it logs an error and throws instead of returning null.
        /// </summary>
        NpcController GetNpcControllerToTalk(string npcToTalkTo)
        {
           NpcController npcToTalk = null;
            foreach (MissionObject obj in m_SceneMissionObjects.Where(myObject => myObject.MissionObjectName == npcToTalkTo))
            {
                npcToTalk = obj.ShadowToSpeak;
            }
            if(npcToTalk != null)
            {
                return npcToTalk;
            }
            Debug.LogError("m_npcToTalk is null");
            throw new NullReferenceException();
        }

        /// <summary>
        /// An unknown name gives null. Otherwise it builds a new ObjectData on each call, with the
        /// object's transform, its name and the inactive animation name "off".
        /// </summary>
        ObjectData GetObjectData(string objectName)
        {
            MissionObject obj = m_SceneMissionObjects.FirstOrDefault(myObject => myObject.MissionObjectName == objectName);
            if (obj == null)
            {
                return null;
            }
            return new ObjectData()
            {
                ObjTrans = obj.transform,
                ObjData = new ObjectData.ObjectName() { ObjName = obj.MissionObjectName },
                ObjAnim = new ObjectData.ObjectAnimation() { m_inactiveAnimName = "off" }
            };
        }

        /// <summary>
        /// Runs each hot-swap entry in list order when EvCheckSwapSprite is invoked.
        /// </summary>
        void CheckVariablesToActivate()
        {
            for (int i = 0; i < m_hotswapVariablesToActivate.Count; i++)
            {
                m_hotswapVariablesToActivate[i].CheckInkVariableAndSwap();
            }
        }
    }
}
