using System;

namespace Veltetor.CSAGA
{
	public abstract class LocalObject : SerializableObject
	{
		internal abstract LocalKey LocalKey { get; }

		public LocalObject()
		{
			Global.Service.Load(LocalKey, (SerializableObject)this);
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

			var backup = new Backup
			{
				Key = ServerKey,
				Data = Serialize(),
			};

			Global.Service.Backup(this, backup);
		}
	}
}
