/*
 * Starts the program from scene 0 through the host player against a loopback server made for each
 * test instance. The DownloadEnd and DownloadProgress messages are recorded into fields that the
 * tests then check. CreatePlayer accepts the treaty, names the player and waits for the user patch
 * to end, and tests then check the name, a later start, the progress view or the error report. The
 * listeners are added in the constructor and removed in Dispose, so no instance leaves handlers
 * behind.
 */
using System;
using UnityEngine;
using Veltetor.CSAGA;
using Xunit;

namespace Game.Tests
{
    // The program's start as the host joins it: AppStartup, Preload, Title, the windows and the
    // managers, against the stand-in server in this process.
    public class StartTests : IDisposable
    {
        private readonly GameServer.Server server;
        /// <summary>
        /// Set by the DownloadEnd message; a test clears it before waiting for another patch.
        /// </summary>
        private bool downloadEnded;
        private float progress;
        private DownloadProgress progressShown;
        /// <summary>
        /// The lowest bar value seen; it starts at 1 so any movement of the bar shows as a lower
        /// value.
        /// </summary>
        private float barShown = 1f;
        private int downloaded;
        private int total;

        public StartTests()
        {
            server = TestServer.Start();
            TestLoop.Start();
            Message.AddListener(MessageID.DownloadEnd, OnDownloadEnd);
            Message.AddListener(MessageID.DownloadProgress, OnDownloadProgress);
        }

        public void Dispose()
        {
            Message.RemoveListener(MessageID.DownloadEnd, OnDownloadEnd);
            Message.RemoveListener(MessageID.DownloadProgress, OnDownloadProgress);
            server.Stop();
        }

        private void OnDownloadEnd()
        {
            downloadEnded = true;
            // The file counts are read at the moment the patch reports its end.
            downloaded = Singleton<PatchManager>.Instance.DownloadedFileCount;
            total = Singleton<PatchManager>.Instance.TotalFileCount;
        }

        private void OnDownloadProgress(IMessage msg)
        {
            // Keeps the highest progress value received, whatever the order of messages.
            progress = Math.Max(progress, (float)msg.Data);
            // The progress view is looked up on the first progress message, then kept.
            progressShown = progressShown ?? UnityEngine.Object.FindObjectOfType<DownloadProgress>();
            barShown = Math.Min(barShown, progressShown.progressBar.value);
        }

        // A new start of the program on the same device.
        private static void Restart()
        {
            // The player is reset and the scenes registered again, but PlayerPrefs are kept, so
            // the same device starts again.
            Player.Reset();
            Host.Scenes.Register();
            Player.LoadScene(0);
        }

        private static bool Shows(string name)
        {
            return Player.Screen().Contains(name);
        }

        private static void Click(string name)
        {
            Assert.True(Player.Click(name), name);
            // One frame runs after the click so its handlers start before the caller checks the
            // screen.
            Player.RunFrame();
        }

        // A new device: the treaty, then the name window, then the player and the user patch.
        private void CreatePlayer(string name)
        {
            Player.LoadScene(0);
            Assert.True(TestServer.Wait(delegate { return Shows("UI Root/UserTreaty/Button0"); }));
            Click("Button0");
            Assert.True(TestServer.Wait(delegate { return Shows("CreatePlayerMessageBox/playerName"); }));
            Assert.True(Player.TypeText("playerName", name));
            Click("Button0");
            Assert.True(TestServer.Wait(delegate { return downloadEnded; }));
        }

        [Fact]
        public void NewPlayerAcceptsTreatyAndNamesThePlayer()
        {
            Player.LoadScene(0);
            Assert.True(TestServer.Wait(delegate { return Shows("UI Root/UserTreaty/Button1"); }));
            Click("Button1");
            Assert.True(TestServer.Wait(delegate { return Shows("UI Root/UserTreaty/Button0"); }));
            Click("Button0");
            Assert.True(TestServer.Wait(delegate { return Shows("CreatePlayerMessageBox/Button0"); }));

            Click("Button0");
            // The condition never holds, so this only runs frames for half a second; the window
            // must stay and no player exists.
            TestLoop.RunUntil(delegate { return false; }, 0.5f);
            Assert.True(Shows("CreatePlayerMessageBox"));
            Assert.False(GameSystem.Service.PlayerInfo.IsAvailable);

            Assert.True(Player.TypeText("playerName", "Alice"));
            Click("Button0");
            Assert.True(TestServer.Wait(delegate { return downloadEnded; }));
            Assert.Equal("Alice", GameSystem.Service.PlayerInfo.Name);
            Assert.False(Shows("UserTreaty"));
        }

        [Fact]
        public void SecondStartLogsTheSamePlayerInThroughTheUserPatch()
        {
            CreatePlayer("Bob");
            string publicId = GameSystem.Service.Profile.PublicID;
            downloadEnded = false;

            Restart();
            // The second start loads level 1 and shows Title, then runs the user patch without the
            // treaty.
            Assert.True(TestServer.Wait(delegate { return Application.loadedLevel == 1; }));
            Assert.True(Shows("Title"));
            Assert.True(TestServer.Wait(delegate { return downloadEnded; }));
            Assert.False(Shows("UserTreaty"));
            Assert.Equal("Bob", GameSystem.Service.PlayerInfo.Name);
            Assert.Equal(publicId, Context.Instance.PublicID.Value);
            // The context's stored public ID and favorite card are filled from the logged-in
            // player.
            Assert.NotEqual(0L, Context.Instance.FavoriteCard.Value);
        }

        [Fact]
        public void DownloadProgressRunsToTheEndOfThePatch()
        {
            CreatePlayer("Carol");
            // The user patch has four files, and all of them are downloaded.
            Assert.Equal(4, total);
            Assert.Equal(total, downloaded);
            Assert.True(progress > 0f);
            Assert.NotNull(progressShown);
            // The bar moved below 1 at some point during the patch.
            Assert.True(barShown < 1f);
            Player.RunFrame();
            // Unity's == treats a destroyed object as null, so this holds once the progress view
            // is destroyed after one more frame.
            Assert.True(progressShown == null);
        }

        private static System.Collections.IEnumerator Broken()
        {
            yield return null;
            // The throw happens when the coroutine resumes one frame after starting, so it comes
            // from the coroutine runner and not from the test.
            throw new InvalidOperationException("broken");
        }

        [Fact]
        public void LoggedErrorOpensTheReportWindowAndSendsTheReport()
        {
            CreatePlayer("Dave");
            Assert.True(TestServer.Wait(delegate { return Application.loadedLevelName == "QuestScene" && Shows("Report"); }));
            TestLoop.RunUntil(delegate { return false; }, 0.2f);

            Coroutine.Start(Broken());
            // The logged error opens the report window with the client text, and Button2 sends the
            // report, which shows the server text.
            Assert.True(TestServer.Wait(delegate { return Shows("ReportMessageBox/Button2"); }));
            Assert.Contains(ConstData.GetSystemText(SystemTextID.GUI_REPORT_CLIENT), Player.Screen());
            Click("Button2");
            Assert.True(TestServer.Wait(delegate { return Player.Screen().Contains(ConstData.GetSystemText(SystemTextID.GUI_REPORT_SERVER)); }));
        }
    }
}
