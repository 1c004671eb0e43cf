/*
 * A team: the serials of its member cards, in position order (an empty serial is an empty place).
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA
{
    public class Team : ISerializable
    {
        public List<Serial> Members = new List<Serial>();

        public void Serialize(IOutput output)
        {
            List<long> serials = new List<long>(Members.Count);
            foreach (Serial item in Members)
            {
                serials.Add(item.Value);
            }
            output.Write(serials);
        }

        public void DeSerialize(IInput input)
        {
            Members = new List<Serial>();
            foreach (long item in input.ReadInt64List())
            {
                Members.Add(Serial.Create(item));
            }
        }
    }
}
