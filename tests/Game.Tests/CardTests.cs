/*
 * Drives the card screens through the client the way a player would. It clicks named UI elements
 * and polls with TestServer.Wait until the expected stage or label shows, then checks the client's
 * service data and the server-side account. Setup runs the other way: a test edits the account
 * reached through the server's private game field, then calls Restart so the client is rebuilt and
 * loads the edited state. Every screen test starts from QuestTests.Tutorial. CardRuleTests needs
 * no server at all: it loads the design tables and checks card stat, level and awaken calculations
 * directly.
 */
using System;
using System.Reflection;
using UnityEngine;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Xunit;

namespace Game.Tests
{
    // The card screens as the host joins them (gacha, team, card info, awaken, equipment, faith),
    // against the stand-in server, then the rules they rest on.
    public class CardScreenTests : IDisposable
    {
        private readonly GameServer.Server server;

        /// <summary>
        /// xUnit builds a new instance for each fact, so every test starts its own server and then
        /// the loop that drives the client against it.
        /// </summary>
        public CardScreenTests()
        {
            server = TestServer.Start();
            TestLoop.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        // The player's state on the server, to set up what a job needs before a new start.
        private GameServer.Game Game()
        {
            // Reads the server's private field named "game" by reflection, so renaming that field
            // makes every setup through Game and Account fail at run time.
            return (GameServer.Game)typeof(GameServer.Server).GetField("game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
        }

        /// <summary>
        /// Finds the server-side account by the client's profile PublicID; the tests call it only
        /// after QuestTests.Tutorial has set the client up, and edits to it reach the client only
        /// after Restart.
        /// </summary>
        private GameServer.Account Account()
        {
            return Game().FindPlayer(GameSystem.Service.Profile.PublicID);
        }

        /// <summary>
        /// Rebuilds the client from scratch with Player.Reset, scene registration and scene 0, then
        /// waits for the Home stage; tests call it after editing the server-side account so the
        /// client shows the edited state.
        /// </summary>
        private static void Restart()
        {
            Player.Reset();
            Host.Scenes.Register();
            Player.LoadScene(0);
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("Home"); }));
        }

        /// <summary>
        /// Clicks the element named after the stage, then waits until the current stage's ID text
        /// equals that name and the given part is on screen, so the next click finds a loaded page.
        /// </summary>
        private static void Open(string stage, string part)
        {
            QuestTests.Click(stage);
            Assert.True(TestServer.Wait(delegate { return StageManager.Instance.Current.ID.ToString() == stage && QuestTests.Shows(part); }));
        }

