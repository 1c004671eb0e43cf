/*
 * Drives the game's pages through the shared QuestTests helpers against a GameServer started on a
 * free loopback port for each test instance and stopped in Dispose. Most tests start from Home
 * after the tutorial, move by clicking named screen objects, and wait up to thirty real seconds
 * for screen text. They then check the service's counts of coins, items, gems and FP against what
 * the screen shows. Claim takes a gift first to pay for a later purchase, Open waits for both text
 * and a finished page, and Buy confirms the article window. The last two tests load the constant
 * tables directly and check PurchaseCalc.Count and SetupData without the UI.
 */
using System;
using System.IO;
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Comm.Network;
using Xunit;
using PurchaseCalc = Veltetor.CSAGA.ConstData.PurchaseCalc;
using Tables = Veltetor.CSAGA.ConstData.Tables;

namespace Game.Tests
{
    // The trophy, gift, shop, social, settings and tactic pages as the host joins them, reached from
    // Home after the tutorial, against the stand-in server in this process.
    public class ShopTests : IDisposable
    {
        private readonly GameServer.Server server;
        /// <summary>
        /// The last code reported through the service's OnError after Home subscribes; a later
        /// error overwrites an earlier one.
        /// </summary>
        private ErrorCode error;

        public ShopTests()
        {
            // The server is started, which also sets the program's ServerURL, before the frame
            // loop is started.
            server = TestServer.Start();
            TestLoop.Start();
        }

        public void Dispose()
        {
            // Paid is a static flag on the billing stub that one test sets, so it goes back to
            // false here and later tests start unpaid.
            Store.BillingPlugin.Paid = false;
            server.Stop();
        }

        private static bool Shows(string text)
        {
            return QuestTests.Shows(text);
        }

        private static void Click(string name)
        {
            QuestTests.Click(name);
        }

        private static void Open(string button, string shown)
        {
            Click(button);
            // Waiting only for the text is not enough: the page must also exist and report
            // IsComplete. The null check covers frames where the stage has no inner page yet.
            Assert.True(TestServer.Wait(delegate { return Shows(shown) && StageManager.Instance.Current.Current != null && StageManager.Instance.Current.Current.IsComplete; }), shown);
        }

        private static string Label(string name, string text)
        {
            // Builds the screen-dump form of a label. For example, Label("SocialShop/fp", "FP
            // 0/100") gives SocialShop/fp  [UILabel text="FP 0/100"].
            return name + "  [UILabel text=\"" + text + "\"]";
        }

        // A new player at Home; the service's refusals are kept in error.
        private void Home()
        {
            QuestTests.Tutorial();
            // Reset before subscribing, so Refused waits for a code reported from this point on.
            error = ErrorCode.Success;
            GameSystem.Service.OnError += delegate(ErrorCode code, string message, ErrorLevel level) { error = code; };
        }

        private void Refused(ErrorCode code)
        {
            // Passes once the last reported error equals code. If a different error comes last, it
            // fails after the thirty-second limit.
            Assert.True(TestServer.Wait(delegate { return error == code; }), code.ToString());
        }

        // Waits for a window's button, which is made at the end of the frame, then clicks it.
        private static void Confirm(string button)
        {
            // Requires the button to be shown and enabled, not only present.
            Assert.True(TestServer.Wait(delegate { return Shows(button + "  [UIButton isEnabled=True]"); }), button);
            Click(button);
        }

        private static void Buy(string article)
        {
            Click(article);
            // Button0 of the ArticleInfo window is the purchase confirmation.
            Confirm("ArticleInfo/Button0");
        }

        // Claims the gift of the list's row from Home and comes back.
        private static void Claim(string renderer, Func<bool> claimed)
        {
            Open("Gift", renderer);
            Click(renderer);
            // The claim counts only when the service state changed as the caller expects and the
            // QuestDrop reward window is up. That window is then dismissed, and Back returns to
            // Home.
            Assert.True(TestServer.Wait(delegate { return claimed() && Shows("UI Root/QuestDrop"); }));
            Click("QuestDrop");
            Back();
        }

