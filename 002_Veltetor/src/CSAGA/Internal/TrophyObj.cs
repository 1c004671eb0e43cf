/*
 * One trophy group's state: the trophy row now pursued, the progress toward it and when it changed.
 */
using System;

namespace Veltetor.CSAGA.Internal
{
    public class TrophyObj : ISerializable
    {
        public int Current;
        public int Progress;
        public DateTime UpdateTime = DateTime.MinValue;

        public void Serialize(IOutput output)
        {
            output.Write(Current);
            output.Write(Progress);
            output.Write(UpdateTime);
        }

        public void DeSerialize(IInput input)
        {
            Current = input.ReadInt32();
            Progress = input.ReadInt32();
            UpdateTime = input.ReadDateTime();
        }
    }
}
