/*
 * Drives the PVP page, the gem charges and the crusade quests through the running client against a
 * test server made for each test. Tests build players by replaying the tutorial several times on
 * that one server, so a later player finds earlier ones as opponents, and NewPlayer hands back a
 * preferences path that Login uses to return to an earlier player. Helpers wait on screen text or
 * on the stage and view being front and settled before each click, since a click on a page still
 * loading is lost. Battle and Charge wrap the fight and confirm-box steps the tests share.
 */
using System;
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Xunit;

namespace Game.Tests
{
    // The PVP page, the shop's charges and the crusade quests as the host joins them, against the
    // stand-in server; opponents are other new players on the same server.
    public class PVPTests : IDisposable
    {
        /// <summary>
        /// Started in the constructor and stopped in Dispose; xUnit builds a new instance for every
        /// test, so each test has its own server and only sees the players it makes.
        /// </summary>
        private readonly GameServer.Server server;

        public PVPTests()
        {
            server = TestServer.Start();
            TestLoop.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        static bool Shows(string name)
        {
            return QuestTests.Shows(name);
        }

        static void Click(string name)
        {
            QuestTests.Click(name);
        }

        static void Wait(Func<bool> condition)
        {
            // Fails the test at once when TestServer.Wait returns false, so a later click never
            // runs against a page that did not appear.
            Assert.True(TestServer.Wait(condition));
        }

        // The stage is in front and shown, so that its buttons take clicks.
        static bool Front(StageID id)
        {
            StageManager manager = UnityEngine.Object.FindObjectOfType<StageManager>();
            // Each link is checked in turn (manager, current stage ID, its current view, that view
            // being complete), so the check gives false instead of throwing while stages swap.
            return manager != null && manager.Current.ID == id && manager.Current.Current != null && manager.Current.Current.IsComplete;
        }

        // A new player through the tutorial, at Home once it is shown. The context outlives an
        // earlier run of the program in this process; a new device starts with no PVP waves or opponents.
        static void Tutorial()
        {
            Context.Instance.PVPWaves = null;
            Context.Instance.PVPPlayers = null;
            QuestTests.Tutorial();
            // QuestTests.Tutorial only waits for the Home stage object to exist; this also waits
            // for Home to be front and complete.
            Wait(delegate { return Front(StageID.Home); });
        }

        // The PVP page shows that view, settled, so that its buttons take clicks.
        static bool Showing(int view)
        {
            PVPPage page = UnityEngine.Object.FindObjectOfType<PVPPage>();
            // Front is checked first and short-circuits, so page is only dereferenced while the
            // PVP stage is in front; the loading overlay must also be gone.
            return Front(StageID.PVP) && page.navigator.current == view && page.navigator.currentObj != null && !Shows("UI Root/Loading");
        }

        // A new player on a new device who has entered PVP once, which sets the defence waves.
        static string NewPlayer()
        {
            // Restarted for each player the test creates, and the tutorial then adds that player
            // to the same server.
            TestLoop.Start();
            Tutorial();
            Click("PVP");
            // Waiting for PVPInfo.Boss as well means the defence waves have come back from the
            // server, not just that the page is drawn.
            Wait(delegate { return Showing(PVPPage.DEFAULT) && GameSystem.Service.PVPInfo.Boss != null; });
            // Kept by callers that later need Login to reopen this player.
            return Player.PlayerPrefsPath;
        }

        // Home and the PVP page again, which offers the opponents anew.
        static void Revisit()
        {
            Click("Home");
            Wait(delegate { return Front(StageID.Home); });
            Click("PVP");
            Wait(delegate { return Showing(PVPPage.DEFAULT) && Context.Instance.PVPPlayers != null; });
        }

        static void Login(string device)
        {
            TestLoop.Start();
            // Clearing the waves makes the next PVP page read the waves of the player logged in,
            // not those of the player played last.
            Context.Instance.PVPWaves = null;
            Player.PlayerPrefsPath = device;
            // Scene 0 is loaded with the chosen preferences path, and the wait for Home shows that
            // player skips the tutorial.
            Player.LoadScene(0);
            Wait(delegate { return Front(StageID.Home); });
        }

        // The battle prepared on the PVP page, fought to the settlement and back to the PVP page.
        static void Battle(bool win)
        {
            Wait(delegate { return Showing(PVPPage.BATTLE_PREPARE); });
            Click("BeginQuest");
            Wait(delegate { return Shows("dashBoard/Item1"); });
            // Confirms the fight begun from the prepare view runs as a PVP fight.
            Assert.True(FightManager.Instance.isPVP);
            if (win)
            {
                QuestTests.Fight();
                QuestTests.Settlement();
            }
            else
            {
                // Taking away the whole HP and then checking for the end loses the fight at once,
                // without tapping the board.
                FightManager.Instance.AddHp(-FightManager.Instance.HP);
                FightManager.Instance.DetectFightEnd();
            }
            // Each pass taps the drop screen, or the settlement when no drop takes the click, then
            // runs the loop for a tenth of a second, until the PVP page is front again and not
            // loading.
            Wait(delegate
            {
                if (!Player.Click("QuestDrop"))
                {
                    Player.Click("QuestSettlement");
                }
                TestLoop.RunUntil(delegate { return false; }, 0.1f);
                return Front(StageID.PVP) && !Shows("UI Root/Loading");
            });
        }

        [Fact]
        public void PVPPageOffersTheOtherPlayersAndRefusesAPlayerWithTooFewCards()
        {
            Tutorial();
            // Keeps only the first four cards, which the page refuses with the lacking-cards
            // message; with fewer than four cards RemoveRange would get a negative count and
            // throw.
            GameSystem.Service.CardInfo.List.RemoveRange(4, GameSystem.Service.CardInfo.List.Count - 4);
            Click("PVP");
            Wait(delegate { return Shows(ConstData.GetSystemText(SystemTextID.YOUR_CARD_LACK)) && Front(StageID.PVP); });
            Click("MessageBox/Button0");
            Wait(delegate { return Front(StageID.Home); });

            // Three more players; the last one's page lists two opponents, shown with the name the
            // tutorial gives every player.
            NewPlayer();
            NewPlayer();
            NewPlayer();
            Wait(delegate { return Shows("placeholder_001/renderer_001/playerName  [UILabel text=\"Alice\"]"); });
            Assert.Equal(2, Context.Instance.PVPPlayers.Count);
            // The opponents are offered on the default view; nothing has switched the page to
            // another view.
            Assert.Equal(PVPPage.DEFAULT, UnityEngine.Object.FindObjectOfType<PVPPage>().navigator.current);
        }

        [Fact]
        public void SkillPicksAndPrologsAreSavedOnBack()
        {
            NewPlayer();
            Revisit();
            Click("Edit");
            // Waits for the fifth wave row and a third prolog row, so the lists are fully drawn
            // before anything is picked.
            Wait(delegate { return Showing(PVPPage.EDIT) && Shows("renderer_004/wave  [UILabel text=\"WAVE5\"]") && Shows("prologs/itemList/container/placeholder_002/renderer_002"); });
            Click("Edit/itemList/container/placeholder_001/renderer_001");
            // The on mark moves from row 0 to row 1, so only one row is chosen at a time.
            Wait(delegate { return Shows("renderer_001/toggle/on") && !Shows("renderer_000/toggle/on"); });
            Click("skills/itemList/container/placeholder_001/renderer_001");
            Assert.True(Player.TypeText("prologs/itemList/container/placeholder_000/renderer_000", "Come at me"));
            // Typing the prolog marks the waves changed, which is what makes back ask to save.
            Assert.True(Context.Instance.PVPWaves.IsChanged);
            Click("back");
            Wait(delegate { return Shows(ConstData.GetSystemText(SystemTextID.SAVE_EDIT_CONFIRM)); });
            Click("MessageBox/Button0");
            Wait(delegate { return Showing(PVPPage.DEFAULT); });
            // Picking row 1 of the edit list chose wave 1, so its first skill pick and first
            // prolog hold the values set above once the save is confirmed.
            PVPWave wave = GameSystem.Service.PVPInfo.Waves[1];
            Assert.Equal(1, wave.Selections[0]);
            Assert.Equal("Come at me", wave.Prologs[0]);
        }

        [Fact]
        public void BattleWinsAgainstAnOpponentAndSimulationReturnsToTheEditor()
        {
            NewPlayer();
            NewPlayer();
            Revisit();
            // The first opponent listed; this second player's list holds the player made just
            // before it.
            Click("Players/itemList/container/placeholder_000/renderer_000");
            Battle(true);

            Click("Edit");
            Wait(delegate { return Showing(PVPPage.EDIT); });
            // Simulation fights the player's own waves, marked by IsSelf.
            Click("PVPSimulate");
            Assert.True(Context.Instance.PVPWaves.IsSelf);
            // The simulation is lost on purpose; the page still returns to the editor and marks
            // the simulation complete.
            Battle(false);
            Wait(delegate { return Showing(PVPPage.EDIT); });
            Assert.True(Context.Instance.PVPWaves.IsSimulateComplete);
        }

        [Fact]
        public void HistoryShowsTheAttackAndOffersRevenge()
        {
            // The first player is the one the second attacks, and its path is kept to log back in
            // as the defender.
            string defender = NewPlayer();
            NewPlayer();
            Revisit();
            Click("Players/itemList/container/placeholder_000/renderer_000");
            Battle(true);

            // Back as the defender, whose history should now hold the attack.
            Login(defender);
            Click("PVP");
            Wait(delegate { return Showing(PVPPage.DEFAULT); });
            Click("PVPHistroy");
            Wait(delegate { return Showing(PVPPage.HISTORY) && Shows("History/itemList/container/placeholder_000/renderer_000/revenge"); });
            Assert.Contains(ConstData.GetSystemText(SystemTextID.PVP_CAN_REVENGE), Player.Screen());
            // The history row also shows the red-marked "-10" text along with the revenge offer.
            Assert.Contains("[ff0000]-10", Player.Screen());
            Click("History/itemList/container/placeholder_000/renderer_000");
            Wait(delegate { return Showing(PVPPage.BATTLE_PREPARE); });
            // Opening an attack from the history prepares a revenge battle, not an ordinary one.
            Assert.True(Context.Instance.PVPPlayer.IsRevenge);
            Click("back");
            Wait(delegate { return Showing(PVPPage.HISTORY); });
        }
        // Waits for the box with that text and closes it with its first button.
        static void Answer(string text)
        {
            // Matches the box's content label text exactly, so a box with other text does not
            // satisfy the wait.
            Wait(delegate { return Shows("MessageBox/contentLabel  [UILabel text=\"" + text + "\"]"); });
            Click("MessageBox/Button0");
        }

        /// <summary>
        /// Reads the gems before sending the message, confirms the box, then waits until the gems
        /// fall by exactly cost; a charge that takes another amount, or nothing, fails the wait.
        /// </summary>
        static void Charge(MessageID id, string confirm, int cost)
        {
            int gems = GameSystem.Service.PurchaseInfo.Gem;
            Message.Send(id);
            Answer(confirm);
            Wait(delegate { return GameSystem.Service.PurchaseInfo.Gem == gems - cost; });
        }

        [Fact]
        public void ChargesAndExpansionsTakeGemsAfterTheConfirmAndStopAtTheirChecks()
        {
            Tutorial();
            Tables tables = ConstData.Tables;
            Click("ChargeTalkPoint");
            // The talk point charge only answers with its limit message, so Answer alone closes it
            // and no gems are checked.
            Answer(ConstData.GetSystemText(SystemTextID.TalkPointChargeLimited));
            // Sets the current quest before the quest count charge is sent.
            Context.Instance.QuestID = 2001;
            Charge(MessageID.ChargeQuestCount, ConstData.GetSystemText(SystemTextID.QuestCountChargeConfirm, tables.ChargeQuestCost), tables.ChargeQuestCost);
            Charge(MessageID.ChargeRescuePoint, ConstData.GetSystemText(SystemTextID.RescuePointChargeConfirm, tables.ChargeRescueCost), tables.ChargeRescueCost);
            // The rescue charge raises a second box after the gems are taken, which has to be
            // closed before the next charge.
            Answer(ConstData.GetSystemText(SystemTextID.RescuePointAdd));
            Charge(MessageID.ChargeCrusadePoint, ConstData.GetSystemText(SystemTextID.CrusadeCountChargeConfirm, tables.ChargeCrusadeCost), tables.ChargeCrusadeCost);
            // After the crusade charge the points read at the current time equal the table's
            // maximum.
            Assert.Equal(tables.CrusadeMax, GameSystem.Service.QuestInfo.Crusade.CalcPoint(GameSystem.Service.CurrentTime));
            Click("RandomShop");
            Wait(delegate { return Front(StageID.RandomShop); });
            // The confirm text takes the slot cost and 1, and the completion text the base plus
            // one step, as Base + Add.
            Charge(MessageID.RandomShopExpand, ConstData.GetSystemText(SystemTextID.RandomShop_SlotExpand_Confirm, tables.RandomShopSlotCalc.Cost, 1), tables.RandomShopSlotCalc.Cost);
            Answer(ConstData.GetSystemText(SystemTextID.RandomShop_SlotExpand_Complete, tables.RandomShopSlotCalc.Base + tables.RandomShopSlotCalc.Add));
            string expand = ConstData.GetSystemText(SystemTextID.CardSpaceExpandConfirm, tables.CardSpaceCost, tables.CardSpaceAdd);
            // Expands until the gems fall below the cost; each pass checks the card space message
            // against the count worked out from the purchases made so far. With 25 gems and a cost
            // of 10, two expansions run and 5 gems remain.
            while (GameSystem.Service.PurchaseInfo.Gem >= tables.CardSpaceCost)
            {
                Charge(MessageID.ExpandCardSpace, expand, tables.CardSpaceCost);
                Answer(ConstData.GetSystemText(SystemTextID.CardSpaceAdd, tables.CardSpaceCalc.Count(GameSystem.Service.PurchaseInfo.Count(ArticleID.CardSpace))));
            }
            // Without enough gems the confirm box is still shown first, and the shortage is only
            // reported after it is accepted.
            Message.Send(MessageID.ExpandCardSpace);
            Answer(expand);
            Answer(ConstData.GetSystemText(SystemTextID.Gem_NotEnough1));
        }
        static void OpenCrusade()
        {
            // Goes from the navigator to the regular quests, then on to the event list, where the
            // crusade is the third row.
            Click("QuestNavigator");
            Wait(delegate { return Front(StageID.QuestNavigator); });
            Click("Regular");
            Wait(delegate { return Front(StageID.Quest); });
            Message.Send(MessageID.Next);
            Wait(delegate { return Shows("renderer_002/questName  [UILabel text=\"Crusade\"]"); });
            Click("EventListList/itemList/container/placeholder_002/renderer_002");
        }

        [Fact]
        public void CrusadeEventShowsThePointsAndListsTheQuestAnotherPlayerDiscovered()
        {
            Tutorial();
            OpenCrusade();
            // Before any quest is discovered the crusade's quest list shows only its empty prompt.
            Wait(delegate { return Shows("EventQuestList/EventEmptyPrompt"); });
            Assert.Equal(QuestType.Crusade, Context.Instance.MainQuest.QuestType);
            int points = GameSystem.Service.QuestInfo.Crusade.CalcPoint(GameSystem.Service.CurrentTime);
            // The ranking panel shows the points at the current time over the table's maximum.
            Wait(delegate { return Shows("RankingInfo/next  [UILabel text=\"" + points + "/" + ConstData.Tables.CrusadeMax + "\"]"); });

            // Winning quest 2001 as this player discovers a crusade quest, which the second player
            // made below then finds.
            QuestTests.BeginQuest(2001);
            QuestTests.Fight();
            QuestTests.Settlement();
            TestLoop.Start();
            Tutorial();
            OpenCrusade();
            Wait(delegate { return Shows("EventQuestList/itemList/container/placeholder_000/renderer_000/questName  [UILabel text=\"" + ConstData.GetSystemText(SystemTextID.FindWhoseQuest) + "Alice\"]"); });
            // The one listed quest was discovered by another player, not by the one looking.
            Assert.False(Assert.Single(GameSystem.Service.QuestInfo.Crusade.QuestList).IsSelf);
            points = GameSystem.Service.QuestInfo.Crusade.CalcPoint(GameSystem.Service.CurrentTime);
            Click("EventQuestList/itemList/container/placeholder_000/renderer_000");
            Wait(delegate { return Shows("Prepare/BeginQuest"); });
            Click("BeginQuest");
            Wait(delegate { return Shows("dashBoard/Item1"); });
            // Beginning the crusade quest takes exactly one point.
            Assert.Equal(points - 1, GameSystem.Service.QuestInfo.Crusade.CalcPoint(GameSystem.Service.CurrentTime));
        }
    }
}
