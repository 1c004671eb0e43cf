/*
 * A limited or scheduled quest open to the player: its period, its event and how it is played.
 */
using System;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class LimitedQuest : LimitedQuestObj
    {
        public int MainQuestID;
        public DateTime BeginTime = DateTime.MinValue;
        public int EventID;
        public bool IsInfinity;
        public bool IsCrusade;
        public bool IsPVP;

        public bool IsOverdue
        {
            get { return EndTime < Global.Service.CurrentTime; }
        }
    }
}
