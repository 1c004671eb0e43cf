/*
 * Confirmation window for one shop article. OnReady takes the RandomShopItemData passed as the
 * first context argument. It fills the goods icon from the drop and the price icon from the
 * GachaList row. OnSubmit checks inventory room before it asks ShopManager to buy by the article's
 * Index and ID.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public class ArticleInfo : SubmitWindow {

    public Icon icon;
    public Icon priceIcon;
	public UILabel pricePrefix;

	private RandomShopItemData data;

	protected override void OnReady ()
	{
		base.OnReady ();
		data = context.args [0] as RandomShopItemData;
		pricePrefix.text = ConstData.GetSystemText (SystemTextID.cap_price, string.Empty);
		icon.IconType = data.Drop.n_DROP_TYPE;
        icon.IconID = data.Drop.n_DROP_ID;
        icon.Count = data.Drop.n_COUNT;
        icon.ApplyChange();

        priceIcon.IconType = data.Origin.n_COINTYPE;
        priceIcon.Count = data.Origin.n_COIN;
        priceIcon.IconID = data.Origin.n_COINID;
        // Premium cards whose luck is above zero are priced with n_COIN2 instead of n_COIN. This
        // overwrite must come before ApplyChange so it is shown.
        if (data.Origin.n_TAG == GachaListTag.Premium && data.Drop.n_DROP_TYPE == DropType.Card && GameSystem.Service.CardInfo.GetLuck(data.Drop.n_DROP_ID) > 0)
        {
            priceIcon.Count = data.Origin.n_COIN2;
        }
        priceIcon.ApplyChange();
	}

	/// <summary>
	/// Returns true on every path. When card or equipment space is short, ShopPurchase is simply
	/// not called.
	/// </summary>
	protected override bool OnSubmit ()
	{
		switch (data.Drop.n_DROP_TYPE) {
		case DropType.Card:
			if (!Singleton<ShopManager>.Instance.CheckCardSpace(1))
				return true;
			break;
		case DropType.Item:
			var item = ConstData.Tables.Item[data.Drop.n_DROP_ID];
			if (item.n_TYPE == ItemType.Equipment && !Singleton<QuestManager>.Instance.CheckEquipmentSpace(1))
				return true;
			break;
		}
		Singleton<ShopManager>.Instance.ShopPurchase(data.Index, data.ID);
		return true;
	}

}
