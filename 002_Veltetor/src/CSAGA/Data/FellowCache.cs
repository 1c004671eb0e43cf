/*
 * Persists the IDs of friends already counted today together with their day. Add clears the list
 * when the day changes and saves only when a new ID is stored. TacticsInfo appends each synced
 * tactics ID to its list.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
	class FellowCache : LocalObject<FellowCache>
	{
		internal override LocalKey LocalKey { get { return LocalKey.FellowCache; } }
		public DateTime Date = DateTime.MinValue;
		public List<String> IDs = new List<String>();

		protected override void Serialize(IOutput output)
		{
			output.Write(this.Date);
			output.Write(this.IDs);
		}

		protected override void DeSerialize(IInput input)
		{
			this.Date = input.ReadDateTime();
			this.IDs = input.ReadStringList();
		}

		public bool Add(string id, DateTime now)
		{
			// Only calendar days are compared, so 23:59 and 00:01 fall on different days and clear
			// the list.
			if (this.Date != now.Date)
			{
				this.Date = now.Date;
				this.IDs = new List<string>();
			}

			if (this.IDs.Contains(id))
				return false;

			this.IDs.Add(id);
			this.Save();

			return true;
		}

		public bool Contains(string id, DateTime now)
		{
			// A stale day reads as empty without clearing or saving.
			if (this.Date != now.Date)
				return false;

			return this.IDs.Contains(id);
		}
	}

	public class TacticsInfo : TacticsInfoObj
	{
		internal void ApplyChange(SyncTactics syncData)
		{
			List.Add(syncData.TacticsID);
		}
	}
}
