/*
 * Drives the world-map screen: it fades its layers in and out with DOTween tweens, pans and zooms
 * the map image from player input, and runs a nine-slot side list of place names whose selection
 * pans the map to that place. SetMapViewData fills the position and place lists. ShowMapInterface
 * and HideMapInterface open and close the screen; each stores its callback in one shared field and
 * invokes it when the last tween in its chain completes. StartNavigation enters navigation mode,
 * which moves the side panels and puts the pushpin onto the map, and StopNavigation leaves it.
 * Controller changes arrive through an input-manager event and swap the button sprites and key
 * labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using FMODUnity;
using Unwilling.Character;
using Unwilling.Input;
using Unwilling.Save;
using Unwilling.ScriptableObjects;
using Unwilling.Utils;
using ControllerType = Rewired.ControllerType;
using InterfaceState = Unwilling.Input.InputRewiredManager.InterfaceState;

namespace Unwilling.UI.Map
{
	/// <summary>
	/// Its own RectTransform becomes the pushpin's parent whenever navigation mode is not active.
	/// </summary>
	public class MapView: MonoBehaviour
	{
		#region PRIVATE_INSPECTOR_DATA
		/// <summary>
		/// Callback of the current show or hide. Each call overwrites it, so a hide started before
		/// a show finishes replaces the show's callback.
		/// </summary>
		private UIExtensions.UIAnimComplete animComplete;
		[Header("Interface data")]
		private RectTransform m_canvasRectTransform;

		[SerializeField]
		private Image m_bgImage, m_basePageImage;
		/// <summary>
		/// Taken from m_basePageImage in Init. It is panned and scaled, and it is the pushpin's
		/// parent while navigating.
		/// </summary>
		private RectTransform m_mapImagenRectTransf;
		/// <summary>
		/// Read in Init and restored by every ShowMapInterface, so zoom left over from a previous
		/// visit is discarded.
		/// </summary>
		private Vector3 m_mapImagenRectTransfInitialLocalScale;

		[SerializeField]
		private Image m_bgNamesImage, m_namesTitleSeparatorImage;
		[SerializeField]
		private Text m_namesTitleText;
		private RectTransform m_bgNamesImageRectTransf;

		[SerializeField]
		private Image m_buttonImage, m_mapMovementControlKey;
		[SerializeField]
		private CanvasGroup m_mapMovementLabelCanvasGroup;
		[SerializeField]
		private Image m_mapZoomControlKey;
		[SerializeField]
		private CanvasGroup m_mapZoomLabelCanvasGroup;
		[SerializeField]
		private Image m_righJoystickLabelImage, m_rightJoysticImage;
		[SerializeField]
		private Text m_buttonKeyboardKeyText;
		[SerializeField]
		private Image m_upArrowImg, m_downArrowImg;

		[Header("Wallet data")]
		[SerializeField]
		private CanvasGroup m_moneyWallet;
		private RectTransform m_moneyWalletRectTransf;

		[SerializeField]
		private Text m_moneyAmountText;
		[SerializeField]
		private CanvasGroup m_moneyTag;
		[SerializeField]
		private Text m_moneyCostTravelingText;

		[Header("Visual control feedback")]
		[SerializeField]
		private RectTransform m_scrollLabelControls;
		[SerializeField]
		private RectTransform m_zoomLabelControls;
		private Vector2 resolution;

		[Header("Other data")]
		[SerializeField]
		private RectTransform m_characterPositionImage;
		[SerializeField]
		private Image m_characterMapTokenImage;
		[SerializeField]
		private Sprite[] m_characterGenderSprites;
		[SerializeField]
		private MapPushpin m_mapPushpin;
		private RectTransform m_pushPinRectTransform;

		private bool m_hasPlayerMoved;
		private bool m_isNavigatingMap;

		/// <summary>
		/// Limits for the map's local y position, applied as plus or minus this value.
		/// StartNavigation resets it, and each zoom step recomputes it from
		/// m_curveEquationForZoomY.
		/// </summary>
		private float m_botMapBound;
		/// <summary>
		/// Same as m_botMapBound for x, recomputed from m_curveEquationForZoomX.
		/// </summary>
		private float m_leftMapBound;

		/// <summary>
		/// Maps the map image's x scale (kept within .435 to 1) to m_leftMapBound, so the pan limit
		/// follows the zoom level.
		/// </summary>
		[SerializeField]
		private AnimationCurve m_curveEquationForZoomX;
		[SerializeField]
		private AnimationCurve m_curveEquationForZoomY;
		[SerializeField]
		private List<Sprite> m_joystickZoomSprite = new List<Sprite>();
		[SerializeField]
		private List<Text> m_buttonKeyboardZoom = new List<Text>();
		/// <summary>
		/// Every switch indexes these with 0 for KEYBOARD and 1 to 3 for XBOX, SONY and NINTENDO.
		/// Explore sprites show while navigating and travel sprites show otherwise.
		/// </summary>
		[SerializeField]
		private List<Sprite> m_buttonExploreSprites = new List<Sprite>(), m_buttonTravelSprites = new List<Sprite>();
		/// <summary>
		/// Two positions each: [0] is used when navigation stops and [1] when it starts.
		/// </summary>
		[SerializeField]
		private List<RectTransform> m_scrollLabelAnimationKeypoints = new List<RectTransform>();
		[SerializeField]
		private List<RectTransform> m_zoomLabelAnimationKeypoints = new List<RectTransform>();

		[Header("Sounds")]
		[EventRef]
		[SerializeField]
		private string m_openMapInterfaceSound;
		[EventRef]
		[SerializeField]
		private string m_closeMapInterfaceSound;
		[EventRef]
		[SerializeField]
		private string m_raisePinInMap;
		[EventRef]
		[SerializeField]
		private string m_lowerPinInMap;
		[EventRef]
		[SerializeField]
		private string m_moveCursorInMap;
		#endregion
		#region OTHER_DATA
		/// <summary>
		/// Shown on the money tag when the pin lands. The value -1 shows the player's name at a
		/// smaller font instead of a cost.
		/// </summary>
		private int m_helperTravelMoneyCost;

		/// <summary>
		/// Starts as HIDDEN, the enum's zero value. SHOWN is set only at the end of
		/// ShowMapInterface's chain, and it decides whether keyboard labels fade in on a controller
		/// change.
		/// </summary>
		private MapView.MapViewState m_mapViewState;

		/// <summary>
		/// Highlighted slot in the side list, from 0 to m_maxAmountOfNodesShow - 1. It equals
		/// m_indexSelectedMapNode minus the first place index of the visible window.
		/// </summary>
		private int m_currentHighlightedNode;
		/// <summary>
		/// Index of the selected place in m_mapPlacesToShow.
		/// </summary>
		private int m_indexSelectedMapNode;

		private Unwilling.Input.InputRewiredManager.InterfaceState m_currentControllerInterface;

		/// <summary>
		/// Rewired player 0, fetched only in ChangeMapButtons. The keyboard branches of
		/// StartNavigation and StopNavigation read it.
		/// </summary>
		private Rewired.Player m_player;

		[SerializeField]
		private float m_mapMovementSpeedX = 1;
		[SerializeField]
		private float m_mapMovementSpeedY = 1;
		[SerializeField]
		private float m_mapMovementSpeedSmoothing = .1f;
		/// <summary>
		/// SmoothDamp state: this eased velocity, the velocity reference SmoothDamp updates, and
		/// the normalized input direction it eases toward.
		/// </summary>
		private Vector2 m_mapMovementCurrentSpeed = Vector2.zero;
		private Vector2 m_mapMovementSmoothDampSpeed = Vector2.zero;
		private Vector2 m_mapMovementTargetSpeed = Vector2.zero;

		[SerializeField]
		private float m_mapZoomSpeed = 10f;
		#endregion
		#region SCRIPTABLEOBJECT_DATA
		/// <summary>
		/// [0] and [2] are the names panel positions for starting and stopping navigation; [1] and
		/// [3] are the wallet positions for the same.
		/// </summary>
		[SerializeField]
		private List<RectTransform> m_transitionToNavigationAnimationKeypoints = new List<RectTransform>();
		/// <summary>
		/// Each entry's placeIndex selects the entry in m_mapPositions that the map pans to.
		/// </summary>
		private List<MapModel.MapPlacesDataView> m_mapPlacesToShow = new List<MapModel.MapPlacesDataView>();
		#endregion
		#region SAVE_DATA
		[SerializeField]
		private List<MapPlaceName> m_mapPlaceLateralName = new List<MapPlaceName>();
		[SerializeField]
		private List<MapPosition> m_mapPositions = new List<MapPosition>();
		/// <summary>
		/// ShowHenryLocation matches these against the location name to place the character token.
		/// </summary>
		private List<MapTeleportDataSO.HenryMapRelativePosition> m_henryPositions = new List<MapTeleportDataSO.HenryMapRelativePosition>();
		#endregion
		#region CONSTANTS
		private float m_fadeDuration = .7f;
		private float m_movementDuration = 1f;
		/// <summary>
		/// Number of side-list slots visible at once; scrolling shifts a window of this size over
		/// m_mapPlacesToShow.
		/// </summary>
		private int m_maxAmountOfNodesShow = 9;
		#endregion
		#region MONOBEHAVIOUR_METHODS
		private void Awake()
		{
			// Keeps the button sprites and key labels in step with the active controller type.
			Unwilling.Input.InputRewiredManager.EvChangeInterfaceButtons += ChangeMapButtons;
		}

		private void Start()
		{
			// The rect transforms Init caches stay unset until Start has run.
			Init();
		}

		private void LateUpdate()
		{
			if (resolution.x != Screen.width || resolution.y != Screen.height)
			{
				resolution.x = Screen.width;
				resolution.y = Screen.height;
			}
		}
		#endregion
		#region PUBLIC_METHODS
		/// <summary>
		/// The character token and its gender sprite are placed first and the page layers fade in.
		/// Only after the .3 s background fade does the map pan to the token and the side list fill
		/// from place 0. The slot fades follow, then slot 0 is highlighted, then the pushpin fades
		/// in; its completion sets SHOWN and invokes the callback.
		/// </summary>
		public void ShowMapInterface(string henryLocation, UIExtensions.UIAnimComplete callback)
		{
			animComplete = callback;
			// Zoom and both counters are reset, so the list and the highlight start at the first
			// place.
			m_mapImagenRectTransf.localScale = m_mapImagenRectTransfInitialLocalScale;
			m_currentHighlightedNode = 0;
			m_indexSelectedMapNode = 0;
			RuntimeManager.PlayOneShot(m_openMapInterfaceSound);
			ShowHenryLocation(henryLocation);
			// Sprite 0 is used for a male player, sprite 1 otherwise.
			if (SaveGameManager.Instance.IsPlayerMale) {
				m_characterMapTokenImage.sprite = m_characterGenderSprites[0];
			} else {
				m_characterMapTokenImage.sprite = m_characterGenderSprites[1];
			}
			m_basePageImage.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
			m_bgNamesImage.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
			m_bgImage.DOFade(1f, .3f).SetEase(Ease.InOutSine).OnComplete(() => {
				MoveMapToToPlayerToken();
				SetLateralMapPlaceNames(0);
				m_buttonImage.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
				m_namesTitleText.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
				m_namesTitleSeparatorImage.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
				m_mapMovementLabelCanvasGroup.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
				m_mapZoomLabelCanvasGroup.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
				m_moneyWallet.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine);
				// Key labels are text and fade in only while the keyboard is active; gamepad
				// states leave them hidden.
				if (m_currentControllerInterface == Unwilling.Input.InputRewiredManager.InterfaceState.KEYBOARD)
				{
					m_buttonKeyboardKeyText.DOFade(1f, .1f);
					for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
					{
						m_buttonKeyboardZoom[i].DOFade(1f, .1f);
					}
				}
				// ShowNamePlaces calls back once the last visible slot has faded. With an empty
				// place list no slot calls back, so this chain does not reach SHOWN.
				ShowNamePlaces(0, () => {
					HighlightCurrentText(m_currentHighlightedNode);
					m_mapPushpin.FadeToAlpha(1f, .3f, () => {
						m_mapViewState = MapView.MapViewState.SHOWN;
						animComplete();
					});
				});
			});
		}

		/// <summary>
		/// Closes in two stages. Names, arrows, pushpin and labels fade over .2 s. When the names
		/// background is done, the token and page fade; when the background is gone, the state
		/// becomes HIDDEN, the callback runs and is cleared, StartNavigation restores the
		/// navigation layout and the pushpin goes back to its start.
		/// </summary>
		public void HideMapInterface(UIExtensions.UIAnimComplete callback)
		{
			animComplete = callback;
			RuntimeManager.PlayOneShot(m_closeMapInterfaceSound);
			// ShowMapInterface resets the highlight counter to 0 without unhighlighting, so the
			// old slot is cleared here.
			UnhighlightCurrentText(m_currentHighlightedNode);
			foreach (MapPosition position in m_mapPositions)
			{
				position.FadeToAlpha(0f, .2f);
			}
			foreach (MapPlaceName placeName in m_mapPlaceLateralName)
			{
				placeName.FadeToAlpha(0f, .2f);
			}
			ActivateTopArrow(false);
			ActivateBottomArrow(false);
			m_mapPushpin.FadeToAlpha(0f, .2f);
			m_moneyWallet.DOFade(0f, m_fadeDuration).SetEase(Ease.InOutSine);
			m_namesTitleText.DOFade(0f, .2f).SetEase(Ease.InOutSine);
			m_namesTitleSeparatorImage.DOFade(0f, .2f).SetEase(Ease.InOutSine);
			m_buttonImage.DOFade(0f, .2f).SetEase(Ease.InOutSine);
			m_mapMovementLabelCanvasGroup.DOFade(0f, .2f).SetEase(Ease.InOutSine);
			m_mapZoomLabelCanvasGroup.DOFade(0f, .2f).SetEase(Ease.InOutSine);
			if (m_currentControllerInterface == Unwilling.Input.InputRewiredManager.InterfaceState.KEYBOARD)
			{
				m_buttonKeyboardKeyText.DOFade(0f, .1f);
				for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
				{
					m_buttonKeyboardZoom[i].DOFade(1f, .1f);
				}
			}
			m_bgNamesImage.DOFade(0f, .2f).SetEase(Ease.InOutSine).OnComplete(() => {
				m_characterPositionImage.GetComponent<Image>().DOFade(0f, .2f).SetEase(Ease.InOutSine);
				m_basePageImage.DOFade(0f, .2f).SetEase(Ease.InOutSine);
				m_bgImage.DOFade(0f, .25f).SetEase(Ease.InOutSine).OnComplete(() => {
					m_mapViewState = MapView.MapViewState.HIDDEN;
					animComplete();
					animComplete = null;
					StartNavigation();
					m_mapPushpin.ResetPosition();
				});
			});
		}

		/// <summary>
		/// Pan bounds return to fixed values, the names panel slides to keypoint 0 and narrows to
		/// .9 width, the control labels move to their [1] keypoints, and the button shows the
		/// explore sprite. The optional callback fires when the wallet reaches its keypoint after
		/// .4 s. This also runs 2 s after Init and at the end of HideMapInterface.
		/// </summary>
		public void StartNavigation(UIExtensions.UIAnimComplete callback = null)
		{
			m_hasPlayerMoved = false;
			m_isNavigatingMap = true;
			// Fixed bounds; the zoom methods replace them from the curves on their next step.
			m_leftMapBound = 1556f;
			m_botMapBound = 2200f;

			// Animations
			m_bgNamesImageRectTransf.DOLocalMove(m_transitionToNavigationAnimationKeypoints[0].localPosition, .4f).SetEase(Ease.InOutBack, 1.3f);
			m_bgNamesImageRectTransf.DOScaleX(.9f, .4f).SetEase(Ease.InOutBack, 3.5f);
			m_scrollLabelControls.DOLocalMove(m_scrollLabelAnimationKeypoints[1].localPosition, .4f).SetEase(Ease.InOutBack, 1.3f);
			m_zoomLabelControls.DOLocalMove(m_zoomLabelAnimationKeypoints[1].localPosition, .4f).SetEase(Ease.InOutBack, 1.3f);
			// Buttons
			switch (m_currentControllerInterface) {
				case InterfaceState.KEYBOARD:
					m_buttonImage.sprite = m_buttonExploreSprites[0];
					// The label comes from Rewired's first keyboard mapping of the "Inventory
					// Button" action, so a rebinding appears the next time this runs.
					m_buttonKeyboardKeyText.text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Inventory Button", true).keyCode.ToString();
					if (m_mapViewState == MapViewState.SHOWN) {
						for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
						{
							m_buttonKeyboardZoom[i].DOFade(1f, .1f);
						}
						m_buttonKeyboardKeyText.DOFade(1f, .1f);
					}
				break;
				case InterfaceState.XBOX:
					m_buttonImage.sprite = m_buttonExploreSprites[1];
					m_buttonKeyboardKeyText.DOFade(0f, .1f);
				break;
				case InterfaceState.SONY:
					m_buttonImage.sprite = m_buttonExploreSprites[2];
					m_buttonKeyboardKeyText.DOFade(0f, .1f);
				break;
				case InterfaceState.NINTENDO:
					m_buttonImage.sprite = m_buttonExploreSprites[3];
					m_buttonKeyboardKeyText.DOFade(0f, .1f);
				break;
			}
			// SetParent keeps the pushpin's world position, and from then on it pans and scales
			// with the map.
			m_pushPinRectTransform.SetParent(m_mapImagenRectTransf);
			m_moneyWalletRectTransf.DOLocalMove(m_transitionToNavigationAnimationKeypoints[1].localPosition, .4f).SetEase(Ease.InOutBack).OnComplete(() => {
				if (callback != null) {
					callback();
				}
			});
		}

		/// <summary>
		/// The map scales back to 1 and pans to the selected place. Only after that .5 s tween do
		/// the panels, labels and wallet return to their travel keypoints, the button switch to the
		/// travel sprite and the pushpin return to the canvas. m_indexSelectedMapNode must be a
		/// valid index into m_mapPlacesToShow.
		/// </summary>
		public void StopNavigation(UIExtensions.UIAnimComplete callback = null)
		{
			m_isNavigatingMap = false;
			m_mapImagenRectTransf.DOScale(1f, .5f).SetEase(Ease.InOutSine);
			// The anchored position is the negated place position: a place at (300, -120) pans the
			// map to (-300, 120), bringing that place under the anchor point.
			m_mapImagenRectTransf.DOAnchorPos((Vector2)(-m_mapPositions[m_mapPlacesToShow[m_indexSelectedMapNode].placeIndex].GetVector2Position()), .5f).SetEase(Ease.InOutSine).OnComplete(() => {
				m_bgNamesImageRectTransf.DOLocalMove(m_transitionToNavigationAnimationKeypoints[2].localPosition, .4f).SetEase(Ease.InOutBack, 1.3f);
				m_scrollLabelControls.DOLocalMove(m_scrollLabelAnimationKeypoints[0].localPosition, .4f).SetEase(Ease.InOutBack, 1.3f);
				m_zoomLabelControls.DOLocalMove(m_zoomLabelAnimationKeypoints[0].localPosition, .4f).SetEase(Ease.InOutBack, 1.3f);
				m_bgNamesImageRectTransf.DOScaleX(1f, .4f).SetEase(Ease.InOutBack, 3.5f);
				// Buttons
				switch (m_currentControllerInterface) {
					case InterfaceState.KEYBOARD:
						m_buttonImage.sprite = m_buttonTravelSprites[0];
						m_buttonKeyboardKeyText.text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Inventory Button", true).keyCode.ToString();
						if (m_mapViewState == MapViewState.SHOWN) {
							for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
							{
								m_buttonKeyboardZoom[i].DOFade(1f, .1f);
							}
							m_buttonKeyboardKeyText.DOFade(1f, .1f);
						}
					break;
					case InterfaceState.XBOX:
						m_buttonImage.sprite = m_buttonTravelSprites[1];
						m_buttonKeyboardKeyText.DOFade(0f, .1f);
						for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
						{
							m_buttonKeyboardZoom[i].DOFade(0f, .1f);
						}
					break;
					case InterfaceState.SONY:
						m_buttonImage.sprite = m_buttonTravelSprites[2];
						m_buttonKeyboardKeyText.DOFade(0f, .1f);
						for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
						{
							m_buttonKeyboardZoom[i].DOFade(0f, .1f);
						}
					break;
					case InterfaceState.NINTENDO:
						m_buttonImage.sprite = m_buttonTravelSprites[3];
						m_buttonKeyboardKeyText.DOFade(0f, .1f);
						for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
						{
							m_buttonKeyboardZoom[i].DOFade(0f, .1f);
						}
					break;
				}
				m_moneyWalletRectTransf.DOLocalMove(m_transitionToNavigationAnimationKeypoints[3].localPosition, .4f).SetEase(Ease.InOutBack, 1.3f);
				// Detached only after the map has settled, so the pushpin stays over the selected
				// place.
				m_pushPinRectTransform.SetParent(m_canvasRectTransform);
				if (callback != null) {
					callback();
				}
			});
		}

		/// <summary>
		/// Pans the map opposite to the input direction with eased speed, then clamps it. The input
		/// is normalized, so a diagonal (1, 1) becomes about (0.71, 0.71) and moves no faster than
		/// a straight push. SmoothDamp eases toward that direction over m_mapMovementSpeedSmoothing
		/// seconds. Each call adds the eased velocity times the per-axis speed, and zero input lets
		/// the leftover velocity decay.
		/// </summary>
		public void MoveMapWithControls(float movementX, float movementY)
		{
			// Only nonzero input marks the player as having moved; the zoom methods pass zero.
			if (movementX != 0 || movementY != 0)
			{
				m_hasPlayerMoved = true;
			}
			m_mapMovementTargetSpeed = new Vector2(movementX, movementY).normalized;
			m_mapMovementCurrentSpeed = Vector2.SmoothDamp(m_mapMovementCurrentSpeed, m_mapMovementTargetSpeed, ref m_mapMovementSmoothDampSpeed, m_mapMovementSpeedSmoothing, float.MaxValue, Time.deltaTime);
			// This is the move map based on player movement
			m_mapImagenRectTransf.localPosition = new Vector3(m_mapImagenRectTransf.localPosition.x + -m_mapMovementCurrentSpeed.x * m_mapMovementSpeedX, m_mapImagenRectTransf.localPosition.y + -m_mapMovementCurrentSpeed.y * m_mapMovementSpeedY, 0f);
			// Keeps the map within plus or minus m_leftMapBound on x and m_botMapBound on y; with
			// a bound of 1556, an x of 1600 becomes 1556.
			m_mapImagenRectTransf.localPosition = new Vector3(Mathf.Clamp(m_mapImagenRectTransf.localPosition.x, -m_leftMapBound, m_leftMapBound), Mathf.Clamp(m_mapImagenRectTransf.localPosition.y, -m_botMapBound, m_botMapBound), 0f);
		}

		/// <summary>
		/// Grows the scale by m_mapZoomSpeed per second, kept within .435 to 1; at speed 10 and a
		/// 0.02 s frame, .5 becomes .7. The bounds are then read from the curves at the new scale,
		/// and the zero-input move re-clamps the position to them.
		/// </summary>
		public void ZoomInMap()
		{
			m_mapImagenRectTransf.localScale = new Vector3(Mathf.Clamp(m_mapImagenRectTransf.localScale.x + m_mapZoomSpeed * Time.deltaTime, .435f, 1f),
			                                               Mathf.Clamp(m_mapImagenRectTransf.localScale.y + m_mapZoomSpeed * Time.deltaTime, .435f, 1f),
			                                               m_mapImagenRectTransf.localScale.z);
			m_leftMapBound = m_curveEquationForZoomX.Evaluate(m_mapImagenRectTransf.localScale.x);
			m_botMapBound = m_curveEquationForZoomY.Evaluate(m_mapImagenRectTransf.localScale.y);
			MoveMapWithControls(0f, 0f);
		}
		/// <summary>
		/// Same as ZoomInMap with the step subtracted; at the .435 floor, further calls leave the
		/// scale unchanged.
		/// </summary>
		public void ZoomOutMap()
		{
			m_mapImagenRectTransf.localScale = new Vector3(Mathf.Clamp(m_mapImagenRectTransf.localScale.x - m_mapZoomSpeed * Time.deltaTime, .435f, 1f),
			                                               Mathf.Clamp(m_mapImagenRectTransf.localScale.y - m_mapZoomSpeed * Time.deltaTime, .435f, 1f),
			                                               m_mapImagenRectTransf.localScale.z);
			m_leftMapBound = m_curveEquationForZoomX.Evaluate(m_mapImagenRectTransf.localScale.x);
			m_botMapBound = m_curveEquationForZoomY.Evaluate(m_mapImagenRectTransf.localScale.y);
			MoveMapWithControls(0f, 0f);
		}


		/// <summary>
		/// With 12 places, moving down from slot 8 at place 8 makes both counters 9. Place 9
		/// exists, so the slot stays 8, the window starts at place 1 (9 - 8) and slot 8 shows place
		/// 9. From place 11 the index reaches 12, so slot 8 is unhighlighted and both counters and
		/// the window reset to 0. The callback runs immediately, not after the pan.
		/// </summary>
		public void SelectNextPlace(UIExtensions.UIAnimComplete callback = null)
		{
			// Sum to current highlighted text
			m_currentHighlightedNode++;
			m_indexSelectedMapNode++;
			// if the current highlighted text is greater/equal that the max amount of labels that can be shown at the time and the current highlighted text is greater/equal than the amount
			// of text that can be highlighted based on how many map places are there
			if (m_currentHighlightedNode >= m_maxAmountOfNodesShow || m_currentHighlightedNode >= m_mapPlacesToShow.Count)
			{
				// if the index of the current selected map node is greater/equal that the amount of map places we have then:
				if (m_indexSelectedMapNode >= m_mapPlacesToShow.Count)
				{
					//We unhighlight the text label in the list of top to bottom: from 8 to 0
					UnhighlightCurrentText(m_currentHighlightedNode - 1);
					m_indexSelectedMapNode = 0;
					//We assign 0 to the current highlighted text
					m_currentHighlightedNode = 0;
					SetLateralMapPlaceNames(m_indexSelectedMapNode);
					//We highlight the text label
					HighlightCurrentText(m_currentHighlightedNode);
				}
				else
				{
					m_currentHighlightedNode = m_maxAmountOfNodesShow - 1;
					// The window start is chosen so the selected place lands in the last slot.
					SetLateralMapPlaceNames(m_indexSelectedMapNode - (m_maxAmountOfNodesShow - 1));
					HighlightCurrentText(m_currentHighlightedNode);
				}
			}
			else
			{
				// No scroll: the highlight moves one slot down, clearing the slot above.
				HighlightCurrentText(m_currentHighlightedNode);
				UnhighlightCurrentText(m_currentHighlightedNode - 1);
			}
			MoveMapToCurrentPin(m_indexSelectedMapNode);
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// With 12 places at place 0, both counters go negative: the index wraps to 11, the slot to
		/// 8, and the window starts at 3 (11 - 8), showing places 3 to 11. With 5 places the slot
		/// becomes 4 and the start is 4 - 8 = -4, which SetLateralMapPlaceNames clamps to 0. When
		/// the window starts above 0, leaving slot 0 restarts the window at the new index with slot
		/// 0 still highlighted.
		/// </summary>
		public void SelectPreviousPlace(UIExtensions.UIAnimComplete callback = null)
		{
			m_currentHighlightedNode--;
			m_indexSelectedMapNode--;
			if (m_currentHighlightedNode < 0)
			{
				if (m_indexSelectedMapNode < 0)
				{
					if (m_mapPlacesToShow.Count > m_maxAmountOfNodesShow)
					{
						m_currentHighlightedNode = m_maxAmountOfNodesShow - 1;
					}
					else
					{
						m_currentHighlightedNode = m_mapPlacesToShow.Count - 1;
					}
					m_indexSelectedMapNode = m_mapPlacesToShow.Count - 1;

					SetLateralMapPlaceNames(m_indexSelectedMapNode - (m_maxAmountOfNodesShow - 1));
				}
				else
				{
					m_currentHighlightedNode = 0;
					SetLateralMapPlaceNames(m_indexSelectedMapNode);
				}
				// Slot 0 is cleared before the new slot is highlighted, so the highlight ends on
				// the current slot even when that is slot 0 again.
				UnhighlightCurrentText(0);
				HighlightCurrentText(m_currentHighlightedNode);
			}
			else
			{
				// No scroll: the highlight moves up one slot, clearing the slot below.
				UnhighlightCurrentText(m_currentHighlightedNode + 1);
				HighlightCurrentText(m_currentHighlightedNode);
			}
			MoveMapToCurrentPin(m_indexSelectedMapNode);
			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Stores both list references. ShowMapInterface reads both lists, so call this before
		/// opening.
		/// </summary>
		public void SetMapViewData(List<MapTeleportDataSO.HenryMapRelativePosition> list, List<MapModel.MapPlacesDataView> mapPlacesList)
		{
			m_henryPositions = list;
			m_mapPlacesToShow = mapPlacesList;
		}
		/// <summary>
		/// Called when there is a change in player count in wallet
		/// </summary>
		public void UpdatePlayerMoney(int money)
		{
			// For example, 120 becomes "120 £".
			m_moneyAmountText.text = money.ToString() + " £";
		}

		/// <summary>
		/// Only stored; the money tag shows it the next time a pin lands or the map reaches the
		/// player token.
		/// </summary>
		public void UpdatePlayerTravelCost(int moneyCost)
		{
			m_helperTravelMoneyCost = moneyCost;
		}
		#endregion
		#region PRIVATE_METHODS
		/// <summary>
		/// The index is a side-list slot, not a place index.
		/// </summary>
		private void HighlightCurrentText(int index)
		{
			m_mapPlaceLateralName[index].HighlightTitle();
		}

		private void UnhighlightCurrentText(int index)
		{
			m_mapPlaceLateralName[index].UnhighlightTitle();
		}

		/// <summary>
		/// Raises the pin and hides the money tag, then pans over .7 s to the place at index in
		/// m_mapPlacesToShow. On completion, the tag and pin come back only if no other tween is
		/// still running on the map image. When selections come faster than .7 s apart, the pin
		/// stays raised until the last pan ends.
		/// </summary>
		private void MoveMapToCurrentPin(int index)
		{
			RuntimeManager.PlayOneShot(m_raisePinInMap);
			m_mapPushpin.RaisePushpin();
			m_moneyTag.DOFade(0f, .3f).SetEase(Ease.InOutSine);
			m_mapImagenRectTransf.DOAnchorPos((Vector2)(-m_mapPositions[m_mapPlacesToShow[index].placeIndex].GetVector2Position()), .7f).SetEase(Ease.InOutSine).OnComplete(() => {
				if (!DOTween.IsTweening(m_mapImagenRectTransf))
				{
					// -1 shows the player's name at font size 40; any other value shows as money
					// at size 70, so 25 becomes "25 £".
					if (m_helperTravelMoneyCost == -1)
					{
						m_moneyCostTravelingText.text = PlayerController.Instance.GetPlayerName();
						m_moneyCostTravelingText.fontSize = 40;
					}
					else
					{
						m_moneyCostTravelingText.fontSize = 70;
						m_moneyCostTravelingText.text = m_helperTravelMoneyCost.ToString() + " £";
					}
					m_moneyTag.DOFade(1f, .2f).SetEase(Ease.InOutSine);
					RuntimeManager.PlayOneShot(m_lowerPinInMap);
					m_mapPushpin.LowerPushpin();
				}
			});
		}

		/// <summary>
		/// Moves the map by the token's negated local position so the token ends at the map's
		/// origin, then fills the money tag as MoveMapToCurrentPin does, without the pin steps.
		/// </summary>
		private void MoveMapToToPlayerToken()
		{
			m_mapImagenRectTransf.DOLocalMove(-m_characterPositionImage.localPosition, .7f).SetEase(Ease.InOutSine).OnComplete(() => {
				if (m_helperTravelMoneyCost == -1)
				{
					m_moneyCostTravelingText.text = PlayerController.Instance.GetPlayerName();
					m_moneyCostTravelingText.fontSize = 40;
				}
				else
				{
					m_moneyCostTravelingText.fontSize = 70;
					m_moneyCostTravelingText.text = m_helperTravelMoneyCost.ToString() + " £";
				}
				m_moneyTag.DOFade(1f, .2f).SetEase(Ease.InOutSine);
			});
		}

		/// <summary>
		/// Slot i gets place i + index, with a negative index clamped to 0, and slots past the
		/// place count are hidden. The bottom arrow shows when places remain after the window, as
		/// with start 1 and 12 places (1 + 9 &lt; 12). The top arrow shows when the window starts
		/// after place 0.
		/// </summary>
		private void SetLateralMapPlaceNames(int index)
		{
			if (index < 0)
			{
				index = 0;
			}
			for (int i = 0; i < m_maxAmountOfNodesShow; i++)
			{
				if (i < m_mapPlacesToShow.Count)
				{
					m_mapPlaceLateralName[i].SetPlaceData(m_mapPlacesToShow[i + index]);
					m_mapPlaceLateralName[i].ShowObject();
				}
				else
				{
					m_mapPlaceLateralName[i].HideObject();
				}
			}

			if (index + m_maxAmountOfNodesShow < m_mapPlacesToShow.Count)
			{
				ActivateBottomArrow(true);
			}
			else
			{
				ActivateBottomArrow(false);
			}
			if (index > 0)
			{
				ActivateTopArrow(true);
			}
			else
			{
				ActivateTopArrow(false);
			}
		}

		/// <summary>
		/// Fades the visible slots in over .2 s and hides the rest. The callback rides on the last
		/// visible slot: slot 4 for 5 places, or slot 8 when there are nine or more, so it fires
		/// once.
		/// </summary>
		private void ShowNamePlaces(int index, UIExtensions.UIAnimComplete callback = null)
		{
			for (int i = 0; i < m_maxAmountOfNodesShow; i++)
			{
				if (i < m_mapPlacesToShow.Count)
				{
					if (i == m_mapPlacesToShow.Count - 1 || (m_mapPlacesToShow.Count > m_maxAmountOfNodesShow && i == m_maxAmountOfNodesShow - 1))
					{
						m_mapPlaceLateralName[i].FadeToAlpha(1f, .2f, () => {
							if (callback != null) {
								callback();
							}
						});
					}
					else
					{
						m_mapPlaceLateralName[i].FadeToAlpha(1f, .2f);
					}
				}
				else
				{
					m_mapPlaceLateralName[i].HideObject();
				}
			}
		}

		/// <summary>
		/// Uses the first entry whose quadrantName equals location after both are lowercased; with
		/// no match, the token keeps its previous position. The token then fades in over .3 s.
		/// </summary>
		private void ShowHenryLocation(string location, UIExtensions.UIAnimComplete callback = null)
		{
			for (int i = 0; i < m_henryPositions.Count; i++)
			{
				if (m_henryPositions[i].quadrantName.ToLower() == location.ToLower())
				{
					m_characterPositionImage.localPosition = m_henryPositions[i].henryPositionInMap;
					break;
				}
			}
			m_characterPositionImage.GetComponent<Image>().DOFade(1f, .3f).SetEase(Ease.InOutSine).OnComplete(() => {
				if (callback != null)
				{
					callback();
				}
			});
		}

		/// <summary>
		/// Only alpha changes, so the arrow objects stay active.
		/// </summary>
		private void ActivateTopArrow(bool isActive)
		{
			if (isActive)
			{
				m_upArrowImg.DOFade(1f, .3f).SetEase(Ease.InOutSine);
			}
			else
			{
				m_upArrowImg.DOFade(0f, .3f).SetEase(Ease.InOutSine);
			}
		}
		private void ActivateBottomArrow(bool isActive)
		{
			if (isActive)
			{
				m_downArrowImg.DOFade(1f, .3f).SetEase(Ease.InOutSine);
			}
			else
			{
				m_downArrowImg.DOFade(0f, .3f).SetEase(Ease.InOutSine);
			}
		}

		/// <summary>
		/// Records the new controller state, which the show, hide and navigation methods read, and
		/// swaps the action button, zoom labels and joystick sprite. Keyboard fills the text labels
		/// from the bound keys for the "Right Bumper", "Left Bumper" and "Inventory Button" actions
		/// and fades them in only while SHOWN. Gamepad states fade those labels out and show the
		/// joystick image.
		/// </summary>
		private void ChangeMapButtons(InterfaceState interfaceToChange)
		{
			m_player = Rewired.ReInput.players.GetPlayer(0);
			m_currentControllerInterface = interfaceToChange;
			switch (interfaceToChange) {
				case InterfaceState.KEYBOARD:
					if (m_isNavigatingMap)
					{
						m_buttonImage.sprite = m_buttonExploreSprites[0];
					}
					else
					{
						m_buttonImage.sprite = m_buttonTravelSprites[0];
					}
					// Keyboard key
					m_buttonKeyboardZoom[0].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Right Bumper", true).keyCode.ToString();
					m_buttonKeyboardZoom[1].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Left Bumper", true).keyCode.ToString();
					m_buttonKeyboardKeyText.text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Inventory Button", true).keyCode.ToString();
					if (m_mapViewState == MapViewState.SHOWN) {
						for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
						{
							m_buttonKeyboardZoom[i].DOFade(1f, .1f);
						}
						m_buttonKeyboardKeyText.DOFade(1f, .1f);
					}
					// Joystick label sprite 1 is used for keyboard and 0 for gamepads.
					m_righJoystickLabelImage.sprite = m_joystickZoomSprite[1];
					m_rightJoysticImage.DOFade(0f, .1f);
					break;
				case InterfaceState.XBOX:
					if (m_isNavigatingMap)
					{
						m_buttonImage.sprite = m_buttonExploreSprites[1];
					}
					else
					{
						m_buttonImage.sprite = m_buttonTravelSprites[1];
					}
					for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
					{
						m_buttonKeyboardZoom[i].DOFade(0f, .1f);
					}
					m_buttonKeyboardKeyText.DOFade(0f, .1f);
					m_righJoystickLabelImage.sprite = m_joystickZoomSprite[0];
					m_rightJoysticImage.DOFade(1f, .1f);
					break;
				case InterfaceState.SONY:
					if (m_isNavigatingMap)
					{
						m_buttonImage.sprite = m_buttonExploreSprites[2];
					}
					else
					{
						m_buttonImage.sprite = m_buttonTravelSprites[2];
					}
					for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
					{
						m_buttonKeyboardZoom[i].DOFade(0f, .1f);
					}
					m_buttonKeyboardKeyText.DOFade(0f, .1f);
					m_righJoystickLabelImage.sprite = m_joystickZoomSprite[0];
					m_rightJoysticImage.DOFade(1f, .1f);
				break;
				case InterfaceState.NINTENDO:
					if (m_isNavigatingMap)
					{
						m_buttonImage.sprite = m_buttonExploreSprites[3];
					}
					else
					{
						m_buttonImage.sprite = m_buttonTravelSprites[3];
					}
					for (int i = 0; i < m_buttonKeyboardZoom.Count; i++)
					{
						m_buttonKeyboardZoom[i].DOFade(0f, .1f);
					}
					m_buttonKeyboardKeyText.DOFade(0f, .1f);
					m_righJoystickLabelImage.sprite = m_joystickZoomSprite[0];
					m_rightJoysticImage.DOFade(1f, .1f);
				break;
			}
		}

		/// <summary>
		/// Sets every fading element to alpha 0 so the screen starts invisible, caches the rect
		/// transforms the other methods use, and records the map's starting scale. After 2 s it
		/// enters navigation mode, which indexes the keypoint and sprite lists, so those must be
		/// filled in the inspector.
		/// </summary>
		private void Init()
		{
			m_bgImage.color = new Color(m_bgImage.color.r, m_bgImage.color.g, m_bgImage.color.b, 0f);
			m_basePageImage.color = new Color(m_basePageImage.color.r, m_basePageImage.color.g, m_basePageImage.color.b, 0f);
			m_namesTitleSeparatorImage.color = new Color(m_namesTitleSeparatorImage.color.r, m_namesTitleSeparatorImage.color.g, m_namesTitleSeparatorImage.color.b, 0f);
			m_bgNamesImage.color = new Color(m_bgNamesImage.color.r, m_bgNamesImage.color.g, m_bgNamesImage.color.b, 0f);
			m_upArrowImg.color = new Color(m_upArrowImg.color.r, m_upArrowImg.color.g, m_upArrowImg.color.b, 0f);
			m_downArrowImg.color = new Color(m_downArrowImg.color.r, m_downArrowImg.color.g, m_downArrowImg.color.b, 0f);
			m_namesTitleText.color = new Color(m_namesTitleText.color.r, m_namesTitleText.color.g, m_namesTitleText.color.b, 0f);
			m_buttonImage.color = new Color(m_buttonImage.color.r, m_buttonImage.color.g, m_buttonImage.color.b, 0f);
			m_buttonKeyboardKeyText.color = new Color(m_buttonKeyboardKeyText.color.r, m_buttonKeyboardKeyText.color.g, m_buttonKeyboardKeyText.color.b, 0f);

			m_characterPositionImage.GetComponent<Image>().SetAlpha(0f);
			m_mapPushpin.SetAlpha(0f);
			m_moneyWallet.alpha = 0f;
			m_moneyTag.alpha = 0f;
			m_mapMovementLabelCanvasGroup.alpha = 0f;
			m_mapZoomLabelCanvasGroup.alpha = 0f;

			for (int i = 0; i < m_mapPositions.Count; i++)
			{
				m_mapPositions[i].SetAlpha(0f);
			}
			for (int i = 0; i < m_mapPlaceLateralName.Count; i++)
			{
				m_mapPlaceLateralName[i].SetAlpha(0f);
			}
			// Rect componenets
			m_mapImagenRectTransf = m_basePageImage.GetComponent<RectTransform>();
			m_bgNamesImageRectTransf = m_bgNamesImage.GetComponent<RectTransform>();
			m_moneyWalletRectTransf = m_moneyWallet.GetComponent<RectTransform>();
			m_pushPinRectTransform = m_mapPushpin.GetComponent<RectTransform>();
			m_canvasRectTransform = this.GetComponent<RectTransform>();

			m_mapImagenRectTransfInitialLocalScale = m_mapImagenRectTransf.localScale;

			resolution = new Vector2(Screen.width, Screen.height);

			DOTween.Sequence().AppendInterval(2f).AppendCallback(() => {
				StartNavigation();
			});
		}
		#endregion
		/// <summary>
		/// Only SHOWN is checked, to decide whether keyboard labels fade in.
		/// </summary>
		private enum MapViewState
		{
			HIDDEN,
			SHOWN
		}
	}
}
