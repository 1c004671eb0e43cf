/*
 * Holds the quests shown by a quest view and feeds them to an ItemList. Setup stores the list,
 * notes whether any quest has challenges, then calls ApplyChange. OnChange pushes the list into
 * itemList and raises IsInitialized, which QuestListView polls before it finishes its own setup.
 */
using UnityEngine;
using System.Collections.Generic;
using Veltetor.CSAGA;

/// <summary>
/// 用于显示所有任务列表
/// </summary>
public class QuestListBase : UIBase
{
    public ItemList itemList;

    public bool IsInitialized { get; private set; }

    public virtual bool ShowTip { get { return false; } }

    public virtual bool DynamicAppendix { get { return false; } }

    public bool HasChallenge { get; private set; }

    List<QuestItemData> list;
    public void Setup(List<QuestItemData> list)
    {
        this.list = list;
        HasChallenge = false;
        foreach (var t in list)
        {
            // Quests with a null challenge list are skipped; the scan stops at the first quest
            // with challenges.
            if (t.ChallengeList != null && t.ChallengeList.Count > 0)
            {
                HasChallenge = true;
                break;
            }
        }
        ApplyChange();
    }

    protected override void OnChange()
    {
        itemList.Setup(list);
        IsInitialized = true;
    }
}
