/*
 * The cooperative missions the player takes part in, with the points donated in total.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Data
{
    public class CooperateMissionInfo : SerializableObject
    {
        public List<CooperateMission> List = new List<CooperateMission>();

        /// <summary>
        /// Sums Point over every mission in List on each read, so an empty list gives 0.
        /// </summary>
        public int TotalPoint
        {
            get
            {
                int result = 0;
                foreach (CooperateMission item in List)
                {
                    result += item.Point;
                }
                return result;
            }
        }

        /// <summary>
        /// Only List is stored, and DeSerialize replaces the whole list with the one read back, so
        /// both methods must keep the same single entry.
        /// </summary>
        protected override void Serialize(IOutput output)
        {
            output.Write(List);
        }

        protected override void DeSerialize(IInput input)
        {
            List = input.ReadList<CooperateMission>();
        }
    }
}
