using System;
using System.Collections;
using System.Reflection;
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
            // A new run of the program: the message listeners and the fight of an earlier test's
            // run, which outlive its objects in this process, go.
            ((IDictionary)typeof(Message).GetField("listeners", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            FightManager.Instance.ClearFight();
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
