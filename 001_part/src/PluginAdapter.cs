/*
 * Wraps the store billing plugin. The three request methods pass product IDs straight to
 * BillingPlugin. Update collects the plugin's answers each frame, turns them into typed results
 * and raises them through OnQuery, OnPurchase and OnConsume. Inited becomes true once any instance
 * has run Awake.
 */
using System;
using System.Collections.Generic;
using Store;

namespace Veltetor.CSAGA.Comm.Network
{
    public class IAPQueryResult
    {
        public string SKU;
        public bool HasPurchased;
    }

    public class IAPReceipt
    {
        public string SKU;
        public string OrderId;
        public string token;
        public string ResultCode;
    }

    public class IAPConsumeResult
    {
        public string SKU;
    }

    public class PluginAdapter : Singleton<PluginAdapter>
    {
        public static bool Inited { get; private set; }

        public event Action<List<IAPQueryResult>> OnQuery;
        public event Action<IAPReceipt> OnPurchase;
        public event Action<IAPConsumeResult> OnConsume;

        void Awake()
        {
            Inited = true;
        }

        // productIds: ";"-separated; empty asks for every product.
        public void QueryPurchase(string productIds)
        {
            BillingPlugin.Query(productIds);
        }

        public void PurchaseItem(string productId)
        {
            BillingPlugin.Purchase(productId);
        }

        public void ConsumePurchase(string productId)
        {
            BillingPlugin.Consume(productId);
        }

        void Update()
        {
            string[] answer;
            // Drains every pending answer each frame. An answer whose event has no subscriber, or
            // whose first field matches no case, is read and dropped.
            while ((answer = BillingPlugin.Receive()) != null)
            {
                if (answer[0] == "Query" && OnQuery != null)
                {
                    List<IAPQueryResult> results = new List<IAPQueryResult>();
                    for (int i = 1; i < answer.Length; i++)
                    {
                        // Each query entry has the form sku=flag, and only a flag of "1" counts as
                        // purchased; for example, "coin=1" gives SKU coin with HasPurchased true.
                        string[] pair = answer[i].Split('=');
                        results.Add(new IAPQueryResult { SKU = pair[0], HasPurchased = pair[1] == "1" });
                    }
                    OnQuery(results);
                }
                else if (answer[0] == "Purchase" && OnPurchase != null)
                {
                    // A purchase answer carries the SKU, order ID, token and result code at
                    // positions 1 to 4.
                    OnPurchase(new IAPReceipt { SKU = answer[1], OrderId = answer[2], token = answer[3], ResultCode = answer[4] });
                }
                else if (answer[0] == "Consume" && OnConsume != null)
                {
                    OnConsume(new IAPConsumeResult { SKU = answer[1] });
                }
            }
        }
    }
}
