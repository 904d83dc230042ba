/*
 * Quits the application through a public method that other components or events can call.
 */
using UnityEngine;

namespace Unwilling
{

    public class CloseApp : MonoBehaviour
    {
        public void CloseApplication()
        {
            Application.Quit();
        }
    }

}
