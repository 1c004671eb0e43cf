/*
 * Builds comparers that sort card and equipment lists by a chosen SortMethod. Each Get wraps a
 * per-key comparison in a Comparer. That Comparer first handles entries that have no Origin, then
 * breaks ties on the key by ascending serial. The card comparer also lets a nonzero ForceSortID
 * override everything else.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using UnityEngine;
using Veltetor.CSAGA.Internal;

public static class CardSortMethod
{
    class Comparer : IComparer<CardData>
    {
        Comparison<CardData> comparision;

        public Comparer()
        {

        }

        public static IComparer<CardData> Create(Comparison<CardData> comparision)
        {
            return new Comparer { comparision = comparision };
        }

        public int Compare(CardData x, CardData y)
        {
            // If either card has a ForceSortID, only those IDs decide the order, ascending; e.g.
            // IDs 0 and 5 return -1, so the card with 0 comes first.
            if (x.ForceSortID != 0 || y.ForceSortID != 0)
            {
                return x.ForceSortID.CompareTo(y.ForceSortID);
            }

			// Cards without an Origin sort before cards that have one, and two such cards order by
			// CardID. Most key comparisons below read Origin, so this check has to come before
			// them.
			if(x.Origin == null)
			{
				return y.Origin == null? x.CardID.CompareTo(y.CardID) : -1;
			}
			else if(y.Origin == null)
			{
				return 1;
			}

            int ret;

            ret = comparision(x, y);
            // A tie on the chosen key falls back to ascending serial, which gives equal keys a
            // fixed order.
            if (ret == 0)
                ret = CompareSerial(x, y);

            return ret;
        }
    }

	/// <summary>
	/// Unknown methods fall back to serial order, and so do the Counter values, which only
	/// equipment handles.
	/// </summary>
	public static IComparer<CardData> Get(SortMethod method)
	{
		switch (method)
		{
		case SortMethod.Serial:
			return Comparer.Create(CompareSerial);
		case SortMethod.Rare:
			return Comparer.Create(CompareRare);
        case SortMethod.Kizuna:
			return Comparer.Create(CompareKizuna);
		case SortMethod.Type:
			return Comparer.Create(CompareType);
		case SortMethod.Group:
			return Comparer.Create(CompareGroup);
		case SortMethod.LV:
			return Comparer.Create(CompareLV);
		case SortMethod.HP:
			return Comparer.Create(CompareHP);
		case SortMethod.Atk:
			return Comparer.Create(CompareAtk);
		case SortMethod.Rev:
			return Comparer.Create(CompareRev);
		case SortMethod.Chg:
			return Comparer.Create(CompareChg);
		case SortMethod.Luck:
			return Comparer.Create(CompareLuck);
		case SortMethod.ID:
			return Comparer.Create(CompareID);
		default:
			return Comparer.Create(CompareSerial);
		}
	}
	
	/// <summary>
	/// Serial sorts ascending. Most other keys below compare rhs to lhs, so higher values come
	/// first.
	/// </summary>
	static int CompareSerial(CardData lhs, CardData rhs)
	{
		return lhs.Origin.Serial.CompareTo(rhs.Origin.Serial);
	}	

	static int CompareRare(CardData lhs, CardData rhs)
	{
		return rhs.Origin.Rare.CompareTo(lhs.Origin.Rare);
	}

	static int CompareKizuna(CardData lhs, CardData rhs)
	{
		return rhs.Origin.Kizuna.CompareTo(lhs.Origin.Kizuna);
	}

	/// <summary>
	/// Type and group are read from the card table by CardID and sort ascending.
	/// </summary>
	static int CompareType(CardData lhs, CardData rhs)
	{
		int ltype = ConstData.Tables.Card[lhs.CardID].n_TYPE;
		int rtype = ConstData.Tables.Card[rhs.CardID].n_TYPE;
		return ltype.CompareTo(rtype);
	}

	static int CompareGroup(CardData lhs, CardData rhs)
	{
		int lgroup = ConstData.Tables.Card[lhs.CardID].n_GROUP;
		int rgroup = ConstData.Tables.Card[rhs.CardID].n_GROUP;
		return lgroup.CompareTo(rgroup);
	}

	static int CompareLV(CardData lhs, CardData rhs)
	{
		return rhs.Property.LV.CompareTo(lhs.Property.LV);
    }

    static int CompareHP(CardData lhs, CardData rhs)
	{
		return rhs.Property.HP.CompareTo(lhs.Property.HP);
    }

    static int CompareAtk(CardData lhs, CardData rhs)
	{
		return rhs.Property.Atk.CompareTo(lhs.Property.Atk);
    }

    static int CompareRev(CardData lhs, CardData rhs)
	{
		return rhs.Property.Rev.CompareTo(lhs.Property.Rev);
    }

    /// <summary>
    /// Charge compares lhs to rhs, so unlike the other stats the lower charge comes first.
    /// </summary>
    static int CompareChg(CardData lhs, CardData rhs)
	{
		return lhs.Property.Charge.CompareTo(rhs.Property.Charge);
    }

    static int CompareLuck(CardData lhs, CardData rhs)
	{
		return rhs.Origin.Luck.CompareTo(lhs.Origin.Luck);
	}

	/// <summary>
	/// Sorts by type ascending, then Origin.ID descending, then rarity descending.
	/// </summary>
	static int CompareID(CardData lhs, CardData rhs)
	{
		int ret = CompareType(lhs, rhs);
		if (ret == 0)
		{
			ret = rhs.Origin.ID.CompareTo(lhs.Origin.ID);
			if (ret == 0)
				ret = CompareRare(lhs, rhs);
		}
		return ret;
	}
}

public static class EquipmentSortMethod
{
    class Comparer : IComparer<EquipmentData>
    {
        Comparison<EquipmentData> comparision;

        public Comparer()
        {

        }

        public static IComparer<EquipmentData> Create(Comparison<EquipmentData> comparision)
        {
            return new Comparer { comparision = comparision };
        }

        public int Compare(EquipmentData x, EquipmentData y)
        {
			// Unlike cards, equipment without an Origin sorts after equipment with one, and two
			// such entries compare equal.
			if(x.Origin == null)
			{
				return y.Origin == null? 0 : 1;
			}
			else if(y.Origin == null)
			{
				return -1;
			}

			int ret;
			ret = comparision(x, y);
            if (ret == 0)
				ret = CompareSerial(x, y);

            return ret;
        }
    }

	public static IComparer<EquipmentData> Get(SortMethod method)
	{
		switch (method)
		{
		case SortMethod.Serial:
			return Comparer.Create(CompareSerial);
		case SortMethod.Rare:
			return Comparer.Create(CompareRare);
		case SortMethod.HP:
			return Comparer.Create(CompareHP);
		case SortMethod.Atk:
			return Comparer.Create(CompareAtk);
		case SortMethod.Rev:
			return Comparer.Create(CompareRev);
		case SortMethod.Chg:
			return Comparer.Create(CompareChg);
		case SortMethod.Counter01:
		case SortMethod.Counter02:
		case SortMethod.Counter04:
		case SortMethod.Counter08:
		case SortMethod.Counter16:
			return Comparer.Create((lhs, rhs) =>
			{
				// The offset from Counter01 picks the power of two: Counter01 gives 1, Counter04
				// is offset 2 and gives 4, and Counter16 is offset 4 and gives 16.
				int counterType = (int)Mathf.Pow(2, (int)method - (int)SortMethod.Counter01);
				// Equipment whose counter type differs counts as 0. Matching equipment therefore
				// comes first, with higher counters leading, then ascending serial.
				int lcount = lhs.Origin.CounterType == counterType? lhs.Origin.Counter : 0;
				int rcount = rhs.Origin.CounterType == counterType? rhs.Origin.Counter : 0;

				int ret = rcount.CompareTo(lcount);
				if (ret != 0)
					return ret;

				return CompareSerial(lhs, rhs);
			});
		default:
			return Comparer.Create(CompareSerial);
		}
	}
	
	/// <summary>
	/// Equipment rarity is read from the EquipmentData itself, not from its Origin.
	/// </summary>
	static int CompareRare(EquipmentData lhs, EquipmentData rhs)
	{
		return rhs.Rare.CompareTo(lhs.Rare);
	}

	static int CompareSerial(EquipmentData lhs, EquipmentData rhs)
	{
		return lhs.Origin.Serial.CompareTo(rhs.Origin.Serial);
    }

	static int CompareHP(EquipmentData lhs, EquipmentData rhs)
	{
		return rhs.Origin.Hp.CompareTo(lhs.Origin.Hp);
    }

    static int CompareAtk(EquipmentData lhs, EquipmentData rhs)
	{
		return rhs.Origin.Atk.CompareTo(lhs.Origin.Atk);
    }

    static int CompareRev(EquipmentData lhs, EquipmentData rhs)
	{
		return rhs.Origin.Rev.CompareTo(lhs.Origin.Rev);
    }

    static int CompareChg(EquipmentData lhs, EquipmentData rhs)
	{
		return rhs.Origin.Chg.CompareTo(lhs.Origin.Chg);
    }
}

/// <summary>
/// Member order matters: the Counter members must stay consecutive from Counter01, because the
/// equipment counter bit is derived from the offset.
/// </summary>
public enum SortMethod
{
	Serial,
	Rare,
	Kizuna,
	Type,
	Group,
	LV,
	HP,
	Atk,
	Rev,
	Chg,
	Luck,
	ID,
	Counter01,
	Counter02,
	Counter04,
	Counter08,
	Counter16,
}
