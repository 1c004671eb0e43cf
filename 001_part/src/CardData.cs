/*
 * Client wrappers for a card and an equipment piece, either of which may lack an Origin. CardData
 * keeps the lock state in bit 1 of the card's Complex property, and Luck reads the card's own luck
 * until a positive value is set.
 */
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;

public class CardData
{
    const int LOCK_FLAG = 1;

    public Card Origin;
    public int CardID;
    public int ForceSortID;

    int luck;

    public int Luck
    {
        get { return luck > 0 || Origin == null ? luck : Origin.Luck; }
        set { luck = value; }
    }

    public bool IsLocked
    {
        get { return Origin != null && (Origin[PropertyID.Complex] & LOCK_FLAG) != 0; }
        // Reading works without an Origin and gives false, but setting needs one.
        set { Origin[PropertyID.Complex] = value ? Origin[PropertyID.Complex] | LOCK_FLAG : Origin[PropertyID.Complex] & ~LOCK_FLAG; }
    }

    public CardProperty Property
    {
        get { return Origin.Calc(); }
    }

    public CardData Clone()
    {
        return (CardData)MemberwiseClone();
    }
}

public class EquipmentData
{
    public Equipment Origin;
    public int ItemID;
    public ItemType Type;

    public int Rare
    {
        get { return Origin != null ? Origin[PropertyID.Rare] : 0; }
    }
}
