/*
 * A crusade quest discovered by a player and shared with friends.
 */
using System;

namespace Veltetor.CSAGA.Data
{
    /// <summary>
    /// Carries one shared quest: a serial, the sharing player's ID, the quest, its end time, how
    /// often it was played and whether it is the player's own.
    /// </summary>
    public class SharedQuest : ISerializable
    {
        public long Serial;
        public string PlayerID = string.Empty;
        public int QuestID;
        /// <summary>
        /// Stays MinValue until DeSerialize reads a real end time.
        /// </summary>
        public DateTime EndTime = DateTime.MinValue;
        public int PlayCount;
        public bool IsSelf;

        public void Serialize(IOutput output)
        {
            // Serial goes out as a long and is read back with ReadInt64; the six fields must keep
            // this order on both sides.
            output.Write(Serial);
            output.Write(PlayerID);
            output.Write(QuestID);
            output.Write(EndTime);
            output.Write(PlayCount);
            output.Write(IsSelf);
        }

        public void DeSerialize(IInput input)
        {
            Serial = input.ReadInt64();
            PlayerID = input.ReadString();
            QuestID = input.ReadInt32();
            EndTime = input.ReadDateTime();
            PlayCount = input.ReadInt32();
            IsSelf = input.ReadBoolean();
        }
    }
}
