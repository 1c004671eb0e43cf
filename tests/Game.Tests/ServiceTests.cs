using System;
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
    // The game service against the stand-in server, both in this process; requests go through
    // HttpServiceProvider and WWW while the engine loop runs.
    public class ServiceTests : IDisposable
    {
        class Device : ISystemServiceProvider
        {
            public Dictionary<string, string> Data = new Dictionary<string, string>();

            public event Action<byte[]> OnReadEnd;

            public IHttpServiceProvider GetHttpServiceProvider() { return Singleton<HttpServiceProvider>.Instance; }
            public IWebSocketService CreateWebSocketService() { return null; }
            public void CleanNotification() { }
            public void AddNotification(string message, DateTime time, int number) { }
            public void SaveLocalData(string key, string value) { Data[key] = value; }
            public void SaveLocalData(string key, int value) { Data[key] = value.ToString(); }
            public void SaveLocalData(string key, float value) { Data[key] = value.ToString(); }
            public string LoadString(string key) { string value; return Data.TryGetValue(key, out value) ? value : string.Empty; }
            public int LoadInt(string key) { return 0; }
            public float LoadFloat(string key) { return 0; }
            public void ClearLocalData(string key) { Data.Remove(key); }
            public void ClearLocalData() { Data.Clear(); }
            public void ShowLog(int priority, string log) { }
            public string UUID { get { return Guid.NewGuid().ToString(); } }
            public string DeviceID { get { return "test-device"; } }
            public string IAPName { get { return "test"; } }
            public void Read(params string[] args) { }
        }

        GameServer.Server server;
        List<ErrorCode> errors = new List<ErrorCode>();

        public ServiceTests()
        {
            TestLoop.Start();
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            server = new GameServer.Server(url, GameServer.Server.DefaultDataPath);
            server.Start();
            AppContext.SetData("ServerURL", url);
        }

        public void Dispose()
        {
            server.Stop();
        }

        static bool Wait(Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > 10)
                {
                    return false;
                }
                UnityEngine.Player.RunFrame();
                Thread.Sleep(1);
            }
            return true;
        }

        GameService Connect(Device device)
        {
            GameService service = new GameService(device);
            service.Enable();
            service.OnError += delegate(ErrorCode code, string message, ErrorLevel level) { errors.Add(code); };
            bool login = false;
            service.OnLogin += delegate(double timeDiff) { login = true; };
            service.Login("Test", "2.1.2", string.Empty, Serial.Empty);
            Assert.True(Wait(delegate { return login; }), string.Join(",", errors));
            return service;
        }

        GameService NewPlayer(string name)
        {
            GameService service = Connect(new Device());
            bool created = false;
            service.OnPlayerCreate += delegate { created = true; };
            service.PlayerCreate(name);
            Assert.True(Wait(delegate { return created; }));
            return service;
        }

        [Fact]
        public void NewDeviceFindsNoPlayerAndCreatesOneWithStartingCards()
        {
            Device device = new Device();
            GameService service = Connect(device);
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

            GameService again = Connect(device);
            Assert.True(again.PlayerInfo.IsAvailable);
            Assert.Equal(service.CardInfo.List.Count, again.CardInfo.List.Count);
            Assert.Empty(errors);
        }
    }
}
