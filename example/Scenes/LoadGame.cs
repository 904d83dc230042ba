/*
 * Builds the load-game menu under the given canvas and registers its controller with the
 * MenuManager. BuildLoadGameMenu makes the folder, eight place markers, a pool of save-file cards
 * and the delete confirmation, all handed to LoadGameView. LoadGameController then gets the menu
 * manager, that view, a new LoadGameModel and twelve sound events. SaveFileCard builds each card's
 * images, texts and animator. Hidden makes a text transparent while keeping its colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.LoadMenu;
using Unwilling.Menu;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The cards are built once here and reused by the view. Every card starts at place 6, off
        /// the list.
        /// </summary>
        private const int SaveFilesInPool = 7;

        /// <summary>
        /// The saved games: a folder with a pool of file cards that slide through eight places (six on the list, one
        /// out of it, one for the selected file), each with its Load and Delete options, and the confirmation to delete.
        /// </summary>
        static partial void BuildLoadGameMenu(Transform canvas, MenuManager menuManager)
        {
            Transform root = Build.Rect("Load_Game", canvas).transform;
            LoadGameView view = root.gameObject.AddComponent<LoadGameView>();
            CanvasGroup folder = Build.Group("Folder", root);
            Build.Image("Folder_Background", folder.transform, "load_folder");
            Build.Set(view, "m_baseFolderCanvasGroup", folder);
            Build.Set(view, "m_scrollbarFiles", Build.Rect("Scrollbar", folder.transform).gameObject.AddComponent<Scrollbar>());

            List<RectTransform> places = new List<RectTransform>();
            for (int i = 0; i < 8; i++)
            {
                RectTransform place = Build.Rect("File_Place_" + i, folder.transform);
                // Places 0 to 5 form the list, stepping 120 down from y 300: 300, 180, 60, -60,
                // -180, -300. Place 6, at x -2000, is off to the left, and place 7, at (300, 60),
                // stands apart from the list.
                place.position = i == 6 ? new Vector3(-2000f, 0f, 0f) : i == 7 ? new Vector3(300f, 60f, 0f) : new Vector3(0f, 300f - i * 120f, 0f);
                places.Add(place);
            }
            Build.Set(view, "m_animationPositions", places);

            Transform files = Build.Rect("Files", folder.transform).transform;
            for (int i = 0; i < SaveFilesInPool; i++)
            {
                LoadGameIndividualFile file = SaveFileCard("Save_File_" + i, files);
                file.transform.position = places[6].position;
                // Each card is added to both lists in the same order, so index i in the pool and
                // in the script list refer to the same card.
                Build.AddTo(view, "m_saveFilesPrefabsPool", (RectTransform)file.transform);
                Build.AddTo(view, "m_saveFilesPrefabsScript", file);
            }

            CanvasGroup confirm = Build.Group("Confirm_Delete", root);
            Build.Text("Confirm_Delete_Question", confirm.transform, "", "LOADGAME_CONFIRM_DELETE");
            Build.Set(view, "m_deleteGameCanvasGroup", confirm);
            // The order NO, YES fixes the order of the texts and of all four arrow lists: index 0
            // is NO and index 1 is YES.
            foreach (string answer in new[] { "NO", "YES" })
            {
                Text text = Build.Text("Answer_" + answer, confirm.transform, "", "LOADGAME_" + answer);
                Build.AddTo(view, "m_deleteGameTexts", text.rectTransform);
                Image right = Build.Image("Right_Arrow_" + answer, text.transform, "arrow");
                Image left = Build.Image("Left_Arrow_" + answer, text.transform, "arrow");
                Build.AddTo(view, "m_rightArrowsRect", right.rectTransform);
                Build.AddTo(view, "m_leftArrowsRect", left.rectTransform);
                Build.AddTo(view, "m_rightArrowsImage", right);
                Build.AddTo(view, "m_leftArrowsImage", left);
            }

            LoadGameController controller = Build.Add<LoadGameController>("LoadGameController", root);
            Build.Set(controller, "m_menuManager", menuManager);
            Build.Set(controller, "m_loadGameView", view);
            Build.Set(controller, "m_loadGameModel", Build.Add<LoadGameModel>("LoadGameModel", root));
            foreach (string sound in new[] { "openLoadGameInterface", "closeLoadGameInterface", "moveGames", "showGame", "hideGame", "moveLoadOrDeleteGame",
                "openConfirmDeleteGame", "moveConfirmDeleteGame", "confirmOptionDeleteGame", "closeConfirmDeleteGame", "deleteGame", "loadGame" })
            {
                // Field and event names both come from one word. For example, moveGames gives the
                // field m_moveGamesSound and the event event:/UI/LoadGame/MoveGames, with the
                // first letter upper-cased in the invariant culture.
                Build.Set(controller, "m_" + sound + "Sound", "event:/UI/LoadGame/" + char.ToUpperInvariant(sound[0]) + sound.Substring(1));
            }
            Build.Set(menuManager, "m_loadGameController", controller);
        }

        /// <summary>
        /// One saved game's card: the photo of the player's gender, the name, the day and hour, and its options
        /// (hidden until the file is selected). Its animator's "Delete" clip calls back when the card is thrown away.
        /// </summary>
        private static LoadGameIndividualFile SaveFileCard(string name, Transform parent)
        {
            Transform card = Build.Rect(name, parent).transform;
            LoadGameIndividualFile file = card.gameObject.AddComponent<LoadGameIndividualFile>();
            card.gameObject.AddComponent<Animator>().runtimeAnimatorController = Clips(("Delete", 0.5f, "CallDeleteCallback"));
            Build.Set(file, "m_canvasGroup", card.gameObject.AddComponent<CanvasGroup>());
            Build.Set(file, "m_background", Build.Image("Background", card, "save_file"));
            Build.Set(file, "m_highlightedBackground", Build.Image("Highlighted_Background", card, "save_file_highlighted", 0f));
            // The photo starts with no sprite. m_genderSprites holds the two it can show:
            // photo_femthur at index 0 and photo_arthur at index 1.
            Build.Set(file, "m_arthurGenderSprite", Build.Image("Photo", card, null));
            Build.Set(file, "m_genderSprites", new[] { Build.Sprite("photo_femthur"), Build.Sprite("photo_arthur") });
            Build.Set(file, "m_playerNameText", MenuText("Player_Name", card, null));
            Build.Set(file, "m_hourAndDayText", MenuText("Day_And_Hour", card, null));
            Build.Set(file, "m_dayTranslatedText", MenuText("Day_Label", card, null));

            Build.Set(file, "m_highlightOption", Build.Image("Option_Highlight", card, "option_highlight", 0f));
            // Two markers for the option highlight, Load first and Delete second, matching the
            // order of the option icons and texts below.
            Build.Set(file, "m_highlightPositions", new[] { Build.Rect("Load_Place", card), Build.Rect("Delete_Place", card) });
            Build.Set(file, "m_loadGameIcon", Build.Image("Load_Icon", card, "load_icon", 0f));
            // The option texts start fully transparent through Hidden, and the icons next to them
            // are built with the same 0f argument as the highlights.
            Build.Set(file, "m_loadGameText", Hidden(Build.Text("Load_Text", card, "", "LOADGAME_LOAD")));
            Build.Set(file, "m_deleteGameIcon", Build.Image("Delete_Icon", card, "delete_icon", 0f));
            Build.Set(file, "m_deleteFileText", Hidden(Build.Text("Delete_Text", card, "", "LOADGAME_DELETE")));
            return file;
        }

        /// <summary>
        /// Hidden returns the same Text it was given, so the call can wrap Build.Text inline.
        /// </summary>
        private static Text Hidden(Text text)
        {
            // Color is a struct, so the whole value is replaced: the alpha of text.color cannot be
            // assigned alone. Red, green and blue are kept and alpha becomes 0.
            text.color = new Color(text.color.r, text.color.g, text.color.b, 0f);
            return text;
        }
    }
}
