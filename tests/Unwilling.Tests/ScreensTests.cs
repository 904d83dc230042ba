/*
 * Checks the player's screens (coat, archive of papers and newspapers, warehouse, shop, notebook
 * and map) by pressing buttons and comparing game.Look() with UIManager's State and the model
 * singletons. In game.Look(), quoted entries are texts and bracketed ones are names. Sessions
 * start either from Day.AtHome() or from InMarket. InMarket skips the menu and the walk: it loads
 * Central_b2 directly and puts the player on the second map node. OpenHarrietShop and ReadToTheEnd
 * are the steps most tests repeat: reach the shop at the stall, and press A until the UI state is
 * OFF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Ink;
using Unwilling.Inventory;
using Unwilling.Scenes;
using Unwilling.Timer;
using Unwilling.UI;
using Unwilling.UI.Commerce;
using Unwilling.UI.Map;
using Unwilling.UI.Notebook;
using Unwilling.UI.Pause;
using Unwilling.Utils;
using Xunit;

namespace Unwilling.Tests
{
    /// <summary>The player's screens, opened in free roam in Arthur's house after a new game, or in the
    /// market square (Central_b2), where Harriet has her stall and the carriage stops.</summary>
    public class ScreensTests
    {
        /// <summary>
        /// From the start to free roam in the market square, as the carriage leaves the player there: the scene
        /// loaded by the GameSceneManager, the player where the carriage stops, the game started, its clock running.
        /// </summary>
        private static GameSession InMarket()
        {
            // The caller owns the returned session and disposes of it with a using block, as every
            // test does.
            GameSession game = new GameSession();
            game.ToMainMenu();
            // The game is started directly instead of through the passport, so no name is written
            // and no new-game flow runs.
            PauseController.EvStartGame();
            TempDataHolder.TeleportActivated = true;
            GameSceneManager.Instance.LoadSceneGraphics("Central_b2");
            game.Run("wait 1");
            // The position is set after the first wait, once the scene has loaded. MapNodes[1] is
            // the market square's stop, while node 0 is the street in Rich_a3, as the map test
            // shows.
            PlayerController.Instance.transform.position = MapModel.Instance.MapTeleportDataSO.MapNodes[1].quadrantTeleportPosition;
            PlayerController.Instance.EnablePlayerFreeRoam();
            // The clock is started here because the market test depends on time passing.
            GlobalTime.Instance.SetTimePaused(false);
            game.Run("wait 2");
            return game;
        }

        private static UIManager.UIState State => UIManager.Instance.State;

        private static InventoryModel Inventory => InventoryModel.Instance;

        /// <summary>
        /// The property reads the first entry of CityShopsData each time it is used, so it always
        /// sees the current shop data rather than a copy taken earlier.
        /// </summary>
        private static CommerceModel.RuntimeShopData Harriet => CommerceModel.Instance.CityShopsData[0];

        /// <summary>Walks up to Harriet's stall, reads it, and goes on into her shop.</summary>
        private static void OpenHarrietShop(GameSession game)
        {
            // One second walking up reaches the stall. The three A presses read the stall and go
            // into the shop. Buying happens while the state still reads DESCRIPTION, so the next A
            // buys the selected good.
            game.Run("hold UP 1", "wait 0.5", "A", "wait 4", "A", "wait 4", "A", "wait 3");
            Assert.Equal(UIManager.UIState.DESCRIPTION, State);
            Assert.Contains("[shop_harriet]", game.Look());
        }

        /// <summary>Presses A until the story on screen ends.</summary>
        private static void ReadToTheEnd(GameSession game)
        {
            // Six presses at most, so a story that never ends fails the assert below instead of
            // hanging the test.
            for (int i = 0; i < 6 && State != UIManager.UIState.OFF; i++)
            {
                game.Run("A", "wait 3");
            }
            Assert.Equal(UIManager.UIState.OFF, State);
        }

        [Fact]
        public void CoatShowsTheThingsAndTheMoneyAndUsesTheSelectedOne()
        {
            // Y opens the coat, and while it is open the clock is paused.
            using (GameSession game = Day.AtHome())
            {
                game.Run("Y", "wait 2");
                string coat = game.Look();
                // These are the four things a new game starts with.
                foreach (string item in new[] { "pocket_watch", "main_archivo_documentos", "llave_almacen", "pipa" })
                {
                    Assert.Contains("[item_" + item + "]", coat);
                }
                Assert.Equal(UIManager.UIState.INVENTORY, State);
                Assert.True(GlobalTime.Instance.IsTimePaused);

                // Two RIGHT presses move to the third thing in the coat, the warehouse key. The
                // money line is checked only after a further five seconds.
                game.Run("RIGHT", "RIGHT", "wait 0.5");
                Assert.Contains("\"Warehouse\"", game.Look());
                game.Run("wait 5");
                Assert.Contains("\"300 £\"", game.Look());

                // A third RIGHT reaches the pipe, and A opens its description instead of a screen
                // of its own.
                game.Run("RIGHT", "wait 0.5", "A", "wait 4");
                Assert.Equal(UIManager.UIState.DESCRIPTION, State);
                Assert.Contains("\"My pipe. The tobacco ran out a week ago.\"", game.Look());
                ReadToTheEnd(game);

                // Y reopens the coat and B closes it. Closing it sets the UI state to OFF and
                // starts the clock again.
                game.Run("Y", "wait 2", "B", "wait 3");
                Assert.DoesNotContain("[inventory_coat]", game.Look());
                Assert.Equal(UIManager.UIState.OFF, State);
                Assert.False(GlobalTime.Instance.IsTimePaused);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void ArchiveListsDocumentsAndNewspapersAndOpensThem()
        {
            using (GameSession game = Day.AtHome())
            {
                // The archive is the coat's second thing. Before any paper is opened, the list
                // shows the unread mark.
                game.Run("Y", "wait 2", "RIGHT", "wait 0.5", "A", "wait 3");
                Assert.Equal(UIManager.UIState.PAPERS, State);
                string documents = game.Look();
                Assert.Contains("\"Warehouse lease\"", documents);
                Assert.Contains("\"Henrietta's letter\"", documents);
                Assert.Contains("[papers_unread]", documents);

                // RB and LB switch between the documents tab and the newspapers tab.
                game.Run("RB", "wait 2");
                string newspapers = game.Look();
                Assert.Contains("\"The Daily Journal (day 1)\"", newspapers);
                Assert.DoesNotContain("\"Warehouse lease\"", newspapers);

                // DOWN selects the letter. The first document ever opened shows the help sheet in
                // the PAUSE state and stores DocumentTutorial = 1, and B then leaves the help for
                // the document.
                game.Run("LB", "wait 2", "DOWN", "wait 1", "A", "wait 3");
                Assert.Equal(UIManager.UIState.PAUSE, State);
                Assert.Contains("[document_help_sheet]", game.Look());
                Assert.Equal(1, PlayerPrefs.GetInt("DocumentTutorial"));
                game.Run("B", "wait 1");
                Assert.Equal(UIManager.UIState.DOCUMENT, State);
                Assert.Contains("[carta_henrietta_page0]", game.Look());

                // Once the letter has been opened, the unread mark is gone from the list. A second
                // B closes the archive.
                game.Run("B", "wait 3");
                Assert.Equal(UIManager.UIState.PAPERS, State);
                Assert.DoesNotContain("[papers_unread]", game.Look());
                game.Run("B", "wait 3");
                Assert.Equal(UIManager.UIState.OFF, State);
                Assert.DoesNotContain("\"Archive\"", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void DocumentPagesComeFromTheStoryAndNewspapersPrintTheDaysPrices()
        {
            using (GameSession game = Day.AtHome())
            {
                // DocumentTutorial is set beforehand, so opening the letter goes straight to its
                // page without the help sheet. The final Y shows the page's text.
                PlayerPrefs.SetInt("DocumentTutorial", 1);
                game.Run("Y", "wait 2", "RIGHT", "wait 0.5", "A", "wait 3", "DOWN", "wait 1", "A", "wait 3", "Y", "wait 1");
                Assert.Contains("\"Dear Arthur, the house is too quiet since you left. Write to me when you can.\"", game.Look());
                game.Run("RIGHT", "wait 1");
                string second = game.Look();
                Assert.Contains("[carta_henrietta_page1]", second);
                Assert.Contains("\"Do not trust the prices at the market this week. Your aunt, Henrietta.\"", second);
                // The keys go RIGHT once more and then LEFT twice, and the letter must end back on
                // its first page.
                game.Run("RIGHT", "wait 1", "LEFT", "wait 1", "LEFT", "wait 1");
                Assert.Contains("[carta_henrietta_page0]", game.Look());

                // Y hides the text, B returns to the list, RB switches to newspapers and A opens
                // the first one.
                game.Run("Y", "wait 1", "B", "wait 3", "RB", "wait 2", "A", "wait 3");
                Assert.Equal(UIManager.UIState.NEWSPAPER, State);
                string newspaper = game.Look();
                // PriceForItemsEveryday is indexed by the game day, so [1] is day 1's list. Each
                // buying price is printed with no decimals and followed by " £".
                foreach (CommerceModel.RuntimeObjectData good in CommerceModel.Instance.PriceForItemsEveryday[1].objectsToCheckPrice)
                {
                    Assert.Contains("\"" + good.buyValue.ToString("F0") + " £\"", newspaper);
                }
                Assert.Contains("\"Spices\"", newspaper);
                // Spices cost 66 to buy, the same amount that buying them takes off the money in
                // the shop test (300 − 66 = 234).
                Assert.Contains("\"66 £\"", newspaper);
                // Two RIGHT presses turn to a later page of the newspaper, and Y shows that page's
                // text.
                game.Run("RIGHT", "wait 1", "RIGHT", "wait 1", "Y", "wait 1");
                Assert.Contains("\"Market prices of the day.\"", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void WarehouseListsTheGoodsOwnedOrSaysItIsEmpty()
        {
            using (GameSession game = InMarket())
            {
                // The warehouse is the coat's third thing. With nothing owned, A shows a text
                // instead of the warehouse screen.
                game.Run("Y", "wait 2", "RIGHT", "RIGHT", "wait 0.5", "A", "wait 4");
                Assert.Contains("\"The warehouse is empty. Nothing to sell, nothing to count.\"", game.Look());
                ReadToTheEnd(game);

                // Index 2 is wine. Three bottles bought at 38 show as "03" and "38".
                Inventory.ObjectQuantities[2] = 3;
                Inventory.ObjectLastPriceBought[2] = 38f;
                game.Run("Y", "wait 2", "RIGHT", "RIGHT", "wait 0.5", "A", "wait 3");
                Assert.Equal(UIManager.UIState.WAREHOUSE, State);
                string warehouse = game.Look();
                Assert.Contains("\"Wine\"", warehouse);
                Assert.Contains("\"03\"", warehouse);
                Assert.Contains("\"38\"", warehouse);
                Assert.Contains("\"300 £\"", warehouse);
                // Only goods with a quantity above zero are listed, so spices at index 0, with
                // none owned, are absent.
                Assert.DoesNotContain("\"Spices\"", warehouse);
                game.Run("B", "wait 3");
                Assert.Equal(UIManager.UIState.OFF, State);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void ShopBuysAndSellsAndKeepsTheMoneyAndTheStock()
        {
            using (GameSession game = InMarket())
            {
                OpenHarrietShop(game);
                int stock = Harriet.objectsData[0].availableQuantity;
                // A buys the first good, spices at 66, so 300 − 66 = 234.
                game.Run("A", "wait 1");
                Assert.Contains("\"234 £\"", game.Look());

                // X switches the shop to selling, and A sells the spices back at 60, so 234 + 60 =
                // 294. Buying costs 60 × 1.1 = 66.
                game.Run("X", "wait 2", "A", "wait 1");
                Assert.Contains("\"294 £\"", game.Look());
                Assert.Contains("\"Sell\"", game.Look());
                game.Run("B", "wait 3");
                Assert.Equal(294, Inventory.Money);
                Assert.Equal(294, InkManager.Instance.GetVarState("dinero"));
                // Buying one and selling it back leaves the shop's stock where it started and the
                // player with none. The Ink variable "dinero" holds the same money.
                Assert.Equal(stock, Harriet.objectsData[0].availableQuantity);
                Assert.Equal(0, Inventory.ObjectQuantities[0]);
                // Leaving the shop starts its closing story, which ReadToTheEnd then reads
                // through.
                Assert.Contains("\"Another day's trade.\"", game.Look());
                ReadToTheEnd(game);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void MarketSellsToOthersEveryFourHoursAndChangesPricesEachDay()
        {
            using (GameSession game = InMarket())
            {
                CommerceModel market = CommerceModel.Instance;
                // Every good in every shop starts with 2 to 4 in stock.
                Assert.All(market.CityShopsData.SelectMany(shop => shop.objectsData), good => Assert.InRange(good.availableQuantity, 2, 4));
                int stockBefore = market.CityShopsData.Sum(shop => shop.objectsData.Sum(good => good.availableQuantity));
                int harrietBefore = Harriet.objectsData.Sum(good => good.availableQuantity);

                // Waiting 241 seconds must produce exactly one sale by the town: one entry in
                // ObjectsSoldDaily, and one less in stock summed over all shops.
                game.Run("wait 241");
                CommerceModel.RuntimeObjectData sold = Assert.Single(market.ObjectsSoldDaily);
                Assert.Equal(stockBefore - 1, market.CityShopsData.Sum(shop => shop.objectsData.Sum(good => good.availableQuantity)));
                // The player is in the street, where Harriet's stall is: the town buys elsewhere
                Assert.Equal(harrietBefore, Harriet.objectsData.Sum(good => good.availableQuantity));

                float[] prices = Harriet.objectsData.Select(good => good.sellValue).ToArray();
                int[] initial = Harriet.objectsData.Select(good => good.initialQuantity).ToArray();
                int[] available = Harriet.objectsData.Select(good => good.availableQuantity).ToArray();
                // The new day is started by hand. AdvanceOneDay moves the day to 2 and
                // UpdateNewDayShop applies the new prices and stock, which also empties the day's
                // list of sales.
                GlobalTime.Instance.AdvanceOneDay();
                market.UpdateNewDayShop();
                Assert.Empty(market.ObjectsSoldDaily);
                for (int i = 0; i < prices.Length; i++)
                {
                    // What the town bought costs one more; the rest a tenth less; buying is a tenth dearer than selling
                    CommerceModel.RuntimeShopData.RuntimeObjectShopData good = Harriet.objectsData[i];
                    // Example: a good sold at 60 that the town bought goes to 61, and one it did
                    // not buy goes to 59.9. The asserts compare to three decimals.
                    Assert.Equal(prices[i] + (good.objectName == sold.objectName ? 1f : -0.1f), good.sellValue, 3);
                    // Example: a selling price of 59.9 gives a buying price of 59.9 × 1.1 = 65.89.
                    Assert.Equal(good.sellValue * 1.1f, good.buyValue, 3);
                    Assert.Equal(good.sellValue, market.PriceForItemsEveryday[2].objectsToCheckPrice[i].sellValue, 3);
                    // The day before keeps its own prices, for its newspaper
                    Assert.Equal(prices[i], market.PriceForItemsEveryday[1].objectsToCheckPrice[i].sellValue, 3);
                    // Restocked by half the first stock plus one (one to four), never above five
                    int restocked = available[i] + Mathf.Clamp(initial[i] / 2 + 1, 1, 4);
                    if (restocked <= 5)
                    {
                        Assert.Equal(restocked, good.availableQuantity);
                    }
                    else
                    {
                        Assert.InRange(good.availableQuantity, 4, 5);
                    }
                }
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void NotebookListsTheMissionsGivenAndClearsTheUnreadMark()
        {
            using (GameSession game = InMarket())
            {
                // Before any mission has been given, X does not open the notebook.
                game.Run("X", "wait 2");
                Assert.Equal(UIManager.UIState.OFF, State);

                OpenHarrietShop(game);
                // Leaving the shop starts the story that gives the mission, and reading it to the
                // end brings the notebook its first entry.
                game.Run("B", "wait 3");
                ReadToTheEnd(game);
                game.Run("X", "wait 3");
                Assert.Equal(UIManager.UIState.NOTEBOOK, State);
                string notebook = game.Look();
                Assert.Contains("\"Harriet's chicken\"", notebook);
                Assert.Contains("\"Harriet has lost her chicken somewhere in the market.\"", notebook);
                Assert.Contains("[notebook_unread]", notebook);

                // X closes the notebook and X opens it again. Once it has been seen, the unread
                // mark is gone.
                game.Run("X", "wait 3", "X", "wait 3");
                Assert.DoesNotContain("[notebook_unread]", game.Look());
                game.Run("B", "wait 3");
                Assert.Equal(UIManager.UIState.OFF, State);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void MapTravelsByCarriageAndListsThePlacesWalkedInto()
        {
            using (GameSession game = InMarket())
            {
                // In free roam, B opens the map. The place the player stands in is not listed, so
                // only the street shows, with its 10 £ fare.
                game.Run("B", "wait 3");
                Assert.Equal(UIManager.UIState.MAP, State);
                string map = game.Look();
                Assert.Contains("\"Arthur's street\"", map);
                Assert.DoesNotContain("\"Market square\"", map);
                Assert.Contains("\"300 £\"", map);
                Assert.Contains("\"10 £\"", map);

                // Y moves to the list and A takes the carriage. The fare comes off both the money
                // and "dinero" (300 − 10 = 290), and the player lands on node 0's stop.
                game.Run("Y", "wait 2", "A", "wait 10");
                Assert.Equal(290, Inventory.Money);
                Assert.Equal(290, InkManager.Instance.GetVarState("dinero"));
                Assert.Equal("Rich_a3", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Equal(MapModel.Instance.MapTeleportDataSO.MapNodes[0].quadrantTeleportPosition, PlayerController.Instance.transform.position);
                Assert.Contains("[carriage]", game.Look());
                // The carriage sound is recorded as a one-shot event in FMODUnity's
                // RuntimeManager.
                Assert.Contains("event:/SFX/Carriage", FMODUnity.RuntimeManager.OneShots);

                // Walked through the street into the market square: a place of the map from now on
                game.Run("hold UP 2.4", "hold RIGHT+UP 3.5", "wait 6");
                Assert.Equal("Central_b2", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Equal(new List<int> { 0, 1 }, MapModel.Instance.RuntimeMapPlaces);
                game.Run("B", "wait 3");
                Assert.Contains("\"Market square\"", game.Look());

                // The selection down to the market square and back: the fare's tag and the pin come back with it
                game.Run("Y", "wait 2", "DOWN", "wait 2", "UP", "wait 10");
                string back = game.Look();
                Assert.Contains("\"10 £\"", back);
                Assert.Contains("[map_pushpin_mark]", back);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void MapRefusesTheTripThatCannotBePaidAndTheOneToWhereThePlayerIs()
        {
            using (GameSession game = InMarket())
            {
                // 9 is one short of the 10 fare, so the trip is refused with a text, and A returns
                // to the map.
                Inventory.Money = 9;
                game.Run("B", "wait 3", "Y", "wait 2", "A", "wait 4");
                Assert.Equal(UIManager.UIState.JUST_TEXT, State);
                Assert.Contains("\"I can't pay the coachman for that trip.\"", game.Look());
                game.Run("A", "wait 3");
                Assert.Equal(UIManager.UIState.MAP, State);
                game.Run("B", "wait 3");
                Assert.Equal(UIManager.UIState.OFF, State);

                // The market square is unlocked by hand. Choosing it while standing there keeps
                // the map open, charges nothing and leaves the scene as it is.
                MapModel.Instance.UnlockMapPlaceToTheMap("Central_b2");
                game.Run("B", "wait 3", "Y", "wait 2", "DOWN", "wait 2", "A", "wait 4");
                Assert.Equal(UIManager.UIState.MAP, State);
                Assert.Contains("\"Market square\"", game.Look());
                game.Run("B", "wait 3");
                Assert.Equal(9, Inventory.Money);
                Assert.Equal("Central_b2", GameSceneManager.Instance.ActiveSceneGraphics);
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void ShopRefusesWhatIsSoldOutUnaffordableOrOverTheDaysLimit()
        {
            using (GameSession game = InMarket())
            {
                // With 1000 money, money never stops a purchase, so only stock and the daily limit
                // can.
                Inventory.Money = 1000;
                OpenHarrietShop(game);
                CommerceModel.ShopDataView shop = GameSession.Field<CommerceModel.ShopDataView>(GameSession.Find<CommerceController>(), "m_shopDataView");
                int money = 1000;
                int bought = 0;
                // The loop walks down the shop's list and buys until ten things are bought. money
                // tracks the expected total, each purchase taking off (int)good.buyValue.
                for (int i = 0; bought < 10; i++)
                {
                    // good is read from the ShopDataView that the controller holds, and the loop
                    // relies on its availableQuantity dropping with each purchase.
                    CommerceModel.ShopDataView.ShopDataViewObject good = shop.shopObjects[i];
                    while (good.availableQuantity > 0 && bought < 10)
                    {
                        money -= (int)good.buyValue;
                        bought++;
                        game.Run("A", "wait 0.5");
                        Assert.Contains("\"" + money + " £\"", game.Look());
                    }
                    if (good.availableQuantity == 0)
                    {
                        // Sold out: A buys nothing
                        game.Run("A", "wait 0.5");
                        Assert.Contains("\"" + money + " £\"", game.Look());
                        game.Run("DOWN", "wait 1");
                    }
                }
                // The day's tenth thing bought: no more today
                game.Run("A", "wait 0.5");
                Assert.Contains("\"" + money + " £\"", game.Look());
                game.Run("B", "wait 3");
                Assert.Equal(money, Inventory.Money);
                Assert.Equal(10, Inventory.TotalOfItemsBoughtToday);
                Assert.Equal(10, Inventory.ObjectQuantities.Sum());
                // ObjectsSoldDaily gains one entry for each thing the player bought, ten in all.
                Assert.Equal(10, CommerceModel.Instance.ObjectsSoldDaily.Count);
                ReadToTheEnd(game);

                // The next day (its count of things bought starts again): not enough money for the spices (66), refused;
                // the candles (7) bought
                CommerceController.EvResetCommerce();
                Inventory.Money = 50;
                Harriet.objectsData[0].availableQuantity = 3;
                Harriet.objectsData[9].availableQuantity = 3;
                // The A presses reopen the shop and try the spices at 66, which are refused
                // because 50 is not enough.
                game.Run("A", "wait 4", "A", "wait 4", "A", "wait 3", "A", "wait 0.5");
                Assert.Contains("\"50 £\"", game.Look());
                // Nine DOWN presses move from index 0 to index 9, the candles, which cost 7, so 50
                // − 7 = 43.
                for (int i = 0; i < 9; i++)
                {
                    game.Run("DOWN", "wait 1");
                }
                game.Run("A", "wait 0.5");
                Assert.Contains("\"43 £\"", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void ShopPricesFollowWallacesMarketAndOnlyWhatIsOwnedIsSold()
        {
            using (GameSession game = InMarket())
            {
                // "subir2" raises the prices: the spices show 99 to buy and 90 to sell.
                InkManager.Instance.SetVarState("wallace_mercado", "subir2");
                OpenHarrietShop(game);
                Assert.Contains("\"99\"", game.Look());
                game.Run("X", "wait 2");
                Assert.Contains("\"90\"", game.Look());
                // In sell mode with no spices owned, A sells nothing and the money stays at 300.
                game.Run("A", "wait 0.5");
                Assert.Contains("\"300 £\"", game.Look());
                // X back to buying, A buys at 99 (300 − 99 = 201), then X to selling and A sells
                // at 90 (201 + 90 = 291).
                game.Run("X", "wait 2", "A", "wait 0.5", "X", "wait 2", "A", "wait 0.5");
                Assert.Contains("\"291 £\"", game.Look());
                game.Run("B", "wait 3");
                Assert.Equal(291, Inventory.Money);
                Assert.Equal(99f, Inventory.ObjectLastPriceBought[0]);
                ReadToTheEnd(game);

                // "bajar3" lowers the prices. LoadShop is called directly, without opening the
                // screen, and the pairs it returns are whole numbers.
                InkManager.Instance.SetVarState("wallace_mercado", "bajar3");
                CommerceModel.ShopDataView shop = CommerceModel.Instance.LoadShop("harriet");
                Assert.Equal((12f, 13f), (shop.shopObjects[0].sellValue, shop.shopObjects[0].buyValue));
                Assert.Equal((4f, 4f), (shop.shopObjects[5].sellValue, shop.shopObjects[5].buyValue));
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void CoatGridMovesByRowsPastItsThirdRow()
        {
            using (GameSession game = Day.AtHome())
            {
                // Seven more flags in Ink put eleven things in the coat, one more than the ten
                // that three full rows and one extra row would need.
                foreach (string item in new[] { "cerillas", "fotografia", "monedero_viejo", "entrada_teatro", "medicina", "lupa", "thomas_club_tarjeta" })
                {
                    InkManager.Instance.SetVarState(item + "_item", true);
                }
                InventoryController coat = GameSession.Find<InventoryController>();
                game.Run("Y", "wait 2", "DOWN", "wait 0.5", "DOWN", "wait 0.5");
                // The grid is three wide, so two DOWN presses go from 0 to 6. SelectedObjectIndex
                // counts within the visible cells.
                Assert.Equal(6, coat.SelectedObjectIndex);
                Assert.Contains("[item_pocket_watch]", game.Look());
                Assert.DoesNotContain("[item_lupa]", game.Look());

                // Down from the third row: the grid moves a row, its watch goes out at the top
                game.Run("DOWN", "wait 0.5");
                Assert.Equal(6, coat.SelectedObjectIndex);
                // The absolute index is the selection plus the top-left index: here 6 + 3 = 9, the
                // first cell of the last row.
                Assert.Equal(3, GameSession.Field<int>(coat, "m_currentTopLeftCornerItemIndex"));
                string moved = game.Look();
                Assert.Contains("[item_lupa]", moved);
                Assert.Contains("[item_thomas_club_tarjeta]", moved);
                Assert.DoesNotContain("[item_pocket_watch]", moved);

                // The last row has two things: right stops at the last, down stays
                game.Run("RIGHT", "wait 0.5", "RIGHT", "wait 0.5", "DOWN", "wait 0.5");
                // The last row holds items 9 and 10, so RIGHT stops at 7 (3 + 7 = 10), and DOWN
                // has no row to go to.
                Assert.Equal(7, coat.SelectedObjectIndex);
                Assert.Equal(3, GameSession.Field<int>(coat, "m_currentTopLeftCornerItemIndex"));

                // Up from the top row: the grid moves back, the watch with it
                game.Run("UP", "wait 0.5", "UP", "wait 0.5", "UP", "wait 0.5");
                // Two UP presses reach the top visible row, at absolute 4. A third UP moves the
                // grid back, so the top-left index is 0 and the selection is 1.
                Assert.Equal(1, coat.SelectedObjectIndex);
                Assert.Equal(0, GameSession.Field<int>(coat, "m_currentTopLeftCornerItemIndex"));
                Assert.Contains("[item_pocket_watch]", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }

        [Fact]
        public void NotebookPutsNewMissionsFirstAndFinishedOnesLast()
        {
            using (GameSession game = InMarket())
            {
                NotebookModel notebook = NotebookModel.Instance;
                notebook.UpdateMission("harriet_gallina", "*HARRIET_GALLINA_1");
                notebook.UpdateMission("thomas_puros", "*THOMAS_PUROS_1");
                notebook.UpdateMission("harriet_gallina", "*HARRIET_GALLINA_1");
                // A new mission goes in front of the others. Updating harriet_gallina again
                // neither adds a second entry nor moves it forward.
                Assert.Equal(new[] { "thomas_puros", "harriet_gallina" }, notebook.NotebookMissionData.Select(m => m.missionVariable));
                Assert.Equal("*HARRIET_GALLINA_1", notebook.NotebookMissionData[1].missionDescription);

                // The mission runs from the morning; its variable set to another value marks it finished
                InkManager.Instance.SetVarState("thomas_puros", "completado");
                // Setting the variable to "completado" marks the mission finished at once, without
                // the notebook being opened.
                Assert.True(notebook.NotebookMissionData[0].isMissionFinished);
                // LoadNotebook puts finished missions last, so Thomas's now comes after Harriet's.
                // Trim is needed because the titles carry padding.
                Assert.Equal(new[] { "Harriet's chicken", "Thomas's cigars" }, notebook.LoadNotebook().Select(m => m.missionTitle.Trim()));
                game.Run("X", "wait 3");
                Assert.Contains("[mission_finished]", game.Look());
                Assert.Empty(game.Exceptions);
            }
        }
    }
}
