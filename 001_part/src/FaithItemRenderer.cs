/*
 * Renders one faith production slot in one of four states: locked by player level, empty,
 * producing, or finished with a drop. ApplyChange picks the state from the slot's level threshold
 * and its Faith record, and OnClick acts on the same state after storing the slot in
 * Context.Instance.Faith, which the produce window reads on submit.
 */
using System;
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.UI;

public partial class FaithItemRenderer : ItemRenderer<FaithItemData>
{
    public UISprite background;
    public GameObject lckObj;
    public RewardIcon icon;
    public UILabel label;

    private bool needUpdate;
    private bool isLocked;
    private bool isFinished;

    protected override void ApplyChange(FaithItemData data)
    {
        icon.icon.baseDepth = icon.GetComponent<UIWidget>().depth;
        // FaithThresholds is indexed by slot and gives the player level that unlocks it.
        int lv = ConstData.Tables.FaithThresholds[data.Index];
        isFinished = false;
        isLocked = GameSystem.Service.PlayerInfo.LV < lv;
        lckObj.SetActive(isLocked);
        needUpdate = false;

        if (isLocked)
        {
            background.spriteName = "IC_UNDER";
            icon.Hide();
            label.text = ConstData.GetSystemText(SystemTextID.FAITH_LV2_MSG, lv);
        }
        else if (data.Origin == null || data.Origin.Serial == 0)
        {
            background.spriteName = "IC_UNDER";
            icon.Hide();
            label.text = ConstData.GetSystemText(SystemTextID.FAITH_PRODUCE_START_LABEL);

        }
        else if (data.Origin.EndTime > GameSystem.Service.CurrentTime)
        {
            background.spriteName = "IC_Q";
            icon.Hide();
            // Only the producing state sets needUpdate, and Update is called at once.
            needUpdate = true;
            Update();
        }
        else
        {
            ShowResult();
        }
    }

    private void ShowResult()
    {
        isFinished = true;
        background.spriteName = "IC_UNDER";

        // When the Drop table has no row for Result, the icon is left untouched, but the finished
        // label is still set.
        var drop = ConstData.Tables.Drop[data.Origin.Result];
        if (drop != null)
        {
            icon.ApplyChange(drop);
        }

        label.text = ConstData.GetSystemText(SystemTextID.FAITH_PRODUCE_END_LABEL);
    }

    private void OnClick()
    {
        Context.Instance.Faith = data;

        if (data.Origin == null || data.Origin.Serial == 0)
        {               
            if (!isLocked)
            {
                MessageBox.ShowConfirmWindow("GameScene/Faith/FaithProduceWindow", string.Empty);
            }
        }
        else if (isFinished)
        {
            // Producing slots match neither branch, so a click on one only sets
            // Context.Instance.Faith.
            GameSystem.Service.FaithEndProduce(data.Origin.Serial);
        }
    }
}