        // A card's info page, from the card list.
        private static void ShowCard(int index, string title)
        {
            // Element names are "renderer_00" plus the index, so index 1 gives "renderer_001"; the
            // helper only fits single-digit indexes.
            Open("Card", "renderer_00" + index);
            QuestTests.Click("renderer_00" + index);
            // The title label must match exactly, e.g. "No.002 Bella" for index 1.
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows("title/label  [UILabel text=\"" + title + "\"]"); }));
        }

        private static Card CardAt(int index)
        {
            // Reads the client's card list, not the server's, so it reflects what the client has
            // loaded.
            return GameSystem.Service.CardInfo.List[index];
        }

        [Fact]
        public void GachaDrawsACardAndRefusesWithoutGemsOrCardSpace()
        {
            QuestTests.Tutorial();
            // The tutorial leaves a logged-in client; the card and gem counts are taken before the
            // draw to compare after it.
            int cards = GameSystem.Service.CardInfo.List.Count;
            int gems = GameSystem.Service.PurchaseInfo.Gem;
            Message.Send(MessageID.SwitchStage, StageID.FirstGacha);
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("FirstGacha"); }));
            QuestTests.Click("FirstGacha");
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows("GachaDrawAnimation/Card0"); }));
            Assert.Equal(cards + 1, GameSystem.Service.CardInfo.List.Count);
            // The drawn card sits at the old count's index, so with 5 cards before, CardAt(5) is
            // the new one; the gallery must list its ID and clear its new-data flag.
            Assert.True(TestServer.Wait(delegate { return LocalObject<GalleryInfo>.Instance.List.Contains(CardAt(cards).ID) && !LocalObject<GalleryInfo>.Instance.HasNewData; }));
            // Gems drop by the coin price of the first regular gacha in the table.
            Assert.Equal(gems - ConstData.Tables.GachaList[ConstData.Tables.RegularGachaIDs[0]].n_COIN, GameSystem.Service.PurchaseInfo.Gem);
            QuestTests.Click("GachaDrawAnimation");
            Assert.True(TestServer.Wait(delegate { return !QuestTests.Shows("GachaDrawAnimation") && QuestTests.InStage("FirstGacha"); }));

            // With no gems on the server and the client restarted, the same draw must end in the
            // not-enough-gems message.
            Account().Gem = 0;
            Restart();
            Message.Send(MessageID.SwitchStage, StageID.FirstGacha);
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("FirstGacha"); }));
            QuestTests.Click("FirstGacha");
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows(ConstData.GetSystemText(SystemTextID.Gem_NotEnough1)); }));

            // Gems are restored so only card space can refuse. The loop adds the server's first
            // card again capacity − cards − 1 times, e.g. 4 times for 5 cards before the draw and
            // a capacity of 10, bringing the 6 held after the draw up to 10.
            Account().Gem = 100;
            for (int i = cards + 1; i < ConstData.Tables.CardSpaceCalc.Count(0); i++)
            {
                Account().Cards.List.Add(Account().Cards.List[0]);
            }
            Restart();
            Message.Send(MessageID.SwitchStage, StageID.FirstGacha);
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("FirstGacha"); }));
            QuestTests.Click("FirstGacha");
            int capacity = ConstData.Tables.CardSpaceCalc.Count(0);
            // The limit message takes the capacity for both of its arguments.
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows(ConstData.GetSystemText(SystemTextID.CantGetCardWithLimit, capacity, capacity)); }));
            // A refused draw leaves the 100 gems untouched.
            Assert.Equal(100, GameSystem.Service.PurchaseInfo.Gem);
        }

        [Fact]
        public void TeamPageSwapsAMemberBatchSelectsTheTeamKeepsItAndShowsTheLuckDropRate()
        {
            QuestTests.Tutorial();
            Open("CardTeam", "Member1");
            QuestTests.Click("Member1");
            // Opening a member slot goes to the member select stage, which hides the team page's
            // indicator.
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("CardTeamMemberSelect") && !QuestTests.Shows("CardTeam/indicator"); }));
            QuestTests.Click("renderer_004");
            Assert.True(TestServer.Wait(delegate { return !QuestTests.Shows("CardTeamMemberSelect") && QuestTests.Shows("Member1  [UILabel text=\"Elsa Lv1\"]"); }));
            // Picking renderer_004 puts card 4 into slot 1 of team 0 on the client, and its name
            // and level show on Member1.
            Assert.Equal(CardAt(4).Serial, GameSystem.Service.TeamInfo[0].Members[1]);

            QuestTests.Click("next");
            // The next button opens batch select for the whole team.
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("CardTeamMemberBatchSelect") && !QuestTests.Shows("CardTeam/indicator"); }));
            QuestTests.Click("renderer_001");
            QuestTests.Click("renderer_000");
            // After these two picks the tips number the team: renderer_000, picked last, shows 5
            // and renderer_003 shows 4.
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows("renderer_000/chosenTip/label  [UILabel text=\"5\"]") && QuestTests.Shows("renderer_003/chosenTip/label  [UILabel text=\"4\"]"); }));
            QuestTests.Click("confirmButton");
            Assert.True(TestServer.Wait(delegate { return !QuestTests.Shows("CardTeamMemberBatchSelect") && QuestTests.Shows("Member2  [UILabel text=\"Cora Lv1\"]"); }));
            // Confirming returns to the team page with card 0 in the fifth slot, index 4, of team
            // 0.
            Assert.Equal(CardAt(0).Serial, GameSystem.Service.TeamInfo[0].Members[4]);

            QuestTests.Click("back");
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("Home"); }));
            // Every card has luck 2; the first two members add its drop rate.
            foreach (Card card in Account().Cards.List)
            {
                card.Luck = 2;
            }
            Restart();
            // After the restart the fifth slot still holds card 0, so the batch selection was kept
            // by the server and came back on reload.
            Assert.Equal(CardAt(0).Serial, GameSystem.Service.TeamInfo[0].Members[4]);
            // The team page must show the drop-up text with +20% for the luck set above.
            Open("CardTeam", "dropRate  [UILabel text=\"" + ConstData.GetSystemText(SystemTextID.COMMAND_DROP_UP) + "+20%\"]");
            // The indicator's dot two teams on switches to that team, the next button to the one after it.
            QuestTests.Click("navigator/indicator/itemList/container/placeholder_002/renderer_002");
            Assert.True(TestServer.Wait(delegate { return Context.Instance.TeamIndex == 2; }));
            QuestTests.Click("nextBtn");
            Assert.True(TestServer.Wait(delegate { return Context.Instance.TeamIndex == 3; }));
            QuestTests.Click("Member1");
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("CardTeamMemberSelect") && !QuestTests.Shows("CardTeam/indicator"); }));
            QuestTests.Click("renderer_003");
            Assert.True(TestServer.Wait(delegate { return !QuestTests.Shows("CardTeamMemberSelect") && QuestTests.Shows("Member1  [UILabel text=\"Dana Lv1\"]"); }));
            // Swapping a member on team 3 must not raise a ReportMessageBox.
            Assert.False(QuestTests.Shows("ReportMessageBox"));
        }

        [Fact]
        public void CardInfoShowsTheCardItsSkillsAndAwakensAndGoesBack()
        {
            QuestTests.Tutorial();
            ShowCard(1, "No.002 Bella");
            // Card 1 is Bella in the shipped data; the page's HP must equal the client's own stat
            // calculation for that card.
            Assert.True(QuestTests.Shows("profile/hp  [UILabel text=\"" + CardAt(1).Calc().HP + "\"]"));
            QuestTests.Click("ShowSkill1");
            Assert.True(QuestTests.Shows("CardInfo/skill/"));
            QuestTests.Click("ShowAwaken");
            // The skill and awaken tabs replace each other: after ShowAwaken the skill panel is
            // gone.
            Assert.True(QuestTests.Shows("CardInfo/awaken/Awaken1") && !QuestTests.Shows("CardInfo/skill/"));
            QuestTests.Click("back");
            // Back closes the info page and leaves the card list stage.
            Assert.True(TestServer.Wait(delegate { return !QuestTests.Shows("CardInfo") && QuestTests.InStage("Card"); }));
        }

        [Fact]
        public void LockAndFavouriteReachTheServer()
        {
            QuestTests.Tutorial();
            ShowCard(1, "No.002 Bella");
            // Both toggles are clicked before any wait; a message box then appears and Button0
            // confirms it.
            QuestTests.Click("lckObj");
            QuestTests.Click("favoriteObj");
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows("MessageBox/Button0"); }));
            QuestTests.Click("Button0");
            QuestTests.Click("back");
            long serial = CardAt(1).Serial.Value;
            // The serial is read from the client's card, then the server is polled until that
            // card's Complex property has its lowest bit set and the account's favourite is that
            // serial.
            Assert.True(TestServer.Wait(delegate { return (Account().Cards[serial][PropertyID.Complex] & 1) != 0 && Account().FavoriteCard == serial; }));
            // The client's context holds the same favourite.
            Assert.Equal(serial, Context.Instance.FavoriteCard.Value);
        }
        // Opens the awaken page of a group from the card info, confirms, and reads the refusal if one is given.
        private static void Awaken(int group, ErrorCode error)
        {
            // Group -1 gives the element name "Awaken-1"; while the confirm page is open, the card
            // info's awaken panel is hidden.
            QuestTests.Click("Awaken" + group);
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows("CardAwakenConfirm/confirmButton") && !QuestTests.Shows("CardInfo/awaken"); }));
            QuestTests.Click("confirmButton");
            // ErrorCode.Success means no refusal is expected. Otherwise the error text is awaited,
            // dismissed with Button0, and the confirm page is closed with cancel, so every path
            // ends back on the awaken tab.
            if (error != ErrorCode.Success)
            {
                Assert.True(TestServer.Wait(delegate { return QuestTests.Shows(ConstData.Tables.GetErrorText(error)); }));
                QuestTests.Click("Button0");
                QuestTests.Click("cancelButton");
            }
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows("CardInfo/awaken/Awaken1"); }));
        }

        [Fact]
        public void AwakenRefusesWithoutKizunaLevelOrMaterialsAndAwakensTheAbility()
        {
            QuestTests.Tutorial();
            GameServer.Account account = Account();
            // Server-side setup: the item list holds only one of item 21, and card 1's Kizuna is
            // set to 100; card 2 is left as the tutorial made it.
            account.Items.List.Clear();
            new GameServer.Changes(account).AddItem(21, 1);
            account.Cards[CardAt(1).Serial.Value][PropertyID.Kizuna] = 100;
            Restart();
            ShowCard(2, "No.003 Cora");
            QuestTests.Click("ShowAwaken");
            // Card 2 is refused three ways: group 1 for Kizuna, group 0 for level and group -1 for
            // items.
            Awaken(1, ErrorCode.KizunaNotEnough);
            Awaken(0, ErrorCode.LvNotEnough);
            Awaken(-1, ErrorCode.ItemNotEnough);
            QuestTests.Click("back");

            ShowCard(1, "No.002 Bella");
            QuestTests.Click("ShowAwaken");
            // Card 1, with its raised Kizuna, awakens group 1: its level there becomes 1 and the
            // single item 21 is used up.
            Awaken(1, ErrorCode.Success);
            Assert.True(TestServer.Wait(delegate { return CardAt(1).GetAwakenLV(1) == 1; }));
            Assert.Equal(0, GameSystem.Service.ItemInfo.Count(21));
            QuestTests.Click("back");
            Assert.True(TestServer.Wait(delegate { return !QuestTests.Shows("CardInfo"); }));
        }

        [Fact]
        public void AwakenIconOpensItsInfo()
        {
            QuestTests.Tutorial();
            ShowCard(1, "No.002 Bella");
            // The first awaken icon on card 1's info page opens its description.
            QuestTests.Click("renderer_000");
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows("AwakenInfo/contentLabel  [UILabel text=\"Ability 1 level 1.\"]"); }));
            // The unagitable text must appear somewhere in the whole screen dump.
            Assert.Contains(ConstData.GetSystemText(SystemTextID.Unagitable), Player.Screen());
            // The click is repeated inside the wait until the info window closes, so a click that
            // lands before the window is ready gets retried.
            Assert.True(TestServer.Wait(delegate { Player.Click("AwakenInfo/Button0"); return !QuestTests.Shows("AwakenInfo"); }));
            QuestTests.Click("back");
            Assert.True(TestServer.Wait(delegate { return !QuestTests.Shows("CardInfo"); }));
        }
        [Fact]
        public void FaithClaimsMaterialsAndProducesInAnOpenSlot()
        {
            QuestTests.Tutorial();
            // Ten hours since the last claim on the server; the restart makes the client load it.
            Account().Faith.ClaimTime = DateTime.Now.AddHours(-10);
            Restart();
            Open("Faith", "renderer_000/label  [UILabel text=\"" + ConstData.GetSystemText(SystemTextID.FAITH_PRODUCE_START_LABEL) + "\"]");
            // The second slot shows the level 2 message with the second faith threshold.
            Assert.True(QuestTests.Shows("renderer_001/label  [UILabel text=\"" + ConstData.GetSystemText(SystemTextID.FAITH_LV2_MSG, ConstData.Tables.FaithThresholds[1]) + "\"]"));
            // The expected claim comes from the same rule over the same ten hours with no bonus;
            // the cast drops any fraction, so 2.5 would become 2.
            int claimed = (int)Veltetor.CSAGA.Calc.Faith.MaterialCount(DateTime.Now.AddHours(-10), DateTime.Now, 0f);
            QuestTests.Click("Faith");
            // Clicking the faith page claims, and the client's count of the first faith item must
            // reach the expected amount.
            Assert.True(TestServer.Wait(delegate { return GameSystem.Service.ItemInfo.Count(ConstData.Tables.FaithItemIDs[0]) == claimed; }));

            QuestTests.Click("renderer_000");
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows("FaithProduceWindow/Increase"); }));
            QuestTests.Click("Increase");
            QuestTests.Click("FaithProduceWindow/mtrlList1");
            // Each material counts from its own amount and stops at what the player holds.
            QuestTests.Click("Increase");
            Assert.True(QuestTests.Shows("mtrlList1/count  [UILabel text=\"1\"]"));
            int held = GameSystem.Service.ItemInfo.Count(ConstData.Tables.FaithItemIDs[1]);
            // held + 1 clicks push one past what is held, so the count must stop at the lower of
            // the held amount and FaithMax.
            for (int i = 0; i <= held; i++)
            {
                QuestTests.Click("Increase");
            }
            Assert.True(QuestTests.Shows("mtrlList1/count  [UILabel text=\"" + Math.Min(held, ConstData.Tables.FaithMax) + "\"]"));
            // The slider must accept typed text; after Decrease, Button0 confirms production.
            Assert.True(Player.TypeText("FaithProduceWindow/slider", "1"));
            QuestTests.Click("Decrease");
            QuestTests.Click("Button0");
            // Production uses one of the first faith item and leaves exactly one of the second.
            Assert.True(TestServer.Wait(delegate { return GameSystem.Service.ItemInfo.Count(ConstData.Tables.FaithItemIDs[0]) == claimed - 1; }));
            Assert.Equal(1, GameSystem.Service.ItemInfo.Count(ConstData.Tables.FaithItemIDs[1]));
            // Slot 0 no longer shows the start label once production has begun.
            Assert.True(TestServer.Wait(delegate { return !QuestTests.Shows("renderer_000/label  [UILabel text=\"" + ConstData.GetSystemText(SystemTextID.FAITH_PRODUCE_START_LABEL)); }));

            // Slot 0 is set to have ended a minute ago on the server, so after the restart it
            // shows the end label and clicking it shows the drop screen.
            Account().Faith.List.Find(delegate(Faith o) { return o.Index == 0; }).EndTime = DateTime.Now.AddMinutes(-1);
            Restart();
            Open("Faith", "renderer_000/label  [UILabel text=\"" + ConstData.GetSystemText(SystemTextID.FAITH_PRODUCE_END_LABEL) + "\"]");
            QuestTests.Click("renderer_000");
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows("UI Root/QuestDrop"); }));
        }
        [Fact]
        public void EquipmentPageSellsThePickedItemsForCrystals()
        {
            QuestTests.Tutorial();
            GameServer.Account account = Account();
            // Equipment starts empty on the server, and two of item 101 are granted through the
            // game's own grant path.
            account.Equipments.List.Clear();
            Game().Grant(account, new GameServer.Changes(account), DropType.Item, 2, 101);
            Restart();
            Open("Equipment", "renderer_001/icon/iconName  [UILabel text=\"" + ConstData.Tables.Item[101].s_NAME);
            int crystal = GameSystem.Service.PlayerInfo[PropertyID.Crystal];
            // Selling both items should give twice item 101's EXP gain in crystals, e.g. +60 for a
            // gain of 30 each.
            int gain = 2 * ConstData.Tables.Item[101].n_EXP_GAIN;
            QuestTests.Click("renderer_000");
            QuestTests.Click("renderer_001");
            QuestTests.Click("next");
            // The sell box lists the second item and shows the "+gain" text.
            Assert.True(TestServer.Wait(delegate { return QuestTests.Shows("EquipSellMessageBox/itemList/container/placeholder_001") && QuestTests.Shows("+" + gain + "\"]"); }));
            QuestTests.Click("Button0");
            // After confirming, the client's equipment list is empty and its rows are gone.
            Assert.True(TestServer.Wait(delegate { return GameSystem.Service.EquipmentInfo.List.Count == 0 && !QuestTests.Shows("renderer_000"); }));
            Assert.Equal(crystal + gain, GameSystem.Service.PlayerInfo[PropertyID.Crystal]);
        }
    }
}

