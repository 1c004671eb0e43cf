/*
 * Builds the article list for the component's tag from the GachaList table and feeds it to the
 * ItemList through one reused ListItemDataProvider. Random combines the Static rows (Index -1,
 * IsRegular) with the player's random slots. CommonShop and SocialShop list their own rows, and
 * social rows already bought are marked empty. Rows past their end time are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using Veltetor.CSAGA;

public class ArticleList : ItemList
{
	public GachaListTag tag;
	private ListItemDataProvider<RandomShopItemData> provider;

	public void Rebuild()
	{
		var collect = new List<RandomShopItemData>();
		switch (tag) {
		case GachaListTag.Random:
			foreach (var origin in ConstData.Tables.GachaList.Select(o => o.n_TAG == GachaListTag.Static)) {
				var iDat = new RandomShopItemData{
					Index = -1,
					ID = origin.n_ID,
					IsRegular = true,
				};
				// n_TIME packs the last day as decimal YYMMDD: the leading digits plus 2000 give
				// the year, the middle two the month and the low two the day. EndTime is midnight
				// after that day, so the row stays through the whole day.
				if (origin.n_TIME > 0) {
					int year = 2000 + (origin.n_TIME / 10000);
					int month = (origin.n_TIME % 10000) / 100;
					int day = origin.n_TIME % 100;
					iDat.EndTime = new System.DateTime(year, month, day).AddDays(1);
					if (GameSystem.Service.CurrentTime >= iDat.EndTime) continue;
				}
				iDat.Origin = origin;
				iDat.Drop = ConstData.Tables.Drop[origin.n_GOODS];
				collect.Add(iDat);
			}
			// The slot count comes from RandomShopSlotCalc, applied to how often RandomShopSlot
			// was purchased. Slot i takes its GachaList id from RandomShopInfo.List[i] and IsEmpty
			// from State[i], so both must hold at least x entries.
			int x = ConstData.Tables.RandomShopSlotCalc.Count(GameSystem.Service.PurchaseInfo.Count(ArticleID.RandomShopSlot));
			for (int i = 0; i < x; ++i) {
				int r = GameSystem.Service.RandomShopInfo.List[i];
				var origin = ConstData.Tables.GachaList[r];
				var drop = ConstData.Tables.Drop[origin.n_GOODS];
				var iDat = new RandomShopItemData {
					Index = i,
					ID = r,
					Origin = origin,
					Drop = drop,
					IsEmpty = GameSystem.Service.RandomShopInfo.State[i],
				};
				collect.Add(iDat);
			}
			break;
		case GachaListTag.CommonShop:
		case GachaListTag.SocialShop:
			foreach (var origin in ConstData.Tables.GachaList.Select(o => o.n_TAG == tag)) {
				var iDat = new RandomShopItemData{ ID = origin.n_ID, };
				if (origin.n_TIME > 0) {
					int year = 2000 + (origin.n_TIME / 10000);
					int month = (origin.n_TIME % 10000) / 100;
					int day = origin.n_TIME % 100;
					iDat.EndTime = new System.DateTime(year, month, day).AddDays(1);
					if (GameSystem.Service.CurrentTime >= iDat.EndTime) continue;
				}
				iDat.Origin = origin;
				iDat.Drop = ConstData.Tables.Drop[origin.n_GOODS];
				if (tag == GachaListTag.SocialShop
					&& Singleton<Context>.Instance.SocialPurchaseList.Contains(origin.n_ID)) {
					iDat.IsEmpty = true;
				}
				collect.Add(iDat);
			}
			break;
		default: return;
		}
		// The first build creates and binds the provider. Later builds pass true to provider.Setup
		// when the item count changed, or false followed by Refresh when it did not.
		if (provider == null) {
			provider = ListItemDataProvider<RandomShopItemData>.Create(collect);
			Setup(provider);
		} else {
			if (provider.Count != collect.Count)
				provider.Setup(collect, true);
			else {
				provider.Setup(collect, false);
				Refresh();
			}

		}
	}
	
}
