/*
 * Builds the notebook and map screens under the scene's canvas. BuildNotebook lays out nine
 * mission title slots, three note slots, a scroll text and the bumper prompts. It also sets the
 * finished sprite on each mission's data and connects a NotebookController to the view, the scroll
 * text and the NotebookModel from Manager. BuildMap takes the teleport data from the MapModel
 * first, because it needs that data to make one token per map node, each placed at its quadrant's
 * position. It then builds the place list, the key and zoom prompts, the zoom curves, the wallet
 * and the pushpin, and connects a MapController to the same data, view and model. Both builders
 * end by handing their controller to scene.UIManager.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Environment;
using Unwilling.ScriptableObjects;
using Unwilling.UI;
using Unwilling.UI.Map;
using Unwilling.UI.Notebook;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>The notebook: nine mission titles a page, the selected mission's notes three a page.</summary>
        private static void BuildNotebook(Persistent scene, DocumentScrollTextSO scrollText)
        {
            Transform root = Build.Rect("Notebook", scene.Canvas).transform;
            NotebookView view = root.gameObject.AddComponent<NotebookView>();
            Build.Set(view, "m_bgImage", Build.Image("Notebook_Background", root, "notebook_background"));
            Build.Set(view, "m_basePageImage", Build.Image("Notebook_Pages", root, "notebook_pages"));
            Build.Set(view, "m_UpArrowImg", Build.Image("Up_Arrow", root, "arrow_up"));
            Build.Set(view, "m_DownArrowImg", Build.Image("Down_Arrow", root, "arrow_down"));
            Build.Set(view, "m_selectedMissionTitle", Build.Text("Mission_Title", root));
            Build.Set(view, "m_descriptionPageNumber", Build.Text("Page_Number", root));
            // The same scroll object goes to both the view and the controller.
            DocumentScrollText scroll = ScrollText("Notebook_Text", root, scrollText);
            Build.Set(view, "m_documentScrollText", scroll);
            CanvasGroup dividers = Build.Group("Dividers", root);
            Build.Image("Dividers_Image", dividers.transform, "notebook_dividers");
            Build.Set(view, "m_dividersCanvasGroup", dividers);
            // Left gets button_keyboard_lb and Right gets button_keyboard_rb. The images and key
            // texts are appended in the same order, so index 0 is the left bumper in both lists.
            foreach (string side in new[] { "Left", "Right" })
            {
                Image bumper = Build.Image(side + "_Bumper", dividers.transform, "button_keyboard_" + (side == "Left" ? "lb" : "rb"), 0f);
                Build.AddTo(view, "m_shoulderButtonImages", bumper);
                Build.AddTo(view, "m_buttonKeyboardKeyText", Build.Text("Key", bumper.transform));
            }
            // Seven sprites in order: one keyboard bumper first, then the LB and RB pair for xbox,
            // for sony and for switch, at indexes 1 to 6.
            Build.Set(view, "m_buttonControllerSprites", new[] { "keyboard_bumper", "xbox_lb", "xbox_rb", "sony_lb", "sony_rb", "switch_lb", "switch_rb" }
                .Select(s => Build.Sprite("button_" + s)).ToList());

            // Three note slots, each with a text and two divider images, one of them named
            // Below_Divider.
            for (int i = 0; i < 3; i++)
            {
                NotebookDescriptions description = Build.Add<NotebookDescriptions>("Note_" + i, root);
                description.gameObject.AddComponent<RectTransform>();
                Build.Set(description, "m_missionDescriptionText", Build.Text("Text", description.transform));
                Build.Set(description, "m_dividerImage", Build.Image("Divider", description.transform, "notebook_divider"));
                Build.Set(description, "m_belowDivider", Build.Image("Below_Divider", description.transform, "notebook_divider"));
                Build.AddTo(view, "m_selectedMissionDescription", description);
            }
            // Nine title slots; a title shows at size 28 in a dark brown when normal and at size
            // 32 in black when highlighted.
            for (int i = 0; i < 9; i++)
            {
                CanvasGroup missionGroup = Build.Group("Mission_" + i, root);
                NotebookMission mission = missionGroup.gameObject.AddComponent<NotebookMission>();
                Build.Set(mission, "m_updateIconImage", Build.Image("Unread", missionGroup.transform, "notebook_unread"));
                Build.Set(mission, "m_finishedMisionImage", Build.Image("Finished", missionGroup.transform));
                Build.Set(mission, "m_missionText", Build.Text("Title", missionGroup.transform));
                Build.Set(mission, "m_normalFontSize", 28);
                Build.Set(mission, "m_highlightFontSize", 32);
                Build.Set(mission, "m_normalColorText", new Color(0.3f, 0.25f, 0.2f));
                Build.Set(mission, "m_highLightColorText", Color.black);
                Build.AddTo(view, "m_notebookMissions", mission);
            }
            Build.Set(view, "m_openNotebookInterfaceSound", "event:/UI/Notebook/Open");
            Build.Set(view, "m_closeNotebookInterfaceSound", "event:/UI/Notebook/Close");
            Build.Set(view, "m_moveMarquerNotebookInterfaceSound", "event:/UI/Notebook/Move");

            // This assigns the finished sprite to every mission in scene.Missions, changing the
            // data entries the scene holds. Every mission gets the same sprite.
            foreach (MissionsDataSO.MissionData mission in scene.Missions.MissionsData)
            {
                mission.misionFinishedImg = Build.Sprite("mission_finished");
            }

            // The model from Manager receives its update sound before the controller is given the
            // model.
            NotebookModel model = Manager<NotebookModel>(scene);
            Build.Set(model, "m_updateNotificationNotebookInterfaceSound", "event:/UI/Notebook/Updated");
            NotebookController controller = Build.Add<NotebookController>("NotebookController", root);
            Build.Set(controller, "m_notebookModel", model);
            Build.Set(controller, "m_notebookView", view);
            Build.Set(controller, "m_documentScrollText", scroll);
            Build.Set(controller, "m_nextPageNotebookInterfaceSound", "event:/UI/Notebook/Page");
            Build.Set(scene.UIManager, "m_notebookController", controller);
        }

        /// <summary>
        /// The map: the city's image with a token for each place and for the player, the list of places unlocked,
        /// the pushpin on the selected place, the wallet and the price of the trip.
        /// </summary>
        private static void BuildMap(Persistent scene)
        {
            // The model is fetched first because its MapTeleportDataSO drives the token loop below
            // and is also given to the controller.
            MapModel model = Manager<MapModel>(scene);
            MapTeleportDataSO data = model.MapTeleportDataSO;

            Transform root = Build.Rect("Map", scene.Canvas).transform;
            MapView view = root.gameObject.AddComponent<MapView>();
            Build.Set(view, "m_bgImage", Build.Image("Map_Background", root, "map_background"));
            Image map = Build.Image("City_Map", root, "map_city");
            Build.Set(view, "m_basePageImage", map);
            // One token per node, named Place_ plus its quadrantName, placed under the city map
            // image so its local position is measured in the map's space.
            foreach (MapTeleportDataSO.TeleportNode node in data.MapNodes)
            {
                // Each node's quadrantName must have a matching entry in HenryPosition. If none
                // matches, Find returns the default value before the position is read.
                CanvasGroup token = Build.Group("Place_" + node.quadrantName, map.transform);
                // The place's token where the map shows the player in that quadrant
                token.transform.localPosition = data.HenryPosition.Find(h => h.quadrantName == node.quadrantName).henryPositionInMap;
                MapPosition position = token.gameObject.AddComponent<MapPosition>();
                // The token is stored by its RectTransform, not by its Image.
                Build.Set(position, "m_positionTokenImage", Build.Image("Token", token.transform, "map_place_token").rectTransform);
                Build.Set(position, "m_backGlowOne", Build.Image("Glow_1", token.transform, "map_glow", 0f));
                Build.Set(position, "m_backGlowTwo", Build.Image("Glow_2", token.transform, "map_glow", 0f));
                Build.Set(position, "m_frontTokenShine", Build.Image("Shine", token.transform, "map_shine", 0f));
                Build.AddTo(view, "m_mapPositions", position);
            }
            // The player token also sits under the map image, in the same space as the place
            // tokens.
            Image player = Build.Image("Player_Token", map.transform);
            Build.Set(view, "m_characterPositionImage", player.rectTransform);
            Build.Set(view, "m_characterMapTokenImage", player);
            // The array puts map_player_male at index 0 and map_player_female at index 1, the same
            // order as the shop portraits.
            Build.Set(view, "m_characterGenderSprites", new[] { Build.Sprite("map_player_male"), Build.Sprite("map_player_female") });

            Image names = Build.Image("Places_Panel", root, "map_places_panel");
            Build.Set(view, "m_bgNamesImage", names);
            Build.Set(view, "m_namesTitleSeparatorImage", Build.Image("Separator", names.transform, "map_separator"));
            Build.Set(view, "m_namesTitleText", Build.Text("Places_Title", names.transform, "", "GAME_UI_MAP_PLACES"));
            Build.Set(view, "m_upArrowImg", Build.Image("Up_Arrow", names.transform, "arrow_up"));
            Build.Set(view, "m_downArrowImg", Build.Image("Down_Arrow", names.transform, "arrow_down"));
            // Nine place-name slots, with the same font sizes and colors as the notebook's mission
            // titles.
            for (int i = 0; i < 9; i++)
            {
                CanvasGroup placeGroup = Build.Group("Place_Name_" + i, names.transform);
                MapPlaceName placeName = placeGroup.gameObject.AddComponent<MapPlaceName>();
                // The Text and its LocalizedText share one object, and the place name is given
                // both.
                Text text = Build.Text("Name", placeGroup.transform);
                Build.Set(placeName, "m_placeText", text);
                Build.Set(placeName, "m_localizedPlaceText", text.gameObject.AddComponent<Polyglot.LocalizedText>());
                Build.Set(placeName, "m_normalFontSize", 28);
                Build.Set(placeName, "m_highlightFontSize", 32);
                Build.Set(placeName, "m_normalColorText", new Color(0.3f, 0.25f, 0.2f));
                Build.Set(placeName, "m_highLightColorText", Color.black);
                Build.AddTo(view, "m_mapPlaceLateralName", placeName);
            }

            Image button = Build.Image("Button_Y", root, "button_keyboard_y");
            button.gameObject.AddComponent<LockUIElementPosition>();
            Build.Set(view, "m_buttonImage", button);
            Build.Set(view, "m_buttonKeyboardKeyText", Build.Text("Key", button.transform));
            // The Y button has two sprite sets, one for exploring and one for travelling.
            Build.Set(view, "m_buttonExploreSprites", ButtonSprites("y_explore"));
            Build.Set(view, "m_buttonTravelSprites", ButtonSprites("y_travel"));

            CanvasGroup scrollLabel = Build.Group("Scroll_Label", root);
            Build.Set(view, "m_scrollLabelControls", scrollLabel.GetComponent<RectTransform>());
            Build.Set(view, "m_mapMovementLabelCanvasGroup", scrollLabel);
            Build.Set(view, "m_mapMovementControlKey", Build.Image("Arrows", scrollLabel.transform, "button_keyboard_arrows"));
            CanvasGroup zoomLabel = Build.Group("Zoom_Label", root);
            Build.Set(view, "m_zoomLabelControls", zoomLabel.GetComponent<RectTransform>());
            Build.Set(view, "m_mapZoomLabelCanvasGroup", zoomLabel);
            Build.Set(view, "m_mapZoomControlKey", Build.Image("Bumpers", zoomLabel.transform, "button_keyboard_bumpers"));
            Build.Set(view, "m_righJoystickLabelImage", Build.Image("Zoom_Icon", zoomLabel.transform, "map_zoom"));
            Build.Set(view, "m_rightJoysticImage", Build.Image("Right_Stick", zoomLabel.transform, "button_right_stick", 0f));
            // Two zoom sprites passed as a method group: map_zoom_stick first, then map_zoom_keys.
            Build.Set(view, "m_joystickZoomSprite", new[] { "map_zoom_stick", "map_zoom_keys" }.Select(Build.Sprite).ToList());
            // Two key texts, Zoom_In_Key then Zoom_Out_Key, appended in that order.
            foreach (string key in new[] { "Zoom_In_Key", "Zoom_Out_Key" })
            {
                Build.AddTo(view, "m_buttonKeyboardZoom", Build.Text(key, zoomLabel.transform));
            }
            // Each keypoint field gets two new rects, Shown then Navigating. The names repeat
            // across the two fields, but each field gets its own objects.
            foreach (string field in new[] { "m_scrollLabelAnimationKeypoints", "m_zoomLabelAnimationKeypoints" })
            {
                Build.AddTo(view, field, Build.Rect("Shown", root), Build.Rect("Navigating", root));
            }
            // Four transition keypoints, Transition_0 to Transition_3, in index order.
            for (int i = 0; i < 4; i++)
            {
                Build.AddTo(view, "m_transitionToNavigationAnimationKeypoints", Build.Rect("Transition_" + i, root));
            }
            // Two keys for each curve: at time 0.435, X is 600 and Y is 900; at time 1, X is 1556
            // and Y is 2200. Both curves cover the same time range.
            Build.Set(view, "m_curveEquationForZoomX", new AnimationCurve(new Keyframe(0.435f, 600f), new Keyframe(1f, 1556f)));
            Build.Set(view, "m_curveEquationForZoomY", new AnimationCurve(new Keyframe(0.435f, 900f), new Keyframe(1f, 2200f)));

            CanvasGroup wallet = Build.Group("Wallet", root);
            Build.Image("Wallet_Image", wallet.transform, "map_wallet");
            Build.Set(view, "m_moneyWallet", wallet);
            Build.Set(view, "m_moneyAmountText", Build.Text("Money", wallet.transform));
            // The price tag is a child of the wallet, so the wallet group's alpha also applies to
            // it.
            CanvasGroup priceTag = Build.Group("Price_Tag", wallet.transform);
            Build.Image("Price_Tag_Image", priceTag.transform, "map_price_tag");
            Build.Set(view, "m_moneyTag", priceTag);
            Build.Set(view, "m_moneyCostTravelingText", Build.Text("Price", priceTag.transform));

            CanvasGroup pin = Build.Group("Pushpin", root);
            MapPushpin pushpin = pin.gameObject.AddComponent<MapPushpin>();
            Build.Set(pushpin, "m_canvasGroup", pin);
            Image pinImage = Build.Image("Pin", pin.transform, "map_pushpin");
            Build.Set(pushpin, "m_pushpinImage", pinImage);
            Build.Set(pushpin, "m_pushpinShadowImage", Build.Image("Pin_Shadow", pin.transform, "map_pushpin_shadow"));
            Build.Set(pushpin, "m_pushpinMarkImage", Build.Image("Pin_Mark", pin.transform, "map_pushpin_mark"));
            // Pin_Raised is a separate rect under the pin group, apart from the pin image.
            Build.Set(pushpin, "m_pushpinMovementPosition", Build.Rect("Pin_Raised", pin.transform));
            // The pushpin gets the pin's Image above and its RectTransform here.
            Build.Set(pushpin, "m_pushpinRectTransform", pinImage.rectTransform);
            Build.Set(view, "m_mapPushpin", pushpin);

            Build.Set(view, "m_openMapInterfaceSound", "event:/UI/Map/Open");
            Build.Set(view, "m_closeMapInterfaceSound", "event:/UI/Map/Close");
            Build.Set(view, "m_raisePinInMap", "event:/UI/Map/RaisePin");
            Build.Set(view, "m_lowerPinInMap", "event:/UI/Map/LowerPin");
            Build.Set(view, "m_moveCursorInMap", "event:/UI/Map/Move");

            // The controller gets the same teleport data and model used to build the tokens, and
            // the sound of its carriage event.
            MapController controller = Build.Add<MapController>("MapController", root);
            Build.Set(controller, "m_mapTeleportDataSO", data);
            Build.Set(controller, "m_mapView", view);
            Build.Set(controller, "m_mapModel", model);
            Build.Set(controller, "m_carriageSound", "event:/SFX/Carriage");
            Build.Set(scene.UIManager, "m_mapController", controller);
        }
    }
}
