/// <summary>
/// Fills its item list with Context.Instance.PVPPlayers before the base initialization runs.
/// </summary>
public class PVPPlayerList : View
{
    public ItemList itemList;

    protected override void Initialize()
    {
        itemList.Setup(Context.Instance.PVPPlayers);
        base.Initialize();
    }
}
