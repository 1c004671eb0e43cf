/*
 * A card the player (or a friend) owns. Its values live in the PropertyID-keyed list of CardObj.
 * Calc works out level, next-level exp and the stats from the card row, the card balance rows
 * (exp per level, stat rate per level, level cap per rarity) and the player rows indexed by luck
 * (plus values).
 */
using System.Collections.Generic;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class Card : CardObj
    {
        internal Fellow owner;

        public Fellow Owner
        {
            get { return owner; }
        }

        public CardData Data
        {
            get { return Global.Tables.Card[ID]; }
        }

        public int Exp
        {
            get { return this[PropertyID.Exp]; }
            set { this[PropertyID.Exp] = value; }
        }

        public int Rare
        {
            get { return this[PropertyID.Rare]; }
            set { this[PropertyID.Rare] = value; }
        }

        public int Luck
        {
            get { return this[PropertyID.Luck]; }
            set { this[PropertyID.Luck] = value; }
        }

        public int Kizuna
        {
            get { return this[PropertyID.Kizuna]; }
        }

        public int SlotCount
        {
            get { return this[PropertyID.Slot]; }
        }

        public int LeaderSkill
        {
            get { return Data.n_LEADER_SKILL; }
        }

        public int Skill1
        {
            get { return Data.n_SKILL[0]; }
        }

        public int Skill2
        {
            get { return Data.n_SKILL[1]; }
        }

        /// <summary>
        /// A card with a serial, that is one really owned; dummies for previews have none.
        /// </summary>
        public bool IsFormal
        {
            get { return !Serial.IsEmpty; }
        }

        /// <summary>
        /// Awaken levels are packed four bits per group in the Awaken value.
        /// </summary>
        public int GetAwakenLV(int group)
        {
            return (this[PropertyID.Awaken] >> (group * 4)) & 0xF;
        }

        public Equipment GetEquipment(int slot)
        {
            return SelectEquipment().Find(o => o.Slot == slot);
        }

        /// <summary>
        /// A friend's card carries its equipment in the friend's snapshot; an own card's
        /// equipment is the player's equipment with this card's serial.
        /// </summary>
        public List<Equipment> SelectEquipment()
        {
            if (owner != null)
            {
                return owner.Equipments != null ? new List<Equipment>(owner.Equipments) : new List<Equipment>();
            }
            if (!IsFormal || Global.Service.EquipmentInfo == null)
            {
                return new List<Equipment>();
            }
            long serial = Serial.Value;
            return Global.Service.EquipmentInfo.List.FindAll(o => o.CardSerial.Value == serial);
        }

        public CardProperty Calc()
        {
            return Calc(Exp, Rare, Luck);
        }

        public CardProperty Calc(int exp)
        {
            return Calc(exp, Rare, Luck);
        }

        public CardProperty Calc(int exp, int rare, int luck)
        {
            Tables tables = Global.Tables;
            CardProperty result = new CardProperty();
            CardBalance cap = tables.CardBalance[rare];
            result.LVMax = cap != null ? cap.n_LV_MAX : 1;
            result.LV = 1;
            while (result.LV < result.LVMax)
            {
                CardBalance next = tables.CardBalance[result.LV + 1];
                if (next == null || exp < next.n_EXP)
                {
                    break;
                }
                ++result.LV;
            }
            CardBalance current = tables.CardBalance[result.LV];
            int currentExp = current != null ? current.n_EXP : 0;
            CardBalance upper = result.LV < result.LVMax ? tables.CardBalance[result.LV + 1] : null;
            if (upper != null)
            {
                result.Next = upper.n_EXP;
                result.ExpProgress = (float)(exp - currentExp) / (upper.n_EXP - currentExp);
            }
            else
            {
                result.Next = currentExp;
                result.ExpProgress = 1f;
            }

            PlayerData plus = tables.Player[luck];
            if (plus != null)
            {
                result.HPPlus = plus.n_HP_PLUS;
                result.AtkPlus = plus.n_ATK_PLUS;
                result.RevPlus = plus.n_REV_PLUS;
            }
            CardData data = Data;
            int rate = current != null ? current.n_RATE : 100;
            result.HP = data.n_HP * rate / 100 + result.HPPlus;
            result.Atk = data.n_ATK * rate / 100 + result.AtkPlus;
            result.Rev = data.n_REV * rate / 100 + result.RevPlus;
            result.Charge = 100;
            return result;
        }

        /// <summary>
        /// A card never shows below its base rarity (snapshots may carry none).
        /// </summary>
        public void FixRare()
        {
            CardData data = Data;
            if (data != null && Rare < data.n_RARE)
            {
                Rare = data.n_RARE;
            }
        }
    }

    public class CardProperty
    {
        public int LV;
        public int LVMax;
        public int Next;
        public float ExpProgress;

        public int HP;
        public int Atk;
        public int Rev;
        public int Charge;

        public int HPPlus;
        public int AtkPlus;
        public int RevPlus;

        public int HPDiff;
        public int AtkDiff;
        public int RevDiff;
        public List<int> ChargeDiff;

        /// <summary>
        /// Adds the equipment values to the stats and keeps what they added in the *Diff fields;
        /// each charge bonus is listed in ChargeDiff.
        /// </summary>
        public void Append(IEnumerable<Equipment> equipments)
        {
            if (equipments == null)
            {
                return;
            }
            foreach (Equipment item in equipments)
            {
                if (item == null)
                {
                    continue;
                }
                HP += item.Hp;
                HPDiff += item.Hp;
                Atk += item.Atk;
                AtkDiff += item.Atk;
                Rev += item.Rev;
                RevDiff += item.Rev;
                if (item.Chg != 0)
                {
                    if (ChargeDiff == null)
                    {
                        ChargeDiff = new List<int>();
                    }
                    ChargeDiff.Add(item.Chg);
                    Charge += item.Chg;
                }
            }
        }
    }
}
