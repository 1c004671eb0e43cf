using System;
using System.Collections.Generic;

namespace Veltetor
{
    /// <summary>
    /// Registry of the concrete types behind a dynamic (interface-typed) value: Initialize starts
    /// the numbering and each registered type gets the next id, written before the value so that
    /// the reader can build the same type. Registering the same list again gives the same ids.
    /// </summary>
    public static class ListSerializeUtil<T> where T : IDynamicSerializable
    {
        private static readonly Dictionary<Type, int> ids = new Dictionary<Type, int>();
        private static readonly Dictionary<int, Func<T>> creators = new Dictionary<int, Func<T>>();
        private static int next;

        public static void Initialize()
        {
            next = 0;
        }

        internal static void Register<U>() where U : T, ISerializable, new()
        {
            int id = next++;
            ids[typeof(U)] = id;
            creators[id] = delegate { return new U(); };
        }

        internal static void Write(IOutput output, T val)
        {
            if (val == null)
            {
                output.Write(-1);
                return;
            }
            int id;
            if (!ids.TryGetValue(val.GetType(), out id))
            {
                throw new InvalidOperationException("unregistered dynamic type " + val.GetType());
            }
            output.Write(id);
            ((ISerializable)val).Serialize(output);
        }

        internal static T Read(IInput input)
        {
            int id = input.ReadInt32();
            if (id < 0)
            {
                return default(T);
            }
            Func<T> creator;
            if (!creators.TryGetValue(id, out creator))
            {
                throw new InvalidOperationException("unknown dynamic type id " + id);
            }
            T val = creator();
            ((ISerializable)val).DeSerialize(input);
            return val;
        }
    }
}
