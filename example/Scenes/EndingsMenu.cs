using UnityEngine;
using UnityEngine.UI;
using Unwilling.Menu;
using Unwilling.UI.Ending;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>The ending ids of the story, in the order of the gallery's sprites and knots.</summary>
        private static readonly string[] EndingIds = { "juliet", "julietf", "carromato", "doris", "secreto", "secretof", "harriet", "harrietf", "cthulhu", "saul" };

        /// <summary>
        /// The endings gallery: a book whose pages show, for each ending reached, its picture and title (right page)
        /// and who reached it with what the story tells of it (left page), from the knots ENDING_&lt;ID&gt;.
        /// </summary>
        static partial void BuildEndingsMenu(Transform canvas, MenuManager menuManager)
        {
            Transform root = Build.Rect("Endings", canvas).transform;
            EndingManagerCanvas gallery = root.gameObject.AddComponent<EndingManagerCanvas>();
            Build.Set(gallery, "m_menuManager", menuManager);
            Build.Set(gallery, "m_fadeImage", Build.Image("Endings_Fade", root, "black"));
            Image book = Build.Image("Endings_Book", root, "endings_book");
            Build.Set(gallery, "m_bookImage", book);
            Build.Set(gallery, "m_endingBookAnimator", book.gameObject.AddComponent<Animator>());
            Build.Set(gallery, "m_lefttNumberPageText", Build.Text("Left_Page_Number", book.transform));
            Build.Set(gallery, "m_endingLeftText", Build.Text("Left_Page_Text", book.transform));
            Build.Set(gallery, "m_rightEndingImage", Build.Image("Right_Page_Image", book.transform));
            Build.Set(gallery, "m_endingRightText", Build.Text("Right_Page_Text", book.transform));
            Build.Set(gallery, "m_rightNumberPageText", Build.Text("Right_Page_Number", book.transform));
            Build.Set(gallery, "m_blockedPage", Build.Sprite("ending_blocked_page"));
            foreach (string ending in EndingIds)
            {
                Build.AddTo(gallery, "m_listOfAllEndingSprites", Build.Sprite("ending_" + ending));
                Build.AddTo(gallery, "m_listOfAllEndingKnots", "ENDING_" + ending.ToUpperInvariant());
            }
            Build.Set(gallery, "m_closeMainMenuInterfaceSound", "event:/UI/Menu/Close");
            Build.Set(gallery, "m_moveSound", "event:/UI/Menu/Move");
            Build.Set(menuManager, "m_endingGameController", gallery);
        }
    }
}
