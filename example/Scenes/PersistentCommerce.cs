/*
 * Builds the shop and warehouse screens under the scene's canvas in code, creating each image,
 * text, canvas group and component and handing it to a view or controller by field name. Both
 * builders share two helpers: CommercePage makes a page of five goods and BoughtToday makes the
 * row of ten counter boxes, so the two screens get the same page and counter layout. The shop's
 * four pages share one page-flip component, while the warehouse's pages get null for it. Each
 * builder finishes the view first, then creates its controller, gives it the view and hands the
 * controller to scene.UIManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.UI.Commerce;
using Unwilling.UI.Warehouse;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// The shop: the owner, the pages of goods to buy and to sell (five a page, turned by the page flip), the
        /// money, the things bought today and the floating prices.
        /// </summary>
        private static void BuildCommerce(Persistent scene)
        {
            // Every part of the shop hangs from this one rect on the scene's canvas.
            Transform root = Build.Rect("Commerce", scene.Canvas).transform;
            // The view sits on the root object itself, and BoughtToday also receives it so it can
            // append its box animators to the view.
            CommerceView view = root.gameObject.AddComponent<CommerceView>();
            Build.Set(view, "m_bgImage", Build.Image("Commerce_Background", root, "commerce_background"));
            Build.Set(view, "m_basePageImage", Build.Image("Base_Page", root, "commerce_page"));
            Build.Set(view, "m_selectectObjHighlightImg", Build.Image("Highlight", root, "commerce_highlight"));

            CanvasGroup owner = Build.Group("Shop_Owner", root);
            Build.Set(view, "m_shopOwnerInfoCanvasGroup", owner);
            Build.Set(view, "m_ownerShopImage", Build.Image("Owner_Portrait", owner.transform));
            Build.Set(view, "m_shopOwnerNameText", Build.Text("Owner_Name", owner.transform));
            // The array order puts shop_player_male at index 0 and shop_player_female at index 1.
            Build.Set(view, "m_playerGenderShopImage", new[] { Build.Sprite("shop_player_male"), Build.Sprite("shop_player_female") });

            CanvasGroup tag = Build.Group("Buy_Sell_Tag", root);
            Image tagImage = Build.Image("Tag", tag.transform, "commerce_tag");
            Text tagText = Build.Text("Tag_Text", tagImage.transform);
            Build.Set(view, "m_buySellTagCanvasGroup", tag);
            Build.Set(view, "m_buySellTagImage", tagImage);
            // The LocalizedText goes on the same object as the tag's Text.
            Build.Set(view, "m_buySellTagText", tagText.gameObject.AddComponent<Polyglot.LocalizedText>());
            // Five row anchors, one for each of the five goods that CommercePage puts on a page.
            for (int i = 0; i < 5; i++)
            {
                Build.AddTo(view, "m_buySellTagPositions", Build.Rect("Row_" + i, root));
            }

            CanvasGroup money = Build.Group("Money", root);
            Build.Set(view, "m_moneyValueTextCanvasGroup", money);
            Build.Set(view, "m_moneyValueText", Build.Text("Money_Value", money.transform));
            // BoughtToday appends its ten animators to the view and returns their group, which is
            // stored as the view's canvas group.
            Build.Set(view, "m_thingsBoughtTodayCanvasGroup", BoughtToday(root, view));

            // The buttons rect sits under the owner group, not the root, so the owner group's
            // CanvasGroup alpha also applies to the key prompts.
            Transform buttons = Build.Rect("Buttons", owner.transform).transform;
            foreach (string button in new[] { "a", "x" })
            {
                // "a" gives Button_A with sprite button_keyboard_a, and "x" gives Button_X with
                // button_keyboard_x, so the keyboard sprites are the starting look.
                Build.AddTo(view, "m_interfaceButtons", Build.Image("Button_" + button.ToUpperInvariant(), buttons, "button_keyboard_" + button));
            }
            foreach (string kind in new[] { "keyboard", "xbox", "sony", "switch" })
            {
                // The field name comes from the kind: "keyboard" gives the singular
                // m_keyboardButton, while the others give m_xboxButtons, m_sonyButtons and
                // m_switchButtons. Each list holds the a sprite and then the x sprite, the same
                // order as m_interfaceButtons.
                Build.Set(view, "m_" + (kind == "keyboard" ? "keyboardButton" : kind + "Buttons"), new List<Sprite> { Build.Sprite("button_" + kind + "_a"), Build.Sprite("button_" + kind + "_x") });
            }
            Build.Set(view, "m_inputBuyKeyText", Build.Text("Buy_Key", buttons));
            Build.Set(view, "m_inputSwitchToBuyKeyText", Build.Text("Switch_Key", buttons));
            Build.Set(view, "m_switchToSellText", Build.Text("Switch_Label", buttons).gameObject.AddComponent<Polyglot.LocalizedText>());

            Image flipImage = Build.Image("Page_Flip", root, "commerce_page_flip");
            CommercePageFlip flip = flipImage.gameObject.AddComponent<CommercePageFlip>();
            Animator flipAnimator = flip.gameObject.AddComponent<Animator>();
            // These clips are built by hand rather than with Clips because each one needs two
            // events, not one at its end.
            List<AnimationClip> flips = new List<AnimationClip>();
            foreach (string trigger in new[] { "Flip_Page_Up", "Flip_Page_Down" })
            {
                // Each clip is named by its trigger and lasts 0.5 s. EndMaskAnim fires at 0.3 s,
                // partway through, and EndAnim fires at 0.5 s, the clip's last moment.
                AnimationClip clip = new AnimationClip { name = trigger, length = 0.5f };
                clip.AddEvent(new AnimationEvent { time = 0.3f, functionName = "EndMaskAnim" });
                clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "EndAnim" });
                flips.Add(clip);
            }
            // The controller holds only these two clips.
            flipAnimator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = flips.ToArray() };
            Build.Set(view, "m_commercePageFlip", flip);
            Build.Set(view, "m_pageFlip", flipAnimator);

            // Two pages each for buying and selling: Buy_Page_0, Buy_Page_1, Sell_Page_0 and
            // Sell_Page_1. All four get the same flip, and at five goods a page each mode holds up
            // to ten goods.
            foreach (string mode in new[] { "Buy", "Sell" })
            {
                for (int page = 0; page < 2; page++)
                {
                    Build.AddTo(view, mode == "Buy" ? "m_commercePages" : "m_commerceSellingPages", CommercePage(mode + "_Page_" + page, root, flip));
                }
            }
            // Three floating-price objects, Floating_Price_0 to Floating_Price_2, each with a
            // child Animator named Floating_Text.
            for (int i = 0; i < 3; i++)
            {
                CommerceFloatingText floating = Build.Add<CommerceFloatingText>("Floating_Price_" + i, root);
                floating.gameObject.AddComponent<RectTransform>();
                Build.Add<Animator>("Floating_Text", floating.transform);
                Build.AddTo(view, "m_prefabsFloatingText", floating);
            }
            // Sound events are given as path strings, and the controller gets its buy and sell
            // sounds the same way.
            Build.Set(view, "m_openCommerceInterfaceSound", "event:/UI/Commerce/Open");
            Build.Set(view, "m_closeCommerceInterfaceSound", "event:/UI/Commerce/Close");
            Build.Set(view, "m_flipPageSound", "event:/UI/Commerce/FlipPage");
            Build.Set(view, "m_moveSound", "event:/UI/Commerce/Move");

            // The controller gets the model from Manager and the view filled above, and only after
            // both are set is it handed to the UIManager.
            CommerceController controller = Build.Add<CommerceController>("CommerceController", root);
            Build.Set(controller, "m_commerceModel", Manager<CommerceModel>(scene));
            Build.Set(controller, "m_commerceView", view);
            Build.Set(controller, "m_buyObjectSound", "event:/UI/Commerce/Buy");
            Build.Set(controller, "m_sellObjectSound", "event:/UI/Commerce/Sell");
            Build.Set(scene.UIManager, "m_commerceController", controller);
        }

        /// <summary>The warehouse: the owned goods on the shop's pages, with the money and the things bought today.</summary>
        private static void BuildWarehouse(Persistent scene)
        {
            // The warehouse reuses the shop's background and highlight sprites, five row anchors
            // and two pages, but has no owner, tag, key prompts or page flip.
            Transform root = Build.Rect("Warehouse", scene.Canvas).transform;
            WarehouseView view = root.gameObject.AddComponent<WarehouseView>();
            Build.Set(view, "m_bgImage", Build.Image("Warehouse_Background", root, "commerce_background"));
            Build.Set(view, "m_basePageImage", Build.Image("Base_Page", root, "warehouse_page"));
            // This view's field is spelled differently from the shop view's highlight field, and
            // each string has to match its own view.
            Build.Set(view, "m_selectedObjHighlightImg", Build.Image("Highlight", root, "commerce_highlight"));
            for (int i = 0; i < 5; i++)
            {
                Build.AddTo(view, "m_selectionPositions", Build.Rect("Row_" + i, root));
            }
            for (int page = 0; page < 2; page++)
            {
                // A null flip, because the warehouse pages have no page-flip component.
                CommercePage warehousePage = CommercePage("Page_" + page, root, null);
                Build.AddTo(view, "m_warehousePages", warehousePage);
            }
            CanvasGroup money = Build.Group("Money", root);
            Build.Set(view, "m_moneyValueTextCanvasGroup", money);
            Build.Set(view, "m_moneyValueText", Build.Text("Money_Value", money.transform));
            Build.Set(view, "m_thingsBoughtTodayCanvasGroup", BoughtToday(root, view));
            Build.Set(view, "m_openWarehouseInterfaceSound", "event:/UI/Warehouse/Open");
            Build.Set(view, "m_closeWarehouseInterfaceSound", "event:/UI/Warehouse/Close");
            // The flip and move sounds are the shop's events.
            Build.Set(view, "m_flipPageSound", "event:/UI/Commerce/FlipPage");
            Build.Set(view, "m_moveSound", "event:/UI/Commerce/Move");

            // Unlike the shop controller, this controller is given only the view here, with no
            // model.
            WarehouseController controller = Build.Add<WarehouseController>("WarehouseController", root);
            Build.Set(controller, "m_warehouseView", view);
            Build.Set(scene.UIManager, "m_warehouseController", controller);
        }

        /// <summary>A page of five goods: image, name, quantity and price, with the dividers between them.</summary>
        private static CommercePage CommercePage(string name, Transform parent, CommercePageFlip flip)
        {
            // The CommercePage component sits on the page's CanvasGroup object, with the goods as
            // its children.
            CanvasGroup group = Build.Group(name, parent);
            CommercePage page = group.gameObject.AddComponent<CommercePage>();
            Build.Set(page, "m_commercePageFlip", flip);
            // Dividers go only between goods: i from 0 to 3 adds Divider_0 to Divider_3, four for
            // five goods, and none after the last.
            for (int i = 0; i < 5; i++)
            {
                CommerceObject good = Build.Add<CommerceObject>("Good_" + i, group.transform);
                good.gameObject.AddComponent<RectTransform>();
                Build.Set(good, "m_objectImage", Build.Image("Image", good.transform));
                Build.Set(good, "m_priceHighlightImage", Build.Image("Price_Highlight", good.transform));
                Text goodName = Build.Text("Name", good.transform);
                Build.Set(good, "m_nameText", goodName);
                // The name object carries both the plain Text and a LocalizedText, and the good is
                // given both.
                Build.Set(good, "m_localizedNameText", goodName.gameObject.AddComponent<Polyglot.LocalizedText>());
                Build.Set(good, "m_quantityText", Build.Text("Quantity", good.transform));
                Build.Set(good, "m_buyValueText", Build.Text("Price", good.transform));
                // The currency text is the fixed "£", with no localization attached.
                Build.Set(good, "m_buyText", Build.Text("Currency", good.transform, "£"));
                Build.AddTo(page, "m_commerceObjects", good);
                if (i < 4)
                {
                    Build.AddTo(page, "m_dividers", Build.Image("Divider_" + i, group.transform).gameObject);
                }
            }
            return page;
        }

        /// <summary>The ten boxes that count the things bought today (the day's limit), each with its animator.</summary>
        private static CanvasGroup BoughtToday(Transform parent, Component view)
        {
            CanvasGroup group = Build.Group("Bought_Today", parent);
            // Ten boxes, Bought_0 to Bought_9, each appended in order, so list index i is box i.
            // The view parameter is a plain Component, so both CommerceView and WarehouseView can
            // be passed.
            for (int i = 0; i < 10; i++)
            {
                Image box = Build.Image("Bought_" + i, group.transform, "commerce_bought_box");
                Build.AddTo(view, "m_animatorBoxesThingsBought", box.gameObject.AddComponent<Animator>());
            }
            return group;
        }
    }
}
