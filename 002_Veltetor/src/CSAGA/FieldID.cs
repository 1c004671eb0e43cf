/*
 * Defines shared numeric codes and callback signatures for the game: field codes, shop, item,
 * quest, reward and property kinds, plus delegate types for login, purchase, quest, gift, item and
 * ranking callbacks. Every enum member has an explicit integer value, so any number kept outside
 * the program maps back to the right name only while those values stay unchanged. The delegates
 * pass a single result to subscribers, such as a drop ID, a reward list, a quest settlement or an
 * order and product ID.
 */
using System;

namespace Veltetor.CSAGA
{
    public delegate void FaithEndProduceDelegate(int dropId);
    /// <summary>
    /// Codes fall into bands of one hundred: 0–3 for status and control, 100–107 for login, 200–217
    /// for common scalar fields and 300–317 for composite info blocks. A new code belongs in the
    /// free numbers of its band.
    /// </summary>
    public enum FieldID : int
    {
        Status = 0,
        Flag = 1,
        DebugCode = 2,
        TransferID = 3,
        // base login
        UUID = 100,
        DeviceID = 101,
        Profile = 102,
        ServerTime = 103,
        Token = 104,
        PublicID = 105,
        Key = 106,
        Platform = 107,
        // common
        Serial = 200,
        ID = 201,
        Value = 202,
        Name = 203,
        Category = 204,
        IsSucc = 205,
        Index = 206,
        OriginValue = 207,
        NewValue = 208,
        Timestamp = 209,
        Rank = 210,
        Ticket = 211,
        List = 212,
        IsWin = 213,
        Value1 = 214,
        Value2 = 215,
        Value3 = 216,
        Count = 217,
        // complex
        PlayerInfo = 300,
        CardInfo = 301,
        ItemInfo = 302,
        QuestInfo = 303,
        EquipmentInfo = 304,
        PurchaseInfo = 305,
        GiftInfo = 306,
        TrophyInfo = 307,
        DailyInfo = 308,
        RandomShopInfo = 309,
        RankingInfo = 310,
        IAPInfo = 311,
        CooperateMissionInfo = 312,
        SocialInfo = 313,
        Crusade = 314,
        FaithInfo = 315,
        TacticsInfo = 316,
        PVPInfo = 317,
    }
    public delegate void GachaDrawDelegate(SyncCard syncCard);
    public enum GachaListTag : int
    {
        RegularGacha = 1,
        Random = 2,
        Static = 3,
        ActivityGacha = 4,
        SocialShop = 5,
        CommonShop = 6,
        Premium = 7,
    }
    public delegate void GiftClaimDelegate(System.Collections.Generic.List<Reward> list);
    public delegate void IAPClaimDelegate(string orderId, string productId, int gem);
    /// <summary>
    /// With no access modifier, this interface is visible only inside its own assembly; DeSerialize
    /// builds an ISerializable from an IInput source.
    /// </summary>
    interface ISerializableAdaptor
    {
        ISerializable DeSerialize(IInput input);
    }
    /// <summary>
    /// The value 4 has no name, because Quest jumps from 3 to 5; casting 4 gives an unnamed
    /// InteractiveTrigger value.
    /// </summary>
    public enum InteractiveTrigger : int
    {
        None = 0,
        Common = 1,
        Choice = 2,
        Settlement = 3,
        Quest = 5,
    }
    public enum ItemType : int
    {
        Material = 1,
        Gift = 2,
        Equipment = 3,

        Consumable = 100,
    }
    public delegate void ItemUseDelegate(int dropId);
    /// <summary>
    /// Also internal to the assembly; the keys run from 0 to 7 without gaps.
    /// </summary>
    enum LocalKey : int
    {
        Profile = 0,
        TeamInfo = 1,
        LocalCache = 2,
        GalleryInfo = 3,
        TransferCache = 4,
        InfinityInfo=5,
        BackupInfo=6,
        FellowCache = 7,
    }
    public delegate void LoginDelegate(double timeDiff);
    public enum MissionType : int
    {
        None = 0,
        Quest1 = 1,
        Quest2 = 2,
        Item = 3,
        Gift = 4,
        Talk = 5,
    }
    public enum PVPFlag : int
    {
        /// <summary>
        /// 攻撃者
        /// </summary>
        Attacker = 0,
        /// <summary>
        /// 防御者
        /// </summary>
        Defenser = 1,
        /// <summary>
        /// 勝者
        /// </summary>
        Winner = 2,
        /// <summary>
        /// 仇
        /// </summary>
        Revenged = 3,
    }
    public delegate void PlayerCreateDelegate();
    /// <summary>
    /// Because the enum is backed by byte, every value must fit in 0–255; an unchecked cast from an
    /// int variable holding 257 wraps to 1 and gives Crystal.
    /// </summary>
    public enum PropertyID : byte
    {
        Invalid = 0,

