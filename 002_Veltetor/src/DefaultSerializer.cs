/*
 * Serializes values of type T with a leading int type id, and deserializes them by reading that id
 * and building the matching registered type. The base constructor calls the derived RegisterType,
 * which fills the two maps through RegisterType<U> and EndRegion; the derived constructor body has
 * not run yet at that point. The byte-array and Stream overloads feed the IOutput and IInput ones
 * through OutputStream and InputStream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Veltetor
{
    /// <summary>
    /// Writes a value as its type id followed by its own data. RegisterType() lists the types in
    /// regions: a type's id is (region &lt;&lt; 8) + its place in the region, so adding a type to one
    /// region keeps the ids of all others.
    /// </summary>
    public abstract class DefaultSerializer<T> : ISerializer<T>
    {
        private readonly Dictionary<Type, int> ids = new Dictionary<Type, int>();
        private readonly Dictionary<int, Func<T>> creators = new Dictionary<int, Func<T>>();
        private int region;
        private int index;

        protected DefaultSerializer()
        {
            RegisterType();
        }

        protected abstract void RegisterType();

        protected void RegisterType<U>() where U : T, ISerializable, new()
        {
            // Example: the third type in region 1 gets (1 << 8) + 2 = 258. Both maps use Add, so
            // registering a type twice throws ArgumentException, and a region with more than 256
            // types reaches the next region's ids, where a repeated id also throws.
            int id = (region << 8) + index++;
            ids.Add(typeof(U), id);
            creators.Add(id, delegate { return new U(); });
        }

        protected void EndRegion()
        {
            ++region;
            index = 0;
        }

        protected void RegisterDynamicType<TI, U>() where TI : IDynamicSerializable where U : TI, ISerializable, new()
        {
            // Dynamic types go to the per-interface ListSerializeUtil registry, not to this
            // serializer's ids, so they take no place in any region.
            ListSerializeUtil<TI>.Register<U>();
        }

        public byte[] Serialize(T data)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(data, ms);
                return ms.ToArray();
            }
        }

        public void Serialize(T data, Stream output)
        {
            using (OutputStream stream = new OutputStream(output))
            {
                Serialize(data, stream);
            }
        }

        public void Serialize(T data, IOutput output)
        {
            int id;
            // Lookup uses the exact runtime type, so a subclass of a registered type is not found;
            // a null data throws at GetType.
            if (!ids.TryGetValue(data.GetType(), out id))
            {
                throw new InvalidOperationException("unregistered type " + data.GetType());
            }
            output.Write(id);
            ((ISerializable)data).Serialize(output);
        }

        public T DeSerialize(byte[] rawdata)
        {
            using (InputStream input = new InputStream(rawdata))
            {
                return DeSerialize(input);
            }
        }

        public T DeSerialize(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Reads the stream to its end into memory first; any bytes after the value are
                // copied but ignored.
                input.CopyTo(ms);
                return DeSerialize(ms.ToArray());
            }
        }

        public T DeSerialize(IInput input)
        {
            int id = input.ReadInt32();
            Func<T> creator;
            if (!creators.TryGetValue(id, out creator))
            {
                throw new InvalidOperationException("unknown type id " + id);
            }
            // The creator builds an empty instance, which DeSerialize then fills from the input
            // that follows the id.
            T data = creator();
            ((ISerializable)data).DeSerialize(input);
            return data;
        }
    }
}
