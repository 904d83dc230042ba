/*
 * Builds the player's screens on the persistent canvas and wires their data. It first gives every
 * inventory item, shop good and shop its sprite by lowercased name. It then loads the document
 * data and scroll text assets and fills each document's page sprites from the story. After that it
 * builds the coat, archive, document, newspaper and the other screens in turn. The document and
 * newspaper builders share one document data asset and one scroll text asset. The coat and archive
 * controllers both take the InventoryModel found on a root object of the scene, and each
 * controller or manager is handed to the UIManager by field name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Environment;
using Unwilling.Inventory;
using Unwilling.Inventory.Papers;
using Unwilling.ScriptableObjects;
using Unwilling.UI.Document;
using Unwilling.UI.Newspaper;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The player's screens: the coat (inventory), the papers archive, the documents and newspapers, the shop and
        /// the warehouse, the notebook and the map, each with its controller handed to the UIManager.
        /// </summary>
        static partial void BuildScreens(Persistent scene)
        {
            // Sprite names come from lowercased data names: an item named Pocket_Watch looks for
            // item_pocket_watch, and a good named Bread looks for good_bread. ToLowerInvariant
            // keeps this the same in any system culture.
            foreach (InventoryDataSO.InventoryObject item in scene.Inventory.InventoryObjects)
            {
                item.objectImg = Build.Sprite("item_" + item.objectName.ToLowerInvariant());
            }
            foreach (CommerceDataSO.CommerceObjectData good in scene.Commerce.CommerceObjData)
            {
                good.image = Build.Sprite("good_" + good.name.ToLowerInvariant());
            }
            foreach (CommerceDataSO.CommerceShopData shop in scene.Commerce.CommerceShopsData)
            {
                shop.characterSprite = Build.Sprite("shop_" + shop.name.ToLowerInvariant());
            }

            DocumentDataSO documents = Assets.Load<DocumentDataSO>("Document_Data");
            // NamePages fills the loaded asset in place. The document and newspaper managers below
            // are given this same instance.
            NamePages(documents);
            DocumentScrollTextSO scrollText = Assets.Load<DocumentScrollTextSO>("Document_Scroll_Text");

            // BuildInventory and BuildPapers look up the InventoryModel among the scene's root
            // objects, so that model must already exist when this runs.
            BuildInventory(scene);
            BuildPapers(scene);
            BuildDocument(scene, documents, scrollText);
            BuildNewspaper(scene, documents, scrollText);
            BuildCommerce(scene);
            BuildWarehouse(scene);
            BuildNotebook(scene, scrollText);
            BuildMap(scene);
        }

        /// <summary>
        /// Each document's page images, as many as the story has page knots ("name_PAGE0", "name_PAGE1"...), and
        /// their variants for a male Arthur.
        /// </summary>
        private static void NamePages(DocumentDataSO documents)
        {
            string story = Story().text;
            foreach (DocumentDataSO.DocumentData document in documents.DocData)
            {
                // Multiline lets ^ match at each line start. Only lines that open with one or more
                // = signs, optional spaces and the exact escaped name are counted. The \b after
                // the digits rejects a knot such as Letter_PAGE1_b, and a longer name such as
                // OldLetter_PAGE0 does not match Letter.
                int pages = Regex.Matches(story, "^=+ *" + Regex.Escape(document.documentName) + "_PAGE[0-9]+\\b", RegexOptions.Multiline).Count;
                // Pages are counted, not numbered. Knot lines "=== Letter_PAGE0" and "==
                // Letter_PAGE3" give two pages, Letter_page0 and Letter_page1, and the male list
                // follows with Letter_page0_male and Letter_page1_male.
                document.multipleDocumentSprites = Enumerable.Range(0, pages).Select(i => Build.Sprite(document.documentName + "_page" + i)).ToList();
                document.alternativeMultipleDocumentSprites = Enumerable.Range(0, pages).Select(i => Build.Sprite(document.documentName + "_page" + i + "_male")).ToList();
                // With no page knots both lists are empty and FirstOrDefault leaves documentSprite
                // null.
                document.documentSprite = document.multipleDocumentSprites.FirstOrDefault();
            }
        }

        /// <summary>The coat: the watch and eight item boxes in a 3x3 grid, the use and close buttons.</summary>
        private static void BuildInventory(Persistent scene)
        {
            Transform root = Build.Rect("Inventory", scene.Canvas).transform;
            InventoryView view = root.gameObject.AddComponent<InventoryView>();
            Build.Set(view, "m_inventoryDataSO", scene.Inventory);
            Build.Set(view, "m_bgImage", Build.Image("Inventory_Background", root, "inventory_background"));

            Image coatImage = Build.Image("Coat", root, "inventory_coat");
            Unwilling.Inventory.InventoryCoat coat = coatImage.gameObject.AddComponent<Unwilling.Inventory.InventoryCoat>();
            // Close_Coat carries two events: DeactivateButtons at 0.5 s and AnimClosedEnded at its
            // 1 s end. Each tuple given to Clips names only one callback, so this clip is made
            // here and added to the controller's clips.
            AnimationClip close = new AnimationClip { name = "Close_Coat", length = 1f };
            close.AddEvent(new AnimationEvent { time = 0.5f, functionName = "DeactivateButtons" });
            close.AddEvent(new AnimationEvent { time = 1f, functionName = "AnimClosedEnded" });
            RuntimeAnimatorController coatClips = Clips(("Open_Coat", 1f, "AnimOpenEnded"));
            coatClips.animationClips = coatClips.animationClips.Append(close).ToArray();
            coat.gameObject.AddComponent<Animator>().runtimeAnimatorController = coatClips;
            Build.Set(view, "m_coat", coat);

            RectTransform watchRect = Build.Rect("Watch", root);
            InventoryWatch watch = watchRect.gameObject.AddComponent<InventoryWatch>();
            watchRect.gameObject.AddComponent<Image>().sprite = Build.Sprite("item_pocket_watch");
            GameObject watchSelected = Build.Image("Watch_Selected", watchRect, "inventory_watch_selected").gameObject;
            Build.Set(watch, "m_watchSelectedImg", watchSelected);
            // The InventoryWatch receives the two needles as RectTransforms, not as images.
            Build.Set(watch, "m_needleMinutes", Build.Image("Needle_Minutes", watchRect, "watch_needle_minutes").rectTransform);
            Build.Set(watch, "m_needleHours", Build.Image("Needle_Hours", watchRect, "watch_needle_hours").rectTransform);
            Build.Set(view, "m_watch", watch);

            // Boxes are added to m_boxes in index order, with Box_0 first. Each box takes both its
            // selected and its plain box sprite.
            for (int i = 0; i < 9; i++)
            {
                RectTransform boxRect = Build.Rect("Box_" + i, root);
                InventoryBox box = boxRect.gameObject.AddComponent<InventoryBox>();
                Build.Set(box, "m_boxImg", Build.Image("Box", boxRect, "inventory_box"));
                Build.Set(box, "m_objectImg", Build.Image("Object", boxRect));
                Image ribbon = Build.Image("Ribbon", boxRect, "inventory_ribbon");
                Text name = Build.Text("Name", ribbon.transform);
                Build.Set(box, "m_objectTextImgRibbon", ribbon);
                Build.Set(box, "m_objText", name);
                Build.Set(box, "m_localizedObjText", name.gameObject.AddComponent<Polyglot.LocalizedText>());
                Build.Set(box, "m_boxSpriteActive", Build.Sprite("inventory_box_selected"));
                Build.Set(box, "m_boxSpriteInactive", Build.Sprite("inventory_box"));
                Build.AddTo(view, "m_boxes", box);
            }

            // Each pair gives a button letter and an action text: a is Interact Button and b is
            // Cancel Button. For example, a makes Button_A with sprite button_keyboard_a. Its on
            // sprites come from a_pushed and its off sprites from a, each list in keyboard, xbox,
            // sony, switch order.
            foreach ((string button, string action) in new[] { ("a", "Interact Button"), ("b", "Cancel Button") })
            {
                Image image = Build.Image("Button_" + button.ToUpperInvariant(), root, "button_keyboard_" + button);
                InventoryButton inventoryButton = image.gameObject.AddComponent<InventoryButton>();
                Build.Set(inventoryButton, "m_buttonKeyboardKeyText", Build.Text("Key", image.transform));
                Build.Set(inventoryButton, "m_keycodeActionToGet", action);
                Build.Set(inventoryButton, "m_buttonControllerSpritesOn", ButtonSprites(button + "_pushed"));
                Build.Set(inventoryButton, "m_buttonControllerSpritesOff", ButtonSprites(button));
                Build.AddTo(view, "m_buttons", inventoryButton);
            }
            Build.Set(view, "m_UpperShineImg", Build.Image("Upper_Shine", root, "inventory_shine"));
            Build.Set(view, "m_BottomShineImg", Build.Image("Bottom_Shine", root, "inventory_shine"));

            // The controller lives on a child of the coat root. It shares the same inventory data
            // asset as the view.
            InventoryController controller = Build.Add<InventoryController>("InventoryController", root);
            Build.Set(controller, "m_inventoryDataSO", scene.Inventory);
            Build.Set(controller, "m_inventoryModel", Manager<InventoryModel>(scene));
            Build.Set(controller, "m_inventoryView", view);
            Build.Set(controller, "m_openInventoryInterfaceSound", "event:/UI/Inventory/Open");
            Build.Set(controller, "m_closeInventoryInterfaceSound", "event:/UI/Inventory/Close");
            Build.Set(controller, "m_moveSound", "event:/UI/Inventory/Move");
            Build.Set(controller, "m_useSound", "event:/UI/Inventory/Use");
            Build.Set(scene.UIManager, "m_inventoryController", controller);
        }

        /// <summary>The archive: the folder with the lists of documents and newspapers, nine titles a page.</summary>
        private static void BuildPapers(Persistent scene)
        {
            Transform root = Build.Rect("Papers", scene.Canvas).transform;
            PapersView view = root.gameObject.AddComponent<PapersView>();
            Build.Set(view, "m_inventoryDataSO", scene.Inventory);
            Build.Set(view, "m_bgImage", Build.Image("Papers_Background", root, "papers_background"));
            Build.Set(view, "m_baseFolderImage", Build.Image("Folder", root, "papers_folder"));
            CanvasGroup sheets = Build.Group("Sheets", root);
            Build.Image("Sheets_Image", sheets.transform, "papers_sheets");
            Build.Set(view, "m_baseDocumentsImage", sheets);
            CanvasGroup documentsBase = Build.Group("Documents_Base", root);
            Build.Image("Documents_Base_Image", documentsBase.transform, "papers_documents_base");
            Build.Set(view, "m_baseDocumenCanvasGroup", documentsBase);
            CanvasGroup newspapersBase = Build.Group("Newspapers_Base", root);
            Build.Image("Newspapers_Base_Image", newspapersBase.transform, "papers_newspapers_base");
            Build.Set(view, "m_baseNewspaperCanvasGroup", newspapersBase);
            Text archiveTitle = Build.Text("Archive_Title", root, "", "GAME_UI_PAPERS_TITLE");
            // The archive title starts fully transparent at alpha 0, while the other two titles
            // keep their default colour.
            archiveTitle.color = new Color(1f, 1f, 1f, 0f);
            Build.Set(view, "m_paperBackgroundDocumentTitle", archiveTitle);
            Build.Set(view, "m_paperDocumentTitle", Build.Text("Documents_Title", root, "", "GAME_UI_PAPERS_DOCUMENTS"));
            Build.Set(view, "m_paperNewspaperTitle", Build.Text("Newspapers_Title", root, "", "GAME_UI_PAPERS_NEWSPAPERS"));
            Build.Set(view, "m_UpArrowImg", Build.Image("Up_Arrow", root, "arrow_up"));
            Build.Set(view, "m_DownArrowImg", Build.Image("Down_Arrow", root, "arrow_down"));
            Build.Set(view, "m_selectectObjHighlightImg", Build.Image("Highlight", root, "papers_highlight"));
            CanvasGroup dividers = Build.Group("Dividers", root);
            Build.Image("Dividers_Image", dividers.transform, "papers_dividers");
            Build.Set(view, "m_dividersCanvasGroup", dividers);

            // There are nine slots, one for each title on a page. Each title is 28 in dark brown
            // normally and 32 in black when highlighted.
            for (int i = 0; i < 9; i++)
            {
                CanvasGroup paperGroup = Build.Group("Paper_" + i, root);
                PaperDocuments paper = paperGroup.gameObject.AddComponent<PaperDocuments>();
                Build.Set(paper, "m_updateIconImage", Build.Image("Unread", paperGroup.transform, "papers_unread"));
                Text title = Build.Text("Title", paperGroup.transform);
                Build.Set(paper, "m_paperText", title);
                Build.Set(paper, "m_localizedPaperTextKey", title.gameObject.AddComponent<Polyglot.LocalizedText>());
                Build.Set(paper, "m_normalFontSize", 28);
                Build.Set(paper, "m_highlightFontSize", 32);
                Build.Set(paper, "m_normalColorText", new Color(0.3f, 0.25f, 0.2f));
                Build.Set(paper, "m_highLightColorText", Color.black);
                Build.AddTo(view, "m_papersDocument", paper);
            }
            // Right is added before Left, so index 0 of m_shoulderButtonsImage and of
            // m_buttonKeyboardKeyText is the right bumper. For example, ("Right", "RB") uses
            // button_keyboard_rb and sets m_rightShoulderSprites from the four rb sprites.
            foreach ((string side, string key) in new[] { ("Right", "RB"), ("Left", "LB") })
            {
                Image bumper = Build.Image(side + "_Bumper", sheets.transform, "button_keyboard_" + key.ToLowerInvariant());
                Build.AddTo(view, "m_shoulderButtonsImage", bumper);
                Build.AddTo(view, "m_buttonKeyboardKeyText", Build.Text("Key", bumper.transform));
                Build.Set(view, "m_" + side.ToLowerInvariant() + "ShoulderSprites", ButtonSprites(key.ToLowerInvariant()));
            }

            // PapersController takes the same inventory data and model as the coat's controller,
            // so both screens read one inventory.
            PapersController controller = Build.Add<PapersController>("PapersController", root);
            Build.Set(controller, "m_inventoryDataSO", scene.Inventory);
            Build.Set(controller, "m_inventoryModel", Manager<InventoryModel>(scene));
            Build.Set(controller, "m_papersView", view);
            Build.Set(controller, "m_openPapersInterfaceSound", "event:/UI/Papers/Open");
            Build.Set(controller, "m_closePapersInterfaceSound", "event:/UI/Papers/Close");
            Build.Set(controller, "m_swapPapersOrDocuments", "event:/UI/Papers/Swap");
            Build.Set(controller, "m_moveSound", "event:/UI/Papers/Move");
            Build.Set(controller, "m_openDocumentSound", "event:/UI/Papers/OpenDocument");
            Build.Set(scene.UIManager, "m_papersController", controller);
        }

        /// <summary>A document's page, its music, and its text over it (Y) that scrolls.</summary>
        private static void BuildDocument(Persistent scene, DocumentDataSO documents, DocumentScrollTextSO scrollText)
        {
            Transform root = Build.Rect("Document", scene.Canvas).transform;
            DocumentManager manager = root.gameObject.AddComponent<DocumentManager>();
            Build.Set(manager, "m_bgImage", Build.Image("Document_Background", root, "document_background"));
            // The page image is made without a sprite. The manager is given the document data,
            // whose page sprite lists NamePages filled.
            Build.Set(manager, "m_docImage", Build.Image("Document_Page", root));
            Build.Set(manager, "m_documentScrollText", ScrollText("Document_Text", root, scrollText));
            Build.Set(manager, "m_documentData", documents);
            Build.Set(manager, "m_openDocumentInterfaceSound", "event:/UI/Document/Open");
            Build.Set(manager, "m_closeDocumentInterfaceSound", "event:/UI/Document/Close");
            Build.Set(manager, "m_movePageSound", "event:/UI/Document/Page");
            Build.Set(scene.UIManager, "m_documentManager", manager);
        }

        /// <summary>The newspaper: its three pages, opened and turned by its animator, and the market's prices.</summary>
        private static void BuildNewspaper(Persistent scene, DocumentDataSO documents, DocumentScrollTextSO scrollText)
        {
            Transform root = Build.Rect("Newspaper", scene.Canvas).transform;
            NewspaperManager manager = root.gameObject.AddComponent<NewspaperManager>();
            Build.Set(manager, "m_bgImage", Build.Image("Newspaper_Background", root, "document_background"));

            RectTransform paper = Build.Rect("Newspaper_Object", root);
            NewspaperObject newspaperObject = paper.gameObject.AddComponent<NewspaperObject>();
            // AnimatedNewspaper sits on the same object as the Animator, where animation events
            // look for the methods they name.
            paper.gameObject.AddComponent<AnimatedNewspaper>();
            List<AnimationClip> clips = new List<AnimationClip>();
            // Each pair is a clip name and the callback at its end. OpenNewspaper, OpenSecondPage
            // and OpenLastPage report AnimationOpenFinished, OpenFirstPage reports
            // AnimationCloseFinished, and CloseNewspaper has no end event.
            foreach ((string trigger, string end) in new[] { ("OpenNewspaper", "AnimationOpenFinished"), ("OpenSecondPage", "AnimationOpenFinished"),
                ("OpenFirstPage", "AnimationCloseFinished"), ("OpenLastPage", "AnimationOpenFinished"), ("CloseNewspaper", null) })
            {
                AnimationClip clip = new AnimationClip { name = trigger, length = 0.5f };
                // At 0.1 s every clip plays a static sound: PlayStatic02Sound for CloseNewspaper
                // and PlayStatic01Sound for the other four.
                clip.AddEvent(new AnimationEvent { time = 0.1f, functionName = trigger == "CloseNewspaper" ? "PlayStatic02Sound" : "PlayStatic01Sound" });
                if (end != null)
                {
                    clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = end });
                }
                clips.Add(clip);
            }
            Animator animator = paper.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = clips.ToArray() };
            Build.Set(manager, "m_newspaperObject", newspaperObject);
            Build.Set(manager, "m_newspaperAnimator", animator);
            for (int i = 0; i < 3; i++)
            {
                // Three page images, Page_0 to Page_2, are added in order as children of the
                // animated newspaper object.
                Build.AddTo(manager, "m_newspaperPagesImages", Build.Image("Page_" + i, paper));
            }

            Transform prices = Build.Rect("Market_Prices", paper).transform;
            // There are ten market rows, and each row hands its name and price text together. Only
            // the name gets a LocalizedText, so prices stay plain text.
            for (int i = 0; i < 10; i++)
            {
                Text name = Build.Text("Good_" + i, prices);
                Build.AddTo(manager, "m_itemsPrices", name, Build.Text("Price_" + i, prices));
                Build.AddTo(manager, "m_itemNames", name.gameObject.AddComponent<Polyglot.LocalizedText>());
            }
            // The newspaper reuses the document's sound events. It gets the same data and scroll
            // text asset as BuildDocument.
            Build.Set(manager, "m_documentScrollText", ScrollText("Newspaper_Text", root, scrollText));
            Build.Set(manager, "m_documentData", documents);
            Build.Set(manager, "m_openDocumentInterfaceSound", "event:/UI/Document/Open");
            Build.Set(manager, "m_closeDocumentInterfaceSound", "event:/UI/Document/Close");
            Build.Set(manager, "m_movePageSound", "event:/UI/Document/Page");
            Build.Set(scene.UIManager, "m_newspaperManager", manager);
        }

        /// <summary>A text over a dark panel, shown and hidden by Y, scrolled with Up and Down.</summary>
        private static DocumentScrollText ScrollText(string name, Transform parent, DocumentScrollTextSO data)
        {
            // The holder object carries the DocumentScrollText and is also its m_textHolder.
            // Panel, title and text are all its children, so they move and show with it.
            RectTransform holder = Build.Rect(name, parent);
            DocumentScrollText scroll = holder.gameObject.AddComponent<DocumentScrollText>();
            // Document and newspaper each make their own scroll text object, but both point to the
            // one DocumentScrollTextSO.
            Build.Set(scroll, "m_documentScrollTextRef", data);
            Build.Set(scroll, "m_textHolder", holder);
            Build.Set(scroll, "m_bgImage", Build.Image("Panel", holder, "document_text_panel"));
            Build.Set(scroll, "m_titleText", Build.Text("Title", holder));
            Build.Set(scroll, "m_docText", Build.Text("Text", holder));
            return scroll;
        }

        /// <summary>A manager that BuildManagers made, on a root object of the scene.</summary>
        private static T Manager<T>(Persistent scene) where T : Component
        {
            // Only the root objects of the scene that holds the UIManager are checked, not their
            // children. The first root carrying a T wins, and First throws
            // InvalidOperationException when none does.
            return scene.UIManager.gameObject.scene.GetRootGameObjects().Select(go => go.GetComponent<T>()).First(component => component != null);
        }

        /// <summary>A button's sprites for the keyboard, the Xbox, the Sony and the Switch pads.</summary>
        private static List<Sprite> ButtonSprites(string button)
        {
            // The four sprites come in keyboard, xbox, sony, switch order, the same order BuildHud
            // uses for kinds. For example, "a_pushed" gives button_keyboard_a_pushed first and
            // button_switch_a_pushed last.
            return new[] { "keyboard", "xbox", "sony", "switch" }.Select(kind => Build.Sprite("button_" + kind + "_" + button)).ToList();
        }
    }
}
