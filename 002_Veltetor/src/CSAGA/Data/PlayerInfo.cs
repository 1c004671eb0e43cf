/*
 * The player's name and values (exp, currencies, points, flags) keyed by PropertyID. The rank
 * (LV) follows from the exp through the player rows; a change of a value is announced through
 * OnPropertyChange.
 */
using System.Collections.Generic;
using Veltetor.CSAGA.ConstData;

namespace Veltetor.CSAGA.Data
{
    public class PlayerInfo : SerializableObject
    {
        public string Name = string.Empty;

        private Dictionary<int, int> list = new Dictionary<int, int>();

        public event PropertyChangeDelegate<PlayerInfo, int> OnPropertyChange;

        public int this[PropertyID id]
        {
            get
            {
                int value = 0;
                list.TryGetValue((int)id, out value);
                return value;
            }
            internal set
            {
                int old = this[id];
                list[(int)id] = value;
                if (old != value && OnPropertyChange != null)
                {
                    OnPropertyChange(this, id, old, value);
                }
            }
        }

        /// <summary>
        /// A player exists once the server has sent one.
        /// </summary>
        public bool IsAvailable
        {
            get { return !IsEmpty; }
        }

        /// <summary>
        /// Bit 0 of the player's Complex value.
        /// </summary>
        public bool IsFirstGachaDone
        {
            get { return (this[PropertyID.Complex] & 1) != 0; }
        }

        /// <summary>
        /// The highest rank whose exp the player has reached.
        /// </summary>
        public int LV
        {
            get
            {
                int exp = this[PropertyID.Exp];
                int lv = 1;
                PlayerData next = Global.Tables.Player[lv + 1];
                while (next != null && exp >= next.n_EXP)
                {
                    ++lv;
                    next = Global.Tables.Player[lv + 1];
                }
                return lv;
            }
        }

        public PlayerData Data
        {
            get { return Global.Tables.Player[LV]; }
        }

        public int FP
        {
            get { return this[PropertyID.FP]; }
        }

        public int TalkPoint
        {
            get { return this[PropertyID.TalkPoint]; }
        }

        protected override void Serialize(IOutput output)
        {
            output.Write(Name);
            output.Write(list);
        }

        protected override void DeSerialize(IInput input)
        {
            Name = input.ReadString();
            list = input.ReadInt32Dictionary();
        }
    }
}
