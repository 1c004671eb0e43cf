/*
 * Provides reflection-driven serialization helpers: SerializableAdaptor builds a fresh T and lets
 * it read itself from input. Each FieldAdaptor moves one reflected field between a command object
 * and that command's own ID-keyed value store.
 */
using System;
using Ionic.Zlib;

namespace Veltetor.CSAGA
{
	internal class SerializableAdaptor<T> : ISerializableAdaptor
		where T : ISerializable, new()
	{
		public ISerializable DeSerialize(IInput input)
		{
			T data = new T();
			data.DeSerialize(input);
			return data;
		}
	}

	internal abstract class FieldAdaptor
	{
		public FieldID ID;
		public System.Reflection.FieldInfo Field;

		public void GetValueFrom(CSAGACommand target)
		{
			Field.SetValue(target, GetValue(target));
		}

		public void SetValueTo(CSAGACommand target)
		{
			object val = Field.GetValue(target);
			SetValue(target, val);
		}

		protected abstract object GetValue(CSAGACommand target);

		protected abstract void SetValue(CSAGACommand target, object val);
	}

	internal class Int64FieldAdaptor : FieldAdaptor
	{
		protected override object GetValue(CSAGACommand target)
		{
			return target.Get<Int64>(ID);
		}

		protected override void SetValue(CSAGACommand target, object val)
		{
			// The unboxing cast throws if the field holds null or anything other than an Int64.
			target.Add(ID, (Int64)val);
		}
	}
}
