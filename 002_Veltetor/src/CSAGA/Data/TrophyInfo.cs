/*
 * Rebuilds the trophy list from the trophy table after loading. Progressive and PVP groups always
 * get an entry. Daily rows move into Daily, with their progress reset on a new day, and the
 * counter goal moves into DailyCounter. Each remaining group then advances Current to the next
 * table row above it, or is dropped when no such row exists. IsOverdue turns true on a new
 * calendar day or when TimeLimit marks the type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Veltetor.CSAGA.Internal;
using ConstData = Veltetor.CSAGA.ConstData;

namespace Veltetor.CSAGA.Data
{
	public class TrophyInfo : TrophyInfoObj<Trophy>
	{
		public List<Trophy> Daily;
		public Trophy DailyCounter;
		public DateTime updateTime;

		public TrophyInfo()
		{ TimeLimit.Add(this.GetType()); }

		internal bool IsOverdue
		{
			get
			{
				if (this.updateTime.Date != Global.Service.CurrentTime.Date)
					return true;

				return TimeLimit.IsOverdue(this.GetType());
			}
			set
			{ TimeLimit.SetIsOverdue(this.GetType(), value); }
		}

		protected override void DeSerialize(IInput input)
		{
			base.DeSerialize(input);

			this.Daily = new List<Trophy>();
			var removelist = new List<Int32>();

			foreach (var d in Global.Tables.Trophy.Select())
			{
				var key = (int)d.n_IDSET;

				switch (d.n_LEGACY_TYPE)
				{
				case ConstData.TrophyType.Progressive:
				case ConstData.TrophyType.PVP:
					// The empty entry lets the advance step below give a never-seen group its
					// goal.
					if (!this.List.ContainsKey(key))
					{
						var trophy = new Trophy { Group = key };
						this.List.Add(key, trophy);
					}
					break;

				case ConstData.TrophyType.Daily:
					Trophy dailyTrophy = null;
					if (this.List.TryGetValue(key, out dailyTrophy))
					{
						// Daily and counter entries leave List and live only in Daily or
						// DailyCounter.
						removelist.Add(key);
						dailyTrophy.Current = d.n_ID;
						dailyTrophy.Group = key;

						if (dailyTrophy.UpdateTime.Date != Global.Service.CurrentTime.Date)
							dailyTrophy.Progress = 0;
					}
					else
					{
						dailyTrophy = new Trophy { Current = d.n_ID, Group = key };
						dailyTrophy.UpdateTime = DateTime.MinValue;
					}

					this.Daily.Add(dailyTrophy);
					break;

				case ConstData.TrophyType.DailyCounter:
					if (this.List.TryGetValue(key, out this.DailyCounter))
					{
						removelist.Add(key);
						this.DailyCounter.Group = key;
					}
					else
						this.DailyCounter = new Trophy { Group = key };
					break;

				case ConstData.TrophyType.Challenge:
					// ignore
					break;

				default:
					Trophy otrophy = null;
					if (this.List.TryGetValue(key, out otrophy))
						removelist.Add(key);
					break;
				}
			}

			foreach (int v in removelist)
				this.List.Remove(v);

			removelist.Clear();

			foreach (var item in this.List)
			{
				item.Value.Group = item.Key;

				if (item.Value.Current > 0)
				{
					var src = Global.Tables.Trophy[item.Value.Current];
					if (src.n_LEGACY_TYPE == ConstData.TrophyType.Challenge)
						continue;
				}

				// Example: Current 1003 in group 10, with rows 1001 to 1005, moves to the first
				// row above it, 1004. With Current 1005 no row remains, so the group is removed.
				var dst = Global.Tables.Trophy.SelectFirst(o => (int)o.n_IDSET == item.Key && o.n_ID > item.Value.Current);

				if (dst == null)
					removelist.Add(item.Key);
				else
					item.Value.Current = dst.n_ID;
			}

			// Removal waits until after the loop, because changing List while enumerating it
			// throws.
			foreach (int v in removelist)
				this.List.Remove(v);

			if (this.DailyCounter == null)
				this.DailyCounter = new Trophy { Group = Global.Tables.DailyCounterTrophyID };

			this.updateTime = Global.Service.CurrentTime;
			this.IsOverdue = false;
		}
	}
}
