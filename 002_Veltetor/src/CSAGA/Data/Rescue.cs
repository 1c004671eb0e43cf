/*
 * The rescue counter of the running rescue event, as QuestInfo works it out.
 */
using System;

namespace Veltetor.CSAGA.Data
{
    public class Rescue
    {
        public DateTime BeginTime;
        public DateTime EndTime;
        public DateTime NextUpdateTime;
        public int Max;
        public int Count;
    }
}
