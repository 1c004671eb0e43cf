using System;
using System.Collections.Generic;

namespace Veltetor
{
    /// <summary>
    /// Registry of the concrete types behind a dynamic (interface-typed) value: each registered
    /// type gets the next id, written before the value so that the reader can build the same type.
    /// </summary>
    public static class ListSerializeUtil<T> where T : IDynamicSerializable
    {
        private static Dictionary<Type, int> ids = new Dictionary<Type, int>();
        private static List<Func<T>> creators = new List<Func<T>>();

        public static void Initialize()
        {
            ids = new Dictionary<Type, int>();
            creators = new List<Func<T>>();
        }

        internal static void Register<U>() where U : T, ISerializable, new()
        {
            ids[typeof(U)] = creators.Count;
            creators.Add(delegate { return new U(); });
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
            if (id >= creators.Count)
            {
                throw new InvalidOperationException("unknown dynamic type id " + id);
            }
            T val = creators[id]();
            ((ISerializable)val).DeSerialize(input);
            return val;
        }
    }
}