        Crystal = 1,
        Coin = 2,
        Gem = 3,
        Exp = 4,

        Rare = 5,
        Kizuna = 6,
        TPConsumed = 7,

        Complex = 8,
        ID = 9,
        Slot = 10,

        Hp = 11,
        Atk = 12,
        Rev = 13,
        Chg = 14,
        EffectID = 15,
        Awaken = 16,
        Plus = 17,

        IAPGem = 18,
        Luck = 19,
        FP = 20,

        Discover = 21,
        Counter = 22,
        CounterType = 23,
        BPConsumed = 24,
        BPUpdateTime = 25,
        TalkPoint = 26,
        QuestCount = 27,
        CrusadePoint = 28,
    }
    public delegate void PurchaseDelegate(ArticleID id);
    public delegate void QuestBeginDelegate(QuestInstance quest);
    public delegate void QuestEndDelegate(QuestSettlement settlement);
    public delegate void QuestOpenDelegate(int questId);
    public enum QuestType : int
    {
        Regular = 1,
        Limited = 2,
        Schedule = 3,
        Extra = 4,
        Crusade = 5,
        /// <summary>
        /// Special and Normal are aliases for the values 3 and 1, so comparisons cannot tell them
        /// apart from Schedule and Regular, and Enum.ToString on those values may print either
        /// name. The values 6 and 7 have no name.
        /// </summary>
        Special = Schedule,
        Normal = Regular,
        Single = 8,
        T_END_TIMEER = 9,
        Stage = 10,
        Rescue = 11,
        MainQuest = 12,
        LimitedMulti = 13,
    }
    public delegate void RandomShopPurchaseDelegate(int dropId);
    public delegate void RankingQueryDelegate(int eventId,
        System.Collections.Generic.List<Data.RankingPlayer> players);
    public enum Relation : int
    {
        None = 0,
        Follow = 1,
        Fans = 2,
        /// <summary>
        /// Its value 3 equals Follow (1) OR Fans (2) bitwise, although the enum has no [Flags]
        /// attribute.
        /// </summary>
        CrossFollow = 3,
    }
    public delegate void ReportDelegate(ReportType type);
    public enum ReportType : int
    {
        Error = 1,
        Debug = 2,
        UserReport = 3,
    }
    public enum RescueState : int
    {
        None = 0,
        Succ = 1,
        Fail = 2,
    }
    public delegate void RewardDelegate(System.Collections.Generic.List<Reward> list);
    /// <summary>
    /// This enum is also byte-backed, so values must stay within 0–255; Debug sits at 99, apart
    /// from the run from 1 to 17.
    /// </summary>
    public enum RewardSource : byte
    {
        Invalid = 0,
        Quest = 1,
        CardEvent = 2,
        Gift = 3,
        Trophy = 4,
        DailyActive = 5,
        RandomShop = 6,
        IAP = 7,
        Item = 8,
        EventRanking = 9,
        SerialNumber = 10,
        IAPBonus = 11,
        CoMission = 12,
        MyCardBonus = 13,
        SocialShop = 14,
        GachaFeedback = 15,
        Faith = 16,
        CommonShop = 17,

        Debug = 99,
    }
    public delegate void SocialPurchaseHistoryDelegate(System.Collections.Generic.List<int> list);
    public delegate void SocialRandomQueryDelegate(System.Collections.Generic.List<string> ids);
    public delegate void SocialUpdateDelegate(string id);
    public delegate void TacticsEnableDelegate(int tacticsId);
    public delegate void ValueChangeDelegate<TSender, TValue>(TSender sender, TValue oldValue, TValue newValue);
    /// <summary>
    /// This delegate carries the same old and new values as ValueChangeDelegate, plus the
    /// PropertyID that changed, so one handler can serve several properties.
    /// </summary>
    public delegate void PropertyChangeDelegate<TSender, TValue>(TSender sender, PropertyID id, TValue oldValue, TValue newValue);
}
