using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EngineTests
    {
        [Fact]
        public void StartSceneLoadsPreloadScene()
        {
            TestLoop.Start();
            Player.LoadScene(0);

            Assert.True(TestLoop.RunUntil(delegate { return Application.loadedLevel == 1; }, 5f));
            Assert.Contains("Preload", Player.Screen());
        }
    }
}
