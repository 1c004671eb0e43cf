/*
 * Holds a friend's follow relation, daily friend-point value and a profile rebuilt from a snapshot
 * string. ApplyChange deserializes the snapshot, links the favourite card back to this friend and
 * copies its equipment, then stamps UpdateTime. IsOverdue uses that stamp to treat the data as
 * stale after three minutes.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
	public class Fellow : FellowObj
	{
		internal DateTime UpdateTime = DateTime.MinValue;

		public string Name
		{ get; private set; }

		public DateTime LastPlayTime
		{ get; private set; }

		public Int32 Point
		{
			get
			{
				// Once this friend's ID is in today's cache the value is zero; otherwise mutual
				// follows get the follow variable and everyone else the normal one.
				if (LocalObject<FellowCache>.Instance.Contains(this.PublicID, Global.Service.CurrentTime))
					return 0;

				if (this.Relation == Relation.CrossFollow)
					return Global.Tables.GetVariable(VariableID.FP_FOLLOW);
				else
					return Global.Tables.GetVariable(VariableID.FP_NORMAL);
			}
		}

		public Relation Relation
		{
			get
			{
				// Bit 0 alone gives Follow, bit 16 alone gives Fans, both give CrossFollow and
				// neither gives None.
				if (this.Complex[0])
				{
					if (this.Complex[16])
						return Relation.CrossFollow;
					else
						return Relation.Follow;
				}
				else if (this.Complex[16])
					return Relation.Fans;
				else
					return Relation.None;
			}
		}

		public Snapshot Snapshot;
		public Card Card;
		public List<Equipment> Equipments;

		internal bool IsOverdue
		{
			get
			{
				return this.UpdateTime.AddMinutes(3) < Global.Service.CurrentTime;
			}
		}

		internal void ApplyChange(string text, DateTime lastPlayTime)
		{
			if (this.Snapshot == null)
				this.Snapshot = new Snapshot();

			this.Snapshot.DeSerialize(text);
			this.Name = this.Snapshot.Name;
			this.LastPlayTime = lastPlayTime;
			this.Card = this.Snapshot.Favorite.Obj;
			// Links the card to its owner and its serial back to the card before FixRare runs.
			this.Card.owner = this;
			this.Card.Serial.target = this.Card;
			this.Card.FixRare();
			this.Equipments = new List<Equipment>(this.Snapshot.Equipments.Count);

			foreach (var src in this.Snapshot.Equipments)
			{
				var dst = new Equipment();
				dst.list = src.list;
				dst.Slot = src.Slot;
				dst.CardSerial = this.Card.Serial;
				this.Equipments.Add(dst);
			}

			this.UpdateTime = Global.Service.CurrentTime;
		}
	}
}
