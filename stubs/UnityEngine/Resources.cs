// Stand-in for the Unity engine: assets loaded by path (blank art and scripts).
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return (T)Player.LoadAsset(path, typeof(T));
        }
    }
}
