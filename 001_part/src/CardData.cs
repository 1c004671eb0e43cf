using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;

public class CardData
{
    const int LockFlag = 1;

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
        get { return Origin != null && (Origin[PropertyID.Complex] & LockFlag) != 0; }
        set { Origin[PropertyID.Complex] = value ? Origin[PropertyID.Complex] | LockFlag : Origin[PropertyID.Complex] & ~LockFlag; }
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
