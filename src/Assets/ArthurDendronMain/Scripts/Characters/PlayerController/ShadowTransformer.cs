/*
 * Each frame, a press of T calls TransformateFromShadow(null) on the NpcController that must sit
 * on this same GameObject.
 */
using UnityEngine;

namespace Unwilling.Character
{
    public class ShadowTransformer : MonoBehaviour
    {


        // Update is called once per frame
        void Update()
        {
            CheckForInput();
        }

        private void CheckForInput()
        {
            if(UnityEngine.Input.GetKeyDown(KeyCode.T))
            {
                GetComponent<NpcController>().TransformateFromShadow(null);
            }
        }
    }
}
