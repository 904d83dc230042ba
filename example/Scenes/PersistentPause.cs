/*
 * Builds the pause screen under the persistent canvas. One PauseView holds three canvas groups:
 * the menu with its three option texts, the controls sheet and the document help sheet. A
 * PauseController gets that view and four sound event paths, and is then handed to the scene's
 * UIManager.
 */
using UnityEngine;
using Unwilling.UI.Pause;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>The pause menu (resume, help, save and exit), the controls sheet and the document help.</summary>
        private static void BuildPause(Persistent scene)
        {
            Transform pauseCanvas = Build.Rect("Pause", scene.Canvas).transform;
            PauseView pauseView = pauseCanvas.gameObject.AddComponent<PauseView>();
            // All three groups are made with 0f, and the view is handed each one below, so the
            // pause screen's panels start out not shown until the view acts on them.
            CanvasGroup panel = Build.Group("Pause_Panel", pauseCanvas, 0f, false);
            Build.Image("Pause_Background", panel.transform, "pause_background");
            Build.Set(pauseView, "m_pauseCanvasGroup", panel);
            // The order of this array is the order of m_optionTexts: resume comes first and save
            // and exit last. Each key is also used as its text object's name.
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
            Build.Set(scene.UIManager, "m_pauseController", pauseController);
        }
    }
}