        private static void Back()
        {
            Click("back");
            // Back waits for the Home stage, not just for the click, so the next Open starts from
            // Home.
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("Home"); }));
        }

        private static void Restarted()
        {
            // Level index 1 loads first and the Home stage comes after it, so both are awaited in
            // turn.
            Assert.True(TestServer.Wait(delegate { return Application.loadedLevel == 1; }));
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("Home"); }));
        }

        [Fact]
        public void TrophiesListEachGroupAndLeadToTheGifts()
        {
            Home();
            // On a new player the first trophy row shows progress 1 of 100.
            Open("Trophy", Label("renderer_000/progress", "1/100"));
            Assert.True(Shows(Label("renderer_000/description", "100 points")));
            Click("next");
            // The trophy page's next button leads to the Gift stage.
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("Gift"); }));
        }

        [Fact]
        public void AGiftIsClaimedAndLeavesTheList()
        {
            Home();
            // Waiting for row 001 makes sure the list holds at least two rows before row 000 is
            // claimed.
            Open("Gift", "Gift/GiftList/container/placeholder_001/renderer_001");
            int stones = GameSystem.Service.ItemInfo.Count(21);
            Click("renderer_000");
            Assert.True(TestServer.Wait(delegate { return Shows(Label("QuestDrop/icon/iconName", "Awaken stone x 2")); }));
            // Row 000 gives two of item 21, so the count rises by exactly 2.
            Assert.Equal(stones + 2, GameSystem.Service.ItemInfo.Count(21));
            // The claimed row leaves the list, so the last placeholder stops showing.
            Assert.True(TestServer.Wait(delegate { return !Shows("placeholder_003"); }));
        }

        [Fact]
        public void CommonShopSellsAnArticleForItsPrice()
        {
            Home();
            // coins is the total expected after claiming gift row 001, which adds 100. For
            // example, 0 coins gives 100 here and 0 again after the purchase.
            int coins = GameSystem.Service.PlayerInfo[PropertyID.Coin] + 100;
            Claim("renderer_001", delegate { return GameSystem.Service.PlayerInfo[PropertyID.Coin] == coins; });
            Open("CommonShop", Label("renderer_002/icon/iconName", "Guard"));
            int stones = GameSystem.Service.ItemInfo.Count(21);
            // Article 000 costs 100 coins and gives five of item 21.
            Buy("renderer_000");
            Assert.True(TestServer.Wait(delegate { return Shows(Label("QuestDrop/icon/iconName", "Awaken stone x 5")); }));
            Assert.Equal(stones + 5, GameSystem.Service.ItemInfo.Count(21));
            Assert.Equal(coins - 100, GameSystem.Service.PlayerInfo[PropertyID.Coin]);
        }

        [Fact]
        public void SocialShopShowsTheRefusalThenSellsOnceADay()
        {
            Home();
            // A new player has 0 of 100 FP, and the first article costs 50 FP.
            Open("SocialShop", Label("SocialShop/fp", "FP 0/100"));
            Assert.True(Shows(Label("renderer_000/priceIcon/iconName", "FP x 50")));
            Buy("renderer_000");
            // Buying without enough FP shows the FPNotEnough error text in a message box, which is
            // closed before going back to Home.
            Assert.True(TestServer.Wait(delegate { return Shows(Label("UI Root/MessageBox/contentLabel", ConstData.Tables.GetErrorText(ErrorCode.FPNotEnough))); }));
            Click("MessageBox/Button0");
            Back();
            // Gift row 003 gives 50 FP, exactly one article's price.
            Claim("renderer_003", delegate { return GameSystem.Service.PlayerInfo.FP == 50; });
            Open("SocialShop", Label("SocialShop/fp", "FP 50/100"));
            Buy("renderer_000");
            // After the purchase FP is back to 0, and the article's icon count shows 0.
            Assert.True(TestServer.Wait(delegate { return Shows(Label("SocialShop/fp", "FP 0/100")) && Shows(Label("renderer_000/icon/iconName", "Awaken stone x 0")); }));
            // The context records the purchase as 31 in its social purchase list.
            Assert.Equal(new int[] { 31 }, Singleton<Context>.Instance.SocialPurchaseList);
        }

        [Fact]
        public void RandomShopRefreshNeedsItsTicketAndGemsExpandIt()
        {
            Home();
            // Waits for the fifth row, placeholder_004, so the full list is built before
            // refreshing.
            Open("RandomShop", "RandomShop/itemList/container/placeholder_004/renderer_004");
            Click("RandomShopRefresh");
            // Without item 41 the refresh shows the NotHaveItem text and changes nothing.
            Assert.True(TestServer.Wait(delegate { return Shows(Label("UI Root/MessageBox/contentLabel", ConstData.GetSystemText(SystemTextID.NotHaveItem))); }));
            Click("MessageBox/Button0");
            Back();
            // Gift row 002 gives one item 41, which the confirmed refresh then consumes, bringing
            // the count back to 0.
            Claim("renderer_002", delegate { return GameSystem.Service.ItemInfo.Count(41) == 1; });
            Open("RandomShop", "placeholder_004/renderer_004");
            Click("RandomShopRefresh");
            Confirm("MessageBox/Button0");
            Assert.True(TestServer.Wait(delegate { return GameSystem.Service.ItemInfo.Count(41) == 0; }));
            int gem = GameSystem.Service.PurchaseInfo.Gem;
            Click("RandomShopExpand");
            Confirm("MessageBox/Button0");
            // Expanding shows the completion text formatted with 4, and a sixth row,
            // placeholder_005, appears.
            Assert.True(TestServer.Wait(delegate { return Shows(ConstData.GetSystemText(SystemTextID.RandomShop_SlotExpand_Complete, 4)) && Shows("placeholder_005/renderer_005"); }));
            // The expansion takes exactly RandomShopSlotCalc.Cost gems.
            Assert.Equal(gem - ConstData.Tables.RandomShopSlotCalc.Cost, GameSystem.Service.PurchaseInfo.Gem);
        }

        [Fact]
        public void StorePurchasesGrantNoGemsWithoutAPaidAndConfirmedReceipt()
        {
            Home();
            Open("IAPShop", Label("renderer_001/NameLabel", "300 Gem"));
            int gem = GameSystem.Service.PurchaseInfo.Gem;
            IAPReceipt receipt = null;
            // The plugin adapter's OnPurchase hands over the receipt the billing stub produces for
            // a store click.
            Singleton<PluginAdapter>.Instance.OnPurchase += delegate(IAPReceipt r) { receipt = r; };
            Click("renderer_000");
            // Also waits for the Connecting indicator to go, so the purchase round has ended
            // before the receipt is checked.
            Assert.True(TestServer.Wait(delegate { return receipt != null && !Shows("Connecting"); }));
            // While the stub is unpaid, the receipt's result code is anything but "0".
            Assert.NotEqual("0", receipt.ResultCode);

            Store.BillingPlugin.Paid = true;
            Click("renderer_001");
            // With Paid set, the server answers with IAPIllegal, no reward window opens and the
            // gem count is unchanged.
            Refused(ErrorCode.IAPIllegal);
            Assert.False(Shows("QuestDrop"));
            Assert.Equal(gem, GameSystem.Service.PurchaseInfo.Gem);
        }

        [Fact]
        public void FollowAndFansListsShowTheirCountAndEmptyText()
        {
            Home();
            Open("SocialMenu", "SocialMenu/FOLLOW_LIST");
            // The count label shows followed players over the player's follow limit, n_FOLLOW.
            Open("FOLLOW_LIST", Label("SocialPage/countLabel", "0/" + GameSystem.Service.PlayerInfo.Data.n_FOLLOW));
            Assert.True(Shows(Label("SocialPage/NoFriendLabel", ConstData.GetSystemText(SystemTextID.SID_NODATA_FOLLOW))));
            Click("back");
            Assert.True(TestServer.Wait(delegate { return Shows("SocialMenu/FANS_LIST"); }));
            Open("FANS_LIST", Label("SocialPage/NoFriendLabel", ConstData.GetSystemText(SystemTextID.SID_NODATA_FANS)));
            // Opening "back" returns from the fans list to the social menu, then Back goes on to
            // Home.
            Open("back", "SocialMenu/FANS_LIST");
            Back();
        }

        [Fact]
        public void SettingsMenuOpensItsLayersAndHelpTexts()
        {
            Home();
            // The top layer of the settings list has at least eight rows, the eighth reading
            // Collection.
            Open("Others", Label("renderer_007/label", "Collection"));
            Click("renderer_003");
            // Row 003 opens a deeper layer with exactly two rows, the second reading Cards.
            Assert.True(TestServer.Wait(delegate { return Shows(Label("renderer_001/label", "Cards")) && !Shows("renderer_002"); }));
            Click("renderer_000");
            // Row 000 of that layer shows the help text of setup row 4 in a tutorial message box.
            Assert.True(TestServer.Wait(delegate { return Shows(Label("TutorialMessageBox/content", ConstData.Tables.SetupText[4].s_FUNCTION_TEXT)); }));
            Click("Button0");
            Click("back");
            // Closing the box and pressing back returns to the top layer.
            Assert.True(TestServer.Wait(delegate { return Shows(Label("renderer_007/label", "Collection")); }));
        }

        [Fact]
        public void CommanderNameIsEditedButNotToEmpty()
        {
            Home();
            Open("Others", "renderer_001");
            Click("renderer_001");
            Assert.True(TestServer.Wait(delegate { return Shows("EditNameMessageBox/Button0"); }));
            // An empty name is typed, and after Button0 the edit window must still be shown.
            Assert.True(Player.TypeText("editName", ""));
            Click("Button0");
            Assert.True(Shows("EditNameMessageBox"));
            Assert.True(Player.TypeText("editName", "Bob"));
            Click("Button0");
            Assert.True(TestServer.Wait(delegate { return GameSystem.Service.PlayerInfo.Name == "Bob"; }));
        }

        [Fact]
        public void AccountPublishShowsTheTransferCodeAndGoesBackToTheMenu()
        {
            Home();
            Open("Others", "renderer_005");
            Click("renderer_005");
            Assert.True(TestServer.Wait(delegate { return Shows(Label("renderer_000/label", "Publish")); }));
            Click("renderer_000");
            Confirm("PublishConfirmMessageBox/Button0");
            // The transfer code shows the public ID with commas after the third and sixth
            // characters. Inserting at 6 first keeps index 3 in place, so "123456789" becomes
            // "123,456,789".
            string id = GameSystem.Service.Profile.PublicID.Insert(6, ",").Insert(3, ",");
            // The match stops after the ID because the label text goes on past it. The confirm
            // window must also be gone.
            Assert.True(TestServer.Wait(delegate { return Shows("MessageBox/contentLabel  [UILabel text=\"ID: " + id) && !Shows("PublishConfirmMessageBox"); }));
            Click("MessageBox/Button0");
            Assert.True(TestServer.Wait(delegate { return Shows(Label("renderer_007/label", "Collection")); }));
        }

        [Fact]
        public void OptionVolumesFollowTheSlidersAndAreSavedOnClose()
        {
            Home();
            Open("Others", "renderer_000");
            Click("renderer_000");
            Assert.True(TestServer.Wait(delegate { return Shows("SystemSetting/Button0"); }));
            // Sliders are set through TypeText, and the music volume reaches the context at once.
            Assert.True(Player.TypeText("sound", "0.25"));
            Assert.True(Player.TypeText("music", "0.5"));
            Assert.Equal(0.5f, Context.Instance.SystemSetting.MusicVolume);
            // Nothing is written to PlayerPrefs while the window is open.
            Assert.Null(PlayerPrefs.GetString("SystemSetting", null));
            Click("SystemSetting/Button0");
            // Closing saves both volumes as sound and music joined by "|".
            Assert.Equal("0.25|0.5", PlayerPrefs.GetString("SystemSetting"));
        }

        [Fact]
        public void DeleteAllAndAccountResetRestartTheProgram()
        {
            Home();
            Open("Others", "renderer_006");
            // Row 006 deletes all data, and the program restarts into Home.
            Click("renderer_006");
            Restarted();
            Open("Others", "renderer_005");
            Click("renderer_005");
            Assert.True(TestServer.Wait(delegate { return Shows(Label("renderer_001/label", "Reset")); }));
            // Row 001 of the account layer is the reset, and after confirming, the user treaty of
            // a new start is shown.
            Click("renderer_001");
            Confirm("MessageBox/Button0");
            Assert.True(TestServer.Wait(delegate { return Shows("UI Root/UserTreaty/Button0"); }));
        }

        [Fact]
        public void MemoriesOfClearedQuestsReplayTheirEvent()
        {
            // The tutorial is run directly, not through Home, so no error handler is attached
            // here.
            QuestTests.Tutorial();
            // Quests 1001 and 1002 are cleared so the memory list holds their events.
            foreach (int quest in new int[] { 1001, 1002 })
            {
                QuestTests.BeginQuest(quest);
                QuestTests.Fight();
                QuestTests.BackToQuestPage();
            }
            Click("Home");
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("Home"); }));
            Open("Others", "renderer_002");
            Click("renderer_002");
            Assert.True(TestServer.Wait(delegate { return Shows(Label("renderer_000/label", "Chapter 1")); }));
            Click("renderer_000");
            Assert.True(TestServer.Wait(delegate { return Shows(Label("renderer_000/label", "Forest path")) && Shows(Label("renderer_001/label", "Promise")); }));
            Click("renderer_000");
            // The first memory opens the EventPlayer stage with the event's text, and playing it
            // to the end leads to the Setup stage.
            Assert.True(TestServer.Wait(delegate { return StageManager.Instance.Current.ID == StageID.EventPlayer && Shows(Label("EventPlayer3/textLabel", "The path into the forest begins here.")); }));
            QuestTests.PlayEvent();
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("Setup"); }));
        }

        [Fact]
        public void ATacticBoughtInTheShopRisesALevelWithItsMaterials()
        {
            Home();
            // Two gifts provide at least 100 coins and two of item 21, the price and the upgrade
            // material.
            Claim("renderer_001", delegate { return GameSystem.Service.PlayerInfo[PropertyID.Coin] >= 100; });
            Claim("renderer_000", delegate { return GameSystem.Service.ItemInfo.Count(21) >= 2; });
            Open("CommonShop", Label("renderer_002/icon/iconName", "Guard"));
            Buy("renderer_002");
            // Buying row 002 adds tactic 3 to the player's list.
            Assert.True(TestServer.Wait(delegate { return GameSystem.Service.TacticsInfo.List.Contains(3) && Shows("UI Root/QuestDrop"); }));
            Click("QuestDrop");
            Back();
            Open("Tactic", "Tactic/navigator/TacticList");
            Click("next");
            Assert.True(TestServer.Wait(delegate { return Shows(Label("renderer_000/lv", "Lv1")); }));
            Click("renderer_000");
            // The confirm window shows the material needed, 1, with the owned count in brackets.
            Assert.True(TestServer.Wait(delegate { return Shows(Label("TacticConfirm/itemArray0/count", "1(" + GameSystem.Service.ItemInfo.Count(21) + ")")); }));
            Confirm("TacticConfirm/Button0");
            // The upgrade shows Lv2, and tactic 5 appears in the list.
            Assert.True(TestServer.Wait(delegate { return Shows(Label("renderer_000/lv", "Lv2")) && GameSystem.Service.TacticsInfo.List.Contains(5); }));
        }

        [Fact]
        public void ShopExpansionsGrowByTheirStepUpToTheirLimit()
        {
            // The tables are read straight from the streaming assets, without the UI or the
            // server.
            Tables tables = Tables.Load(Path.Combine(Application.streamingAssetsPath, "ConstData"));
            foreach (PurchaseCalc calc in new PurchaseCalc[] { tables.CardSpaceCalc, tables.RandomShopSlotCalc })
            {
                Assert.Equal(calc.Base, calc.Count(0));
                Assert.Equal(Math.Min(calc.Base + calc.Add, calc.Limit), calc.Count(1));
                // Count takes the number of expansions bought: Base at zero, one step of Add per
                // purchase, never past Limit.
                Assert.Equal(calc.Limit, calc.Count(calc.Limit));
            }
            PurchaseCalc slots = new PurchaseCalc();
            slots.Base = 3;
            slots.Add = 2;
            slots.Limit = 6;
            // With Base 3, Add 2 and Limit 6: 3, then 3+2=5, then min(3+4, 6)=6, and any later
            // count stays 6.
            Assert.Equal(new int[] { 3, 5, 6, 6 }, new int[] { slots.Count(0), slots.Count(1), slots.Count(2), slots.Count(9) });
        }

        [Fact]
        public void SetupItemsNameTheirLayerAndFunction()
        {
            Tables tables = Tables.Load(Path.Combine(Application.streamingAssetsPath, "ConstData"));
            SetupData item = new SetupData();
            item.Origin = tables.Setup[7];
            string[] texts = new string[5];
            // The loop starts at 1, so texts[0] stays null, and each pass reads the text for one
            // layer.
            for (item.Layer = 1; item.Layer <= 4; item.Layer++)
            {
                texts[item.Layer] = item.Text;
            }
            // Setup row 7 names its parents per layer, has an empty text on layer 3, and its
            // function is ACCOUNT_PUBLISH.
            Assert.Equal(new string[] { null, "Account", "Publish", "", "Publish a transfer password" }, texts);
            Assert.Equal(SetupFunction.ACCOUNT_PUBLISH, item.Function);

            SetupData memory = new SetupData();
            // A row from the Interactive table gives the chapter name on layer 2 and the event
            // name on layer 3, with the UNLOCK_MEMORY function.
            memory.Interactive = tables.Interactive[7];
            memory.Layer = 2;
            Assert.Equal(ConstData.GetChaperName(1, QuestType.Regular), memory.Text);
            memory.Layer = 3;
            Assert.Equal(ConstData.GetEventName(7), memory.Text);
            Assert.Equal(SetupFunction.UNLOCK_MEMORY, memory.Function);
            // A SetupData with neither row set has function NONE and text "#illegal".
            Assert.Equal(SetupFunction.NONE, new SetupData().Function);
            Assert.Equal("#illegal", new SetupData().Text);
        }
    }
}
