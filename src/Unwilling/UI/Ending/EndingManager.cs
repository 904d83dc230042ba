using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.Transitions;
using Unwilling.UI.Pause;

namespace Unwilling.UI.Ending
{
    /// <summary>
    /// The end of a game. The ending that the story reached (Ink's ending) goes into the endings gallery, the first
    /// free page of PlayerPrefs "Ending{i}" with "EndingName{i}" the player's name (EndingManagerCanvas reads them);
    /// then, behind a fade to black, the game is reset as when leaving it from the pause and the credits roll, which
    /// lead back to the main menu. It answers EvLaunchEnding while it exists.
    /// </summary>
    public class EndingManager : MonoBehaviour
    {
        public static Action EvLaunchEnding;

        private const int MaxEndings = 10;
        private const string CreditsScene = "Credits";
        private const string MainMenuScene = "Start_Menu";

        /// <summary>The endings of the story, as EndingManagerCanvas knows them.</summary>
        private static readonly string[] m_endings = { "juliet", "julietf", "carromato", "doris", "secreto", "secretof", "harriet", "harrietf", "cthulhu", "saul" };

        private bool m_isEndingLaunched;

        private void Awake()
        {
            EvLaunchEnding += LaunchEnding;
        }

        private void OnDestroy()
        {
            EvLaunchEnding -= LaunchEnding;
            SceneManager.sceneLoaded -= CheckCreditsAreOver;
        }

        #region Private Functions

        private void LaunchEnding()
        {
            if (m_isEndingLaunched)
            {
                return;
            }
            m_isEndingLaunched = true;

            string ending = GetEndingReached();
            if (ending != null)
            {
                UnlockEnding(ending, PlayerController.Instance.GetPlayerName());
            }

            PlayerController.Instance.StopPlayer();
            GlobalTime.Instance.SetTimePaused(true);
            PauseController.EvCloseGame?.Invoke();
            UIManager.Instance.ShowCredits();

            FadeTransition.FadeToBlackCallback(() =>
            {
                ResetGame.EvResetGame?.Invoke();
                ResetGame.EvInitGame?.Invoke();
                SceneManager.sceneLoaded += CheckCreditsAreOver;
                GameSceneManager.Instance.LoadSceneGraphics(CreditsScene);
            });
        }

        /// <summary>
        /// Ink's ending, or the secret one if the player dreamed the city; null if the story gave none of the endings.
        /// </summary>
        private string GetEndingReached()
        {
            string ending = InkManager.Instance.GetVarState("ending")?.ToString();
            if (Array.IndexOf(m_endings, ending) < 0 && Convert.ToBoolean(InkManager.Instance.GetVarState("final_ciudad_sonada")))
            {
                ending = "secreto";
            }

            if (Array.IndexOf(m_endings, ending) < 0)
            {
                Debug.LogWarning("The story reached no known ending: " + ending);
                return null;
            }
            return ending;
        }

        /// <summary>
        /// The ending takes the first free page of the gallery, unless it already has one.
        /// </summary>
        private void UnlockEnding(string ending, string playerName)
        {
            for (int i = 0; i < MaxEndings; i++)
            {
                string endingInPage = PlayerPrefs.GetString("Ending" + i, "null");
                if (endingInPage == ending)
                {
                    return;
                }
                if (endingInPage == "null")
                {
                    PlayerPrefs.SetString("Ending" + i, ending);
                    PlayerPrefs.SetString("EndingName" + i, playerName);
                    PlayerPrefs.Save();
                    return;
                }
            }
        }

        private void CheckCreditsAreOver(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == MainMenuScene)
            {
                SceneManager.sceneLoaded -= CheckCreditsAreOver;
                m_isEndingLaunched = false;
                UIManager.Instance.CreditsAreOver();
            }
        }

        #endregion
    }
}
