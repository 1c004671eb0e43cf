/*
 * One shared instance carries state between stages: what the player picked or is viewing, quest
 * and battle choices, team and PVP data, queued drops and rewards, and tutorial progress. A stage
 * writes fields before switching and the next stage reads them, as with InteractiveID or
 * AwakenGroup. The settings and caches at the end are created through LocalCache under fixed keys
 * with the given defaults.
 */
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public enum OptionID
{
    Rescue,
}

public class Context : Singleton<Context>
{
    public StageID StageID;
    public bool SwitchByNavigator;
    public bool RestoreQuestEntrance;
    public TrophyType TrophyType;
    public SocialMenuData.SOCIAL_ACTION SocialAction;
    public RankingListView.TAG RankingTag;

    public CardData Card;
    public CardAwakenData CardAwaken;
    public List<object> Selections = new List<object>();
    public SortTarget SortTarget;

    public int QuestID;
    public QuestList MainQuest;
    public QuestItemData Quest;
    public QuestType QuestType = QuestType.Regular;
    public int ChapterNo;
    public int Difficulty = 1;
    public int EventScheduleID;
    public int TriggerQuestID;
    public bool IsScheduledQuest;
    public int InteractiveID;
    /// <summary>
    /// Pre-seeded with Rescue off, so reading it by key does not throw.
    /// </summary>
    public Dictionary<OptionID, bool> Option = new Dictionary<OptionID, bool> { { OptionID.Rescue, false } };
    public List<int> FightPowerList = new List<int>();

    /// <summary>
    /// Team serials for multi-select; CardListPage fills empty slots first and adds new ones only
    /// while fewer than five are held.
    /// </summary>
    public List<Serial> Cards = new List<Serial>();
    public int TeamIndex;
    public int TeamMemberIndex;
    public int AwakenGroup;
    public SocialListData CachedFellow;

    public PVPWaves PVPWaves;
    public PVPWaveItemData PVPWave;
    public PVPPlayerItemData PVPPlayer;
    public List<PVPPlayerItemData> PVPPlayers;
    public SetupData SetupData;
    public FaithItemData Faith;

    public Queue<int> Drops = new Queue<int>();
    public Queue<Reward> Rewards = new Queue<Reward>();

    public int TutorialID;
    public bool IsTutorialComplete;
    public int TacticType;
    public Tactics Tactics;
    public int TacticsGroup;
    public int GiftClaimCount;
    public int ChallengeInfoButtonState;
    public List<int> SocialPurchaseList = new List<int>();

    public BattleSetting BattleSetting = LocalCache.Create<BattleSetting>("BattleSetting");
    public SystemSetting SystemSetting = LocalCache.Create<SystemSetting>("SystemSetting");
    public AutoCache AutoCache = LocalCache<List<int>>.Create<AutoCache>("AutoCache", new List<int>());
    public QuestCache QuestCache = LocalCache<Dictionary<string, int>>.Create<QuestCache>("QuestCache", new Dictionary<string, int>());
    public FavoriteCard FavoriteCard = LocalCache<long>.Create<FavoriteCard>("FavoriteCard", 0L);
    public PublicID PublicID = LocalCache<string>.Create<PublicID>("PublicID", string.Empty);
    public SortCache SortCard = LocalCache<SortMethod>.Create<SortCache>("SortCard", SortMethod.Rare);
    public SortCache SortEquipment = LocalCache<SortMethod>.Create<SortCache>("SortEquipment", SortMethod.Rare);

    // The serials of the equipment picked.
    public IEnumerable<long> SelectEquipment()
    {
        // Every entry in Selections must be EquipmentData; the cast happens lazily as the sequence
        // is enumerated, and any other type throws then.
        foreach (EquipmentData item in Selections)
        {
            yield return item.Origin.Serial;
        }
    }

    // True while the program starts, before the first stage has come up.
    public bool IsPreloading
    {
        // Scene build indices 0 and 1 both count as preloading.
        get { return UnityEngine.Application.loadedLevel <= 1; }
    }
}
