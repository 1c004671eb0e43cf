// Stand-in for the Unity engine: frame time, advanced by the engine loop.
using System;

namespace UnityEngine
{
    public static class Time
    {
        private static float scale = 1f;
        internal static int frameCount;
        internal static float unscaledTime;

        public static float deltaTime { get; internal set; }

        internal static float unscaledDeltaTime { get; set; }

        internal static float time;

        /// <summary>
        /// Only the sum of steps passed to Advance in this stub, not wall-clock time since startup
        /// as in Unity.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get
            {
                return unscaledTime;
            }
        }

        public static float timeScale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledTime += dt;
            unscaledDeltaTime = dt;
            deltaTime = dt * scale;
            time += deltaTime;
        }
    }
}
