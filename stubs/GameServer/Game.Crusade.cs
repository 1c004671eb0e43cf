// Stand-in for the game's server: crusade quests, discovered by a player and shared with the players on this server.
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;

namespace GameServer
{
    public partial class Game
    {
        private readonly List<SharedQuest> crusades = new List<SharedQuest>();

        /// <summary>
        /// A cleared quest with discover points, while a crusade event runs, discovers one of the
        /// multi-player limited quests, shared until the event ends.
        /// </summary>
        void DiscoverCrusade(Account account, QuestInstance quest)
        {
            EventSchedule schedule = Tables.Instance.EventSchedule[CurrentEvent(EventScheduleType.Crusade, 0)];
            if (quest.Discover <= 0 || schedule == null)
            {
                return;
            }
            List<QuestDesign> designs = new List<QuestDesign>(Tables.Instance.QuestDesign.Select(o => o.n_QUEST_TYPE == QuestType.LimitedMulti));
            SharedQuest shared = new SharedQuest();
            shared.Serial = NextSerial();
            shared.PlayerID = account.PublicID;
            shared.QuestID = designs[random.Next(designs.Count)].n_ID;
            shared.EndTime = EventEnd(schedule.n_QUESTID);
            crusades.Add(shared);
        }

        List<SharedQuest> SharedCrusades(Account account)
        {
            List<SharedQuest> list = new List<SharedQuest>();
            foreach (SharedQuest item in crusades)
            {
                if (item.EndTime > Now)
                {
                    SharedQuest shared = new SharedQuest();
                    shared.Serial = item.Serial;
                    shared.PlayerID = item.PlayerID;
                    shared.QuestID = item.QuestID;
                    shared.EndTime = item.EndTime;
                    shared.PlayCount = item.PlayCount;
                    shared.IsSelf = item.PlayerID == account.PublicID;
                    list.Add(shared);
                }
            }
            return list;
        }
    }
}
