using UnityEngine;
using UnityEngine.UI;
using Unwilling.Input;
using Unwilling.Save;
using Unwilling.Scenes;
using Unwilling.Transitions;
using Unwilling.UI;
using Unwilling.UI.Pause;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The objects that stay loaded for the whole session: the managers, the interfaces and the fade.
        /// </summary>
        private static void PersistentGameObjects()
        {
            Transform canvas = Build.Add<Canvas>("UI_Canvas").transform;

            Build.Add<InputRewiredManager>("InputRewiredManager");
            Build.Add<ResetGame>("ResetGame");
            Build.Add<GameSceneManager>("GameSceneManager");
            Build.Add<SaveGameManager>("SaveGameManager");

            Build.Add<UIManager>("UIManager");
            BuildPause(canvas);

            Image fade = Build.Image("Fade", canvas, "black");
            fade.color = Color.black;
            fade.gameObject.AddComponent<FadeTransition>();
        }

        private static void BuildPause(Transform canvas)
        {
            Transform pauseCanvas = Build.Rect("Pause", canvas).transform;
            PauseView pauseView = pauseCanvas.gameObject.AddComponent<PauseView>();
            CanvasGroup panel = Build.Group("Pause_Panel", pauseCanvas, 0f, false);
            Build.Set(pauseView, "m_pauseCanvasGroup", panel);
            foreach (string key in new[] { "PAUSE_RESUME", "PAUSE_HELP", "PAUSE_SAVE_EXIT" })
            {
                Build.AddTo(pauseView, "m_optionTexts", Build.Text(key, panel.transform, "", key));
            }
            CanvasGroup help = Build.Group("Help_Controls", pauseCanvas, 0f, false);
            Build.Image("Controls_Sheet", help.transform, "controls_sheet");
            Build.Set(pauseView, "m_helpCanvasGroup", help);
            CanvasGroup documentHelp = Build.Group("Help_Document", pauseCanvas, 0f, false);
            Build.Image("Document_Help_Sheet", documentHelp.transform, "document_help_sheet");
            Build.Set(pauseView, "m_documentHelpCanvasGroup", documentHelp);

            PauseController pauseController = Build.Add<PauseController>("PauseController", pauseCanvas);
            Build.Set(pauseController, "m_pauseView", pauseView);
            Build.Set(pauseController, "m_openPauseInterfaceSound", "event:/UI/Pause/Open");
            Build.Set(pauseController, "m_closePauseInterfaceSound", "event:/UI/Pause/Close");
            Build.Set(pauseController, "m_movePauseInterfaceSound", "event:/UI/Pause/Move");
            Build.Set(pauseController, "m_selectPauseInterfaceSound", "event:/UI/Pause/Select");
        }
    }
}
