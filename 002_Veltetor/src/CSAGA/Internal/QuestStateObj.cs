/*
 * One quest's record: cleared flag, last play time and the challenge flags in Complex.
 */
using System;

namespace Veltetor.CSAGA.Internal
{
    /// <summary>
    /// Holds one quest's record: the quest ID, whether it was cleared, when it was last played, and
    /// a packed flag value.
    /// </summary>
    public class QuestStateObj : ISerializable
    {
        public int QuestID;
        public bool IsCleared;
        public DateTime LastPlayTime = DateTime.MinValue;
        /// <summary>
        /// Has no initializer, so it is null on a new object until DeSerialize creates one.
        /// </summary>
        public ComplexI32 Complex;

        public void Serialize(IOutput output)
        {
            output.Write(QuestID);
            output.Write(IsCleared);
            output.Write(LastPlayTime);
            // A null Complex is written as 0, so an unset record serializes the same as one whose
            // flags are all clear.
            output.Write(Complex == null ? 0 : Complex.Value);
        }

        public void DeSerialize(IInput input)
        {
            QuestID = input.ReadInt32();
            IsCleared = input.ReadBoolean();
            LastPlayTime = input.ReadDateTime();
            // Always builds a new instance, so Complex is never null after a load.
            Complex = new ComplexI32 { Value = input.ReadInt32() };
        }
    }
}
