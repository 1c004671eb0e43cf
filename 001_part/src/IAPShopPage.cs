/*
 * In-app purchase stage that keeps the store plugin, the game server and PlayerPrefs in step. With
 * a ready plugin, Initialize queries owned purchases. QueryCallback re-claims or queues each owned
 * SKU, starts consuming, then requests the product list, whose OnIAPInfo builds the rows and
 * completes initialization. A click goes through PurchaseItem to the plugin.
 * PurchasePluginCallback claims the receipt with the server, and PurchaseServerCallback shows the
 * gems and queries again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Comm.Network;

public class IAPShopPage : Stage
{
    public ItemList itemList;
    public GameObject blocker;

    /// <summary>
    /// SKUs owned in the store but not yet consumed. PurchaseItem re-claims these instead of buying
    /// them again, and ConsumeCallback removes them.
    /// </summary>
    private List<string> unavailableList = new List<string>();
    /// <summary>
    /// SKUs waiting for ConsumePurchase. inConsume allows one consume in flight, and each
    /// ConsumeCallback starts the next.
    /// </summary>
    private Queue<string> consumeQueue = new Queue<string>();
    private bool inConsume = false;
    private bool inPurchase = false;
	private string productIdentiers ="";

    private bool iOSInited;

    private GameObject blockWindow;

    private string MyCardProductID;

    protected override void Initialize()
    {
        GameSystem.Service.OnIAPInfo += OnIAPInfo;
		GameSystem.Service.OnIAPClaim += PurchaseServerCallback;
        Singleton<PluginAdapter>.Instance.OnPurchase += PurchasePluginCallback;
		Singleton<PluginAdapter>.Instance.OnQuery += QueryCallback;
		Singleton<PluginAdapter>.Instance.OnConsume += ConsumeCallback;

        unavailableList.Clear();
        consumeQueue.Clear();
        inConsume = false;

        // Without an initialized plugin, no purchase query is made and initialization completes at
        // once.
        if (PluginAdapter.Inited)
            Singleton<PluginAdapter>.Instance.QueryPurchase (string.Empty);
        else
            base.Initialize ();
    }

    void OnIAPInfo()
    {
        RefreshList();
    }

    protected override void OnDestroy()
    {
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnIAPInfo -= OnIAPInfo;
			GameSystem.Service.OnIAPClaim -= PurchaseServerCallback;
        }
        Singleton<PluginAdapter>.Instance.OnPurchase -= PurchasePluginCallback;
		Singleton<PluginAdapter>.Instance.OnQuery -= QueryCallback;
		Singleton<PluginAdapter>.Instance.OnConsume -= ConsumeCallback;
        base.OnDestroy();
    }

    void RefreshList()
    {
        var collect = new List<IAPItemData>();
        var origin = GameSystem.Service.IAPInfo.List;
        for (int i = 0; i < origin.Count; ++i)
        {
            var item = origin[i];
            var iDat = new IAPItemData{
                Index = i,
                ProductId = item.ProductID,
                Name = item.ProductName,
                Price = item.Price,
                Bonus = item.Bonus,
                Page = this,
            };
            collect.Add(iDat);
        }
        itemList.Setup(collect);
        // Only the first list build completes initialization; later OnIAPInfo events just replace
        // the rows.
        if (!IsInitialized)
        {
            base.Initialize();
        }
    }

    void RecheckMyCardReceipt()
    {
        if (PlayerPrefs.GetString("MyCardProductID", string.Empty) != string.Empty)
        {
            GameSystem.Service.IAPClaim(PlayerPrefs.GetString("MyCardProductID", string.Empty), "MYCARD",
                PlayerPrefs.GetString("MyCardToken", string.Empty));
        }
    }

    void RetrieveProductID()
    {
        productIdentiers = string.Empty;
        var origin = GameSystem.Service.IAPInfo.List;
        for (int i = 0; i < origin.Count; ++i)
        {
            var item = origin[i];
            if (productIdentiers.Length > 0)
                productIdentiers += ";";
            productIdentiers += item.ProductID;
        }
        Singleton<PluginAdapter>.Instance.QueryPurchase(productIdentiers);
    }

    void ConsumeUnfinished()
    {
        // Starts at most one consume. While one is pending, the call does nothing and the queue
        // waits for ConsumeCallback.
        if (consumeQueue.Count > 0 && !inConsume)
        {
            inConsume = true;
            string sku = consumeQueue.Dequeue();
            Singleton<PluginAdapter> .Instance.ConsumePurchase(sku);
        }
    }

    public void PurchaseItem(string productId)
    {
        if (!inPurchase)
        {
            // An owned, unconsumed product is not bought again. A transaction id stored under the
            // product id is claimed with its "_token" value, and nothing happens if none is
            // stored.
            if (unavailableList.Contains(productId))
            {
                string txid = PlayerPrefs.GetString(productId);
                if (txid != string.Empty)
                {
                    GameSystem.Service.IAPClaim(productId, txid, PlayerPrefs.GetString(productId + "_token"));
                }
            }
            else
            {
                inPurchase = true;
                // The Connecting prefab arrives through BlockWindowCreated. The callbacks destroy
                // it only if it has been set by then.
                Singleton<ResourceManager>.Instance.CreatePrefabInstance ("Common/Connecting", BlockWindowCreated);
                Singleton<PluginAdapter>.Instance.PurchaseItem (productId);
            }
        }
    }

    void MyCardGetAuthCodeHandler(string authCode, string productId, bool isTest)
    {
    }

    private void MyCardPayCancel()
    {
        inPurchase = false;
        if (blockWindow != null)
            Destroy(blockWindow);
        MyCardProductID = string.Empty;
    }

    public void PurchasePluginCallback(IAPReceipt receipt)
    {
        inPurchase = false;
        if (blockWindow != null)
            Destroy(blockWindow);
        // Only result code "0" counts as a purchase; other codes just end the busy state. On
        // success the SKU is marked owned and claimed with its order id and token.
        if (receipt.ResultCode == "0")
        {
            //received the result of purchase.
            if (!unavailableList.Contains(receipt.SKU))
                unavailableList.Add(receipt.SKU);

            GameSystem.Service.IAPClaim(receipt.SKU, receipt.OrderId, receipt.token);
        }

    }

    public void QueryCallback(List<IAPQueryResult> lst)
    {
        for (int i = 0; i < lst.Count; ++i)
        {
            IAPQueryResult q = lst[i];
            // Owned SKUs with a stored transaction id are claimed again. Those without one go to
            // the consume queue.
            if (q.HasPurchased) //purchase order avaliable.
            {
                if (!unavailableList.Contains(q.SKU))
                    unavailableList.Add(q.SKU);
                string txid = PlayerPrefs.GetString(q.SKU);
                if (txid != string.Empty)
                {
                    GameSystem.Service.IAPClaim(q.SKU, txid, PlayerPrefs.GetString(q.SKU + "_token"));
                }
                else
                {
                    consumeQueue.Enqueue(q.SKU);
                }
            }
        }

        ConsumeUnfinished();

        // Every query also refreshes the product list through OnIAPInfo.
        GameSystem.Service.GetIAPInfo();
    }

    public void ConsumeCallback(IAPConsumeResult consume)
    {
        if (unavailableList.Contains(consume.SKU))
            unavailableList.Remove(consume.SKU);
        inConsume = false;
        ConsumeUnfinished();
    }

    /// <summary>
    /// Clears the product's stored id and token, then queries again. If the store still reports the
    /// SKU as owned, it now has no stored id and is queued for consume.
    /// </summary>
    void PurchaseServerCallback(string orderId, string productId, int gem)
    {
        if (gem > 0)
        {
            QuestDrop.Show(new Reward
            {
                Type = DropType.Gem,
                Value1 = gem,
            });
        }
        PlayerPrefs.SetString(productId, string.Empty);
		PlayerPrefs.SetString(productId + "_token", string.Empty);
        Singleton<PluginAdapter>.Instance.QueryPurchase(string.Empty);
    }

    void BlockWindowCreated(GameObject go)
    {
        blockWindow = go;
    }
}

public class IAPItemData
{
    public int Index;
    public string ProductId;
    public string Name;
    public string Price;
    public int Bonus;
    public IAPShopPage Page;
}
