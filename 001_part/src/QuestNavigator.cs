/*
 * Entrance stage for the regular and extra quest maps. Initialize uses table variables to decide
 * whether to grey out and disable the extra entry and whether to show the progress object. Each
 * button stores the chosen QuestType in Context before switching to the Quest stage.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
/// <summary>
/// 用于显示主线任务入口界面
/// </summary>
public class QuestNavigator : Stage
{
    public BoxCollider extraCollider;
    public UIWidget extraWidget;

    public GameObject faithObj;

    protected override void Initialize()
    {
        if (ConstData.Tables.GetVariable(VariableID.EntranceShowExtraQuest) == 0)
        {
            // Turning off the collider is what blocks taps; the gray tint only marks the entry.
            extraCollider.enabled = false;
            extraWidget.color = Color.gray;
        }
        if (ConstData.Tables.GetVariable(VariableID.EntranceShowAakProgress) != 0)
        {
            faithObj.SetActive(true);
        }
        base.Initialize();
    }

    public void OnRegular()
    {
        Singleton<Context>.Instance.QuestType = QuestType.Regular;
        Message.Send(MessageID.SwitchStage, StageID.Quest);
    }

    public void OnExtra()
    {
        Singleton<Context>.Instance.QuestType = QuestType.Extra;
        Message.Send(MessageID.SwitchStage, StageID.Quest);
    }
}
