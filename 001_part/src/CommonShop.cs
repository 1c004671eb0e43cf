/*
 * Shop stage that builds its ArticleList on start and shows each random-shop purchase drop through
 * QuestDrop. The handler is removed only while GameSystem still exists.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Comm.Network;
using Veltetor.CSAGA.Internal;

public class CommonShop : Stage
{
    public ArticleList itemList;

    protected override void Initialize()
    {
        GameSystem.Service.OnRandomShopPurchase += OnRandomShopPurchase;
		itemList.Rebuild ();
		InitializeComplete();
    }

	protected override void OnDestroy()
	{
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnRandomShopPurchase -= OnRandomShopPurchase;
        }
		base.OnDestroy();
	}

    private void OnRandomShopPurchase(int dropId)
    {
		QuestDrop.Show (dropId);
    }
}
