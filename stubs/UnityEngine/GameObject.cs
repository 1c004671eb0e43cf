// Stand-in for the Unity engine: a scene object carrying components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool live;
        internal bool keepOnLoad;
        internal bool activeSent;
        private Transform transformComponent;

        public int layer;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transformComponent = new Transform();
            transformComponent.owner = this;
            components.Add(transformComponent);
            Player.Register(this);
        }

        public Transform transform
        {
            get
            {
                return transformComponent;
            }
        }

        internal bool activeInHierarchy
        {
            get
            {
                Transform parent = transformComponent.parentTransform;
                return activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf != value)
            {
                activeSelf = value;
                Player.RefreshActive(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Player.AddComponent(this, typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Player.AddComponent(this, componentType);
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                if (component is T && !component.destroyed)
                {
                    return (T)component;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            Collect(this, found, true);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found, bool root) where T : Component
        {
            if (!root && !go.activeSelf)
            {
                return;
            }
            foreach (Component component in go.components)
            {
                if (component is T && !component.destroyed)
                {
                    found.Add((T)component);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, found, false);
            }
        }

        /// <summary>
        /// A message that no component declares is dropped without a word here; Unity, with its
        /// default RequireReceiver option, logs an error.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
            {
                Player.Send(component, methodName);
            }
        }
    }
}
