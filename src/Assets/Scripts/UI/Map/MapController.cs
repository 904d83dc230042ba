/*
 * Drives the travel map. It opens the map with game time paused and reads input each frame while
 * the UI manager is in its map state. The player can either cycle through unlocked places or pan
 * and zoom the map. Choosing an affordable place closes the map and then teleports the player
 * there, charging the fare. MapModel supplies the unlocked place indices and MapView plays every
 * animation. Most actions turn input off until the view's completion callback turns it back on,
 * and m_mapState decides which handler reads input: READING picks places, NAVIGATING moves the
 * map, and the other two states ignore input.
 */
using FMODUnity;
using System.Collections.Generic;
using Unwilling.Audio;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Inventory;
using Unwilling.ScriptableObjects;
using Unwilling.Scenes;
using Unwilling.Input;
using static Unwilling.UI.UIExtensions;
using Unwilling.Transitions;
using Unwilling.Utils;
using UnityEngine;
using Unwilling.Timer;
using Unwilling.UI.Pause;
using DG.Tweening;
using static UnityEngine.SpriteRenderer;

namespace Unwilling.UI.Map
{
    public class MapController : MonoBehaviour
    {
        #region Instance Properties

        private enum MapState
        {
            HIDDEN,
            IN_TRANSITION,
            READING,
            NAVIGATING
        }

        /// <summary>
        /// Set by ShowMap and invoked by HideMap once the hide animation finishes, before any
        /// callback passed to HideMap itself.
        /// </summary>
        private UIAnimComplete mapClosedCallback;

        [SerializeField] private MapTeleportDataSO m_mapTeleportDataSO;
        [SerializeField] private MapView m_mapView;
        [SerializeField] private MapModel m_mapModel;

        [SerializeField] [EventRef]
        private string m_carriageSound;

        /// <summary>
        /// Rebuilt by ShowMap from MapModel.LoadMap, one entry per unlocked place in the same order
        /// as MapModel.RuntimeMapPlaces, so m_selectedNodeIndex indexes both lists.
        /// </summary>
        private List<MapModel.MapPlacesDataView> m_mapPlacesDataView;
        private MapState m_mapState;

        private int m_playerMoney;
        /// <summary>
        /// Fare for the currently selected place, refreshed by CalculateCostOfTravel; a value of 0
        /// makes the travel button do nothing.
        /// </summary>
        private int m_costToTravel;
        /// <summary>
        /// Scene graphics name read when the map opens; it is matched against HenryPosition entries
        /// to choose the fare column.
        /// </summary>
        private string m_currentQuadrantOfArthur;
        private int m_selectedNodeIndex;
        /// <summary>
        /// Gate cleared while an animation or message is running and restored from its completion
        /// callback, so a held key cannot start a second move mid-animation.
        /// </summary>
        private bool m_allowInput;
        #endregion Instance Properties

        #region Unity Methods
        private void Update()
        {
            // The controller only reacts while the UI manager reports the map as the active
            // screen.
            if (Singleton<UIManager>.Instance.State == UIManager.UIState.MAP)
                UpdateMapState();
        }

        #endregion Unity Methods

        #region Map Views Methods

        /// <summary>
        /// Opens the map on the first unlocked entry, going straight to navigation mode rather than
        /// READING, with input off until ShowMapInterface reports completion.
        /// </summary>
        public void ShowMap(UIAnimComplete callback = null)
        {
            mapClosedCallback = callback;
            Singleton<GlobalTime>.Instance.SetTimePaused(true);

            //Setting Map State as In Transition
            m_mapState = MapState.IN_TRANSITION;

            //Reset Variables
            m_selectedNodeIndex = 0;
            m_currentQuadrantOfArthur = Singleton<GameSceneManager>.Instance.ActiveSceneGraphics;

            //Player Money
            m_playerMoney = Singleton<InventoryModel>.Instance.Money;
            // Money is cached here and compared against the fare on confirm; it is written back to
            // the inventory only on a trip. The fare that follows is priced against row 0 of the
            // cost table before any place is picked.
            m_mapView.UpdatePlayerMoney(m_playerMoney);

            //Calculate Cost
            CalculateCostOfTravel(0);

            //Load Data
            m_mapPlacesDataView = m_mapModel.LoadMap();
            m_mapView.SetMapViewData(m_mapTeleportDataSO.HenryPosition, m_mapPlacesDataView);

            //Start UI Transition
            m_mapView.ShowMapInterface(m_currentQuadrantOfArthur, () =>
            {
                m_mapState = MapState.NAVIGATING;
                m_allowInput =  true;
            });
        }

