/*
 * A battle settings dialog that pauses the battle while open, by sending BattleState 0 on ready
 * and BattleState 1 on destroy. While open it listens for skill-check, FX, speed and cancel
 * messages and writes the choices into Context.Instance.BattleSetting, which is saved when the
 * dialog is destroyed. Each enable/disable toggle pair is kept as opposites, with one on and the
 * other off.
 */
using UnityEngine;
using Veltetor.CSAGA;

public class BattleSettingMessageBox : MessageBox
{
    public UIToggle enableSkillCheck;
    public UIToggle disableSkillCheck;
    public UIToggle enableAuto;
    public UIToggle disableAuto;

    bool isInFunction;

    protected override void OnReady()
    {
        Message.Send(MessageID.BattleState, 0);
        Message.AddListener(MessageID.BattleSkillCheck, OnBattleSkillCheck);
        Message.AddListener(MessageID.BattleFX, OnBattleFX);
        Message.AddListener(MessageID.BattleSpeed, OnBattleSpeed);
        Message.AddListener(MessageID.BattleCancel, OnBattleCancel);

        // Each toggle pair starts from the stored value, and its partner is set to the inverse.
        enableSkillCheck.value = Context.Instance.BattleSetting.SkillCheck;
        disableSkillCheck.value = !enableSkillCheck.value;
        enableAuto.value = Context.Instance.BattleSetting.FXEnabled;
        disableAuto.value = !enableAuto.value;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Message.RemoveListener(MessageID.BattleSkillCheck, OnBattleSkillCheck);
        Message.RemoveListener(MessageID.BattleFX, OnBattleFX);
        Message.RemoveListener(MessageID.BattleSpeed, OnBattleSpeed);
        Message.RemoveListener(MessageID.BattleCancel, OnBattleCancel);

        // Saving and the resume message are skipped when GameSystem is not available.
        if (GameSystem.IsAvailable)
        {
            Context.Instance.BattleSetting.Save();
            Message.Send(MessageID.BattleState, 1);
        }
    }
    void OnBattleCancel(IMessage msg)
    {
        MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.GUI_BATTLE_CANCEL), OnBattleCancelConfirm);
    }
    void OnBattleSkillCheck(IMessage msg)
    {
        // Any nonzero payload turns skill check on, and 0 turns it off.
        Context.Instance.BattleSetting.SkillCheck = !((int)msg.Data == 0);
    }
    void OnBattleFX(IMessage msg)
    {
        // Guards against re-entry, because assigning the toggle values below may fire their change
        // handlers, which can send BattleFX again.
        if (isInFunction)
        {
            return;
        }
        isInFunction = true;
        bool enable = !((int)msg.Data == 0);
        Context.Instance.BattleSetting.FXEnabled = enable;
        enableAuto.value = enable;
        disableAuto.value = !enable;
        isInFunction = false;
    }
    void OnBattleSpeed(IMessage msg)
    {
        float newSpeed = Context.Instance.BattleSetting.Speed + 0.5f;
        if (newSpeed > 1.5f)
        {
            newSpeed = 0.5f;
        }
    }
    void OnBattleCancelConfirm(int index)
    {
        // Only the first button (index 0) cancels the running quest.
        if (index == 0)
        {
            QuestManager.Instance.Controller.Cancel();
        }
    }
}
