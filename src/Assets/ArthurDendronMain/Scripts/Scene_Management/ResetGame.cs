/*
 * Reloads the Init_Game scene while all six listed joystick-1 buttons are held at once, restoring
 * the time scale first. Awake subscribes OnResetGame to the static EvResetGame event and OnDestroy
 * removes it. Raising that event sets the TempDataHolder flags for the init and bridge music.
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine;
using Unwilling.Transitions;
using Unwilling.Utils;
using Unwilling.Ink;
using Unwilling.Character;
using Unwilling.UI;

namespace Unwilling
{
    public class ResetGame : Singleton<ResetGame>
    {


        private List<KeyCode> joystickKeyCodes = new List<KeyCode>
    {
        KeyCode.Joystick1Button5,
        KeyCode.Joystick1Button7,
        KeyCode.Joystick1Button9,
        KeyCode.Joystick1Button4,
        KeyCode.Joystick1Button6,
        KeyCode.Joystick1Button8
    };

        public static System.Action EvResetGame;
        public static System.Action EvInitGame;


        public static System.Action<string, TransitionManager.OnSceneLoaded> EvResetWithString;

        // Use this for initialization
        void Awake()
        {
            EvResetGame += OnResetGame;
        }

        // Update is called once per frame
        void Update()
        {

            CheckIfResetGame();
        }

        #region Utils


        public void OnResetGame()
        {
            TempDataHolder.InstantiateInitMusic = true;
            TempDataHolder.InstantiateBridgeMusic = true;
        }

        private void CheckIfResetGame()
        {
            var newResetKeyCodeList = joystickKeyCodes;

            bool allKeyCodesPressed = true;

            foreach (var item in newResetKeyCodeList)
            {
                // GetKey reports held buttons, so press order does not matter, and any released
                // button blocks the reset.
                if (!UnityEngine.Input.GetKey(item))
                {
                    allKeyCodesPressed = false;
                }
            }

            if (allKeyCodesPressed)
            {
                // timeScale persists across scene loads, so a game paused at 0 would otherwise
                // stay frozen after reloading.
                Time.timeScale = 1.0f;
                SceneManager.LoadScene("Init_Game");
            }
        }

        private void OnDestroy()
        {
            EvResetGame -= OnResetGame;
        }
        #endregion
    }
}
