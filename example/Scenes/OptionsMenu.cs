/*
 * Builds the options menus: the main paper with its language choice, the video paper and the sound
 * paper, all under one 1920x1080 masked frame on the canvas. For each paper, BuildOptionsMenus
 * makes a controller and gives it the menu manager, a view built by that paper's own method, and
 * the shared sound events. It then registers the controller on the menu manager. Every view
 * follows one pattern: a documents rect holding a paper image, animation-key rects at fixed
 * heights under the frame, and OptionsColors, which also moves the documents below the screen. The
 * option texts are then laid out from the top down in 100-unit steps.
 */
using System.Collections.Generic;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Menu;
using Unwilling.MenuSettings;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Unhighlighted color shared by the option and value texts and by each view's
        /// unhighlighted state; the highlighted color is white.
        /// </summary>
        private static readonly Color OptionsTextColor = new Color(0.6f, 0.55f, 0.5f, 1f);

        /// <summary>
        /// The options (language, video, sound, credits): papers that slide up into the screen from below it, inside
        /// a frame the size of the screen that shows only what is on it.
        /// </summary>
        static partial void BuildOptionsMenus(Transform canvas, MenuManager menuManager)
        {
            RectTransform frame = Build.Rect("Options_Frame", canvas);
            frame.sizeDelta = new Vector2(1920f, 1080f);
            // The frame holds all three papers and their animation keys, so every height the views
            // use is relative to it.
            frame.gameObject.AddComponent<Mask>();

            OptionsMenuController options = Build.Add<OptionsMenuController>("OptionsMenuController", frame);
            Build.Set(options, "m_menumanager", menuManager);
            // The view is built here, inside the call, so its objects become children of the frame
            // before the video and sound papers.
            Build.Set(options, "m_optionsMenuView", OptionsMenuView(frame));
            OptionsSounds(options);
            Build.Set(menuManager, "m_optionsMenuController", options);

            OptionsVideoController video = Build.Add<OptionsVideoController>("OptionsVideoController", frame);
            Build.Set(video, "m_menumanager", menuManager);
            Build.Set(video, "m_optionsVideoView", OptionsVideoView(frame));
            OptionsSounds(video);
            Build.Set(menuManager, "m_optionsVideoController", video);

            OptionsSoundController sound = Build.Add<OptionsSoundController>("OptionsSoundController", frame);
            Build.Set(sound, "m_menumanager", menuManager);
            Build.Set(sound, "m_optionsSoundView", OptionsSoundView(frame));
            OptionsSounds(sound);
            Build.Set(menuManager, "m_optionsSoundController", sound);
        }

        /// <summary>The first paper: the language (the option shows its name), then Video, Sound, Credits, Back; in a folder.</summary>
        private static OptionsMenuView OptionsMenuView(Transform frame)
        {
            // Created in the order folder back, documents, folder front. Since later siblings draw
            // on top, the papers show between the two folder halves.
            RectTransform folderBack = Build.Image("Options_Folder_Back", frame, "options_folder_back").rectTransform;
            RectTransform documents = Build.Rect("Options_Documents", frame);
            Build.Image("Options_Paper", documents, "options_paper");
            RectTransform folderFront = Build.Image("Options_Folder_Front", frame, "options_folder_front").rectTransform;

            OptionsMenuView view = documents.gameObject.AddComponent<OptionsMenuView>();
            Build.Set(view, "m_baseDocumentsRect", documents);
            Build.Set(view, "m_folder_front_Rect", folderFront);
            Build.Set(view, "m_folder_back_Rect", folderBack);
            // Documents shown, documents hidden, folder back hidden, folder front hidden, folder back shown, folder front shown
            Build.Set(view, "m_animationKeys", OptionsKeys(frame, "Options", 0f, OptionsOffScreen, OptionsOffScreen, OptionsOffScreen, -40f, -60f));
            // The folder halves start at the hidden height too, like the documents that
            // OptionsColors moves.
            folderBack.localPosition = new Vector3(0f, OptionsOffScreen, 0f);
            folderFront.localPosition = new Vector3(0f, OptionsOffScreen, 0f);
            // Must come after m_baseDocumentsRect is set, because OptionsColors reads that field
            // back to move the documents off screen.
            OptionsColors(view);

            Build.Text("Language_Label", documents, "", "OPTIONS_LANGUAGE").rectTransform.localPosition = new Vector3(0f, 260f, 0f);
            // The first key is null, so that option's text is left for the language name. With y =
            // 200 - 100 * i, the five options sit at 200, 100, 0, -100 and -200, below the label
            // at 260.
            string[] keys = { null, "OPTIONS_VIDEO", "OPTIONS_SOUND", "OPTIONS_CREDITS", "OPTIONS_BACK" };
            for (int i = 0; i < keys.Length; i++)
            {
                Text option = Build.Text("Option_" + i, documents, "", keys[i]);
                option.color = OptionsTextColor;
                option.rectTransform.localPosition = new Vector3(0f, 200f - 100f * i, 0f);
                Build.AddTo(view, "m_optionTexts", option);
            }
            // The language arrows sit on either side of the first option, at y 200; OptionsArrow
            // mirrors the left one because its name contains "Left".
            Build.Set(view, "m_rightArrowRect", OptionsArrow("Language_Right_Arrow", documents, 200f, 200f));
            Build.Set(view, "m_leftArrowRect", OptionsArrow("Language_Left_Arrow", documents, -200f, 200f));
            return view;
        }

        /// <summary>The video paper: resolution, fullscreen, VSync and effects with their values and arrows, Save, Back.</summary>
        private static OptionsVideoView OptionsVideoView(Transform frame)
        {
            RectTransform documents = Build.Rect("Video_Documents", frame);
            Build.Image("Video_Paper", documents, "options_paper");
            OptionsVideoView view = documents.gameObject.AddComponent<OptionsVideoView>();
            Build.Set(view, "m_baseDocumentsRect", documents);
            Build.Set(view, "m_animationKeys", OptionsKeys(frame, "Video", 0f, OptionsOffScreen));
            OptionsColors(view);

            string[] keys = { "OPTIONS_RESOLUTION", "OPTIONS_FULLSCREEN", "OPTIONS_VSYNC", "OPTIONS_EFFECTS", "OPTIONS_SAVE", "OPTIONS_BACK" };
            for (int i = 0; i < keys.Length; i++)
            {
                // Six rows at y 250, 150, 50, -50, -150 and -250.
                float y = 250f - 100f * i;
                Text option = Build.Text("Option_" + i, documents, "", keys[i]);
                option.color = OptionsTextColor;
                option.rectTransform.localPosition = new Vector3(-300f, y, 0f);
                Build.AddTo(view, "m_optionTexts", option);
                // Only the first four rows (resolution, fullscreen, VSync, effects) get a value
                // and arrows; Save and Back get neither.
                if (i < 4)
                {
                    // The resolution value has no key. The other three start as the yes label, and
                    // their LocalizedText, not the Text, goes into m_settingsTexts, so that list
                    // holds fullscreen, VSync and effects at 0, 1 and 2.
                    Text value = Build.Text("Value_" + i, documents, "", i == 0 ? null : "MENU_LABEL_YES");
                    value.color = OptionsTextColor;
                    value.rectTransform.localPosition = new Vector3(300f, y, 0f);
                    if (i == 0)
                    {
                        Build.Set(view, "m_resolutionsText", value);
                    }
                    else
                    {
                        Build.AddTo(view, "m_settingsTexts", value.GetComponent<LocalizedText>());
                    }
                    // The arrows at x 500 and x 100 flank the value at x 300 on the same row.
                    Build.AddTo(view, "m_rightArrowsRect", OptionsArrow("Right_Arrow_" + i, documents, 500f, y));
                    Build.AddTo(view, "m_leftArrowsRect", OptionsArrow("Left_Arrow_" + i, documents, 100f, y));
                }
            }
            return view;
        }

        /// <summary>The sound paper: master, music and effects volumes on their bars, Defaults, Back.</summary>
        private static OptionsSoundView OptionsSoundView(Transform frame)
        {
            RectTransform documents = Build.Rect("Sound_Documents", frame);
            Build.Image("Sound_Paper", documents, "options_paper");
            OptionsSoundView view = documents.gameObject.AddComponent<OptionsSoundView>();
            Build.Set(view, "m_baseDocumentsRect", documents);
            Build.Set(view, "m_animationKeys", OptionsKeys(frame, "Sound", 0f, OptionsOffScreen));
            OptionsColors(view);

            string[] keys = { "OPTIONS_MASTER_VOLUME", "OPTIONS_MUSIC_VOLUME", "OPTIONS_SFX_VOLUME", "OPTIONS_DEFAULTS", "OPTIONS_BACK" };
            string[] bars = { "Master_Volume", "Music_Volume", "SFX_Volume" };
            for (int i = 0; i < keys.Length; i++)
            {
                float y = 200f - 100f * i;
                // The shadow is created first, so the option text made after it draws on top, at
                // the same place and in the same color.
                Text shadow = Build.Text("Option_" + i + "_Shadow", documents, "", keys[i]);
                Text option = Build.Text("Option_" + i, documents, "", keys[i]);
                shadow.color = option.color = OptionsTextColor;
                shadow.rectTransform.localPosition = option.rectTransform.localPosition = new Vector3(-300f, y, 0f);
                Build.AddTo(view, "m_optionTexts", option);
                // The view highlights the option text, while the shadow's LocalizedText goes into
                // m_settingsTexts; this happens for all five rows.
                Build.AddTo(view, "m_settingsTexts", shadow.GetComponent<LocalizedText>());
                // Only the three volume rows get a scrollbar, at x 300; Defaults and Back do not.
                if (i < bars.Length)
                {
                    Scrollbar bar = Build.Rect(bars[i], documents).gameObject.AddComponent<Scrollbar>();
                    bar.transform.localPosition = new Vector3(300f, y, 0f);
                    Build.AddTo(view, "m_soundScrollbars", bar);
                }
            }
            return view;
        }

        /// <summary>Where a paper sits when it is out of sight: below the screen.</summary>
        private const float OptionsOffScreen = -1400f;

        /// <summary>The animation keys (their heights), each an empty rect at its place; the paper starts at the second.</summary>
        private static List<RectTransform> OptionsKeys(Transform frame, string name, params float[] heights)
        {
            // For OptionsKeys(frame, "Video", 0, -1400), this makes Video_Key_0 at y 0 and
            // Video_Key_1 at y -1400, both at x 0 under the frame. The returned list keeps the
            // order of the arguments.
            List<RectTransform> keys = new List<RectTransform>();
            for (int i = 0; i < heights.Length; i++)
            {
                RectTransform key = Build.Rect(name + "_Key_" + i, frame);
                key.localPosition = new Vector3(0f, heights[i], 0f);
                keys.Add(key);
            }
            return keys;
        }

        /// <summary>
        /// Expects m_baseDocumentsRect to be set already. It reads that field back with Build.Get,
        /// casts it to Transform and moves the documents to the hidden height, so every paper
        /// starts below the screen.
        /// </summary>
        private static void OptionsColors(MonoBehaviour view)
        {
            Build.Set(view, "m_unhighlightedColor", OptionsTextColor);
            Build.Set(view, "m_highlightedColor", Color.white);
            ((Transform)Build.Get(view, "m_baseDocumentsRect")).localPosition = new Vector3(0f, OptionsOffScreen, 0f);
        }

        private static RectTransform OptionsArrow(string name, Transform parent, float x, float y)
        {
            RectTransform arrow = Build.Image(name, parent, "arrow").rectTransform;
            arrow.localPosition = new Vector3(x, y, 0f);
            // Mirrors any arrow whose name contains "Left" (case-sensitive) by flipping its x
            // scale, so a single arrow sprite serves both directions.
            if (name.Contains("Left"))
            {
                arrow.localScale = new Vector3(-1f, 1f, 1f);
            }
            return arrow;
        }

        /// <summary>
        /// All three options controllers receive the same four menu sound events.
        /// </summary>
        private static void OptionsSounds(MonoBehaviour controller)
        {
            Build.Set(controller, "m_openMainMenuInterfaceSound", "event:/UI/Menu/Open");
            Build.Set(controller, "m_closeMainMenuInterfaceSound", "event:/UI/Menu/Close");
            Build.Set(controller, "m_moveSound", "event:/UI/Menu/Move");
            Build.Set(controller, "m_useSound", "event:/UI/Menu/Select");
        }
    }
}
