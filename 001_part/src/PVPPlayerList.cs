// The PVP page's first view: the opponents that the last PVP query brought.
public class PVPPlayerList : View
{
    public ItemList itemList;

    protected override void Initialize()
    {
        itemList.Setup(Context.Instance.PVPPlayers);
        base.Initialize();
    }
}
