/*
 * Shows one random-shop slot as two icons: the goods from Drop, and the price from the shop row's
 * coin type, ID and amount. Clicking a filled slot opens an article info box with confirm and
 * cancel.
 */
using Veltetor.CSAGA;

public class ArticleItemRenderer : ItemRenderer<RandomShopItemData>
{
	public Icon icon;
	public Icon priceIcon;

	protected override void ApplyChange(RandomShopItemData data)
	{
		icon.IconType = data.Drop.n_DROP_TYPE;
		icon.IconID = data.Drop.n_DROP_ID;
		// An empty slot still shows the drop's icon, but with a count of zero.
		icon.Count = data.IsEmpty ? 0 : data.Drop.n_COUNT;
		icon.ApplyChange();
		priceIcon.IconType = data.Origin.n_COINTYPE;
		priceIcon.IconID = data.Origin.n_COINID;
		priceIcon.Count = data.Origin.n_COIN;
		priceIcon.ApplyChange();
	}

	void OnClick()
	{
		if(!data.IsEmpty)
		{
			MessageBoxContext context = MessageBoxContext.Create("GameScene/Shop/ArticleInfo", data);
			context.buttons = new SystemTextID[] { SystemTextID.BTN_CONFIRM, SystemTextID.BTN_CANCEL };
			Message.Send(MessageID.ShowMessageBox, context);
		}
	}
}
