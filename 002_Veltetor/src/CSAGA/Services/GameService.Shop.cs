/*
 * Gifts, trophies, gacha, gem purchases, the random shop and store (IAP) claims. Every answer
 * brings the changed data; gems are kept in PurchaseInfo.
 */
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA.Services
{
    public partial class GameService
    {
        public event GiftClaimDelegate OnGiftClaim;
        public event Callback OnTrophyList;
        public event GachaDrawDelegate OnGachaDraw;
        public event PurchaseDelegate OnPurchase;
        public event RandomShopPurchaseDelegate OnRandomShopPurchase;
        public event Callback OnRandomShopInfo;
        public event Callback OnIAPInfo;
        public event IAPClaimDelegate OnIAPClaim;

        public void GiftClaim(long serial)
        {
            SendCommand(new Commands.Gift.ClaimRequest() { Serial = serial });
        }

        public void TrophyList()
        {
            SendCommand(new Commands.Trophy.InfoRequest());
        }

        public void GachaDraw(int gachaListId)
        {
            SendCommand(new Commands.Gacha.DrawRequest() { ID = gachaListId });
        }

        /// <summary>
        /// The answer brings the changed purchase data and syncs, applied in OnArticleResponse.
        /// </summary>
        public void Purchase(ArticleID id, int param)
        {
            SendCommand(new Commands.Purchase.ArticleRequest() { ID = id, Value = param });
        }

        public void RandomShopPurchase(int index, int id)
        {
            SendCommand(new Commands.RandomShop.PurchaseRequest() { Index = index, ID = id });
        }

        /// <summary>
        /// Sends the shop info request with Flag set, unlike the one OnArticleResponse sends after
        /// a slot purchase.
        /// </summary>
        public void RandomShopRefresh()
        {
            SendCommand(new Commands.RandomShop.InfoRequest() { Flag = true });
        }

        public void GetIAPInfo()
        {
            SendCommand(new Commands.IAP.InfoRequest());
        }

        public void IAPClaim(string productId, string orderId, string token)
        {
            // The order id travels as Key and the product id as ID.
            SendCommand(new Commands.IAP.ClaimRequest() { ID = productId, Key = orderId, Token = token });
        }

        void RegisterShopHandlers()
        {
            Register<Commands.Gift.ClaimResponse>(OnGiftClaimResponse);
            Register<Commands.Trophy.InfoResponse>(OnTrophyInfoResponse);
            Register<Commands.Gacha.DrawResponse>(OnGachaDrawResponse);
            Register<Commands.Purchase.ArticleResponse>(OnArticleResponse);
            Register<Commands.RandomShop.InfoResponse>(OnRandomShopInfoResponse);
            Register<Commands.RandomShop.PurchaseResponse>(OnRandomShopPurchaseResponse);
            Register<Commands.IAP.InfoResponse>(OnIAPInfoResponse);
            Register<Commands.IAP.ClaimResponse>(OnIAPClaimResponse);
        }

        /// <summary>
        /// The gift is removed locally by the answer's serial before the purchase data and syncs
        /// are applied; the handler gets the answer's Value.
        /// </summary>
        void OnGiftClaimResponse(Commands.Gift.ClaimResponse cmd)
        {
            GiftInfo.Remove(cmd.Serial);
            ApplyInfo(PurchaseInfo, cmd.PurchaseInfo);
            ApplySync(cmd.List);
            if (OnGiftClaim != null)
            {
                OnGiftClaim(cmd.Value);
            }
        }

        void OnTrophyInfoResponse(Commands.Trophy.InfoResponse cmd)
        {
            ApplyInfo(TrophyInfo, cmd.TrophyInfo);
            if (OnTrophyList != null)
            {
                OnTrophyList();
            }
        }

        /// <summary>
        /// Purchase data and syncs are applied first; the handler then gets the answer's first card
        /// sync, or null when it has none.
        /// </summary>
        void OnGachaDrawResponse(Commands.Gacha.DrawResponse cmd)
        {
            ApplyInfo(PurchaseInfo, cmd.PurchaseInfo);
            ApplySync(cmd.List);
            if (OnGachaDraw != null)
            {
                OnGachaDraw(Find<SyncCard>(cmd.List));
            }
        }

        void OnArticleResponse(Commands.Purchase.ArticleResponse cmd)
        {
            ApplyInfo(PurchaseInfo, cmd.PurchaseInfo);
            ApplySync(cmd.List);
            // Buying a random shop slot queues a new shop info request; as OnResponse clears the
            // request in flight before dispatching, it is sent at once, and OnPurchase runs while
            // it is still unanswered.
            if (cmd.ID == ArticleID.RandomShopSlot)
            {
                SendCommand(new Commands.RandomShop.InfoRequest());
            }
            if (OnPurchase != null)
            {
                OnPurchase(cmd.ID);
            }
        }

        void OnRandomShopInfoResponse(Commands.RandomShop.InfoResponse cmd)
        {
            ApplyInfo(RandomShopInfo, cmd.RandomShopInfo);
            ApplySync(cmd.List);
            if (OnRandomShopInfo != null)
            {
                OnRandomShopInfo();
            }
        }

        /// <summary>
        /// Shop and purchase data are both applied before any handler runs; OnRandomShopInfo is
        /// raised before OnRandomShopPurchase, which gets the answer's ID.
        /// </summary>
        void OnRandomShopPurchaseResponse(Commands.RandomShop.PurchaseResponse cmd)
        {
            ApplyInfo(RandomShopInfo, cmd.RandomShopInfo);
            ApplyInfo(PurchaseInfo, cmd.PurchaseInfo);
            ApplySync(cmd.List);
            if (OnRandomShopInfo != null)
            {
                OnRandomShopInfo();
            }
            if (OnRandomShopPurchase != null)
            {
                OnRandomShopPurchase(cmd.ID);
            }
        }

        void OnIAPInfoResponse(Commands.IAP.InfoResponse cmd)
        {
            // Only the IAP model is replaced; this answer applies no syncs.
            ApplyInfo(IAPInfo, cmd.IAPInfo);
            if (OnIAPInfo != null)
            {
                OnIAPInfo();
            }
        }

        void OnIAPClaimResponse(Commands.IAP.ClaimResponse cmd)
        {
            ApplyInfo(PurchaseInfo, cmd.PurchaseInfo);
            ApplySync(cmd.List);
            if (OnIAPClaim != null)
            {
                // The handler receives the answer's Key, ID and Value, in that order.
                OnIAPClaim(cmd.Key, cmd.ID, cmd.Value);
            }
        }
    }
}
