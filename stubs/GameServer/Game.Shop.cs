// Stand-in for the game's server: gifts, trophies, gacha, gem purchases, the random shop and store (IAP) products.
using System;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;
using Commands = Veltetor.CSAGA.Commands;

namespace GameServer
{
    public partial class Game
    {
        void RegisterShop()
        {
            Register<Commands.Gift.ClaimRequest>(GiftClaim);
            Register<Commands.Trophy.InfoRequest>(TrophyInfo);
            Register<Commands.Gacha.DrawRequest>(GachaDraw);
            Register<Commands.Purchase.ArticleRequest>(Purchase);
            Register<Commands.RandomShop.InfoRequest>(RandomShopInfo);
            Register<Commands.RandomShop.PurchaseRequest>(RandomShopPurchase);
            Register<Commands.IAP.InfoRequest>(IAPInfo);
            Register<Commands.IAP.ClaimRequest>(IAPClaim);
        }

        ICommand GiftClaim(Account account, Commands.Gift.ClaimRequest cmd)
        {
            Gift gift = account.Gifts.List.Find(o => o.Serial == cmd.Serial);
            if (gift == null)
            {
                throw new GameError(ErrorCode.GiftUnknown);
            }
            if (gift.Type == DropType.Card)
            {
                CheckCardSpace(account, Math.Max(1, gift.Value1 / 1000));
            }
            Changes changes = new Changes(account);
            Grant(account, changes, gift.Type, gift.Value1, gift.Value2);
            account.Gifts.List.Remove(gift);
            Reward reward = new Reward();
            reward.Type = gift.Type;
            reward.Value1 = gift.Value1;
            reward.Value2 = gift.Value2;
            Commands.Gift.ClaimResponse res = new Commands.Gift.ClaimResponse();
            res.Serial = gift.Serial;
            res.PurchaseInfo = account.EncodePurchase();
            res.List = changes.ToList();
            res.Value = new List<Reward>();
            res.Value.Add(reward);
            return res;
        }

        /// <summary>
        /// Each trophy group's Current is the last trophy reached before its first unreached one (0
        /// for none); progress is the count its type names: quests cleared, quests cleared today,
        /// PVP points or challenges met.
        /// </summary>
        ICommand TrophyInfo(Account account, Commands.Trophy.InfoRequest cmd)
        {
            Dictionary<int, Veltetor.CSAGA.Data.Trophy> list = new Dictionary<int, Veltetor.CSAGA.Data.Trophy>();
            HashSet<int> unreached = new HashSet<int>();
            foreach (Veltetor.CSAGA.ConstData.Trophy row in Tables.Instance.Trophy.Select())
            {
                int group = (int)row.n_IDSET;
                Veltetor.CSAGA.Data.Trophy trophy;
                if (!list.TryGetValue(group, out trophy))
                {
                    trophy = new Veltetor.CSAGA.Data.Trophy();
                    trophy.Group = group;
                    trophy.Progress = TrophyCount(account, row.n_LEGACY_TYPE);
                    trophy.UpdateTime = Now;
                    list.Add(group, trophy);
                }
                if (row.n_EFFECT[0] > trophy.Progress)
                {
                    unreached.Add(group);
                }
                else if (!unreached.Contains(group))
                {
                    trophy.Current = row.n_ID;
                }
            }
            TrophyInfo info = new TrophyInfo();
            info.List = list;
            return new Commands.Trophy.InfoResponse() { TrophyInfo = info.Serialize() };
        }

        int TrophyCount(Account account, TrophyType type)
        {
            int count = 0;
            Ranking ranking;
            switch (type)
            {
                case TrophyType.Daily:
                case TrophyType.DailyCounter:
                    return account.Quests.FindAll(o => o.LastPlayTime.Date == Now.Date).Count;
                case TrophyType.PVP:
                    return account.Rankings.TryGetValue(CurrentEvent(EventScheduleType.PVP, 0), out ranking) ? ranking.Point : 0;
                case TrophyType.Challenge:
                    foreach (QuestState state in account.Quests)
                    {
                        count += System.Numerics.BitOperations.PopCount((uint)state.Complex.Value >> 1);
                    }
                    return count;
                default:
                    return account.Quests.FindAll(o => o.IsCleared).Count;
            }
        }

