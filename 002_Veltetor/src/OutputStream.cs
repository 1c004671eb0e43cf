/*
 * Serializes values into a binary stream. ISerializable types call back into these Write methods
 * from Serialize, so nested objects share one writer and one byte order. Every byte array and
 * collection goes through the same count prefix, so a reader must read the same types in the same
 * order they were written. Write of an ISerializable carries no null marker, while SafeWrite adds
 * one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Veltetor
{
    /// <summary>
    /// Writes values little-endian. Strings, arrays, lists and dictionaries start with their
    /// length, -1 for null.
    /// </summary>
    public class OutputStream : IOutput, IDisposable
    {
        private readonly BinaryWriter writer;

        public OutputStream(Stream stream)
        {
            // leaveOpen is true, so disposing this output disposes the writer but leaves the
            // caller's stream open.
            writer = new BinaryWriter(stream, Encoding.UTF8, true);
        }

        public void Dispose()
        {
            writer.Dispose();
        }

        public void Write(string val)
        {
            // The prefix is the UTF-8 byte count, not the char count: a one-letter string such as
            // é is written as length 2 then two bytes.
            Write(val == null ? null : Encoding.UTF8.GetBytes(val));
        }

        public void Write(short val)
        {
            writer.Write(val);
        }

        public void Write(int val)
        {
            writer.Write(val);
        }

        public void Write(long val)
        {
            writer.Write(val);
        }

        public void Write(float val)
        {
            writer.Write(val);
        }

        public void Write(byte val)
        {
            writer.Write(val);
        }

        public void Write(byte[] val)
        {
            // Null and empty differ: null is the int -1 alone, while an empty array is 0 with no
            // bytes after it.
            if (val == null)
            {
                writer.Write(-1);
                return;
            }
            writer.Write(val.Length);
            writer.Write(val);
        }

        public void Write(bool val)
        {
            writer.Write(val);
        }

        public void Write(DateTime val)
        {
            // ToBinary packs the ticks and the DateTime kind into one 8-byte long.
            writer.Write(val.ToBinary());
        }

        public void Write(List<int> val)
        {
            // Example: the list {7, 9} writes count 2, then 7, then 9, twelve bytes in all.
            if (WriteCount(val))
            {
                foreach (int item in val)
                    writer.Write(item);
            }
        }

        public void Write(List<long> val)
        {
            if (WriteCount(val))
            {
                foreach (long item in val)
                    writer.Write(item);
            }
        }

        public void Write(List<string> val)
        {
            if (WriteCount(val))
            {
                foreach (string item in val)
                    Write(item);
            }
        }

        public void Write(ISerializable val)
        {
            // val must not be null; no presence flag is written, so the reader has to expect the
            // value here.
            val.Serialize(this);
        }

        public void SafeWrite(ISerializable val)
        {
            // One bool byte comes first, and the reader checks it before reading any value.
            writer.Write(val != null);
            if (val != null)
                val.Serialize(this);
        }

        public void Write<T>(List<T> val) where T : ISerializable
        {
            if (WriteCount(val))
            {
                foreach (T item in val)
                    item.Serialize(this);
            }
        }

        public void Write(Dictionary<int, int> val)
        {
            if (WriteCount(val))
            {
                // Pairs go out in the dictionary's enumeration order, each key directly followed
                // by its value.
                foreach (KeyValuePair<int, int> pair in val)
                {
                    writer.Write(pair.Key);
                    writer.Write(pair.Value);
                }
            }
        }

        public void Write<T>(Dictionary<int, T> val) where T : ISerializable
        {
            if (WriteCount(val))
            {
                foreach (KeyValuePair<int, T> pair in val)
                {
                    writer.Write(pair.Key);
                    pair.Value.Serialize(this);
                }
            }
        }

        public void Write<T>(Dictionary<long, T> val) where T : ISerializable
        {
            if (WriteCount(val))
            {
                foreach (KeyValuePair<long, T> pair in val)
                {
                    writer.Write(pair.Key);
                    pair.Value.Serialize(this);
                }
            }
        }

        public void DynamicWrite<T>(List<T> val) where T : IDynamicSerializable
        {
            if (WriteCount(val))
            {
                // Each item is handed to ListSerializeUtil<T>.Write instead of its own Serialize.
                foreach (T item in val)
                    ListSerializeUtil<T>.Write(this, item);
            }
        }

        public void DynamicWrite<T>(T val) where T : IDynamicSerializable
        {
            ListSerializeUtil<T>.Write(this, val);
        }

        /// <summary>
        /// List&lt;T&gt; and Dictionary&lt;TKey,TValue&gt; both implement the non-generic
        /// ICollection, so this one helper writes every count; true tells the caller that items
        /// follow.
        /// </summary>
        private bool WriteCount(System.Collections.ICollection val)
        {
            writer.Write(val == null ? -1 : val.Count);
            return val != null;
        }
    }
}
