/*
 * Quests: the server generates the quest at its begin and settles it at its end. Challenges met,
 * auto battle and staying on the current level are collected during the fight and reported with
 * the end.
 */
using System.Collections.Generic;
using Veltetor.CSAGA.Data;

namespace Veltetor.CSAGA.Services
{
    public partial class GameService
    {
        /// <summary>
        /// Challenges met in the running quest, each an array starting with its ID; cleared
        /// together with the two flags below by both the begin and the end answers.
        /// </summary>
        private List<int[]> challenges = new List<int[]>();
        private bool isAutoBattleEnabled;
        private bool isStayAtCurrentLevel;

        public event QuestBeginDelegate OnQuestBegin;
        public event QuestEndDelegate OnQuestEnd;
        public event QuestOpenDelegate OnQuestOpen;
        public event Callback OnCrusade;

        /// <summary>
        /// The members are cached in QuestInfo before sending; rescue and the shared quest serial
        /// travel in the request's Flag and Serial.
        /// </summary>
        public void BeginQuest(int questId, List<Serial> members, bool rescue, long sharedQuestSerial, Fellow helper)
        {
            QuestInfo.CachedQuestMemberList = members;
            SendCommand(new Commands.Quest.BeginRequest()
            {
                ID = questId,
                List = ToLongs(members),
                Flag = rescue,
                Serial = sharedQuestSerial,
            });
        }

        /// <summary>
        /// Same begin request, with the PVP quest ID from the tables and the ticket in place of
        /// rescue and the shared serial.
        /// </summary>
        public void PVPBegin(List<Serial> members, long ticket)
        {
            QuestInfo.CachedQuestMemberList = members;
            SendCommand(new Commands.Quest.BeginRequest()
            {
                ID = Global.Tables.PVPQuestID,
                List = ToLongs(members),
                Ticket = ticket,
            });
        }

        public void EndQuest()
        {
            // Ends without a result, reported as a failure with no fight powers.
            SendEndQuest(false, null);
        }

        public void EndQuest(IQuestResult result, List<int> fightPowers)
        {
            SendEndQuest(result.IsFinish, fightPowers);
        }

        void SendEndQuest(bool isSucc, List<int> fightPowers)
        {
            // Flattens the challenges, each as its length followed by its values: [7, 2] and [9]
            // become [2, 7, 2, 1, 9].
            List<int> values = new List<int>();
            foreach (int[] challenge in challenges)
            {
                values.Add(challenge.Length);
                values.AddRange(challenge);
            }
            // The serial is 0 when no quest is current. The flags are not reset here; they stay
            // set until the end answer, which copies the auto battle flag into the settlement.
            SendCommand(new Commands.Quest.EndRequest()
            {
                Serial = QuestInfo.Current != null ? QuestInfo.Current.Serial : 0,
                IsSucc = isSucc,
                Flag = isAutoBattleEnabled,
                Value3 = isStayAtCurrentLevel,
                List = values,
                Value = fightPowers,
            });
        }

        public void OnAutoBattleEnabled()
        {
            isAutoBattleEnabled = true;
        }

        public void StayAtCurrentLevel()
        {
            isStayAtCurrentLevel = true;
        }

        /// <summary>
        /// A challenge met in the running quest: its ID followed by the values that met it.
        /// </summary>
        public void SetChallenge(int[] values)
        {
            // values[0] is the challenge ID and must exist; an earlier entry with the same ID is
            // replaced. The array itself is stored, so later changes to it change what is
            // reported.
            challenges.RemoveAll(o => o[0] == values[0]);
            challenges.Add(values);
        }

        public void QueryCrusade()
        {
            SendCommand(new Commands.Quest.QueryCrusadeRequest());
        }

        void RegisterQuestHandlers()
        {
            Register<Commands.Quest.BeginResponse>(OnBeginQuestResponse);
            Register<Commands.Quest.EndResponse>(OnEndQuestResponse);
            // The card event answer is handled here because it starts a quest the same way a begin
            // answer does.
            Register<Commands.Card.EventResponse>(OnCardEventResponse);
            Register<Commands.Quest.QueryCrusadeResponse>(OnQueryCrusadeResponse);
        }

        public void CardEvent(Serial serial, int interactiveId)
        {
            SendCommand(new Commands.Card.EventRequest() { Serial = serial.Value, ID = interactiveId });
        }

        void OnBeginQuestResponse(Commands.Quest.BeginResponse cmd)
        {
            BeginQuest(cmd.QuestInfo, cmd.List);
        }

        void OnCardEventResponse(Commands.Card.EventResponse cmd)
        {
            BeginQuest(cmd.QuestInfo, cmd.List);
        }

        void BeginQuest(QuestInstance quest, List<ISyncData> list)
        {
            // Resets the per-quest state, then applies the sync before setting Current and raising
            // OnQuestBegin, so handlers already see the updated models.
            challenges.Clear();
            isAutoBattleEnabled = false;
            isStayAtCurrentLevel = false;
            ApplySync(list);
            QuestInfo.Current = quest;
            if (OnQuestBegin != null)
            {
                OnQuestBegin(quest);
            }
        }

        void OnEndQuestResponse(Commands.Quest.EndResponse cmd)
        {
            // The settlement is built before ApplySync; each Find takes the first entry of its
            // type, and a missing drop list becomes empty.
            QuestSettlement settlement = new QuestSettlement();
            settlement.IsSucc = cmd.IsSucc;
            settlement.IsAutoBattleEnabled = isAutoBattleEnabled;
            settlement.Drops = cmd.Value != null ? cmd.Value : new List<int>();
            settlement.SyncPlayer = Find<SyncPlayer>(cmd.List);
            settlement.SyncCard = Find<SyncCard>(cmd.List);
            settlement.SyncItem = Find<SyncItem>(cmd.List);
            settlement.SyncLimitedQuest = Find<SyncLimitedQuest>(cmd.List);
            settlement.RescueState = cmd.Category;
            settlement.Point = cmd.Value1;
            settlement.Discover = cmd.Value2;
            DailyEventPoint = cmd.Value3;
            ApplyInfo(PurchaseInfo, cmd.PurchaseInfo);
            ApplySync(cmd.List);
            // QuestInfo.OnQuestEnd runs only when a quest is current.
            if (QuestInfo.Current != null)
            {
                QuestInfo.OnQuestEnd(settlement);
            }
            // Reset only after the settlement has copied the auto battle flag.
            challenges.Clear();
            isAutoBattleEnabled = false;
            isStayAtCurrentLevel = false;
            if (OnQuestEnd != null)
            {
                OnQuestEnd(settlement);
            }
            // TriggerQuestID is not set in this method; it is read after QuestInfo.OnQuestEnd and
            // the OnQuestEnd handlers have run, and a positive value raises OnQuestOpen.
            if (settlement.TriggerQuestID > 0 && OnQuestOpen != null)
            {
                OnQuestOpen(settlement.TriggerQuestID);
            }
        }

        void OnQueryCrusadeResponse(Commands.Quest.QueryCrusadeResponse cmd)
        {
            // With no crusade object nothing is applied, but OnCrusade is still raised.
            if (QuestInfo.Crusade != null)
            {
                ApplyInfo(QuestInfo.Crusade, cmd.Crusade);
            }
            if (OnCrusade != null)
            {
                OnCrusade();
            }
        }
    }
}