        private void UpdateMapState()
        {
            switch (m_mapState)
            {
                //Do nothing
                case MapState.HIDDEN:
                    break;

                //Do nothing
                case MapState.IN_TRANSITION:
                    break;

                case MapState.READING:
                    if (m_allowInput)
                        CheckForInput();
                    break;

                case MapState.NAVIGATING:
                    if (m_allowInput)
                        CheckInputNavigateMap();
                    break;
            }
        }

        /// <summary>
        /// Handles READING mode, acting on only the first matching button per frame: Down and Right
        /// step to the next place, Up and Left to the previous one, A travels, Y switches to map
        /// navigation, and B or Select closes.
        /// </summary>
        private void CheckForInput()
        {
            if (Singleton<InputRewiredManager>.Instance.Down_KeyPressed)
            {
                MoveUp();
            }
            else if (Singleton<InputRewiredManager>.Instance.Up_KeyPressed)
            {
                MoveDown();
            }
            else if (Singleton<InputRewiredManager>.Instance.Right_KeyPressed)
            {
                MoveUp();
            }
            else if (Singleton<InputRewiredManager>.Instance.Left_KeyPressed)
            {
                MoveDown();
            }
            else if (Singleton<InputRewiredManager>.Instance.A_ButtonPressed)
            {
                // Travel needs a positive fare the player can cover: with 10 money a fare of 10
                // travels, a fare of 11 shows the warning, and a fare of 0 does nothing. The
                // teleport runs only after the hide animation ends.
                if (m_costToTravel <= m_playerMoney && m_costToTravel > 0)
                {
                    Close(() =>
                    {
                        TeleportPlayer();
                    });
                }
                else if (m_costToTravel > 0)
                {
                    // Input stays off while the message is on screen; its callback turns input
                    // back on and asks the UI manager to bring the map back.
                    m_allowInput = false;
                    Singleton<UIManager>.Instance.StartJustText("NOT_ENOUGH_MONEY_TO_TRAVEL", () =>
                    {
                        m_allowInput = true;
                        Singleton<UIManager>.Instance.ShowMapFromJustText();
                    });
                }
            }
            else if (Singleton<InputRewiredManager>.Instance.Y_ButtonPressed)
            {
                OpenNavigation();
            }
            else if (Singleton<InputRewiredManager>.Instance.B_ButtonPressed ||
                     Singleton<InputRewiredManager>.Instance.SELECT_ButtonPressed)
            {
                Close();
            }
        }

        /// <summary>
        /// Handles NAVIGATING mode: panning runs every frame from the direction input, then at most
        /// one of zoom in, zoom out, leave navigation or close, in that priority. Any upward
        /// joystick tilt zooms in and any downward tilt zooms out.
        /// </summary>
        private void CheckInputNavigateMap()
        {
            NavigateMap();

            if (Singleton<InputRewiredManager>.Instance.RIGHT_BUMPER_ButtonDown || Singleton<InputRewiredManager>.Instance.LeftJoystickInput.y > 0.0f)
            {
                ZoomInTheMap();
            }
            else if (Singleton<InputRewiredManager>.Instance.LEFT_BUMPER_ButtonDown || Singleton<InputRewiredManager>.Instance.LeftJoystickInput.y < 0.0f)
            {
                ZoomOutTheMap();
            }
            else if (Singleton<InputRewiredManager>.Instance.Y_ButtonPressed)
            {
                CloseNavigation();
            }
            else if (Singleton<InputRewiredManager>.Instance.B_ButtonPressed ||
                     Singleton<InputRewiredManager>.Instance.SELECT_ButtonPressed)
            {
                Close();
            }
        }

