// Stand-in for the Unity engine: an object's place in the hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Plain fields in this stub; in Unity these are properties on Transform.
        /// </summary>
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get
            {
                return parentTransform;
            }
            set
            {
                Player.SetParent(this, value);
            }
        }

        public int childCount
        {
            get
            {
                return children.Count;
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }
}
