/*
 * Subclasses supply the rewards in Setup during initialization. The list shows them as gift rows
 * that carry each reward's TrophyConstObj, in the same order.
 */
using System.Collections.Generic;

public abstract class RewardListView : View
{
    public ItemList itemList;

    protected abstract void Setup();

    protected override void Initialize()
    {
        Setup();
        base.Initialize();
    }

    protected void Setup(List<RewardData> list)
    {
        List<GiftData> rows = new List<GiftData>();
        foreach (RewardData item in list)
        {
            rows.Add(new GiftData() { TrophyConstObj = item.TrophyConstObj });
        }
        itemList.Setup(rows);
    }
}