        /// <summary>
        /// Input is turned off and the state set to IN_TRANSITION first so no handler runs during
        /// the animation. HIDDEN is set only when the view finishes; then the ShowMap callback
        /// runs, then this call's callback.
        /// </summary>
        private void HideMap(UIAnimComplete callback = null)
        {
            m_mapState = MapState.IN_TRANSITION;
            m_allowInput = false;

            PauseController.EvCloseGame();

            m_mapView.HideMapInterface(() =>
            {
                m_mapState = MapState.HIDDEN;
                if (mapClosedCallback != null) mapClosedCallback();
                if (callback != null) callback();
            });
        }

        /// <summary>
        /// Selects the next place with wrap-around: with 3 places, index 2 steps to 3, which resets
        /// to 0. The fare uses the entry's placeIndex (its MapNodes row), not its list position,
        /// and input waits until the view's selection animation calls AllowInput.
        /// </summary>
        private void MoveUp()
        {
            m_selectedNodeIndex++;

            if (m_selectedNodeIndex >= m_mapPlacesDataView.Count)
                m_selectedNodeIndex = 0;

            CalculateCostOfTravel(m_mapPlacesDataView[m_selectedNodeIndex].placeIndex);

            m_allowInput = false;
            m_mapView.SelectNextPlace(AllowInput);
        }

        /// <summary>
        /// Mirror of MoveUp: with 3 places, index 0 steps to -1 and wraps to 2.
        /// </summary>
        private void MoveDown()
        {
            m_selectedNodeIndex--;

            if (m_selectedNodeIndex < 0)
                m_selectedNodeIndex = m_mapPlacesDataView.Count - 1;
            CalculateCostOfTravel(m_mapPlacesDataView[m_selectedNodeIndex].placeIndex);

            m_allowInput = false;
            m_mapView.SelectPreviousPlace(AllowInput);
        }

