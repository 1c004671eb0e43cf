// Stand-in for the Unity engine: sound, textures, curves, colliders and editor attributes.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class AnimationCurve
    {
        /// <summary>
        /// Gives back the time unchanged, whatever the curve holds, unlike Unity, which
        /// interpolates between the curve's keys.
        /// </summary>
        internal float Evaluate(float time)
        {
            return time;
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;
        private bool playing;

        public bool isPlaying
        {
            get
            {
                return playing;
            }
        }

        public void Play()
        {
            playing = clip != null;
        }

        /// <summary>
        /// Plays nothing in this stub; Unity plays the clip once at the given volume scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }

        public void Stop()
        {
            playing = false;
        }
    }

    public class Collider : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
            }
        }
    }

    public class BoxCollider : Collider
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenuAttribute : Attribute
    {
        public ContextMenuAttribute(string name)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponentAttribute : Attribute
    {
        internal Type m_Type0;

        public RequireComponentAttribute(Type type)
        {
            m_Type0 = type;
        }
    }
}
