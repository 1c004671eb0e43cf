// Stand-in for the Unity engine: the base of every engine object.
using System;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = string.Empty;
        internal bool destroyed;

        public string name
        {
            get
            {
                Component component = this as Component;
                if (!ReferenceEquals(component, null) && !ReferenceEquals(component.gameObject, null))
                {
                    return component.gameObject.name;
                }
                return objectName;
            }
            set
            {
                Component component = this as Component;
                if (!ReferenceEquals(component, null) && !ReferenceEquals(component.gameObject, null))
                {
                    component.gameObject.name = value;
                    return;
                }
                objectName = value;
            }
        }

        public static void Destroy(Object obj)
        {
            Player.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Player.DontDestroyOnLoad(target);
        }

        public static Object Instantiate(Object original)
        {
            return Player.Instantiate(original);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Player.FindObjectOfType<T>();
        }

        internal static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        /// <summary>
        /// Plain reference equality, so a destroyed object is not Equals(null) here; Unity's Equals
        /// applies the same destroyed-counts-as-null rule as its == operator.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
