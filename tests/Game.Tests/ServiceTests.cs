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
using Veltetor.CSAGA.Services;
using Xunit;

namespace Game.Tests
{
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
    }
}
