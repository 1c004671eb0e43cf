using System.Collections.Generic;

// A list of rewards (trophy rows) inside a page; Setup builds the rows when the view starts.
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
        itemList.Setup(list);
    }
}
