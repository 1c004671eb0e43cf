// Stand-in for the Unity engine: components, behaviours and scripts.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool enableSent;
        internal bool started;

        public GameObject gameObject
        {
            get
            {
                return owner;
            }
        }

        public Transform transform
        {
            get
            {
                return owner.transform;
            }
        }

        public Collider collider
        {
            get
            {
                return owner.GetComponent<Collider>();
            }
        }

        /// <summary>
        /// Only Component types are accepted here, unlike Unity's generic GetComponent, which also
        /// accepts an interface type.
        /// </summary>
        public T GetComponent<T>() where T : Component
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return owner.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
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
                if (isEnabled != value)
                {
                    isEnabled = value;
                    Player.OnEnabledChanged(this);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Player.StartCoroutine(this, routine);
        }
    }
}
