/*
 * Quest progress list with the rescue counter base (scaled count and the time it was taken).
 */
using System;

namespace Veltetor.CSAGA.Internal
{
    public class QuestInfoObj<T> : ListObj<T> where T : QuestStateObj, new()
    {
        public int RescueCount;
        public DateTime RescueUpdateTime = DateTime.MinValue;

        protected override void Serialize(IOutput output)
        {
            base.Serialize(output);
            output.Write(RescueCount);
            output.Write(RescueUpdateTime);
        }

        protected override void DeSerialize(IInput input)
        {
            base.DeSerialize(input);
            RescueCount = input.ReadInt32();
            RescueUpdateTime = input.ReadDateTime();
        }
    }
}
