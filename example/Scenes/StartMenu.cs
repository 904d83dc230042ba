/*
 * Builds the title screen and main menu as a tree of UI objects under one Canvas, then links the
 * menu components by setting their fields through Build.Set and Build.AddTo. The MenuManager is
 * created before the components that reference it. The intro logo component gets the logo, the
 * press-start text, the arrows and the end-demo text, and the main menu view gets six options,
 * each with its own arrows. After that, the four submenu builders each receive the canvas and the
 * MenuManager. MenuText builds each localized text as a shadow with a copy drawn over it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Menu;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>The title screen and the main menu.</summary>
        [Scene("Start_Menu")]
        private static void StartMenu()
        {
            // Root of every menu object; the Canvas is added with no parent.
            Transform canvas = Build.Add<Canvas>("Menu_Canvas").transform;

            Transform backgrounds = Build.Object("Backgrounds", canvas).transform;
            List<GameObject> backgroundList = new List<GameObject>();
            // The three district backgrounds start hidden, and the list that holds them goes to
            // ActivateIntroBackground.
            foreach (string background in new[] { "menu_background_rich", "menu_background_central", "menu_background_poor" })
            {
                GameObject go = Build.Image(background, backgrounds, background).gameObject;
                go.SetActive(false);
                backgroundList.Add(go);
            }
            ActivateIntroBackground activateBackground = Build.Add<ActivateIntroBackground>("Intro_Background", canvas);
            Build.Set(activateBackground, "m_backgroundsToActivate", backgroundList);

            // The text starts as "Version"; GetBuildVersion sits on the same object.
            Text version = Build.Text("Version", canvas, "Version");
            version.gameObject.AddComponent<GetBuildVersion>();

            // Created early, because the intro logo and the main menu controller hold references
            // to it.
            MenuManager menuManager = Build.Add<MenuManager>("MenuManager", canvas);

            // Title: the logo and "press start"
            CanvasGroup logoGroup = Build.Group("Logo", canvas, 0f);
            Image bgLogo = Build.Image("Logo_Circle", logoGroup.transform, "unwilling_logo_circle");
            Build.Image("Logo_Title", logoGroup.transform, "unwilling_logo");
            IntroLogoCanvas introLogo = Build.Add<IntroLogoCanvas>("IntroLogoCanvas", canvas);
            Build.Set(introLogo, "m_logoSound", "event:/Music/MenuLogo");
            Build.Set(introLogo, "m_bgLogo", bgLogo);
            Build.Set(introLogo, "m_bgImage", Build.Image("Title_Background", canvas, "title_background"));
            Build.Set(introLogo, "m_logoCanvasGroup", logoGroup);
            Build.Set(introLogo, "m_pressStartText", MenuText("Press_Start", canvas, "MENU_PRESS_START"));
            Build.Set(introLogo, "m_startRightArrow", Build.Image("Start_Right_Arrow", canvas, "arrow", 0f));
            Build.Set(introLogo, "m_startLeftArrow", Build.Image("Start_Left_Arrow", canvas, "arrow", 0f));
            Build.Set(introLogo, "m_endDemoText", MenuText("End_Demo", canvas, "MENU_END_DEMO"));
            Build.Set(introLogo, "m_menuManager", menuManager);

            // Main menu: Continue, New game, Load, Options, Endings (shown once an ending is stored), Exit
            Transform menuPanel = Build.Rect("Main_Menu", canvas).transform;
            MainMenuView mainMenuView = menuPanel.gameObject.AddComponent<MainMenuView>();
            Build.Set(mainMenuView, "m_bgImage", Build.Image("Menu_Background", menuPanel, "menu_background"));
            // The index of each key is the index of its option in every list of the view;
            // "MENU_ENDINGS" is index 4.
            string[] keys = { "MENU_CONTINUE", "MENU_NEW_GAME", "MENU_LOAD_GAME", "MENU_OPTIONS", "MENU_ENDINGS", "MENU_EXIT" };
            Transform options = Build.Rect("Options", menuPanel).transform;
            options.gameObject.AddComponent<VerticalLayoutGroup>();
            for (int i = 0; i < keys.Length; i++)
            {
                // Only option 4 (Endings) passes labelActive false, so its label starts inactive
                // while the other five start visible.
                MenuText menuText = MenuText("Option_" + i, options, keys[i], i != 4);
                Build.AddTo(mainMenuView, "m_menuTexts", menuText);
                // The arrows are children of their option and are appended in the same order as
                // the texts, so entry i of each arrow list matches entry i of m_menuTexts.
                Build.AddTo(mainMenuView, "m_rightArrowsRect", Build.Image("Right_Arrow_" + i, menuText.transform, "arrow").rectTransform);
                Build.AddTo(mainMenuView, "m_leftArrowsRect", Build.Image("Left_Arrow_" + i, menuText.transform, "arrow").rectTransform);
            }

            MainMenuController mainMenuController = Build.Add<MainMenuController>("MainMenuController", menuPanel);
            Build.Set(mainMenuController, "m_menumanager", menuManager);
            Build.Set(mainMenuController, "m_mainMenuView", mainMenuView);
            Build.Set(mainMenuController, "m_moveSound", "event:/UI/Menu/Move");
            Build.Set(mainMenuController, "m_selectSound", "event:/UI/Menu/Select");
            Build.Set(mainMenuController, "m_continueGameSound", "event:/UI/Menu/Continue");

            // The manager and the controller reference each other: the controller was given the
            // manager above, and the manager gets the controller here.
            Build.Set(menuManager, "m_mainMenuController", mainMenuController);

            // Each submenu builder gets the same canvas and manager, and they run after the main
            // menu is complete.
            BuildNewGameMenu(canvas, menuManager);
            BuildLoadGameMenu(canvas, menuManager);
            BuildOptionsMenus(canvas, menuManager);
            BuildEndingsMenu(canvas, menuManager);
        }

        static partial void BuildNewGameMenu(Transform canvas, MenuManager menuManager);

        static partial void BuildLoadGameMenu(Transform canvas, MenuManager menuManager);

        static partial void BuildOptionsMenus(Transform canvas, MenuManager menuManager);

        static partial void BuildEndingsMenu(Transform canvas, MenuManager menuManager);

        /// <summary>
        /// A menu text: its shadow and the text over it, localized by the key. The texts sit in a "Label" object,
        /// which a hidden option keeps inactive until the menu shows it.
        /// </summary>
        private static MenuText MenuText(string name, Transform parent, string key, bool labelActive = true)
        {
            // The label object takes the third argument's active state, so a hidden option hides
            // both of its texts.
            MenuText menuText = Build.Add<MenuText>(name, parent);
            Transform label = Build.Rect("Label", menuText.transform, labelActive).transform;
            Text shadow = Build.Text("Shadow", label, "", key);
            // "Over" is a child of "Shadow", so it moves with the shadow and draws on top of it;
            // both texts share the same key.
            Text over = Build.Text("Over", shadow.transform, "", key);
            Build.Set(menuText, "m_shadowText", shadow);
            Build.Set(menuText, "m_overText", over);
            // Each localized-text component is picked up from its Text object with GetComponent,
            // which gives null if that object has none.
            Build.Set(menuText, "m_shadowLocalizedText", shadow.GetComponent<Polyglot.LocalizedText>());
            Build.Set(menuText, "m_overLocalizedText", over.GetComponent<Polyglot.LocalizedText>());
            return menuText;
        }
    }
}
