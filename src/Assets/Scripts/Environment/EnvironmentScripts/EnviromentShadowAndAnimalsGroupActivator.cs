using System.Collections.Generic;
using UnityEngine;

using Unwilling.Timer;
using Unwilling.Scenes;
using Unwilling.Utils;

namespace Unwilling.Environment
{
    public class EnviromentShadowAndAnimalsGroupActivator : MonoBehaviour
    {
        [SerializeField] private List<GameObject> m_groupsToActivate = new List<GameObject>();

        /// <summary>
        /// Runs on every enable, so re-enabling can switch on another group while earlier ones stay
        /// active. The list must not be empty, because the integer Random.Range excludes its upper
        /// bound.
        /// </summary>
        private void OnEnable()
        {
            // We check if today is the 14th we don't spawn the cat so it's all visible for everyone
            // Also we check if it's later than 23 o'clock because we don't want to hide the cat when we go to rich's house
            if (Singleton<GameSceneManager>.Instance.SceneGraphicsToLoad == "Rich_a1" && TimeExtensions.IsCurrentTimeLaterThanCheckTime(23, 0) && Singleton<GlobalTime>.Instance.GameDay == 14)
                return;

            // We activate a random group of variations
            m_groupsToActivate[Random.Range(0, m_groupsToActivate.Count)].SetActive(true);
        }
    }
}
