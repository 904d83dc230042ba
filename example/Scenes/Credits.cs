/*
 * Builds the credits scene. A canvas holds a background and a masked 1920×1080 view, and a
 * 2400-high content column inside the view carries the logo and three localized texts. A
 * ScrollRect on the view moves that column. CreditsManager is attached last and is given the
 * ScrollRect, a music event and two speed values.
 */
using UnityEngine;
using UnityEngine.UI;
using Unwilling.UI;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The credits: a column of texts that rises through a window the size of the screen, from below it until
        /// its last line stands at the bottom; then back to the main menu.
        /// </summary>
        [Scene("Credits")]
        private static void Credits()
        {
            Transform canvas = Build.Add<Canvas>("Credits_Canvas").transform;
            Build.Image("Credits_Background", canvas, "credits_background");

            RectTransform view = Build.Rect("Credits_View", canvas);
            view.sizeDelta = new Vector2(1920f, 1080f);
            // The Mask clips the content to the view, so lines outside the 1080-high window stay
            // hidden while they scroll.
            view.gameObject.AddComponent<Mask>();
            RectTransform content = Build.Rect("Credits_Content", view);
            // With the pivot on the top edge, each item's y below is measured down from the
            // content's top. The last item, at -2300, still lies inside the 2400 height.
            content.pivot = new Vector2(0.5f, 1f);
            content.sizeDelta = new Vector2(1920f, 2400f);
            content.localPosition = new Vector3(0f, 540f, 0f);

            Build.Image("Credits_Logo", content, "unwilling_logo").rectTransform.localPosition = new Vector3(0f, -1200f, 0f);
            Build.Text("Credits_Game_By", content, "", "CREDITS_GAME_BY").rectTransform.localPosition = new Vector3(0f, -1500f, 0f);
            Build.Text("Credits_Made_With", content, "", "CREDITS_MADE_WITH").rectTransform.localPosition = new Vector3(0f, -1900f, 0f);
            Build.Text("Credits_Thanks", content, "", "MENU_END_DEMO").rectTransform.localPosition = new Vector3(0f, -2300f, 0f);

            ScrollRect scroll = view.gameObject.AddComponent<ScrollRect>();
            scroll.content = content;

            // CreditsManager goes on the same object as the ScrollRect and is set up only after
            // the ScrollRect's content has been assigned.
            CreditsManager credits = view.gameObject.AddComponent<CreditsManager>();
            Build.Set(credits, "m_scrollRect", scroll);
            Build.Set(credits, "m_creditsMusic", "event:/Music/Credits");
            Build.Set(credits, "m_defaultScrollSpeed", 80f);
            Build.Set(credits, "m_fastScrollSpeedMultiplier", 2f);
        }
    }
}
