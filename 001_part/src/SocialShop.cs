/*
 * Shows the social shop. Initialize subscribes and requests the purchase history, and each history
 * reply stores that history in the context, rebuilds the article list and refreshes the
 * donation-point and FP labels. A random shop purchase shows its drop and requests the history
 * again, so the same handler refreshes the page.
 */
using UnityEngine;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;

public class SocialShop : Stage
{
	public UILabel donate;
	public UILabel fp;
	public ArticleList itemList;
	List<int> purchaseList;

	protected override void Initialize()
	{
		GameSystem.Service.OnSocialPurchaseHistory += OnSocialPurchaseHistory;
		GameSystem.Service.OnRandomShopPurchase += OnRandomShopPurchase;    
		GameSystem.Service.GetSocialPurchaseHistory();
	}
	
	void OnSocialPurchaseHistory(List<int> list)
	{        
		Singleton<Context>.Instance.SocialPurchaseList = list;
		itemList.Rebuild();
		donate.text = ConstData.GetSystemText(SystemTextID.SID_TON_JUNBI) + " : " + GameSystem.Service.CooperateMissionInfo.TotalPoint.ToString();
		fp.text = ConstData.GetSystemText(SystemTextID.SID_STAMINA_POINT, GameSystem.Service.PlayerInfo.FP, ConstData.Tables.FPMax);

		// Replies after a purchase reuse this handler, so initialization completes only on the
		// first reply.
		if(!IsInitialized)
			InitializeComplete();
	}
	
	protected override void OnDestroy()
	{
		if(GameSystem.IsAvailable)
		{
			GameSystem.Service.OnSocialPurchaseHistory -= OnSocialPurchaseHistory;
			GameSystem.Service.OnRandomShopPurchase -= OnRandomShopPurchase;	
		}
		
		base.OnDestroy();
	}

	void OnRandomShopPurchase(int dropId)
	{
		QuestDrop.Show(dropId);
		GameSystem.Service.GetSocialPurchaseHistory();        
	}
}
