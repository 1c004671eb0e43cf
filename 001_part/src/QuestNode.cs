/*
 * Quest node on a chapter map, placed and unlocked from its first quest's design row. OnChange
 * hides and disables the node when that row is missing or its prerequisite is uncleared. Otherwise
 * it offsets the node from Origin and labels it with its 1-based Index. A tap stores the node's
 * quest list as MainQuest and opens the sub-quest page.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;

/// <summary>
/// 章节地图上的任务节点
/// </summary>
public class QuestNode : UIBase
{
    public GameObject icon;
    public UILabel nodeName;

    public int Index;

    public QuestList Data;

    public GameObject Origin;

    protected override void OnChange()
    {
        QuestDesign first = ConstData.Tables.QuestDesign[Data.FirstQuestID];
        if (first == null || (first.n_PRE_QUEST != 0 && !GameSystem.Service.QuestInfo[first.n_PRE_QUEST].IsCleared))
        {
            collider.enabled = false;
            icon.SetActive(false);
        }
        else
        {
            collider.enabled = true;
            icon.SetActive(true);
            Vector3 pos = Origin.transform.localPosition;
            // Table Y grows downward: origin (100, 50) with POS (30, 20) gives (130, 30), and z is
            // 0.
            transform.localPosition = new Vector3(
                pos.x + first.n_POS_X,
                pos.y - first.n_POS_Y
            );
            nodeName.text = (Index + 1).ToString();
        }
    }

    void OnClick()
    {
        Singleton<Context>.Instance.MainQuest = Data;
        Message.Send(MessageID.ShowQuestView, QuestPage.SUB_QUEST);
    }
}
