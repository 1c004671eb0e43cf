// The host's scene and prefab table: which scripts each scene object and prefab carries.
using System;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        private static readonly Assembly game = Assembly.Load("Game");

        public static void Register()
        {
            Player.RegisterScene(0, "StartScene", delegate
            {
                Script(new GameObject("AppStartup"), "AppStartup");
            });
            Player.RegisterScene(1, "PreloadScene", delegate
            {
                Component preload = Script(new GameObject("Preload"), "Preload");
                Component title = Script(new GameObject("Title"), "Title");
                Link(preload, "title", title);
            });
        }

        private static Component Script(GameObject go, string typeName)
        {
            Type type = game.GetType(typeName);
            return type != null ? go.AddComponent(type) : null;
        }

        private static void Link(Component owner, string field, Component value)
        {
            if (owner != null && value != null)
            {
                owner.GetType().GetField(field).SetValue(owner, value);
            }
        }
    }
}
