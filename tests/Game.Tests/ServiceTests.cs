using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Services;
using Veltetor.Net;
using Xunit;

namespace Game.Tests
{
    using QuestSettlement = Veltetor.CSAGA.QuestSettlement;

    // The stand-in game server in this process on a free loopback port, set as the program's
    // server address.
    public static class TestServer
    {
        public static GameServer.Server Start()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            GameServer.Server server = new GameServer.Server(url, GameServer.Server.DefaultDataPath);
            server.Start();
            AppContext.SetData("ServerURL", url);
            return server;
        }

        // Runs frames until the condition holds; the answers travel in real time, so the limit
        // is thirty real seconds.
        public static bool Wait(Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > 30)
                {
                    return false;
                }
                UnityEngine.Player.RunFrame();
                Thread.Sleep(1);
            }
            return true;
        }
    }

    // The game service as GameSystem starts it, on the program's device provider, against the
    // stand-in server in this process.
    public class ServiceTests : IDisposable
    {
        class Result : IQuestResult
        {
            public bool IsFinish { get; set; }
            public IQuest Quest { get; set; }
            public List<IQuestEventResult> Results
            {
                get
                {
                    return new List<IQuestEventResult>();
                }
            }

            public void Serialize(IOutput output)
            {
            }

            public void DeSerialize(IInput input)
            {
            }
        }

        GameServer.Server server;
        List<ErrorCode> errors = new List<ErrorCode>();

        public ServiceTests()
        {
            TestLoop.Start();
            server = TestServer.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        static bool Wait(Func<bool> condition)
        {
            return TestServer.Wait(condition);
        }

        void Login(GameService service)
        {
            service.OnError += delegate(ErrorCode code, string message, ErrorLevel level) { errors.Add(code); };
            bool login = false;
            service.OnLogin += delegate(double timeDiff) { login = true; };
            service.Login("Test", "2.1.2", string.Empty, Serial.Empty);
            Assert.True(Wait(delegate { return login; }), string.Join(",", errors));
        }

        static GameService RestartGameSystem()
        {
            IEnumerator restart = GameSystem.Restart();
            while (restart.MoveNext())
            {
            }
            GameSystem.EnableService();
            return GameSystem.Service;
        }

        GameService NewPlayer(string name)
        {
            GameService service = RestartGameSystem();
            Login(service);
            bool created = false;
            service.OnPlayerCreate += delegate { created = true; };
            service.PlayerCreate(name);
            Assert.True(Wait(delegate { return created; }));
            return service;
        }

        [Fact]
        public void NewDeviceFindsNoPlayerAndCreatesOneWithStartingCards()
        {
            GameService service = RestartGameSystem();
            Login(service);
            Assert.False(service.PlayerInfo.IsAvailable);
            Assert.False(string.IsNullOrEmpty(service.Profile.PublicID));

            bool created = false;
            service.OnPlayerCreate += delegate { created = true; };
            service.PlayerCreate("Alice");
            Assert.True(Wait(delegate { return created; }));
            Assert.True(service.PlayerInfo.IsAvailable);
            Assert.Equal("Alice", service.PlayerInfo.Name);
            Assert.NotEmpty(service.CardInfo.List);
            Assert.Equal(service.CardInfo.List[0].Serial, service.TeamInfo[0].Members[0]);
            service.TeamSelect(2);
            service.TeamInfo.ApplyChange();

            GameService again = RestartGameSystem();
            Assert.False(service.IsEnabled);
            Login(again);
            Assert.True(again.PlayerInfo.IsAvailable);
            Assert.Equal(service.Profile.PublicID, again.Profile.PublicID);
            Assert.Equal(service.CardInfo.List.Count, again.CardInfo.List.Count);
            Assert.Equal(2, again.TeamInfo.Selection);
            Assert.Empty(errors);
        }

        [Fact]
        public void GiftClaimGrantsItsRewardOnceAndTheServersRefusalReachesTheClient()
        {
            GameService service = NewPlayer("Alice");
            Gift gift = service.GiftInfo.List.Find(o => o.Type == DropType.Item);
            int before = service.ItemInfo.Count(gift.Value2);
            List<Reward> rewards = null;
            service.OnGiftClaim += delegate(List<Reward> list) { rewards = list; };
            service.GiftClaim(gift.Serial);
            Assert.True(Wait(delegate { return rewards != null; }));
            Assert.DoesNotContain(service.GiftInfo.List, o => o.Serial == gift.Serial);
            Assert.Equal(before + gift.Value1, service.ItemInfo.Count(gift.Value2));
            Assert.Equal(gift.Value2, rewards[0].Value2);

            service.GiftClaim(gift.Serial);
            Assert.True(Wait(delegate { return errors.Count > 0; }));
            Assert.Equal(ErrorCode.GiftUnknown, errors[0]);
        }

        [Fact]
        public void QuestBeginGeneratesTheQuestAndQuestEndSettlesIt()
        {
            GameService service = NewPlayer("Alice");
            QuestInstance quest = null;
            service.OnQuestBegin += delegate(QuestInstance q) { quest = q; };
            service.BeginQuest(1001, service.TeamInfo[0].Members, false, 0, null);
            Assert.True(Wait(delegate { return quest != null; }));
            Assert.Equal(1001, quest.QuestID);
            Assert.Equal(3, quest.Events.Count);
            Assert.Same(quest, service.QuestInfo.Current);
            Assert.False(service.QuestInfo[1001].IsCleared);

            QuestSettlement settlement = null;
            service.OnQuestEnd += delegate(QuestSettlement s) { settlement = s; };
            int exp = service.PlayerInfo[PropertyID.Exp];
            service.SetChallenge(new int[] { 1, 3 });
            service.EndQuest(new Result() { IsFinish = true }, new List<int>());
            Assert.True(Wait(delegate { return settlement != null; }));
            Assert.True(settlement.IsSucc);
            Assert.True(service.QuestInfo[1001].IsCleared);
            Assert.True(service.PlayerInfo[PropertyID.Exp] > exp);
            Assert.Contains(quest.Drop, settlement.Drops);
        }

        void Play(GameService service, int questId)
        {
            QuestSettlement settlement = null;
            service.OnQuestEnd += delegate(QuestSettlement s) { settlement = s; };
            service.OnQuestBegin += delegate(QuestInstance q) { service.EndQuest(new Result() { IsFinish = true }, new List<int>()); };
            service.BeginQuest(questId, service.TeamInfo[0].Members, false, 0, null);
            Assert.True(Wait(delegate { return settlement != null; }));
        }

        // The player's device data goes, so the next player is a new account on the same server.
        static string NewDevice()
        {
            string id = GameSystem.Service.Profile.PublicID;
            PlayerPrefs.DeleteAll();
            return id;
        }

        [Fact]
        public void RandomQueryFindsTheOtherPlayer()
        {
            NewPlayer("Bob");
            string bob = NewDevice();
            GameService alice = NewPlayer("Alice");
            List<string> random = null;
            alice.OnSocialRandomQuery += delegate(List<string> ids) { random = ids; };
            alice.SocialRandomQuery();
            Assert.True(Wait(delegate { return random != null; }));
            Assert.Contains(bob, random);
        }

        [Fact]
        public void SocialQueryBringsTheOtherPlayer()
        {
            NewPlayer("Bob");
            string bob = NewDevice();
            GameService alice = NewPlayer("Alice");
            bool queried = false;
            alice.OnSocialQuery += delegate { queried = true; };
            alice.SocialQuery(new List<string>() { bob });
            Assert.True(Wait(delegate { return queried; }));
            Assert.Equal("Bob", alice.SocialInfo[bob].Name);
        }

        [Fact]
        public void RankingListsThePlayersOfTheEvent()
        {
            Play(NewPlayer("Bob"), 2001);
            string bob = NewDevice();
            GameService alice = NewPlayer("Alice");
            Play(alice, 2001);
            List<RankingPlayer> players = null;
            alice.OnRankingQuery += delegate(int eventId, List<RankingPlayer> list) { players = list; };
            alice.RankingQuery(1, 0);
            Assert.True(Wait(delegate { return players != null; }));
            Assert.Equal(2, players.Count);
            Assert.Contains(players, o => o.PublicID == bob);
            Assert.Empty(errors);
        }

        [Fact]
        public void NameEditRenamesThePlayer()
        {
            GameService service = NewPlayer("Alice");
            service.PlayerNameEdit("Alicia");
            Assert.True(Wait(delegate { return service.PlayerInfo.Name == "Alicia"; }));
        }

        [Fact]
        public void ReportIsAnswered()
        {
            GameService service = NewPlayer("Alice");
            ReportType report = ReportType.Error;
            service.OnReport += delegate(ReportType type) { report = type; };
            service.Report(ReportType.Debug, "text");
            Assert.True(Wait(delegate { return report == ReportType.Debug; }));
        }

        [Fact]
        public void TrophyListComesBack()
        {
            GameService service = NewPlayer("Alice");
            bool trophies = false;
            service.OnTrophyList += delegate { trophies = true; };
            service.TrophyList();
            Assert.True(Wait(delegate { return trophies; }));
            Assert.NotEmpty(service.TrophyInfo.List);
        }

        [Fact]
        public void FaithInfoBringsTheClaimTimeAndNoProductions()
        {
            GameService service = NewPlayer("Alice");
            bool faith = false;
            service.OnFaithInfo += delegate { faith = true; };
            service.GetFaithInfo();
            Assert.True(Wait(delegate { return faith; }));
            Assert.NotEqual(DateTime.MinValue, service.FaithInfo.ClaimTime);
            Assert.Empty(service.FaithInfo.List);
        }

        [Fact]
        public void CardOperationsComeBackAsCardChanges()
        {
            GameService service = NewPlayer("Alice");
            Card card = service.CardInfo.List[0];
            CardOpertaionType type = CardOpertaionType.Enhance;
            SyncCard changes = null;
            service.OnCardOperate += delegate(CardOpertaionType t, SyncCard c, PropertyDiff p) { type = t; changes = c; };
            service.CardLock(new List<Serial>() { card.Serial }, new List<Serial>());
            Assert.True(Wait(delegate { return changes != null; }));
            Assert.Equal(CardOpertaionType.Lock, type);
            Assert.Equal(card.Serial.Value, changes.UpdateList[0].Serial);
            Assert.Equal(1, card[PropertyID.Complex] & 1);
            Assert.Empty(errors);
        }

        [Fact]
        public void GachaDrawPaysGemsAndAddsTheDrawnCard()
        {
            GameService service = NewPlayer("Alice");
            int gem = service.PurchaseInfo.Gem;
            int count = service.CardInfo.List.Count;
            SyncCard drawn = null;
            service.OnGachaDraw += delegate(SyncCard c) { drawn = c; };
            service.GachaDraw(1);
            Assert.True(Wait(delegate { return drawn != null; }));
            Assert.Single(drawn.AddList);
            Assert.Equal(count + 1, service.CardInfo.List.Count);
            Assert.NotNull(service.CardInfo[drawn.AddList[0].Serial]);
            Assert.Equal(gem - Global.Tables.GachaList[1].n_COIN, service.PurchaseInfo.Gem);
            Assert.True(service.PlayerInfo.IsFirstGachaDone);
            Assert.True(Wait(delegate { return LocalObject<GalleryInfo>.Instance.List.Contains(drawn.AddList[0].ID) && !LocalObject<GalleryInfo>.Instance.HasNewData; }));
            Assert.Empty(errors);
        }

        [Fact]
        public void PVPOpponentsAreTheOtherPlayersWithDefenceWaves()
        {
            GameService bob = NewPlayer("Bob");
            bool updated = false;
            bob.OnPVPUpdate += delegate { updated = true; };
            Assert.True(bob.PVPInit());
            Assert.True(Wait(delegate { return updated; }));
            int boss = bob.PVPInfo.Boss.ID;
            NewDevice();
            GameService alice = NewPlayer("Alice");
            bool queried = false;
            alice.OnPVPQuery += delegate { queried = true; };
            alice.PVPQuery(false);
            Assert.True(Wait(delegate { return queried; }));
            PVPPlayer opponent = new List<PVPPlayer>(alice.PVPInfo.Players).Find(o => o.Name == "Bob");
            Assert.Equal(boss, opponent.Boss.ID);
            Assert.Empty(errors);
        }
    }
}
