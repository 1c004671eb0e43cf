using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Runs the engine stand-in's loop in simulated time, with the host's own scenes.
    public static class TestLoop
    {
        public static void Start()
        {
            Player.Reset();
            Player.RealPace = false;
            Player.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"), "PlayerPrefs.txt");
            Host.Scenes.Register();
        }

        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            return Player.RunUntil(condition, seconds);
        }
    }
}
