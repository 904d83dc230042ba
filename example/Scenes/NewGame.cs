/*
 * Builds the new-game passport screen under the menu canvas and wires it to its controller.
 * BuildNewGameMenu creates every UI piece under one root rect and passes each to a named field of
 * the NewGameView on that root. It then makes a NewGameController that holds the view and the menu
 * manager, and finally gives the manager that controller. Points, BlinkingPhoto, Find and Clip are
 * small helpers it uses for marker rects, blinking photos, child lookups and video clips.
 */
using System.Collections.Generic;
using Polyglot;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Unwilling.Menu;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The new game's passport: the two photos, the name field, the pronouns, the two saving modes, the signature
        /// and the town seal, the buttons' help, and the intro video with its "skip" notice.
        /// </summary>
        static partial void BuildNewGameMenu(Transform canvas, MenuManager menuManager)
        {
            // Every passport piece below is parented to this rect, so Find can look up pieces by
            // name directly under it.
            Transform root = Build.Rect("New_Game", canvas).transform;
            NewGameView view = root.gameObject.AddComponent<NewGameView>();
            Build.Set(view, "m_bgImage", Build.Image("New_Game_Background", root, "new_game_background", 0f));
            Build.Set(view, "m_passportImage", Build.Image("Passport", root, "passport"));
            Build.Set(view, "m_basePassportImage", Build.Group("Passport_Base", root));

            // Only the title goes into m_passportTexts; the name, pronoun and save labels each get
            // their own field instead.
            List<Text> passportTexts = new List<Text> { Build.Text("Passport_Title", root, "", "NEWGAME_PASSPORT") };
            Build.Set(view, "m_passportTexts", passportTexts);
            Build.Set(view, "m_nameText", Build.Text("Name_Label", root, "", "NEWGAME_NAME"));
            Build.Set(view, "m_pronounText", Build.Text("Pronoun_Label", root, "", "NEWGAME_PRONOUN"));
            Build.Set(view, "m_saveModeText", Build.Text("Save_Mode_Label", root, "", "NEWGAME_SAVE_MODE"));

            // The photos: femthur and arthur, the places on the passport and the points they move through
            Build.Set(view, "m_femthurPhotoImage", BlinkingPhoto(root, "Photo_Femthur", "photo_femthur", true));
            Build.Set(view, "m_arthurPhotoImage", BlinkingPhoto(root, "Photo_Arthur", "photo_arthur", false));
            Build.Set(view, "m_photoHighlight", Build.Image("Photo_Highlight", root, "photo_highlight"));
            // Find must run after both photos exist, because it looks them up by name under the
            // root; the list's order, femthur then arthur, follows the order of the two photo
            // fields above.
            Build.Set(view, "m_photoRectTrans", new List<RectTransform> { Find(root, "Photo_Femthur"), Find(root, "Photo_Arthur") });
            // Two places on the passport and five keypoints, as empty rects spaced 100 units apart
            // along x (see Points).
            Build.Set(view, "m_carnetPhotoPositions", Points(root, "Photo_Place_", 2));
            Build.Set(view, "m_photoAnimationKeypoints", Points(root, "Photo_Keypoint_", 5));

            // The name: the field where the player types, and its placeholder
            InputField nameField = Build.Rect("Name_Field", root).gameObject.AddComponent<InputField>();
            nameField.textComponent = Build.Text("Name_Text", nameField.transform);
            // The field is built disabled, so it takes no typing until something enables it.
            nameField.enabled = false;
            Text placeholder = Build.Text("Name_Placeholder", nameField.transform, "", "NEWGAME_NAME_PLACEHOLDER");
            // The same Text object serves as the field's placeholder and as
            // m_placeholderInputNameText.
            nameField.placeholder = placeholder;
            Build.Set(view, "m_inputNameField", nameField);
            Build.Set(view, "m_placeholderInputNameText", placeholder);
            Build.Set(view, "m_nameBoxHighlightImage", Build.Image("Name_Highlight", root, "box_highlight"));

            // The pronouns: three texts that turn like a wheel between two arrows
            Build.Set(view, "m_pronounBoxHighlightImage", Build.Image("Pronoun_Highlight", root, "box_highlight"));
            Image leftArrow = Build.Image("Pronoun_Left_Arrow", root, "arrow");
            Image rightArrow = Build.Image("Pronoun_Right_Arrow", root, "arrow");
            Build.Set(view, "m_leftRightArrows", new[] { leftArrow, rightArrow });
            Build.Set(view, "m_leftRightArrowsRectTrans", new[] { leftArrow.rectTransform, rightArrow.rectTransform });
            // The order of these keys fixes each pronoun text's index: 0 woman, 1 man, 2 no
            // gender.
            string[] pronouns = { "WOMAN", "MAN", "NOGENDER" };
            for (int i = 0; i < pronouns.Length; i++)
            {
                Text pronoun = Build.Text("Pronoun_" + i, root, "", "GAME_CHARACTER_PRONOUN_" + pronouns[i]);
                // Each text goes into all three lists in the same pass, so index i means the same
                // pronoun in every list and lines up with the three Pronoun_Place_ points.
                Build.AddTo(view, "m_pronounTexts", pronoun);
                Build.AddTo(view, "m_pronounLocalizedTexts", pronoun.GetComponent<LocalizedText>());
                Build.AddTo(view, "m_rectTextsToMove", pronoun.rectTransform);
            }
            Build.Set(view, "m_positionsToDisplace", Points(root, "Pronoun_Place_", 3));

            // The saving modes: the default one (each morning) and saving anywhere, each with its box and mark
            Build.Set(view, "m_saveOption1Text", Build.Text("Save_Default", root, "", "NEWGAME_SAVE_DEFAULT"));
            Build.Set(view, "m_saveOption2Text", Build.Text("Save_Anywhere", root, "", "NEWGAME_SAVE_ANYWHERE"));
            Build.Set(view, "m_save1HighlightBox", Build.Image("Save_Default_Highlight", root, "box_highlight"));
            Build.Set(view, "m_save2HighlightBox", Build.Image("Save_Anywhere_Highlight", root, "box_highlight"));
            // Both marks are plain "X" texts with no localization key.
            Build.Set(view, "m_saveBox1Mark", Build.Text("Save_Default_Mark", root, "X"));
            Build.Set(view, "m_saveBox2Mark", Build.Text("Save_Anywhere_Mark", root, "X"));

            // The pen that writes, the signature and the seal (the background, the pen and the signature are
            // drawn by their material and animations, which are not here: they stay blank)
            RectTransform pen = Build.Image("Pen", root, "pen", 0f).rectTransform;
            pen.gameObject.AddComponent<Animator>();
            Build.Set(view, "m_penRectTrans", pen);
            // The Animator added to the pen just above is read back with GetComponent, so this
            // field holds that same component.
            Build.Set(view, "m_penAnimator", pen.GetComponent<Animator>());
            Image signature = Build.Image("Signature", root, "signature", 0f);
            Build.Set(view, "m_signImageAnimator", signature.gameObject.AddComponent<Animator>());
            Build.Set(view, "m_townSealImage", Build.Image("Town_Seal", root, "town_seal"));
            // Empty rects that mark where the pen stands for the name, the pronoun, each save box
            // and the signature.
            Build.Set(view, "m_penNameBoxInitPosition", Build.Rect("Pen_Name", root));
            Build.Set(view, "m_penPronounInitPosition", Build.Rect("Pen_Pronoun", root));
            Build.Set(view, "m_penSaveBox1", Build.Rect("Pen_Save_Default", root));
            Build.Set(view, "m_penSaveBox2", Build.Rect("Pen_Save_Anywhere", root));
            Build.Set(view, "m_penSignPosition", Build.Rect("Pen_Sign", root));
            Build.Set(view, "m_signSound", "event:/UI/NewGame/Sign");
            Build.Set(view, "m_stampSound", "event:/UI/NewGame/Stamp");

            // The buttons' help: confirm and cancel, their keys, and Enter while the name is typed
            CanvasGroup buttons = Build.Group("Buttons", root);
            Build.Set(view, "m_confirmButtonsInterface", buttons);
            Build.Set(view, "m_buttonsToChangeImage", new List<Image> { Build.Image("Confirm_Button", buttons.transform, "button_keyboard_a"), Build.Image("Cancel_Button", buttons.transform, "button_keyboard_b") });
            // Four key texts, as many as the input kinds listed in the next loop.
            for (int i = 0; i < 4; i++)
            {
                Build.AddTo(view, "m_buttonsKeyCodeText", Build.Text("Key_" + i, buttons.transform));
            }
            // Each pass adds the kind's confirm (_a) and cancel (_b) sprite. Both lists therefore
            // run keyboard, xbox, sony, switch, and index 0 is the keyboard sprite the two buttons
            // start with.
            foreach (string kind in new[] { "keyboard", "xbox", "sony", "switch" })
            {
                Build.AddTo(view, "m_confirmButtonSprites", Build.Sprite("button_" + kind + "_a"));
                Build.AddTo(view, "m_cancelButtonSprites", Build.Sprite("button_" + kind + "_b"));
            }
            Build.Set(view, "m_enterButtonImage", Build.Image("Enter_Button", buttons.transform, "button_keyboard_enter"));

            // The intro video: one for each pronoun in Spanish, one in English
            CanvasGroup video = Build.Group("Intro_Video", root);
            Build.Set(view, "m_videoCanvasGroup", video);
            // The RawImage sits on a child rect of the group, while the VideoPlayer sits on the
            // group itself.
            Build.Set(view, "m_rawImageForVideo", Build.Rect("Video_Image", video.transform).gameObject.AddComponent<RawImage>());
            Build.Set(view, "m_videoPlayer", video.gameObject.AddComponent<VideoPlayer>());
            // Three Spanish clips, as many as there are pronoun texts; English has a single clip.
            Build.Set(view, "m_videoClipsES", new List<VideoClip> { Clip("intro_es_ella"), Clip("intro_es_el"), Clip("intro_es_elle") });
            Build.Set(view, "m_videoClipsEN", new List<VideoClip> { Clip("intro_en") });
            CanvasGroup skip = Build.Group("Skip_Intro", root);
            // The skip text is not kept in a field; the view reaches it only through its canvas
            // group.
            Build.Text("Skip_Intro_Text", skip.transform, "", "NEWGAME_SKIP_INTRO");
            Build.Set(view, "m_skipIntroCanvasGroup", skip);

            NewGameController controller = Build.Add<NewGameController>("NewGameController", root);
            Build.Set(controller, "m_menuManager", menuManager);
            Build.Set(controller, "m_newGameMenuView", view);
            Build.Set(controller, "m_openNewGameInterfaceSound", "event:/UI/NewGame/Open");
            Build.Set(controller, "m_closeNewGameInterfaceSound", "event:/UI/NewGame/Close");
            Build.Set(controller, "m_movePhotographSound", "event:/UI/NewGame/MovePhoto");
            Build.Set(controller, "m_pickPhotoSound", "event:/UI/NewGame/PickPhoto");
            Build.Set(controller, "m_writeNameSound", "event:/UI/NewGame/Write");
            Build.Set(controller, "m_choosePronounNameSound", "event:/UI/NewGame/Pronoun");
            Build.Set(controller, "m_moveSaveMethodSound", "event:/UI/NewGame/MoveSave");
            Build.Set(controller, "m_pickSaveMethodSound", "event:/UI/NewGame/PickSave");
            // The manager gets the controller back only after the controller has both the manager
            // and the view.
            Build.Set(menuManager, "m_newGameController", controller);
        }

        /// <summary>
        /// Casts the named direct child to RectTransform. Transform.Find returns null when no child
        /// has that name, and casting null gives null.
        /// </summary>
        private static RectTransform Find(Transform root, string name) => (RectTransform)root.Find(name);

        /// <summary>Empty rects that mark where the passport's pieces go.</summary>
        private static List<RectTransform> Points(Transform root, string name, int count)
        {
            // Markers are named with the prefix plus their index and placed in world space at x =
            // i * 100. With "Photo_Place_" and count 2, that gives Photo_Place_0 at (0,0,0) and
            // Photo_Place_1 at (100,0,0). A count of 0 gives an empty list.
            List<RectTransform> points = new List<RectTransform>();
            for (int i = 0; i < count; i++)
            {
                RectTransform point = Build.Rect(name + i, root);
                point.position = new Vector3(i * 100f, 0f, 0f);
                points.Add(point);
            }
            return points;
        }

        /// <summary>A passport photo whose eyes close now and then (CharacterBlink: quickly, or slowly).</summary>
        private static Image BlinkingPhoto(Transform root, string name, string sprite, bool quickly)
        {
            Image photo = Build.Image(name, root, sprite);
            CharacterBlink blink = photo.gameObject.AddComponent<CharacterBlink>();
            Build.Set(blink, "m_portraitEyesOpen", photo);
            // The closed-eyes image is a child of the open-eyes photo, and its sprite name is the
            // photo's plus _eyes_closed, e.g. photo_arthur_eyes_closed.
            Build.Set(blink, "m_portraitEyesClosed", Build.Image(name + "_Eyes_Closed", photo.transform, sprite + "_eyes_closed", 0f));
            // The quickly flag goes straight into the blink's mode field: true for femthur's
            // photo, false for arthur's.
            Build.Set(blink, "mode", quickly);
            return photo;
        }

        /// <summary>
        /// Each clip gets only a name and a fixed length of 60 seconds.
        /// </summary>
        private static VideoClip Clip(string name) => new VideoClip { name = name, length = 60.0 };
    }
}
