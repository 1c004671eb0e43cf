/*
 * Routes shop, gacha and recharge requests from game messages to the game service, and turns the
 * service's results into dialogs, stage switches and tutorial team changes. Awake subscribes the
 * message handlers, and Setup must also be called so that OnPurchase and OnGachaDraw receive the
 * service events. Most flows go from a message handler to a confirm window, then to a confirm
 * callback that checks gems with CheckGem, then to Purcahse, and back through OnPurchase. Gacha
 * draws end by waiting for DownloadEnd after the new cards are preloaded. The hasNewCard flag ties
 * OnGachaDraw to OnDownloadEnd.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public class ShopManager : Singleton<ShopManager> {
    /// <summary>
    /// Set when a draw has asked for card preloading, so that OnDownloadEnd reacts only once for
    /// that draw and ignores unrelated download ends.
    /// </summary>
    private bool hasNewCard;

    void Awake() {
        Message.AddListener(MessageID.IAP, OnIAP);
        Message.AddListener(MessageID.ExpandCardSpace, OnExpandCardSpace);
        Message.AddListener(MessageID.ChargeTalkPoint, OnChargeTalkPoint);
        Message.AddListener(MessageID.Continue, OnContinue);
        Message.AddListener(MessageID.ChargeQuestCount, OnChargeQuestCount);
        Message.AddListener(MessageID.RandomShop, OnRandomShop);
        Message.AddListener(MessageID.RandomShopRefresh, OnRandomShopRefresh);
        Message.AddListener(MessageID.RandomShopExpand, OnRandomShopExpand);
        Message.AddListener(MessageID.ChargeRescuePoint, OnChargeRescuePoint);
        Message.AddListener(MessageID.ChargeCrusadePoint, OnChargeCrusadePoint);
    }

    /// <summary>
    /// The service events are hooked here rather than in Awake, so purchase and gacha results are
    /// lost until this has run.
    /// </summary>
    public void Setup() {
        GameSystem.Service.OnPurchase += OnPurchase;
        GameSystem.Service.OnGachaDraw += OnGachaDraw;
    }

    public void ShopPurchase(int index, int id) {
        GameSystem.Service.RandomShopPurchase(index, id);
    }

    void OnGachaDraw(SyncCard syncCard) {
        Context context = Singleton<Context>.Instance;
        // Replaces the context's card list with the serials of this draw only, in the order the
        // service returned them.
        context.Cards = new List<Serial>(syncCard.AddList.Count);
        foreach (var card in syncCard.AddList) {
            context.Cards.Add(card.Serial);
        }
        // 如果在新手阶段进行抽卡时，必须有一张这些卡， 则更新队伍
        if (!context.IsTutorialComplete) {
            // Builds a new team 0 with the first drawn card in front, then fills it with the old
            // members in order, skipping duplicates, until five. For example, members A,B,C,D,E
            // and drawn X give X,A,B,C,D.
            Team team = GameSystem.Service.TeamInfo[0];
            List<Serial> serials = new List<Serial>(5);
            serials.Add(context.Cards[0]);
            foreach (var serial in team.Members) {
                if (serials.Contains(serial)) {
                    continue;
                }
                serials.Add(serial);
                if (serials.Count >= 5) {
                    break;
                }
            }
            GameSystem.Service.TeamUpdate(0, serials);
        }
        // 获得新获取的卡牌的ID
        var ids = CardUtils.GetIDs<Veltetor.CSAGA.Internal.CardObj>(syncCard.AddList);
        hasNewCard = true;
        // The listener is added per draw and removed in OnDownloadEnd, so the animation stage
        // opens only after the preload finishes.
        Message.AddListener(MessageID.DownloadEnd, OnDownloadEnd);
        Singleton<PatchManager>.Instance.PreloadCard(ids);
    }

    void OnDownloadEnd() {
        if (!hasNewCard) {
            return;
        }
        // Unsubscribing before switching stages keeps a later DownloadEnd from replaying the
        // animation.
        Message.RemoveListener(MessageID.DownloadEnd, OnDownloadEnd);
        hasNewCard = false;
        // 如果完成新手的大部分流程，切换。 如果在新手副本中则附加动画
        if (Singleton<Context>.Instance.IsTutorialComplete) {
            Message.Send(MessageID.SwitchStage, StageID.GachaDrawAnimation);
        } else {
            Singleton<StageManager>.Instance.ReplaceAppend(StageID.GachaDrawAnimation);
        }
    }

    /// <summary>
    /// Card space is checked before currency, so a full inventory shows the expand dialog even when
    /// the player also lacks coins.
    /// </summary>
    public void DrawGacha(int gachaId) {
        // First Check Card Space
        if (!CheckCardSpace(1)) {
            return;
        }
        // Then Check Currency
        GachaList data = ConstData.Tables.GachaList[gachaId];
        if (!CheckCurrency(data.n_COINTYPE, data.n_COIN)) {
            return;
        }
        GameSystem.Service.GachaDraw(gachaId);
    }

    /// <summary>
    /// Capacity comes from the number of card space purchases, through the CardSpaceCalc table.
    /// With 48 cards, capacity 50 and min 1, 50-48=2 passes; with 50 cards, 0&lt;1 fails and opens
    /// the expand dialog.
    /// </summary>
    public bool CheckCardSpace(int min) {
        int count = GameSystem.Service.CardInfo.List.Count;
        int capacity = ConstData.Tables.CardSpaceCalc.Count(
            GameSystem.Service.PurchaseInfo.Count(ArticleID.CardSpace)
        );
        if (capacity - count < min) {
            string text = ConstData.GetSystemText(SystemTextID.CantGetCardWithLimit, count, capacity);
            // The dialog's answer goes to OnCardOverflow, where button 0 leads to expansion and
            // any other button to the card stage.
            MessageBox.Show(text, SystemTextID.Expand_Q, SystemTextID.Cancel
            ).callback = OnCardOverflow;
            return false;
        }
        return true;
    }

    /// <summary>
    /// The callback, if given, is attached to the not-enough-gem box, so the caller can react when
    /// the player dismisses it.
    /// </summary>
    public bool CheckGem(int cost, Action<int> callback=null) {
        if (GameSystem.Service.PurchaseInfo.Gem < cost) {
            MessageBox.Show(SystemTextID.Gem_NotEnough1).callback = callback;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gem and item costs show their own messages. Talk point, friend point and quest count share
    /// the generic message. Any other coin type leaves result false, so it also shows that message
    /// and fails. coinId is used only for items.
    /// </summary>
    public bool CheckCurrency(DropType coinType, int cost, int coinId=0) {
        bool result = false;
        switch(coinType) {
            case DropType.Gem: return CheckGem(cost);
            case DropType.TalkPoint:
                result = GameSystem.Service.PlayerInfo[PropertyID.TalkPoint] >= cost;
                break;
            case DropType.FriendPoint:
                result = GameSystem.Service.PlayerInfo[PropertyID.FP] >= cost;
                break;
            case DropType.QuestCount:
                result = GameSystem.Service.PlayerInfo[PropertyID.QuestCount] >= cost;
                break;
            case DropType.Item:
                if (GameSystem.Service.ItemInfo.Count(coinId) >= cost) {
                    return true;
                }
                MessageBox.Show(SystemTextID.NotHaveItem);
                return false;
        }
        if (!result) {
            MessageBox.Show(SystemTextID.NotEnoughCurrency);
        }
        return result;
    }

    private void OnCardOverflow(int index) {
        if (index == 0) {
            // Resends ExpandCardSpace so the request goes through OnExpandCardSpace and its limit
            // check, as a direct request would.
            Message.Send(MessageID.ExpandCardSpace);
            return;
        }
        Message.Send(MessageID.SwitchStage, StageID.Card);
    }

    private void OnIAP() {
        if (ConstData.Tables.GetVariable(VariableID.ShopEnabled) == 0) {
            MessageBox.Show(SystemTextID.Shop_Close);
        }
        else {
            MessageBox.Show(SystemTextID.Shop_Close);
        }
    }

    private void OnExpandCardSpace() {
        // Expansion is offered only while the capacity from past purchases is below the table
        // limit. At the limit only the limit notice is shown.
        if (ConstData.Tables.CardSpaceCalc.Count(GameSystem.Service.PurchaseInfo.Count(ArticleID.CardSpace))
            < ConstData.Tables.CardSpaceCalc.Limit) {
            string text = ConstData.GetSystemText(SystemTextID.CardSpaceExpandConfirm, 
                ConstData.Tables.CardSpaceCost, ConstData.Tables.CardSpaceAdd);
            MessageBox.ShowConfirmWindow(text, OnExpandCardSpaceConfirm);
        }
        else {
            MessageBox.Show(SystemTextID.CardSpaceExpandLimited);
        }
    }

    private void OnChargeTalkPoint() {
        // Charging is offered only while current talk points are below the configured minimum.
        // Otherwise the player gets the limit message.
        if (GameSystem.Service.PlayerInfo.TalkPoint < ConstData.Tables.GetVariable(VariableID.TalkPointMinLimit)) {
            string text = ConstData.GetSystemText(SystemTextID.TalkPointChargeConfirm, ConstData.Tables.GetVariable(VariableID.TalkPointCost));
            MessageBox.ShowConfirmWindow(text, OnChargeTalkPointConfirm);
        }
        else {
            MessageBox.Show(SystemTextID.TalkPointChargeLimited);
        }
    }

    private void OnContinue() {
        MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.ContinueConfirm, 
            ConstData.Tables.ContinueCost), OnContinueConfirm);
    }

    private void OnRandomShop() {
        if (ConstData.Tables.GetVariable(VariableID.RandomShopEnabled) == 0) {
            MessageBox.Show(SystemTextID.Shop_Close);
        }
        else {
            Message.Send(MessageID.SwitchStage, StageID.RandomShop);
        }
    }

    private void OnRandomShopRefresh() {
        // Refreshing needs at least one refresh item; the item count is checked here and not in
        // the confirm callback.
        if (GameSystem.Service.ItemInfo.Count(ConstData.Tables.RandomShopRefreshItemID) > 0) {
            MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.RandomShop_ForceRefresh_Confirm), OnRandomShopRefreshConfirm);
        }
        else {
            MessageBox.Show(SystemTextID.NotHaveItem);
        }
    }

    private void OnRandomShopExpand() {
        if (ConstData.Tables.RandomShopSlotCalc.Count(GameSystem.Service.PurchaseInfo.Count(ArticleID.RandomShopSlot))
            < ConstData.Tables.RandomShopSlotCalc.Limit) {
            string text = ConstData.GetSystemText(SystemTextID.RandomShop_SlotExpand_Confirm, 
                ConstData.Tables.RandomShopSlotCalc.Cost, 1);
            MessageBox.ShowConfirmWindow(text, OnRandomShopExpandConfirm);
        }
        else {
            MessageBox.Show(SystemTextID.RandomShop_SlotExpand_Limited);
        }
    }

    private void OnChargeQuestCount() {
        MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.QuestCountChargeConfirm, 
            ConstData.Tables.ChargeQuestCost), OnChargeQuestCountConfirm);
    }
    
    private void OnChargeRescuePoint() {
        MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.RescuePointChargeConfirm, 
            ConstData.Tables.ChargeRescueCost), OnChargeRescuePointConfirm);
    }
    
    private void OnChargeCrusadePoint() {
        MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.CrusadeCountChargeConfirm, 
            ConstData.Tables.ChargeCrusadeCost), OnChargeCrusadePointConfirm);
    }    
    
    
    
    private void OnExpandCardSpaceConfirm(int index) {
        if (index == 0 && CheckGem(ConstData.Tables.CardSpaceCost, null) ) {
            Purcahse(ArticleID.CardSpace);
        }
    }

    private void OnChargeTalkPointConfirm(int index) {
        if (index == 0 && CheckGem(ConstData.Tables.ChargeTPCost)) {
            Purcahse(ArticleID.ChargeTalkPoint);
        }
    }

    private void OnContinueConfirm(int index) {
        if (index == 0) {
            // If gem ok, then purchase
            if (CheckGem(ConstData.Tables.ContinueCost, OnContinueGemNotEnough)) {
                Purcahse(ArticleID.Continue);
            }
        }
        else {
            // Declining the continue reports a failed revive at once. A successful one is reported
            // only from OnPurchase after the service confirms.
            FightManager.Instance.OnRevive(false);
        }
    }

    private void OnContinueGemNotEnough(int index) {
        OnContinue();
    }

    private void OnChargeQuestCountConfirm(int index) {
        if (index == 0 && CheckGem(ConstData.Tables.ChargeQuestCost)) {
            Purcahse(ArticleID.ChargeQuestCount, Singleton<Context>.Instance.QuestID);
        }
    }
    
    private void OnChargeRescuePointConfirm(int index) {
        if (index == 0 && CheckGem(ConstData.Tables.ChargeRescueCost)) {
            Purcahse(ArticleID.ChargeRescuePoint);
        }
    }

    private void OnChargeCrusadePointConfirm(int index) {
        if (index == 0 && CheckGem(ConstData.Tables.ChargeCrusadeCost)) {
            Purcahse(ArticleID.ChargeCrusadePoint);
        }
    }
    
    private void OnRandomShopExpandConfirm(int index) {
        if (index == 0 && CheckGem(ConstData.Tables.RandomShopSlotCalc.Cost)) {
            Purcahse(ArticleID.RandomShopSlot);
        }
    }

    private void OnRandomShopRefreshConfirm(int index) {
        if (index == 0) {
            GameSystem.Service.RandomShopRefresh();
        }
    }
    
    /// <summary>
    /// Every gem purchase goes through here; the service reports completion back through
    /// OnPurchase. param defaults to 0 and carries the quest ID only for quest count charges.
    /// </summary>
    private void Purcahse(ArticleID articleId, int param=0) {
        GameSystem.Service.Purchase(articleId, param);
    }

    private void OnPurchase(ArticleID id) {
        switch(id) {
            case ArticleID.ChargeTalkPoint:
                MessageBox.Show(SystemTextID.TalkPointAdd);
                break;
            case ArticleID.CardSpace:
                MessageBox.Show(SystemTextID.CardSpaceAdd, 
                    ConstData.Tables.CardSpaceCalc.Count(GameSystem.Service.PurchaseInfo.Count(ArticleID.CardSpace)));
                break;
            case ArticleID.RandomShopSlot:
                MessageBox.Show(SystemTextID.RandomShop_SlotExpand_Complete,
                    ConstData.Tables.RandomShopSlotCalc.Count(GameSystem.Service.PurchaseInfo.Count(ArticleID.RandomShopSlot)));
                break;
            case ArticleID.Continue:
                FightManager.Instance.OnRevive(true);
                break;
            // Quest count and crusade point charges finish without any message.
            case ArticleID.ChargeQuestCount:
                break;
            case ArticleID.ChargeRescuePoint:
                MessageBox.Show(SystemTextID.RescuePointAdd);
                break;
            case ArticleID.ChargeCrusadePoint:
                break;
        }
    }
}
