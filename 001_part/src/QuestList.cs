/*
 * Holds the data for a quest list and a memory list. FirstQuestID gives the n_ID of the first
 * design, or 0 when List is empty.
 */
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public class QuestList
{
    public int MainQuestID;
    public QuestType QuestType;
    public int Difficulty;
    public bool IsInfinity;
    public Chapter Chapter;
    public List<QuestDesign> List = new List<QuestDesign>();

    public int FirstQuestID
    {
        get { return List.Count > 0 ? List[0].n_ID : 0; }
    }
}

public class MemoryList
{
    public int QuestID;
    public List<Interactive> List = new List<Interactive>();
}