        /// <summary>
        /// Looks up the fare to the place in row index of ArrayToTravelFromAToB. Column i belongs
        /// to HenryPosition[i], so the loop takes the first HenryPosition whose quadrantName equals
        /// the current quadrant. For example, a match at i = 2 with index 1 gives
        /// ArrayToTravelFromAToB[1].costToTravelFromA[2]. With no match, the previous fare and its
        /// display stay as they were.
        /// </summary>
        private void CalculateCostOfTravel(int index)
        {
            for(int i = 0; i < m_mapTeleportDataSO.ArrayToTravelFromAToB[index].costToTravelFromA.Length; i++)
            {
                if (m_mapTeleportDataSO.HenryPosition[i].quadrantName == m_currentQuadrantOfArthur)
                {
                    m_costToTravel = m_mapTeleportDataSO.ArrayToTravelFromAToB[index].costToTravelFromA[i];
                    m_mapView.UpdatePlayerTravelCost(m_costToTravel);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs after the map has hidden. It freezes and resets the player, flags the teleport in
        /// TempDataHolder and deducts the fare, which cannot go below zero because travel requires
        /// fare &lt;= money. It then syncs the money to the inventory and the Ink variable and
        /// starts the scene change.
        /// </summary>
        private void TeleportPlayer()
        {
            Transform playerTrans = PlayerController.Instance.transform;
            PlayerController.Instance.FreezePlayerPosition();
            PlayerController.Instance.ResetVariables();

            TempDataHolder.TeleportActivated = true;
            TempDataHolder.PlayerPosOffsetTransition = 0f;

            m_playerMoney = m_playerMoney-m_costToTravel;
            Singleton<InventoryModel>.Instance.Money = m_playerMoney;
            Singleton<InkManager>.Instance.SetVarState<int>("dinero", m_playerMoney);

            RuntimeManager.PlayOneShot(m_carriageSound);
            // The destination is the MapNodes entry at the selected runtime place index. The inner
            // callback reads m_selectedNodeIndex again 6.5 seconds later; the map is hidden by
            // then, so no input changes it.
            TransitionManager.ChangeSceneWithAnimAndSounds(m_mapTeleportDataSO.MapNodes[m_mapModel.RuntimeMapPlaces[m_selectedNodeIndex]].quadrantName, () =>
            {
                Sequence changeMusic = DOTween.Sequence();
                // After the 6.5-second wait the music parameter is set from the quadrant name:
                // Rich gives 0, Central 1 and Poor 2, while any other name leaves it untouched.
                changeMusic.AppendInterval(6.5f)
                    .AppendCallback(() =>
                    {
                        if (m_mapTeleportDataSO.MapNodes[m_mapModel.RuntimeMapPlaces[m_selectedNodeIndex]].quadrantName.Contains("Rich"))
                        {
                            AudioController.Instance.SetMusicParamWithName("event:/Music/MainMusic", "Barrio", 0f);
                        }
                        else if (m_mapTeleportDataSO.MapNodes[m_mapModel.RuntimeMapPlaces[m_selectedNodeIndex]].quadrantName.Contains("Central"))
                        {
                            AudioController.Instance.SetMusicParamWithName("event:/Music/MainMusic", "Barrio", 1f);
                        }
                        else if (m_mapTeleportDataSO.MapNodes[m_mapModel.RuntimeMapPlaces[m_selectedNodeIndex]].quadrantName.Contains("Poor"))
                        {
                            AudioController.Instance.SetMusicParamWithName("event:/Music/MainMusic", "Barrio", 2f);

                        }

                        TransitionManager.ChangeScene();

                        // Child sprites still on the interior sorting layer move to the mid-ground
                        // layer, and steps switch to exterior sounds, before the player is placed
                        // at the destination's teleport position.
                        SpriteRenderer[] spriteRenderers = playerTrans.GetComponentsInChildren<SpriteRenderer>();
                        foreach(SpriteRenderer sprite in spriteRenderers)
                        {
                            if (sprite.sortingLayerName == "MG_Interior")
                            {
                                sprite.sortingLayerName = "Mid-Ground";
                            }
                        }
                        
                        

                        PlayerController.Instance.EnablePlayerFreeRoam();

                        playerTrans.GetComponent<CharacterAudioController>().ChangeStepSoundTo(CharacterAudioController.StepType.EXTERIOR);

                        playerTrans.position = m_mapTeleportDataSO.MapNodes[m_mapModel.RuntimeMapPlaces[
                            m_selectedNodeIndex]].quadrantTeleportPosition;
                    });
            });
        }

        /// <summary>
        /// Switches from READING to NAVIGATING; input is off until StartNavigation's animation
        /// completes.
        /// </summary>
        private void OpenNavigation()
        {
            m_mapState = MapState.IN_TRANSITION;
            m_allowInput = false;
            m_mapView.StartNavigation(() =>
            {
                m_mapState = MapState.NAVIGATING;
                m_allowInput = true;
            });
        }

        /// <summary>
        /// Switches back from NAVIGATING to READING once StopNavigation's animation completes.
        /// </summary>
        private void CloseNavigation()
        {
            m_mapState = MapState.IN_TRANSITION;
            m_allowInput = false;
            m_mapView.StopNavigation(() =>
            {
                m_mapState = MapState.READING;
                m_allowInput = true;
            });
        }

        private void NavigateMap()
        {
            m_mapView.MoveMapWithControls(Singleton<InputRewiredManager>.Instance.DirectionInput.x, Singleton<InputRewiredManager>.Instance.DirectionInput.y);
        }

        private void ZoomOutTheMap()
        {
            m_mapView.ZoomOutMap();
        }

        private void ZoomInTheMap()
        {
            m_mapView.ZoomInMap();
        }

        /// <summary>
        /// A null callback and no argument reach HideMap the same way; in both cases the ShowMap
        /// callback still runs.
        /// </summary>
        private void Close(UIAnimComplete callback = null)
        {
            if (callback != null)
                HideMap(callback);
            else
                HideMap();
        }

        /// <summary>
        /// Completion callback handed to the view's selection animations to reopen the input gate.
        /// </summary>
        private void AllowInput()
        {
            m_allowInput = true;
        }

        #endregion Map Views Methods
    }
}
