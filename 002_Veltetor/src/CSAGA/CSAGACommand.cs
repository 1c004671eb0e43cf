/*
 * Base of every command. A command's public fields travel through its FieldID-keyed value
 * store: RegisterType<U>() gives each public field of U the FieldID of the same name, Serialize
 * copies the fields into the store and writes each set entry as its FieldID and value, and
 * DeSerialize reads the entries back into the store and then into the fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Veltetor.CSAGA
{
    /// <summary>
    /// Holds values keyed by FieldID. The public fields and the store match only right after
    /// Serialize or DeSerialize has copied between them; Add and Get touch only the store.
    /// </summary>
    public class CSAGACommand : ICommand, ISerializable
    {
        /// <summary>
        /// Per-type metadata built once by Register: one adaptor and one codec for each public
        /// field.
        /// </summary>
        private class CommandType
        {
            public List<FieldAdaptor> Adaptors = new List<FieldAdaptor>();
            public Dictionary<FieldID, FieldCodec> Codecs = new Dictionary<FieldID, FieldCodec>();
        }

        /// <summary>
        /// Never changed in place. Register copies the map, adds the type and swaps the reference,
        /// so lookups on the old map never see it change partway through.
        /// </summary>
        private static Dictionary<Type, CommandType> types = new Dictionary<Type, CommandType>();

        private readonly Dictionary<FieldID, object> values = new Dictionary<FieldID, object>();

        public static void UnRegisterAll()
        {
            // Drops all metadata. The next Serialize or DeSerialize of each type rebuilds it by
            // reflection.
            types = new Dictionary<Type, CommandType>();
        }

        public static void RegisterType<U>() where U : ISerializable, ICommand, new()
        {
            Register(typeof(U));
        }

        private static CommandType Register(Type type)
        {
            CommandType info = new CommandType();
            // Only public instance fields take part; properties and non-public fields are never
            // sent.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                FieldID id;
                // Each field name must match a FieldID name exactly, so a field named Serial needs
                // FieldID.Serial. One unmatched field fails the whole type, and nothing is stored
                // in the map.
                if (!Enum.TryParse<FieldID>(field.Name, out id))
                {
                    throw new InvalidOperationException(type + "." + field.Name + " has no FieldID");
                }
                // Int64 fields get their own adaptor. Every other type, including int and enums,
                // goes through ObjectFieldAdaptor.
                FieldAdaptor adaptor = field.FieldType == typeof(Int64)
                    ? (FieldAdaptor)new Int64FieldAdaptor()
                    : new ObjectFieldAdaptor();
                adaptor.ID = id;
                adaptor.Field = field;
                info.Adaptors.Add(adaptor);
                // FieldCodec.Create throws NotSupportedException for unsupported field types.
                // Codecs.Add throws if two field names map to FieldIDs with the same value.
                info.Codecs.Add(id, FieldCodec.Create(field.FieldType));
            }
            Dictionary<Type, CommandType> map = new Dictionary<Type, CommandType>(types);
            map[type] = info;
            types = map;
            return info;
        }

        private CommandType Info
        {
            get
            {
                CommandType info;
                // A type never passed to RegisterType is registered here on first use.
                return types.TryGetValue(GetType(), out info) ? info : Register(GetType());
            }
        }

        public T Get<T>(FieldID id)
        {
            object value;
            // A missing id or a stored null gives default(T). A value stored as another type
            // throws InvalidCastException; for example, Get<int> on a boxed long throws.
            if (values.TryGetValue(id, out value) && value != null)
            {
                return (T)value;
            }
            return default(T);
        }

        public void Add(FieldID id, object value)
        {
            values[id] = value;
        }

        /// <summary>
        /// An int argument also binds to this overload, because long is the better conversion than
        /// object. So Add(id, 5) stores a long, and Get&lt;int&gt; on it throws.
        /// </summary>
        public void Add(FieldID id, Int64 value)
        {
            values[id] = value;
        }

        public void Serialize(IOutput output)
        {
            CommandType info = Info;
            // Field values overwrite store entries with the same id. Entries added for ids with no
            // field stay in the store but are dropped below, since no codec exists for them.
            foreach (FieldAdaptor adaptor in info.Adaptors)
            {
                adaptor.SetValueTo(this);
            }
            // Ids are gathered first so that the count can be written ahead of the entries. Null
            // values are skipped: fields A = 5 and B = null give a count of 1, then A's id and 5.
            List<FieldID> ids = new List<FieldID>();
            foreach (KeyValuePair<FieldID, object> pair in values)
            {
                if (pair.Value != null && info.Codecs.ContainsKey(pair.Key))
                {
                    ids.Add(pair.Key);
                }
            }
            output.Write(ids.Count);
            foreach (FieldID id in ids)
            {
                output.Write((int)id);
                info.Codecs[id].Write(output, values[id]);
            }
        }

        public void DeSerialize(IInput input)
        {
            CommandType info = Info;
            // After clearing, an id absent from the input has no value, and ObjectFieldAdaptor
            // turns that into null or the field type's default, such as 0 for int.
            values.Clear();
            int count = input.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                FieldID id = (FieldID)input.ReadInt32();
                FieldCodec codec;
                // An id this type has no field for aborts the read. In that case the fields keep
                // their old values and the store holds only the entries read so far.
                if (!info.Codecs.TryGetValue(id, out codec))
                {
                    throw new InvalidOperationException(GetType() + " has no field " + id);
                }
                values[id] = codec.Read(input);
            }
            foreach (FieldAdaptor adaptor in info.Adaptors)
            {
                adaptor.GetValueFrom(this);
            }
        }
    }

    internal class ObjectFieldAdaptor : FieldAdaptor
    {
        protected override object GetValue(CSAGACommand target)
        {
            object value = target.Get<object>(ID);
            // Value-type fields never receive null: a missing bool becomes false, and a missing
            // DateTime becomes DateTime.MinValue.
            if (value == null && Field.FieldType.IsValueType)
            {
                value = Activator.CreateInstance(Field.FieldType);
            }
            return value;
        }

        protected override void SetValue(CSAGACommand target, object val)
        {
            // Null is stored as well; Serialize later skips it.
            target.Add(ID, val);
        }
    }

    /// <summary>
    /// Writes and reads one field's value with the IOutput/IInput member for the field's type.
    /// </summary>
    internal class FieldCodec
    {
        public Action<IOutput, object> Write;
        public Func<IInput, object> Read;

        private FieldCodec(Action<IOutput, object> write, Func<IInput, object> read)
        {
            Write = write;
            Read = read;
        }

        public static FieldCodec Create(Type type)
        {
            // Exact types are matched first, so List<int>, List<long>, List<string> and
            // Dictionary<int,int> use dedicated reader methods before the generic fallbacks.
            if (type == typeof(long))
                return new FieldCodec((o, v) => o.Write((long)v), i => i.ReadInt64());
            if (type == typeof(int))
                return new FieldCodec((o, v) => o.Write((int)v), i => i.ReadInt32());
            if (type == typeof(short))
                return new FieldCodec((o, v) => o.Write((short)v), i => i.ReadInt16());
            if (type == typeof(byte))
                return new FieldCodec((o, v) => o.Write((byte)v), i => i.ReadByte());
            if (type == typeof(float))
                return new FieldCodec((o, v) => o.Write((float)v), i => i.ReadFloat());
            if (type == typeof(bool))
                return new FieldCodec((o, v) => o.Write((bool)v), i => i.ReadBoolean());
            if (type == typeof(string))
                return new FieldCodec((o, v) => o.Write((string)v), i => i.ReadString());
            if (type == typeof(DateTime))
                return new FieldCodec((o, v) => o.Write((DateTime)v), i => i.ReadDateTime());
            if (type == typeof(byte[]))
                return new FieldCodec((o, v) => o.Write((byte[])v), i => i.ReadByteArray());
            if (type == typeof(List<int>))
                return new FieldCodec((o, v) => o.Write((List<int>)v), i => i.ReadInt32List());
            if (type == typeof(List<long>))
                return new FieldCodec((o, v) => o.Write((List<long>)v), i => i.ReadInt64List());
            if (type == typeof(List<string>))
                return new FieldCodec((o, v) => o.Write((List<string>)v), i => i.ReadStringList());
            if (type == typeof(Dictionary<int, int>))
                return new FieldCodec((o, v) => o.Write((Dictionary<int, int>)v), i => i.ReadInt32Dictionary());
            if (type.IsEnum)
                return new FieldCodec((o, v) => o.Write(Convert.ToInt32(v)), i => Enum.ToObject(type, i.ReadInt32()));

            string name;
            Type arg = type;
            if (type.IsGenericType)
            {
                Type definition = type.GetGenericTypeDefinition();
                Type[] args = type.GetGenericArguments();
                // The last type argument picks the codec's element type: List<X> gets
                // ListCodec<X>, and Dictionary<long, X> gets Int64DictionaryCodec<X>.
                arg = args[args.Length - 1];
                if (definition == typeof(List<>))
                    name = arg.IsInterface ? "DynamicListCodec" : "ListCodec";
                else if (definition == typeof(Dictionary<,>) && args[0] == typeof(int))
                    name = "Int32DictionaryCodec";
                else if (definition == typeof(Dictionary<,>) && args[0] == typeof(long))
                    name = "Int64DictionaryCodec";
                else
                    throw new NotSupportedException("field type " + type);
            }
            else
            {
                // Interfaces go through the dynamic codec. Any other type must meet
                // SerializableCodec's ISerializable and new() constraints, or MakeGenericMethod
                // throws ArgumentException.
                name = type.IsInterface ? "DynamicCodec" : "SerializableCodec";
            }
            // The codec methods are found by name, so renaming any private codec below leaves
            // method null here.
            MethodInfo method = typeof(FieldCodec).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
            return (FieldCodec)method.MakeGenericMethod(arg).Invoke(null, null);
        }

        private static FieldCodec SerializableCodec<T>() where T : ISerializable, new()
        {
            // One adaptor is created per codec and shared by every read of that field type.
            ISerializableAdaptor adaptor = new SerializableAdaptor<T>();
            return new FieldCodec((o, v) => o.Write((ISerializable)v), i => adaptor.DeSerialize(i));
        }

        private static FieldCodec ListCodec<T>() where T : ISerializable, new()
        {
            return new FieldCodec((o, v) => o.Write<T>((List<T>)v), i => i.ReadList<T>());
        }

        private static FieldCodec Int32DictionaryCodec<T>() where T : ISerializable, new()
        {
            return new FieldCodec((o, v) => o.Write<T>((Dictionary<int, T>)v), i => i.ReadInt32Dictionary<T>());
        }

        private static FieldCodec Int64DictionaryCodec<T>() where T : ISerializable, new()
        {
            return new FieldCodec((o, v) => o.Write<T>((Dictionary<long, T>)v), i => i.ReadInt64Dictionary<T>());
        }

        private static FieldCodec DynamicCodec<T>() where T : IDynamicSerializable
        {
            return new FieldCodec((o, v) => o.DynamicWrite<T>((T)v), i => i.ReadDynamic<T>());
        }

        private static FieldCodec DynamicListCodec<T>() where T : IDynamicSerializable
        {
            return new FieldCodec((o, v) => o.DynamicWrite<T>((List<T>)v), i => i.ReadDynamicList<T>());
        }
    }
}