        /// <summary>
        /// The gacha list row names the price; the gacha schedule picks the drop group, whose
        /// weights pick the card. The first draw marks the first gacha done.
        /// </summary>
        ICommand GachaDraw(Account account, Commands.Gacha.DrawRequest cmd)
        {
            GachaList row = Tables.Instance.GachaList[cmd.ID];
            if (row == null)
            {
                throw new GameError(ErrorCode.GachaIllegal);
            }
            int group = Veltetor.CSAGA.Calc.Gacha.GetGachaSchdule().GetGachaID(cmd.ID, Now);
            if (group == 0)
            {
                throw new GameError(ErrorCode.GachaIllegal);
            }
            CheckCardSpace(account, 1);
            int drop = Veltetor.CSAGA.Calc.Drop.Next(group);
            if (drop == 0)
            {
                throw new GameError(ErrorCode.GachaIllegal);
            }
            Changes changes = new Changes(account);
            Pay(account, changes, row.n_COINTYPE, row.n_COIN, row.n_COINID);
            GrantDrop(account, changes, drop);
            changes.SetProperty(PropertyID.Complex, account[PropertyID.Complex] | 1);
            return new Commands.Gacha.DrawResponse() { PurchaseInfo = account.EncodePurchase(), List = changes.ToList() };
        }

        /// <summary>
        /// Gem articles: each has its price in the tables and its effect; the purchase count of an
        /// expansion is capped by its limit.
        /// </summary>
        ICommand Purchase(Account account, Commands.Purchase.ArticleRequest cmd)
        {
            Tables tables = Tables.Instance;
            Changes changes = new Changes(account);
            int cost;
            switch (cmd.ID)
            {
                case ArticleID.CardSpace:
                    if (tables.CardSpaceCalc.Count(Purchased(account, cmd.ID)) >= tables.CardSpaceCalc.Limit)
                    {
                        throw new GameError(ErrorCode.ArticleOverflow);
                    }
                    cost = tables.CardSpaceCost;
                    break;
                case ArticleID.RandomShopSlot:
                    if (tables.RandomShopSlotCalc.Count(Purchased(account, cmd.ID)) >= tables.RandomShopSlotCalc.Limit)
                    {
                        throw new GameError(ErrorCode.ArticleOverflow);
                    }
                    cost = tables.RandomShopSlotCalc.Cost;
                    break;
                case ArticleID.Continue:
                    cost = tables.ContinueCost;
                    break;
                case ArticleID.ChargeTalkPoint:
                    cost = tables.ChargeTPCost;
                    break;
                case ArticleID.ChargeQuestCount:
                    if (tables.QuestDesign[cmd.Value] == null)
                    {
                        throw new GameError(ErrorCode.QuestNotExists);
                    }
                    cost = tables.ChargeQuestCost;
                    break;
                case ArticleID.ChargeRescuePoint:
                    cost = tables.ChargeRescueCost;
                    break;
                case ArticleID.ChargeCrusadePoint:
                    cost = tables.ChargeCrusadeCost;
                    break;
                default:
                    throw new GameError(ErrorCode.ArticleNotAvailable);
            }
            Pay(account, changes, DropType.Gem, cost, 0);
            account.Purchases[(int)cmd.ID] = Purchased(account, cmd.ID) + 1;
            switch (cmd.ID)
            {
                case ArticleID.RandomShopSlot:
                    RefreshRandomShop(account, false);
                    break;
                case ArticleID.ChargeTalkPoint:
                    changes.AddProperty(PropertyID.TalkPoint, tables.GetVariable(VariableID.TalkPointMinLimit));
                    break;
                case ArticleID.ChargeQuestCount:
                    QuestDesign design = tables.QuestDesign[cmd.Value];
                    if (design != null && design.n_COUNT > 0)
                    {
                        LimitedQuestObj limited = GetLimited(account, design);
                        limited.PlayCount = 0;
                        changes.Add(SyncOf(limited));
                    }
                    break;
                case ArticleID.ChargeRescuePoint:
                    account.RescueCount = tables.HelpMax * tables.HelpScale;
                    account.RescueUpdateTime = Now;
                    changes.Add(SyncRescueOf(account));
                    break;
                case ArticleID.ChargeCrusadePoint:
                    account.Crusade.Count = tables.CrusadeMax * tables.CrusadeScale;
                    account.Crusade.UpdateTime = Now;
                    changes.Add(SyncOf(account.Crusade));
                    break;
            }
            return new Commands.Purchase.ArticleResponse() { ID = cmd.ID, PurchaseInfo = account.EncodePurchase(), List = changes.ToList() };
        }