namespace Game.Tests
{
    // The rules the card screens rest on, on the shipped design data.
    public class CardRuleTests
    {
        /// <summary>
        /// Loads the design tables from the streaming assets folder, then runs
        /// Calculator.Initialize; ConstDataTests calls Initialize again after editing a table so
        /// that the edit is used.
        /// </summary>
        private static Veltetor.CSAGA.ConstData.Tables Load()
        {
            Veltetor.CSAGA.ConstData.Tables tables = Veltetor.CSAGA.ConstData.Tables.Load(System.IO.Path.Combine(Application.streamingAssetsPath, "ConstData"));
            Veltetor.CSAGA.Calc.Calculator.Initialize();
            return tables;
        }

        [Fact]
        public void TeamTotalsAddTheMembersAndLuckAddsHP()
        {
            Veltetor.CSAGA.ConstData.Tables tables = Load();
            Card[] team = new Card[5];
            int hp = 0, atk = 0, rev = 0;
            for (int i = 0; i < team.Length; i++)
            {
                // Dummy cards for IDs 1 to 5 at each card's table rarity; the summed HP, Atk and
                // Rev are fixed values of the shipped data.
                team[i] = CardUtils.GenerateDummy(i + 1, tables.Card[i + 1].n_RARE, 0);
                CardProperty property = team[i].Calc();
                hp += property.HP;
                atk += property.Atk;
                rev += property.Rev;
            }
            Assert.Equal(new int[] { 4850, 2100, 1210 }, new int[] { hp, atk, rev });

            int plain = team[0].Calc().HP;
            team[0].Luck = 2;
            // Luck 2 adds n_HP_PLUS from row 2 of the Player table to HP.
            Assert.Equal(plain + tables.Player[2].n_HP_PLUS, team[0].Calc().HP);
        }

        [Fact]
        public void LevelStopsAtTheCapAndEachAwakenGroupKeepsItsLevel()
        {
            Load();
            Card card = CardUtils.GenerateDummy(2, 3, 0);
            // A fresh dummy is below its cap; 10,000,000 experience must clamp to LVMax rather
            // than pass it.
            Assert.True(card.Calc().LV < card.Calc().LVMax);
            card.Exp = 10000000;
            Assert.Equal(card.Calc().LVMax, card.Calc().LV);

            // (1 << 4) | (2 << 8) = 16 + 512 = 528, which reads as level 1 for group 1, level 2
            // for group 2 and level 0 for group 3.
            card[PropertyID.Awaken] = (1 << 4) | (2 << 8);
            Assert.Equal(1, card.GetAwakenLV(1));
            Assert.Equal(2, card.GetAwakenLV(2));
            Assert.Equal(0, card.GetAwakenLV(3));
        }
    }
}
