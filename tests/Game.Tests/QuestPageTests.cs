/*
 * Drives the quest page of the running client against a test server made for each test: the quest
 * type pick, chapters and their quests, event lists, the rescue counter, the ranking panel and
 * list, and the reward tables. Each test starts from a new player made by QuestTests.Tutorial and
 * reads the screen as one text dump, so waits and checks match object paths and label texts in it.
 * OpenEvent finds an event's row in that dump by its name, and Play runs a listed quest from its
 * prepare view back to the quest page, which PlayFestival uses to give a player points on the
 * ranked event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;
using Xunit;

namespace Game.Tests
{
    // The quest page as the host joins it: the quest type pick, chapters and quests, event lists,
    // the rescue counter, the ranking panel, lists and reward tables, against the stand-in server.
    public class QuestPageTests : IDisposable
    {
        private readonly GameServer.Server server;

        public QuestPageTests()
        {
            server = TestServer.Start();
            TestLoop.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        private static bool Shows(string name)
        {
            return QuestTests.Shows(name);
        }

        private static void Click(string name)
        {
            QuestTests.Click(name);
        }

        // A new player through the tutorial, then the quest page of the type picked.
        private static void OpenQuestPage(string type)
        {
            QuestTests.Tutorial();
            Click("QuestNavigator");
            Assert.True(TestServer.Wait(delegate { return Shows("QuestNavigator/" + type); }));
            Click(type);
            // Waits for both the node name and the empty quest list, so the page has fully arrived
            // before anything is clicked.
            Assert.True(TestServer.Wait(delegate { return QuestTests.InStage("Quest") && Shows("QuestNode/nodeName") && Shows("questList/Empty"); }));
        }

        private static void Wait(string name)
        {
            // The failure message carries the whole screen dump, to show what was there instead.
            Assert.True(TestServer.Wait(delegate { return Shows(name); }), name + Player.Screen());
        }

        // Starts the listed quest from its prepare view, wins it and goes through the settlement.
        private static void Play(string item)
        {
            Click(item);
            Wait("Prepare/BeginQuest");
            Click("BeginQuest");
            // A quest may open with a story event; the story player is tapped up to 200 times, a
            // tenth of a second apart, until the fight board shows.
            for (int i = 0; i < 200 && !Shows("dashBoard/Item1"); i++)
            {
                Player.Click("EventPlayer3");
                TestLoop.RunUntil(delegate { return false; }, 0.1f);
            }
            QuestTests.Fight();
            QuestTests.BackToQuestPage();
        }

        // A new player's first play of the ranked event's first quest.
        private static void PlayFestival()
        {
            OpenQuestPage("Regular");
            OpenEvent("Spring festival");
            // The first festival quest listed and the event list gone means the event's own quest
            // list is showing.
            Assert.True(TestServer.Wait(delegate { return Shows("Festival 1") && !Shows("EventListList"); }));
            Play("renderer_000");
        }

        private static void OpenEvent(string name)
        {
            // Runs the loop for two seconds so the page settles before next is clicked.
            TestLoop.RunUntil(delegate { return false; }, 2f);
            Click("next");
            string row = "questName  [UILabel text=\"" + name + "\"]";
            Wait(row);
            string screen = Player.Screen();
            int at = screen.IndexOf(row);
            // Takes the dump before the matched row, finds the last "renderer_" in it and keeps
            // the text up to the next slash. For ".../placeholder_002/renderer_002/questName" this
            // gives "renderer_002", the list item holding that event name.
            string renderer = screen.Substring(0, at).Substring(screen.Substring(0, at).LastIndexOf("renderer_")).Split('/')[0];
            Click(renderer);
        }

        [Fact]
        public void QuestTypePickOpensTheExtraChaptersWhoseQuestsGoBackToTheirList()
        {
            OpenQuestPage("Extra");
            Assert.Equal(QuestType.Extra, Context.Instance.QuestType);
            Assert.True(Shows("label  [UILabel text=\"Trial\"]"));

            // A view picked while another is still coming in leaves no loading mark behind.
            TestLoop.RunUntil(delegate { return false; }, 2f);
            // next and QuestNode are clicked with no wait between them, so the second view is
            // picked while the first is still coming in.
            Click("next");
            Click("QuestNode");
            TestLoop.RunUntil(delegate { return false; }, 2f);
            Assert.False(Shows("UI Root/Loading"), Player.Screen());

            Wait("questName  [UILabel text=\"Trial (normal)\"]");
            Click("SubQuestList/itemList/container/placeholder_000/renderer_000");
            Wait("Prepare/BeginQuest");
            // A second's pause on the prepare view before back is clicked.
            TestLoop.RunUntil(delegate { return false; }, 1f);
            Click("Headline/back");
            Wait("questList/SubQuest  ");
        }

        [Fact]
        public void ChaptersOpenByThePreviousQuestAndListTheirQuestsByDifficulty()
        {
            OpenQuestPage("Regular");
            // Chapter 2 stays hidden and regular quests show no difficulty switch until the
            // chapter's quests are cleared.
            Assert.False(Shows("Chapter 2"));
            Assert.False(Shows("difficulty/label"));
            Click("QuestNode");
            Wait("questName  [UILabel text=\"Forest path\"]");
            // The second quest is not listed until the first is cleared.
            Assert.False(Shows("Old bridge"));
            Play("renderer_000");
            Click("QuestNode");
            Wait("Old bridge");
            Play("renderer_001");
            // Clearing the second quest opens chapter 2.
            Assert.True(Shows("Chapter 2"));
            Click("nextBtn");
            Assert.True(TestServer.Wait(delegate { return Context.Instance.ChapterNo == 2 && Shows("QuestNode/nodeName"); }));
            Click("QuestNode");
            Wait("questName  [UILabel text=\"Hill fort\"]");

            // Back leaves the chapter for the quest navigator, not for the settlement of the quest played.
            for (int i = 0; i < 10 && !QuestTests.InStage("QuestNavigator"); i++)
            {
                Click("Headline/back");
                TestLoop.RunUntil(delegate { return false; }, 0.5f);
            }
            Wait("QuestNavigator/Extra");
            Click("Extra");
            Wait("difficulty/label");
            // Clicking difficulty switches the extra chapter to Hard, which lists the hard trial.
            Click("difficulty");
            Wait("difficulty/label  [UILabel text=\"Hard\"]");
            Click("QuestNode");
            Wait("questName  [UILabel text=\"Trial (hard)\"]");
        }

        [Fact]
        public void EventListOpensScheduledAndInfiniteQuests()
        {
            OpenQuestPage("Regular");
            OpenEvent("Infinity tower");
            Wait("questName  [UILabel text=\"Floor 1\"]");
            Assert.False(Shows("Floor 2"));
            // The tower's count reads infinity and it shows its own info panel but no overdue
            // prompt.
            Assert.True(Shows("count  [UILabel text=\"∞\"]"));
            Assert.True(Shows("InfinityInfo"));
            Assert.False(Shows("EventOverduePrompt"));
            Click("back");
            // Records quest 2001 as played three times with no end time; its row then reads 0/3,
            // and reads 3/3 once the box raised by clicking it is confirmed.
            GameSystem.Service.QuestInfo.ApplyChange(new List<LimitedQuestObj> { new LimitedQuestObj { QuestID = 2001, PlayCount = 3, EndTime = DateTime.MaxValue } });
            OpenEvent("Spring festival");
            Wait("questName  [UILabel text=\"Festival 2\"]");
            Assert.True(Context.Instance.IsScheduledQuest);
            string festival = "EventQuestList/itemList/container/placeholder_000/renderer_000";
            Wait(festival + "/count  [UILabel text=\"0/3\"]");
            Click(festival);
            Wait("MessageBox/Button0  [UIButton isEnabled=True]");
            Click("MessageBox/Button0");
            Wait(festival + "/count  [UILabel text=\"3/3\"]");
            Click("back");
            OpenEvent("Training");
            Wait("questName  [UILabel text=\"Sparring\"]");
            // The training event's row shows no remaining time of 0:00.
            Assert.False(Shows(festival + "/remains  [UILabel text=\"0:00\"]"));
            Click("back");
            OpenEvent("Arena");
            Wait("count  [UILabel text=\"5/5\"]");
        }

        [Fact]
        public void RescueCounterShowsItsPointsAndOffersAChargeAtZero()
        {
            bool charge = false;
            // The listener only records that the rescue charge message was sent, so the test can
            // see whether a click asks for a charge.
            Message.AddListener(MessageID.ChargeRescuePoint, delegate() { charge = true; });
            OpenQuestPage("Regular");
            Wait("RescueInfo/label  [UILabel text=\"4/5\"]");
            Click("RescueIcon");
            // Only the start of the remaining time is matched, since its last digits change while
            // the test runs.
            Wait("RescueInfoMessageBox/remainTime  [UILabel text=\"" + ConstData.GetSystemText(SystemTextID.M0221) + " 00:5");
            Click("Button0");
            // With points left, the box closes without asking for a charge.
            Assert.False(charge);

            // Sets the rescue points to zero as of now.
            GameSystem.Service.QuestInfo.ApplyChange(new SyncRescue { Count = 0, UpdateTime = GameSystem.Service.CurrentTime });
            Wait("RescueInfo/label  [UILabel text=\"0/5\"]");
            Click("RescueIcon");
            // At zero the box gains a second button, and its first button now sends the charge
            // message.
            Wait("RescueInfoMessageBox/Button1");
            Click("Button0");
            Assert.True(TestServer.Wait(delegate { return charge; }));
        }

        [Fact]
        public void RankingPanelShowsThePointsAndTheRankingNeedsEnoughPlayers()
        {
            PlayFestival();
            Wait("RankingInfo/point  [UILabel text=\"100\"]");
            Assert.True(Shows("RankingInfo/rank  [UILabel text=\"1\"]") && Shows("RankingInfo/next  [UILabel text=\"0\"]"));
            Click("Ranking");
            string refused = ConstData.GetSystemText(SystemTextID.ERR_RANKING_NOT_IN_CHART);
            Wait(refused);
            // The refusal comes with a single player on the event's ranking.
            Assert.Equal(1, GameSystem.Service.RankingInfo[Context.Instance.EventScheduleID].PlayerCount);
            Click("Button0");
            Assert.True(TestServer.Wait(delegate { return !Shows(refused); }));
        }

        [Fact]
        public void RankingListsTheTopPlayersAndThePlayersAroundOnceTwoHavePoints()
        {
            // Two new players each win the festival's first quest, so the ranking has two players
            // with points.
            for (int i = 0; i < 2; i++)
            {
                TestLoop.Start();
                PlayFestival();
            }
            Wait("RankingInfo/point  [UILabel text=\"100\"]");
            Click("Ranking");
            // The second row, in yellow, is the player looking; the first, in black, is the other
            // player of the same name.
            Wait("Ranking/itemList/container/placeholder_001/renderer_001/playerName  [UILabel text=\"[ffff00]Alice\"]");
            Assert.True(Shows("placeholder_000/renderer_000/playerName  [UILabel text=\"[000000]Alice\"]"));
            Assert.True(Shows("renderer_000/rankingObj"));
            Click("Headline/next");
            Wait("Headline/title  [UILabel text=\"" + ConstData.GetSystemText(SystemTextID.GUI_RANKING_SELF) + "\"]");
            // The self view lists the players around without the top list's ranking marks.
            Assert.True(TestServer.Wait(delegate { return !Shows("rankingObj") && Shows("Ranking/itemList/container/placeholder_001/renderer_001/playerName"); }));
        }

        [Fact]
        public void RewardTablesGroupRankingRewardsByRankRange()
        {
            OpenQuestPage("Regular");
            OpenEvent("Spring festival");
            Wait("RankingInfo/Reward");
            TestLoop.RunUntil(delegate { return false; }, 2f);
            Click("Reward");
            Wait("RankingGroup(Clone)/rankRange  [UILabel text=\"2% ~ 10%\"]");
            // Splitting at the group label gives one piece more than there are groups, so a length
            // of 3 means two groups.
            string[] groups = Player.Screen().Split(new string[] { "RankingGroup(Clone)/rankRange" }, StringSplitOptions.None);
            Assert.Equal(3, groups.Length);
            Assert.StartsWith("  [UILabel text=\"1% ~ 1%\"]", groups[1]);
            // Splitting a group at the detail icon works the same way: 3 pieces mean the first
            // group lists two rewards, and 2 pieces below mean the second lists one.
            Assert.Equal(3, groups[1].Split(new string[] { "RankingDetail(Clone)/icon/iconName" }, StringSplitOptions.None).Length);
            Assert.Equal(2, groups[2].Split(new string[] { "RankingDetail(Clone)/icon/iconName" }, StringSplitOptions.None).Length);
            TestLoop.RunUntil(delegate { return false; }, 2f);
            Click("next");
            // next moves from the ranking rewards to the point rewards, whose rows show progress.
            Wait("PointReward/itemList/container/placeholder_001/renderer_001/progress");
        }
    }
}