        /// <summary>
        /// Fills the random shop's slots with articles of the random list, drawn anew.
        /// </summary>
        void RefreshRandomShop(Account account, bool redraw)
        {
            List<int> articles = new List<int>();
            foreach (GachaList row in Tables.Instance.GachaList.Select(o => o.n_TAG == GachaListTag.Random))
            {
                articles.Add(row.n_ID);
            }
            int count = Tables.Instance.RandomShopSlotCalc.Count(Purchased(account, ArticleID.RandomShopSlot));
            if (redraw)
            {
                account.RandomShop.List.Clear();
                account.RandomShop.State.Clear();
            }
            while (articles.Count > 0 && account.RandomShop.List.Count < count)
            {
                account.RandomShop.List.Add(articles[random.Next(articles.Count)]);
                account.RandomShop.State.Add(false);
            }
        }

        void RefreshRandomShop(Account account)
        {
            RefreshRandomShop(account, true);
        }

        /// <summary>
        /// With the refresh flag the shop is drawn anew for one refresh item.
        /// </summary>
        ICommand RandomShopInfo(Account account, Commands.RandomShop.InfoRequest cmd)
        {
            Changes changes = new Changes(account);
            if (cmd.Flag)
            {
                Pay(account, changes, DropType.Item, 1, Tables.Instance.RandomShopRefreshItemID);
                RefreshRandomShop(account);
            }
            return new Commands.RandomShop.InfoResponse() { RandomShopInfo = account.RandomShop.Serialize(), List = changes.ToList() };
        }

        /// <summary>
        /// Buys a shop article: an article of the random list at its slot of the random shop, or an
        /// article of the other lists. Articles of the social list are sold once a day.
        /// </summary>
        ICommand RandomShopPurchase(Account account, Commands.RandomShop.PurchaseRequest cmd)
        {
            GachaList row = Tables.Instance.GachaList[cmd.ID];
            if (row == null || row.n_TAG == GachaListTag.RegularGacha || row.n_TAG == GachaListTag.ActivityGacha)
            {
                throw new GameError(ErrorCode.ArticleNotAvailable);
            }
            if (row.n_TAG == GachaListTag.Random)
            {
                if (cmd.Index < 0 || cmd.Index >= account.RandomShop.List.Count || account.RandomShop.List[cmd.Index] != cmd.ID || account.RandomShop.State[cmd.Index])
                {
                    throw new GameError(ErrorCode.ArticleNotAvailable);
                }
            }
            DateTime last;
            if (row.n_TAG == GachaListTag.SocialShop && account.SocialPurchases.TryGetValue(row.n_ID, out last) && last >= Now.Date)
            {
                throw new GameError(ErrorCode.ArticleNotAvailable);
            }
            Changes changes = new Changes(account);
            Pay(account, changes, row.n_COINTYPE, row.n_COIN, row.n_COINID);
            GrantDrop(account, changes, row.n_GOODS);
            if (row.n_TAG == GachaListTag.Random)
            {
                account.RandomShop.State[cmd.Index] = true;
            }
            if (row.n_TAG == GachaListTag.SocialShop)
            {
                account.SocialPurchases[row.n_ID] = Now;
                SyncSocialPurchase sync = new SyncSocialPurchase();
                sync.AricleID = row.n_ID;
                sync.Timestamp = Now;
                changes.Add(sync);
            }
            Commands.RandomShop.PurchaseResponse res = new Commands.RandomShop.PurchaseResponse();
            res.ID = row.n_GOODS;
            res.RandomShopInfo = account.RandomShop.Serialize();
            res.PurchaseInfo = account.EncodePurchase();
            res.List = changes.ToList();
            return res;
        }

        /// <summary>
        /// The store products are the gacha list rows paid in real money: the row's price buys its
        /// second amount in gems; the bonus is what a product gives beyond the first product's rate.
        /// </summary>
        ICommand IAPInfo(Account account, Commands.IAP.InfoRequest cmd)
        {
            IAPInfo info = new IAPInfo();
            GachaList first = null;
            foreach (GachaList row in Tables.Instance.GachaList.Select(o => o.n_COINTYPE == DropType.None))
            {
                first = first != null ? first : row;
                IAPProduct product = new IAPProduct();
                product.ProductID = "gem" + row.n_ID;
                product.ProductName = row.n_COIN2 + " Gem";
                product.Price = row.n_COIN.ToString();
                product.Bonus = row.n_COIN2 - row.n_COIN * first.n_COIN2 / first.n_COIN;
                info.List.Add(product);
            }
            return new Commands.IAP.InfoResponse() { IAPInfo = info.Serialize() };
        }

        /// <summary>
        /// A store receipt cannot be verified here (no store answers this server), so every claim
        /// is refused.
        /// </summary>
        ICommand IAPClaim(Account account, Commands.IAP.ClaimRequest cmd)
        {
            throw new GameError(ErrorCode.IAPIllegal);
        }
    }
}
