/*
 * PVP group messages as CSAGACommand subclasses. InfoResponse and UpdateResponse both hold a
 * PVPInfo string, and UpdateRequest sends a list of PVPWave entries. QueryResponse holds a list of
 * PVPPlayer entries plus one separate PVPPlayer. The RerollSkill, History and HistoryV2 pairs
 * carry no fields.
 */
using System.Collections.Generic;
using Veltetor.CSAGA.Data;

namespace Veltetor.CSAGA.Commands
{
    public static class PVP
    {
        public class InfoRequest : CSAGACommand { }
        public class InfoResponse : CSAGACommand
        {
            public string PVPInfo;
        }
        public class UpdateRequest : CSAGACommand
        {
            public List<PVPWave> List;
        }
        public class UpdateResponse : CSAGACommand
        {
            public string PVPInfo;
        }
        public class QueryRequest : CSAGACommand
        {
            /// <summary>
            /// Flag and Ticket have the same bool and long types as the fields of those names in
            /// Quest.BeginRequest.
            /// </summary>
            public bool Flag;
            public long Ticket;
        }
        public class QueryResponse : CSAGACommand
        {
            public List<PVPPlayer> List;
            public PVPPlayer Value;
        }
        public class RerollSkillRequest : CSAGACommand { }
        public class RerollSkillResponse : CSAGACommand { }
        public class HistoryRequest : CSAGACommand { }
        public class HistoryResponse : CSAGACommand { }
        public class HistoryRequestV2 : CSAGACommand { }
        public class HistoryResponseV2 : CSAGACommand { }
    }
}
