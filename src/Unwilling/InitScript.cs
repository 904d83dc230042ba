/*
 * Boots the game by resetting and pausing global time on wake and hiding the cursor in builds. On
 * start it additively loads the studio logo scene, then makes that scene active and unloads the
 * init scene once it has loaded.
 */
using Unwilling.Audio;
using Unwilling.Camera;
using Unwilling.Character;
using Unwilling.UI;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.Events;
using Unwilling.Timer;
using Unwilling.Ink;
using UnityEngine.SceneManagement;
using Unwilling.Scenes;

namespace Unwilling
{
    public class InitScript : MonoBehaviour
    {
		private global::Ink.Runtime.Story m_story;
		private FMOD.Studio.EventInstance m_initialMusicEvent;
		private float m_currTimePassed = 0f;
		private float m_waitTime = .5f;

		private void Awake()
		{
			Singleton<GlobalTime>.Instance.ResetSessionTime();
			Singleton<GlobalTime>.Instance.SetTimePaused(true);
			if (!Application.isEditor)
			{
				Cursor.visible = false;
			}
		}

		private void Start()
		{
			TempDataHolder.InstantiateInitMusic = true;
			TempDataHolder.NewDayStartedFromGame = false;
			SceneManager.LoadSceneAsync("Logo_Studio", LoadSceneMode.Additive);
			Singleton<GameSceneManager>.Instance.ActiveSceneGraphics = "Logo_Studio";

			// Declared as null first so the lambda can capture its own variable and remove itself
			// from sceneLoaded after the first logo load; the name check ignores any other scene
			// that loads meanwhile.
			UnityAction<Scene, LoadSceneMode> actionHandler = null;
			actionHandler = (Scene s, LoadSceneMode e) =>
			{
				if (s.name == "Logo_Studio")
				{
					SceneManager.sceneLoaded -= actionHandler;
					SceneManager.SetActiveScene(SceneManager.GetSceneByName("Logo_Studio"));
					SceneManager.UnloadSceneAsync("Init_Game");
				}
			};

			SceneManager.sceneLoaded += actionHandler;
		}
	}
}
