/*
 * Registers the command request and response types, plus the concrete sync data types, with a
 * serializer built on DefaultSerializer<ICommand>. RegisterType first resets CSAGACommand, then
 * sends each command type through DoRegisterType, which adds it to the base serializer and to
 * CSAGACommand in the same step, so both are filled in the same order. Command types are grouped
 * by feature, with an EndRegion call after each group. After the commands,
 * ListSerializeUtil<ISyncData> is initialized and each ISyncData implementation is registered as a
 * dynamic type.
 */
using Veltetor.CSAGA.Commands;

namespace Veltetor.CSAGA
{
	public class Serializer : DefaultSerializer<ICommand>
	{
		/// <summary>
		/// The whole registration table is built in this one override, so a new command type is
		/// added by putting a DoRegisterType call inside its feature's block here.
		/// </summary>
		protected override void RegisterType()
		{
			// Called ahead of every DoRegisterType call, so CSAGACommand is reset before any of
			// the types below are added to it.
			CSAGACommand.UnRegisterAll();
				// General commands not tied to one feature. Most come as a Request and Response
				// pair, while InvalidOperation, RegularError and MaintenanceMessage are registered
				// on their own.
				DoRegisterType<InvalidOperation>();
				DoRegisterType<RegularError>();
				DoRegisterType<DebugRequest>();
				DoRegisterType<DebugResponse>();
				DoRegisterType<ReportRequest>();
				DoRegisterType<ReportResponse>();
				DoRegisterType<MaintenanceMessage>();
				DoRegisterType<RestoreRequest>();
				DoRegisterType<RestoreResponse>();
                // An EndRegion call follows each feature's block of registrations, so a new type
                // belongs inside its feature's block, before that block's EndRegion.
                EndRegion();

		    // Account registers the request before the response for each operation, the pattern
		    // that nearly every group below follows.
		    DoRegisterType<Account.CreateRequest>();
		    DoRegisterType<Account.CreateResponse>();
		    DoRegisterType<Account.LoginRequest>();
		    DoRegisterType<Account.LoginResponse>();
            DoRegisterType<Account.InitRequest>();
            DoRegisterType<Account.InitResponse>();
		    DoRegisterType<Account.PublishRequest>();
		    DoRegisterType<Account.PublishResponse>();
		    DoRegisterType<Account.TransferBeginRequest>();
		    DoRegisterType<Account.TransferBeginResponse>();
		    DoRegisterType<Account.TransferEndRequest>();
		    DoRegisterType<Account.TransferEndResponse>();
            EndRegion();

		    DoRegisterType<Player.CreateRequest>();
		    DoRegisterType<Player.CreateResponse>();
		    DoRegisterType<Player.InitRequest>();
		    DoRegisterType<Player.InitResponse>();
		    DoRegisterType<Player.NameRequest>();
		    DoRegisterType<Player.NameResponse>();
            EndRegion();

		    // Card has the largest set of operations here, eleven pairs, each Request immediately
		    // followed by its Response.
		    DoRegisterType<Card.InfoRequest>();
		    DoRegisterType<Card.InfoResponse>();
		    DoRegisterType<Card.EnhanceRequest>();
		    DoRegisterType<Card.EnhanceResponse>();
			DoRegisterType<Card.SellRequest>();
			DoRegisterType<Card.SellResponse>();
			DoRegisterType<Card.BeginTalkRequest>();
			DoRegisterType<Card.BeginTalkResponse>();
			DoRegisterType<Card.EndTalkRequest>();
			DoRegisterType<Card.EndTalkResponse>();
			DoRegisterType<Card.GiftRequest>();
			DoRegisterType<Card.GiftResponse>();
			DoRegisterType<Card.EventRequest>();
			DoRegisterType<Card.EventResponse>();
			DoRegisterType<Card.AwakenRequest>();
			DoRegisterType<Card.AwakenResponse>();
			DoRegisterType<Card.LockRequest>();
			DoRegisterType<Card.LockResponse>();
			DoRegisterType<Card.HeaderRequest>();
			DoRegisterType<Card.HeaderResponse>();
			DoRegisterType<Card.LuckRequest>();
			DoRegisterType<Card.LuckResponse>();
            EndRegion();

		    DoRegisterType<Item.InfoRequest>();
		    DoRegisterType<Item.InfoResponse>();
		    DoRegisterType<Item.UseRequest>();
		    DoRegisterType<Item.UseResponse>();
            EndRegion();

		    DoRegisterType<Quest.InfoRequest>();
		    DoRegisterType<Quest.InfoResponse>();
		    DoRegisterType<Quest.BeginRequest>();
		    DoRegisterType<Quest.BeginResponse>();
		    DoRegisterType<Quest.EndRequest>();
		    DoRegisterType<Quest.EndResponse>();
			DoRegisterType<Quest.BeginEventRequest>();
			DoRegisterType<Quest.OpenRequest>();
			DoRegisterType<Quest.OpenResponse>();
			DoRegisterType<Quest.QueryCrusadeRequest>();
			DoRegisterType<Quest.QueryCrusadeResponse>();
            EndRegion();

		    DoRegisterType<Equipment.InfoRequest>();
		    DoRegisterType<Equipment.InfoResponse>();
		    DoRegisterType<Equipment.ReplaceRequest>();
		    DoRegisterType<Equipment.ReplaceResponse>();
		    DoRegisterType<Equipment.SellRequest>();
		    DoRegisterType<Equipment.SellResponse>();
		    DoRegisterType<Equipment.RemoveRequest>();
		    DoRegisterType<Equipment.RemoveResponse>();
		    DoRegisterType<Equipment.LockRequest>();
		    DoRegisterType<Equipment.LockResponse>();
		    EndRegion();

		    // Gacha has a single Draw pair, making it the smallest group in the table.
		    DoRegisterType<Gacha.DrawRequest>();
		    DoRegisterType<Gacha.DrawResponse>();
		    EndRegion();

		    DoRegisterType<Purchase.InfoRequest>();
		    DoRegisterType<Purchase.InfoResponse>();
		    DoRegisterType<Purchase.ArticleRequest>();
		    DoRegisterType<Purchase.ArticleResponse>();
            EndRegion();

		    DoRegisterType<Gift.InfoRequest>();
		    DoRegisterType<Gift.InfoResponse>();
		    DoRegisterType<Gift.ClaimRequest>();
		    DoRegisterType<Gift.ClaimResponse>();
            EndRegion();

		    // Gallery and the Trophy group after it each hold just one request and response pair.
		    DoRegisterType<Gallery.SyncRequest>();
		    DoRegisterType<Gallery.SyncResponse>();
            EndRegion();

		    DoRegisterType<Trophy.InfoRequest>();
		    DoRegisterType<Trophy.InfoResponse>();
            EndRegion();

            DoRegisterType<Daily.InfoRequest>();
            DoRegisterType<Daily.InfoResponse>();
            DoRegisterType<Daily.PickRequest>();
            DoRegisterType<Daily.PickResponse>();
            EndRegion();

			DoRegisterType<RandomShop.InfoRequest>();
			DoRegisterType<RandomShop.InfoResponse>();
			DoRegisterType<RandomShop.PurchaseRequest>();
			DoRegisterType<RandomShop.PurchaseResponse>();
			EndRegion();

			DoRegisterType<Ranking.InfoRequest>();
			DoRegisterType<Ranking.InfoResponse>();
			DoRegisterType<Ranking.QueryRequest>();
			DoRegisterType<Ranking.QueryResponse>();
			EndRegion();
			
			// Social registers seven request and response pairs in one block, fourteen types in
			// all.
			DoRegisterType<Social.QueryRankRequest>();
			DoRegisterType<Social.QueryRankResponse>();
			DoRegisterType<Social.InfoRequest>();
			DoRegisterType<Social.InfoResponse>();
			DoRegisterType<Social.QueryRequest>();
			DoRegisterType<Social.QueryResponse>();
			DoRegisterType<Social.RandomRequest>();
			DoRegisterType<Social.RandomResponse>();
			DoRegisterType<Social.AddRequest>();
			DoRegisterType<Social.AddResponse>();
			DoRegisterType<Social.RemoveRequest>();
			DoRegisterType<Social.RemoveResponse>();
			DoRegisterType<Social.PurchaseHistoryRequest>();
			DoRegisterType<Social.PurchaseHistoryResponse>();
            EndRegion();

			DoRegisterType<IAP.InfoRequest>();
			DoRegisterType<IAP.InfoResponse>();
			DoRegisterType<IAP.ClaimRequest>();
			DoRegisterType<IAP.ClaimResponse>();
			DoRegisterType<IAP.InitRequest>();
			DoRegisterType<IAP.InitResponse>();
			EndRegion();

			// CooperateMission registers the Info, Donate and Claim pairs, six types in all.
			DoRegisterType<CooperateMission.InfoRequest>();
			DoRegisterType<CooperateMission.InfoResponse>();
			DoRegisterType<CooperateMission.DonateRequest>();
			DoRegisterType<CooperateMission.DonateResponse>();
			DoRegisterType<CooperateMission.ClaimRequest>();
			DoRegisterType<CooperateMission.ClaimResponse>();
			EndRegion();
			
            EndRegion();

            DoRegisterType<Faith.InfoRequest>();
            DoRegisterType<Faith.InfoResponse>();
            DoRegisterType<Faith.ClaimRequest>();
            DoRegisterType<Faith.ClaimResponse>();
            DoRegisterType<Faith.BeginProduceRequest>();
            DoRegisterType<Faith.BeginProduceResponse>();
            DoRegisterType<Faith.EndProduceRequest>();
            DoRegisterType<Faith.EndProduceResponse>();
		    EndRegion();

            DoRegisterType<Tactics.InfoRequest>();
            DoRegisterType<Tactics.InfoResponse>();
            DoRegisterType<Tactics.EnableRequest>();
            DoRegisterType<Tactics.EnableResponse>();
		    EndRegion();

		    // PVP keeps the HistoryRequest and HistoryResponse pair and the V2 pair registered
		    // side by side, so both forms are known to the serializer and to CSAGACommand.
		    DoRegisterType<PVP.InfoRequest>();
		    DoRegisterType<PVP.InfoResponse>();
		    DoRegisterType<PVP.UpdateRequest>();
		    DoRegisterType<PVP.UpdateResponse>();
		    DoRegisterType<PVP.QueryRequest>();
		    DoRegisterType<PVP.QueryResponse>();
		    DoRegisterType<PVP.RerollSkillRequest>();
		    DoRegisterType<PVP.RerollSkillResponse>();
		    DoRegisterType<PVP.HistoryRequest>();
		    DoRegisterType<PVP.HistoryResponse>();
		    DoRegisterType<PVP.HistoryRequestV2>();
		    DoRegisterType<PVP.HistoryResponseV2>();
            EndRegion();

            // Called once, after every command type has been registered and ahead of the
            // RegisterDynamicType calls that follow.
            ListSerializeUtil<ISyncData>.Initialize();

		    // Each call pairs the ISyncData interface with one concrete type. Backup is the type
		    // that LocalObject.Sync builds and hands to Global.Service.Backup.
		    RegisterDynamicType<ISyncData, Backup>();
		    RegisterDynamicType<ISyncData, SyncPlayer>();
		    RegisterDynamicType<ISyncData, SyncCard>();
		    RegisterDynamicType<ISyncData, SyncItem>();
		    RegisterDynamicType<ISyncData, SyncEquipment>();
		    RegisterDynamicType<ISyncData, SyncLimitedQuest>();
		    RegisterDynamicType<ISyncData, SyncEventPoint>();
		    RegisterDynamicType<ISyncData, SyncRescue>();
		    RegisterDynamicType<ISyncData, SyncMission>();
		    RegisterDynamicType<ISyncData, SyncFavorite>();
		    RegisterDynamicType<ISyncData, SyncPlatform>();
		    RegisterDynamicType<ISyncData, SyncInfinity>();
		    RegisterDynamicType<ISyncData, SyncInfinityPoint>();
		    RegisterDynamicType<ISyncData, SyncSocialPurchase>();
            RegisterDynamicType<ISyncData, SyncDailyFP>();

		    // The blank lines only split the list visually, and every call here registers against
		    // the same ISyncData interface.
		    RegisterDynamicType<ISyncData, SyncDailyEventPoint>();
		    RegisterDynamicType<ISyncData, SyncQuestHistory>();
			RegisterDynamicType<ISyncData, SyncCrusade>();
			RegisterDynamicType<ISyncData, SyncSharedQuest>();

			RegisterDynamicType<ISyncData, SyncFaith>();
			RegisterDynamicType<ISyncData, SyncTactics>();
			RegisterDynamicType<ISyncData, SyncChallenge>();
			RegisterDynamicType<ISyncData, SyncQuest>();
		}

	    /// <summary>
	    /// The constraints require U to be serializable, to be a command and to have a
	    /// parameterless constructor. The type is registered with the base serializer first and
	    /// then with CSAGACommand, so a single call keeps both registries fed.
	    /// </summary>
	    private void DoRegisterType<U>() where U: ISerializable, ICommand, new()
	    {
            RegisterType<U>();
            CSAGACommand.RegisterType<U>();
        }
    }
}
