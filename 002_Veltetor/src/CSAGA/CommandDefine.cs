/*
 * Defines the result codes, their severity levels and the error and faith claim callbacks. Codes
 * are grouped by hundreds per area, and a small set of generic codes sits far above every area
 * range.
 */
namespace Veltetor.CSAGA
{
    /// <summary>
    /// Zero means success and codes 1 to 10 cover session and server state. Each area then owns one
    /// hundred-block: 100 for resource shortages, 200 for accounts, 300 for players, 400 for cards
    /// and so on up to 1600 for PVP.
    /// </summary>
    public enum ErrorCode
    {
        Success = 0,

        _Error = 1,

        Initializing = 2,

        TokenExpired = 3,

        InvalidToken = 4,

        RaceCondition = 5,

        NotLoginYet = 6,
                
        InvalidSerial = 7,

        PatchNotMatch = 8,

        AppNotMatch = 9,

        Maintaining = 10,
                
        CrystalNotEnough = 100,
        GemNotEnough = 101,
        ItemNotEnough = 102,
        CoinNotEnough = 103,
        FPNotEnough = 104,


        AccountExists = 200,
        AccountNotExists = 201,
        AccountInvalid = 202,
        AccountNotAllow = 203,
        AcccountPublishCD = 204,
        AccountTransferFail = 205,
        AccountTransferIllegal = 206,

        PlayerIllegal = 300,

        CardIllegal = 400,
        CardNotExists = 401,
        KizunaNotEnough = 402,
        RareNotEnough = 403,
        LvNotEnough = 404,

        QuestIllegal = 500,
        QuestNotExists = 501,
        QuestOverdue = 502,
        QuestExhausted = 503,
        QuestDiscoverNotEnough = 504,
        QuestPointNotEnough = 505,
        QuestNotMatch = 506,
        QuestExists = 507,

        EquipmentIllegal = 600,
        EquipmentNotExists = 601,
        EquipmentDuplicate = 602,

        ArticleNotAvailable = 700,
        ArticleOverflow = 701,

        GachaIllegal = 800,

        ItemIllegal = 900,

        GiftUnknown = 1000,
        GiftOverflow = 1001,


        IAPIllegal=1100,
        IAPTimeout=1101,
        IAPCancelled=1102,
        IAPNotAvailable=1103,

        CoMissionIllegal = 1200,
        CoMissionNotReach = 1201,
        CoMissionOverdue=1202,

        SocialAlreadyFollow=1300,
        SocialFollowOverflow=1301,
        SocialFansOverflow=1302,

        FaithEmpty=1400,

        TacticsIllegal=1500,

        PVPQueryCD=1600,
        PVPQuestInvalid=1601,
        BPNotEnough=1602,
        PVPRevenged=1603,

        /// <summary>
        /// Generic failures start at 100001, so they never collide with any area block; Error here
        /// is a different value from _Error, which is 1.
        /// </summary>
        Error=100001,
        InvalidOperation=100002,        
        NotImplemented=100003,
        NetFail=100004,       

        IllegalOpertaion=100005,
        
        Forbidden=100006
    }

    /// <summary>
    /// Severity rises with the number, from Notify at 0 to Fatal at 3, so levels can be compared
    /// numerically.
    /// </summary>
    public enum ErrorLevel
    {
        Notify=0,
        Warning=1,
        Error=2,
        Fatal=3
    }

	public delegate void ErrorDelegate(ErrorCode errCode, string errMsg, ErrorLevel level);
	/// <summary>
	/// Receives the claim diff as a dictionary from int keys to ValuePair entries.
	/// </summary>
	public delegate void FaithClaimDelegate(System.Collections.Generic.Dictionary<int, ValuePair> diff);
}
