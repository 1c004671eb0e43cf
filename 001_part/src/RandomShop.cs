/// <summary>
/// Rebuilds the shop's item list on each random shop update, and unsubscribes on destroy only while
/// GameSystem is still available.
/// </summary>
public class RandomShop : CommonShop
{
    protected override void Initialize()
    {
        GameSystem.Service.OnRandomShopInfo += itemList.Rebuild;
        base.Initialize();
    }

    protected override void OnDestroy()
    {
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnRandomShopInfo -= itemList.Rebuild;
        }
        base.OnDestroy();
    }
}
