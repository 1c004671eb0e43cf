/*
 * Holds the steps the other test classes share to drive the client (screen checks, clicks, fights,
 * settlements and the tutorial), plus tests of the quest flow against a test server made for each
 * test. Every check reads Player.Screen as text, so it holds once a path or label text appears
 * anywhere in it. Tutorial takes a new player from the treaty through the tutorial quest and the
 * first gacha to Home; BeginQuest, Fight, Settlement and BackToQuestPage then play further quests
 * in that order.
 */
using System;
using UnityEngine;
using Veltetor.CSAGA;
using Xunit;

namespace Game.Tests
{
    // The quest flow as the host joins it: the quest scene, the fight board, the tray and the
    // settings window, the settlement and the tutorial's pages, against the stand-in server.
    public class QuestTests : IDisposable
    {
        private readonly GameServer.Server server;

        public QuestTests()
        {
            server = TestServer.Start();
            TestLoop.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        internal static bool Shows(string name)
        {
            // A plain substring test, so a partial path or the start of a label text matches too.
            return Player.Screen().Contains(name);
        }

        internal static void Click(string name)
        {
            // The click must hit something, and a frame is run so it takes effect before the next
            // check.
            Assert.True(Player.Click(name), name);
            Player.RunFrame();
        }

        // Waits for the settlement, then a moment as a player looks at it before tapping.
        internal static void Settlement()
        {
            Assert.True(TestServer.Wait(delegate { return InStage("QuestSettlement"); }));
            // RunUntil with a condition that never holds just runs the loop for the full half
            // second.
            TestLoop.RunUntil(delegate { return false; }, 0.5f);
        }

        // Taps through the settlement and its drops back to the quest page.
        internal static void BackToQuestPage()
        {
            Settlement();
            // Up to 100 passes of 0.3 seconds; each taps the drop screen and the settlement,
            // either of which may be absent, so these clicks are not asserted.
            for (int i = 0; i < 100 && !InStage("Quest"); i++)
            {
                Player.Click("QuestDrop");
                Player.Click("QuestSettlement");
                TestLoop.RunUntil(delegate { return false; }, 0.3f);
            }
            Assert.True(TestServer.Wait(delegate { return InStage("Quest"); }));
        }

        internal static bool InStage(string name)
        {
            // The trailing slash keeps "Quest" from matching "QuestNavigator" or
            // "QuestSettlement".
            return Application.loadedLevelName == "GameScene" && Shows("StageObject - " + name + "/");
        }

        // Taps every board item until the quest scene has ended, taking a revive when one is offered.
        internal static void Fight()
        {
            Assert.True(TestServer.Wait(delegate { return Shows("dashBoard/Item1"); }));
            // Up to 300 passes, each tapping every cell from Item10 up to the last column and row,
            // then waiting 0.3 seconds; Button0 accepts a revive offer or any other box.
            for (int i = 0; i < 300 && Application.loadedLevelName == "QuestScene"; i++)
            {
                for (int c = 1; c <= DashBoard.COLUMNS; c++)
                {
                    for (int r = 0; r < DashBoard.ROWS; r++)
                    {
                        Player.Click("Item" + c + r);
                    }
                }
                TestLoop.RunUntil(delegate { return false; }, 0.3f);
                Player.Click("Button0");
            }
        }

        internal static void PlayEvent()
        {
            Assert.True(TestServer.Wait(delegate { return Shows("EventPlayer3/textLabel"); }));
            // Taps through the story until its text label is gone.
            while (Shows("EventPlayer3/textLabel"))
            {
                Click("EventPlayer3");
            }
        }

        // A new player through the tutorial quest, its event, the first gacha and the second event.
        internal static void Tutorial()
        {
            Player.LoadScene(0);
            Assert.True(TestServer.Wait(delegate { return Shows("UI Root/UserTreaty/Button0"); }));
            Click("Button0");
            Assert.True(TestServer.Wait(delegate { return Shows("CreatePlayerMessageBox/playerName"); }));
            Assert.True(Player.TypeText("playerName", "Alice"));
            Click("Button0");
            // A new player goes straight into the tutorial quest after naming.
            Assert.True(TestServer.Wait(delegate { return Application.loadedLevelName == "QuestScene"; }));
            PlayEvent();
            Fight();
            Settlement();
            Assert.True(GameSystem.Service.QuestInfo[ConstData.Tables.TutorialQuestID].IsCleared);
            Click("QuestSettlement");
            Click("QuestSettlement");
            // Splits the dump at the rank experience label and keeps the text up to the next
            // quote; for rankExp  [UILabel text="120"] this gives "120", which must not be "0".
            Assert.NotEqual("0", Player.Screen().Split(new string[] { "QuestSettlement/rankExp  [UILabel text=\"" }, StringSplitOptions.None)[1].Split('"')[0]);
            Assert.True(TestServer.Wait(delegate { return Shows("UI Root/QuestDrop/icon"); }));
            // Taps away the drops one by one until none is left.
            while (Shows("UI Root/QuestDrop"))
            {
                Click("QuestDrop");
                TestLoop.RunUntil(delegate { return false; }, 0.1f);
            }
            Click("QuestSettlement");
            PlayEvent();
            Assert.True(TestServer.Wait(delegate { return InStage("FirstGacha"); }));
            Click("FirstGacha");
            Assert.True(TestServer.Wait(delegate { return Shows("GachaDrawAnimation/Card0"); }));
            Assert.True(GameSystem.Service.PlayerInfo.IsFirstGachaDone);
            Click("GachaDrawAnimation");
            PlayEvent();
            Assert.True(TestServer.Wait(delegate { return InStage("Home"); }));
            Assert.True(Context.Instance.IsTutorialComplete);
        }

        [Fact]
        public void NewPlayerFightsTheTutorialDrawsTheFirstGachaAndLandsHome()
        {
            Tutorial();
            // Resetting the player and reloading scene 0 checks that a player who finished the
            // tutorial lands on Home again.
            Player.Reset();
            Host.Scenes.Register();
            Player.LoadScene(0);
            Assert.True(TestServer.Wait(delegate { return InStage("Home"); }));
        }

        internal static void BeginQuest(int questId)
        {
            Context.Instance.QuestID = questId;
            Message.Send(MessageID.BeginQuest);
            // A quest may open with a story event before the board, which is played through first.
            Assert.True(TestServer.Wait(delegate { return Shows("dashBoard/Item1") || Shows("EventPlayer3/textLabel"); }));
            if (!Shows("dashBoard/Item1"))
            {
                PlayEvent();
                Assert.True(TestServer.Wait(delegate { return Shows("dashBoard/Item1"); }));
            }
        }

        [Fact]
        public void TrayRefusesAutoForANewQuestCyclesSpeedPausesAndTheSettingsWindowCancels()
        {
            Tutorial();
            BeginQuest(1001);
            Click("BattleAuto");
            // A quest not yet cleared refuses auto play with an alert and leaves auto off.
            Assert.True(TestServer.Wait(delegate { return Shows(ConstData.GetSystemText(SystemTextID.GUI_BATTLE_AUTO_ALERT)); }));
            Assert.False(Context.Instance.BattleSetting.Auto);
            Click("Button0");
            Click("BattleSpeed");
            // One click on speed sets 1.5 in both the battle setting and Unity's time scale.
            Assert.Equal(1.5f, Context.Instance.BattleSetting.Speed);
            Assert.Equal(1.5f, Time.timeScale);
            Click("BattleState");
            Assert.True(QuestManager.Instance.Controller.IsPaused);
            Click("BattleState");
            Assert.False(QuestManager.Instance.Controller.IsPaused);

            Click("systemButton");
            Assert.True(TestServer.Wait(delegate { return Shows("BattleSetting/BattleCancel"); }));
            // Opening the settings window pauses the quest.
            Assert.True(QuestManager.Instance.Controller.IsPaused);
            Click("disableSkillCheck");
            Assert.False(Context.Instance.BattleSetting.SkillCheck);
            Click("BattleCancel");
            Assert.True(TestServer.Wait(delegate { return Shows("MessageBox/Button0"); }));
            Click("Button0");
            Assert.True(TestServer.Wait(delegate { return InStage("Quest") && Shows("QuestNode/nodeName"); }));
            // Cancelling leaves the quest uncleared.
            Assert.False(GameSystem.Service.QuestInfo[1001].IsCleared);
        }

        [Fact]
        public void DefeatOffersReviveAndGemsRevive()
        {
            Tutorial();
            BeginQuest(1001);
            // Taking away the whole HP and checking the end loses at once, which raises the revive
            // offer with its cost.
            FightManager.Instance.AddHp(-FightManager.Instance.HP);
            FightManager.Instance.DetectFightEnd();
            Assert.True(TestServer.Wait(delegate { return Shows(ConstData.GetSystemText(SystemTextID.ContinueConfirm, ConstData.Tables.ContinueCost)); }));
            int gems = GameSystem.Service.PurchaseInfo.Gem;
            Click("Button0");
            // Reviving fills HP back to its maximum, takes the revive cost in gems and stays in
            // the quest scene.
            Assert.True(TestServer.Wait(delegate { return FightManager.Instance.HP == FightManager.Instance.MaxHP; }));
            Assert.Equal(gems - ConstData.Tables.ContinueCost, GameSystem.Service.PurchaseInfo.Gem);
            Assert.Equal("QuestScene", Application.loadedLevelName);
        }

        [Fact]
        public void SettlementRetryBeginsTheQuestAgain()
        {
            Tutorial();
            BeginQuest(1001);
            Fight();
            Settlement();
            Click("QuestSettlement");
            Click("QuestSettlement");
            Assert.True(TestServer.Wait(delegate { return Shows("QuestSettlement/Retry"); }));
            while (Shows("UI Root/QuestDrop"))
            {
                Click("QuestDrop");
                TestLoop.RunUntil(delegate { return false; }, 0.1f);
            }
            Assert.True(GameSystem.Service.QuestInfo[1001].IsCleared);
            // The current quest's serial is kept so the retry can be shown to start a new run.
            long first = GameSystem.Service.QuestInfo.Current.Serial;
            Click("Retry");
            Assert.True(TestServer.Wait(delegate { return Shows("MessageBox/Button0"); }));
            Click("Button0");
            Assert.True(TestServer.Wait(delegate { return Shows("dashBoard/Item1"); }));
            Assert.Equal(1001, GameSystem.Service.QuestInfo.Current.QuestID);
            Assert.NotEqual(first, GameSystem.Service.QuestInfo.Current.Serial);
        }

        // Challenges 1 (a fire member), 4 (500 damage at once) and 6 (Alice) are met; 3 (a 5 chain)
        // and 5 (at most 3 active skills) are met only in the waves before the last.
        [Fact]
        public void ChallengesMetWhenTheFinalWaveIsWonAreRecordedWithTheQuest()
        {
            Tutorial();
            foreach (int questId in new int[] { 1001, 1002 })
            {
                BeginQuest(questId);
                FightManager fight = FightManager.Instance;
                for (int round = 0; round < fight.TotalRounds; round++)
                {
                    // Each round waits until the board takes touches, so the values set below
                    // apply to a live round.
                    Assert.True(TestServer.Wait(delegate { return fight.Round == round && !fight.FightEnd && fight.playManager.dashBoard.touchEnabled; }));
                    bool last = round == fight.TotalRounds - 1;
                    // The last round gets a chain of 4 and 4 skill uses, while the earlier rounds
                    // get 5 and 0, so those two challenges hold only before the last wave.
                    fight.MaxChainCount = last ? 4 : 5;
                    fight.PowerSkillUse = last ? 4 : 0;
                    fight.MaxOutput = 600;
                    foreach (FightEnemy enemy in fight.EnemyDict.Values)
                    {
                        // Killing every enemy and then checking the end wins the round at once.
                        enemy.AddHp(-enemy.Hp);
                    }
                    fight.DetectFightEnd();
                }
                BackToQuestPage();
            }
            Veltetor.CSAGA.Data.QuestInfo quests = GameSystem.Service.QuestInfo;
            Assert.Equal(new bool[] { true, false, true, false, true }, new bool[] { quests[1001].IsChallegeFinish(0), quests[1001].IsChallegeFinish(2), quests[1002].IsChallegeFinish(0), quests[1002].IsChallegeFinish(1), quests[1002].IsChallegeFinish(2) });
        }
    }
}
