/*
 * A limited quest opened for the player: quest, end time and how often it was played.
 */
using System;

namespace Veltetor.CSAGA.Internal
{
    public class LimitedQuestObj : ISerializable
    {
        public int QuestID;
        public DateTime EndTime = DateTime.MinValue;
        public int PlayCount;

        public void Serialize(IOutput output)
        {
            output.Write(QuestID);
            output.Write(EndTime);
            output.Write(PlayCount);
        }

        public void DeSerialize(IInput input)
        {
            QuestID = input.ReadInt32();
            EndTime = input.ReadDateTime();
            PlayCount = input.ReadInt32();
        }
    }
}
