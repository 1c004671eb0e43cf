/*
 * The PVP state: the running PVP event, the player's boss card and defence waves, the opponents
 * offered, the defence history and the opponent to take revenge on.
 */
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA.Data
{
    public class PVPInfo : SerializableObject
    {
        public int EventID;
        public Card Boss;
        public List<PVPWave> Waves = new List<PVPWave>();
        public List<PVPHistoryV2> HistoryList = new List<PVPHistoryV2>();
        /// <summary>
        /// Not written by Serialize or read by DeSerialize, so the offered opponents are kept only
        /// in memory and callers see them read-only through Players.
        /// </summary>
        internal List<PVPPlayer> PlayerList = new List<PVPPlayer>();
        public PVPPlayer RevengeTarget;

        public IEnumerable<PVPPlayer> Players
        {
            get { return PlayerList; }
        }

        /// <summary>
        /// Writes EventID, Boss, Waves and HistoryList in this order, which DeSerialize reads back
        /// one to one; PlayerList and RevengeTarget are not stored.
        /// </summary>
        protected override void Serialize(IOutput output)
        {
            output.Write(EventID);
            output.SafeWrite(Boss);
            output.Write(Waves);
            output.Write(HistoryList);
        }

        protected override void DeSerialize(IInput input)
        {
            EventID = input.ReadInt32();
            Boss = input.SafeRead<Card>();
            Waves = input.ReadList<PVPWave>();
            HistoryList = input.ReadList<PVPHistoryV2>();
        }
    }

    /// <summary>
    /// An opponent with its name, points, boss card and defence waves; Ticket is a long written and
    /// read at the end of its record.
    /// </summary>
    public class PVPPlayer : ISerializable
    {
        public string Name = string.Empty;
        public int Point;
        public Card Boss;
        public List<PVPWave> Waves = new List<PVPWave>();
        public long Ticket;

        public void Serialize(IOutput output)
        {
            output.Write(Name);
            output.Write(Point);
            output.SafeWrite(Boss);
            output.Write(Waves);
            output.Write(Ticket);
        }

        /// <summary>
        /// Reads the fields in the order Serialize writes them, then links each wave card to its
        /// own Serial.
        /// </summary>
        public void DeSerialize(IInput input)
        {
            Name = input.ReadString();
            Point = input.ReadInt32();
            Boss = input.SafeRead<Card>();
            Waves = input.ReadList<PVPWave>();
            Ticket = input.ReadInt64();
            foreach (PVPWave wave in Waves)
            {
                // Setting target lets CardInfo's Serial indexer return this card when the serial
                // is external, instead of looking it up among the player's own cards.
                wave.Card.Serial.target = wave.Card;
            }
        }
    }

    /// <summary>
    /// One defence wave: its card, the skills it may use with the chosen ones, its lines, and for
    /// another player's wave the luck and equipment the card had.
    /// </summary>
    public class PVPWave : ISerializable
    {
        public Card Card;
        public List<int> Skills = new List<int>();
        public List<int> Selections = new List<int>();
        public List<string> Prologs = new List<string>();
        public int Luck;
        public List<Equipment> Equipments = new List<Equipment>();

        /// <summary>
        /// Fields are written in declaration order, and DeSerialize must read them in the same
        /// order because the stream has no field names.
        /// </summary>
        public void Serialize(IOutput output)
        {
            output.SafeWrite(Card);
            output.Write(Skills);
            output.Write(Selections);
            output.Write(Prologs);
            output.Write(Luck);
            output.Write(Equipments);
        }

        public void DeSerialize(IInput input)
        {
            Card = input.SafeRead<Card>();
            Skills = input.ReadInt32List();
            Selections = input.ReadInt32List();
            Prologs = input.ReadStringList();
            Luck = input.ReadInt32();
            Equipments = input.ReadList<Equipment>();
        }
    }

    public class PVPHistoryV2 : ISerializable
    {
        public string AttackName = string.Empty;
        public int AttackCard;
        public bool IsDefenseWin;
        public bool IsRevenged;
        public int Point;
        public DateTime Timestamp;
        public long Ticket;

        /// <summary>
        /// Writes the seven fields in a fixed order, and DeSerialize mirrors it, so a new field
        /// must go at the same position in both.
        /// </summary>
        public void Serialize(IOutput output)
        {
            output.Write(AttackName);
            output.Write(AttackCard);
            output.Write(IsDefenseWin);
            output.Write(IsRevenged);
            output.Write(Point);
            output.Write(Timestamp);
            output.Write(Ticket);
        }

        public void DeSerialize(IInput input)
        {
            AttackName = input.ReadString();
            AttackCard = input.ReadInt32();
            IsDefenseWin = input.ReadBoolean();
            IsRevenged = input.ReadBoolean();
            Point = input.ReadInt32();
            Timestamp = input.ReadDateTime();
            Ticket = input.ReadInt64();
        }
    }
}
