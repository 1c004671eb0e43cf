/*
 * Gives each subclass one lazily created shared instance, which Global.Service loads on
 * construction and which is later saved locally or backed up through Sync.
 */
using System;

namespace Veltetor.CSAGA
{
	public abstract class LocalObject<T> : SerializableObject where T : LocalObject<T>, new()
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
					instance = new T();
				return instance;
			}
		}

		internal abstract LocalKey LocalKey { get; }

		public LocalObject()
		{
			Global.Service.Load(LocalKey, this);
		}

		protected virtual int ServerKey { get { throw new NotImplementedException(); } }

		internal void Save()
		{
			Global.Service.Save(LocalKey, this);
		}

		internal void Sync()
		{
			if (IsEmpty)
				return;

			// Reached only when IsEmpty is false, and a subclass must override ServerKey or this
			// line throws NotImplementedException.
			var backup = new Backup
			{
				Key = ServerKey,
				Data = Serialize(),
			};

			Global.Service.Backup(this, backup);
		}
	}
}
