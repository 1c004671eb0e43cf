/*
 * Holds the state of one rolled quest run and the result of settling it.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA
{
    public class QuestInstance : IQuest, ISerializable
    {
        public long Serial;
        public int QuestID;
        public List<int> Events;
        public int Drop;
        public int LuckDrop;
        public int Point;
        public int Discover;

        public QuestInstance()
        {
        }

        public int Rounds { get { return Events.Count; } }

        /// <summary>
        /// DeSerialize must read in this same order. Point and Discover are not written, so they
        /// stay 0 on an instance rebuilt by DeSerialize.
        /// </summary>
        public void Serialize(IOutput output)
        {
            output.Write(Serial);
            output.Write(QuestID);
            output.Write(Events);
            output.Write(Drop);
            output.Write(LuckDrop);
        }

        public void DeSerialize(IInput input)
        {
            Serial = input.ReadInt64();
            QuestID = input.ReadInt32();
            Events = input.ReadInt32List();
            Drop = input.ReadInt32();
            LuckDrop= input.ReadInt32();
        }
    }

    /// <summary>
    /// Bundles a settlement's success flag, drops and the player, card and item sync data.
    /// </summary>
    public class QuestSettlement
    {
        public bool IsSucc;
        public bool IsAutoBattleEnabled;
        public List<int> Drops;
        public SyncPlayer SyncPlayer;
        public SyncCard SyncCard;
        public SyncItem SyncItem;
        public int TriggerQuestID;
        public RescueState RescueState;
        internal SyncLimitedQuest SyncLimitedQuest;
        public int Point;
        public int Discover;
    }
}
