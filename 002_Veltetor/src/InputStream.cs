/*
 * Reads primitive values, strings, lists and dictionaries from a byte array through a
 * BinaryReader, which reads numbers little-endian. Every collection and byte array starts with an
 * int32 count, and a negative count reads back as null. Reads that run past the end of the buffer
 * throw EndOfStreamException. Nested values are rebuilt through Read<T>, which calls the type's
 * DeSerialize with this same reader. Dynamic values are rebuilt through ListSerializeUtil, which
 * reads a type id first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Veltetor
{
    /// <summary>
    /// Reads what OutputStream writes.
    /// </summary>
    public class InputStream : IInput, IDisposable
    {
        private readonly BinaryReader reader;

        public InputStream(byte[] buffer)
        {
            // The encoding only matters for the reader's own char reads; strings here are decoded
            // by ReadString from a length-prefixed byte array.
            reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8);
        }

        public void Dispose()
        {
            // Disposing the reader also closes the MemoryStream it wraps.
            reader.Dispose();
        }

        public short ReadInt16()
        {
            return reader.ReadInt16();
        }

        public int ReadInt32()
        {
            return reader.ReadInt32();
        }

        public long ReadInt64()
        {
            return reader.ReadInt64();
        }

        public float ReadFloat()
        {
            return reader.ReadSingle();
        }

        public string ReadString()
        {
            // A null byte array gives a null string, and a count of 0 gives an empty string.
            byte[] bytes = ReadByteArray();
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public byte ReadByte()
        {
            return reader.ReadByte();
        }

        public byte[] ReadByteArray()
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            // ReadBytes returns fewer bytes instead of throwing when the buffer ends early, so the
            // length check turns a short read into EndOfStreamException; for example, a count of
            // 10 with 4 bytes left throws.
            byte[] bytes = reader.ReadBytes(count);
            if (bytes.Length != count)
                throw new EndOfStreamException();
            return bytes;
        }

        public bool ReadBoolean()
        {
            return reader.ReadBoolean();
        }

        public DateTime ReadDateTime()
        {
            // The int64 is in DateTime.ToBinary form, which keeps the Kind along with the ticks.
            return DateTime.FromBinary(reader.ReadInt64());
        }

        public List<int> ReadInt32List()
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            List<int> list = new List<int>(count);
            for (int i = 0; i < count; ++i)
                list.Add(reader.ReadInt32());
            return list;
        }

        public List<long> ReadInt64List()
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            List<long> list = new List<long>(count);
            for (int i = 0; i < count; ++i)
                list.Add(reader.ReadInt64());
            return list;
        }

        public List<string> ReadStringList()
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            List<string> list = new List<string>(count);
            for (int i = 0; i < count; ++i)
                list.Add(ReadString());
            return list;
        }

        public T Read<T>() where T : ISerializable, new()
        {
            T val = new T();
            val.DeSerialize(this);
            return val;
        }

        public T SafeRead<T>() where T : ISerializable, new()
        {
            // A false flag yields default(T), which is null for a class type, and no further bytes
            // are read.
            return reader.ReadBoolean() ? Read<T>() : default(T);
        }

        public List<T> ReadList<T>() where T : ISerializable, new()
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            List<T> list = new List<T>(count);
            // Each element is a fresh T filled by its own DeSerialize, so an element type must
            // read exactly what it wrote, or every later element shifts.
            for (int i = 0; i < count; ++i)
                list.Add(Read<T>());
            return list;
        }

        public Dictionary<int, int> ReadInt32Dictionary()
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            Dictionary<int, int> dict = new Dictionary<int, int>(count);
            for (int i = 0; i < count; ++i)
            {
                int key = reader.ReadInt32();
                // Assigning through the indexer lets a repeated key keep its last value instead of
                // throwing.
                dict[key] = reader.ReadInt32();
            }
            return dict;
        }

        public Dictionary<int, T> ReadInt32Dictionary<T>() where T : ISerializable, new()
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            Dictionary<int, T> dict = new Dictionary<int, T>(count);
            for (int i = 0; i < count; ++i)
            {
                int key = reader.ReadInt32();
                // As with the int dictionary, a repeated key overwrites the earlier value.
                dict[key] = Read<T>();
            }
            return dict;
        }

        public Dictionary<long, T> ReadInt64Dictionary<T>() where T : ISerializable, new()
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            Dictionary<long, T> dict = new Dictionary<long, T>(count);
            for (int i = 0; i < count; ++i)
            {
                long key = reader.ReadInt64();
                dict[key] = Read<T>();
            }
            return dict;
        }

        public List<T> ReadDynamicList<T>() where T : IDynamicSerializable
        {
            int count = reader.ReadInt32();
            if (count < 0)
                return null;
            List<T> list = new List<T>(count);
            // Each element carries its own type id, so one list can mix registered types, and a
            // negative id gives a default (null) element.
            for (int i = 0; i < count; ++i)
                list.Add(ListSerializeUtil<T>.Read(this));
            return list;
        }

        public T ReadDynamic<T>() where T : IDynamicSerializable
        {
            return ListSerializeUtil<T>.Read(this);
        }
    }
}
