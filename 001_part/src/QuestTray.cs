/*
 * A battle HUD tray that pauses and resumes the quest controller and shows the pause, speed and
 * auto icons. Pause requests from the state button, from BattleState messages and from the speed
 * and auto handlers all go through a counter. The controller pauses on the first request and
 * resumes only when every request has been released. The Auto setting at start is remembered, and
 * if it changed by destroy time, the current quest ID is added to or removed from the auto cache.
 */
using UnityEngine;
using Veltetor.CSAGA;

public class QuestTray : MonoBehaviour
{
    public UISprite speedIcon;
    public UISprite stateIcon;
    public UISprite autoIcon;

    /// <summary>
    /// The number of pause requests not yet released; see SetPaused.
    /// </summary>
    int pauseCount;
    bool auto;

    void Start()
    {
        auto = Context.Instance.BattleSetting.Auto;
        Message.AddListener(MessageID.BattleState, OnBattleState);
        Message.AddListener(MessageID.BattleSpeed, OnBattleSpeed);
        Message.AddListener(MessageID.BattleAuto, OnBattleAuto);
        UpdateIcon();
        UpdateSpeedIcon();
        UpdateAutoIcon();
    }
    void OnDestroy()
    {
        Message.RemoveListener(MessageID.BattleState, OnBattleState);
        Message.RemoveListener(MessageID.BattleSpeed, OnBattleSpeed);
        Message.RemoveListener(MessageID.BattleAuto, OnBattleAuto);
        // The cache only changes if Auto differs from its value at start, and the Add is guarded
        // so the ID is never listed twice.
        if (GameSystem.IsAvailable && Context.Instance.BattleSetting.Auto != auto)
        {
            if (Context.Instance.BattleSetting.Auto)
            {
                if (!Context.Instance.AutoCache.Contains(Context.Instance.QuestID))
                {
                    Context.Instance.AutoCache.Add(Context.Instance.QuestID);
                }
            }
            else
            {
                Context.Instance.AutoCache.Remove(Context.Instance.QuestID);
            }
        }
    }


    public void OnStateIconClick()
    {
        // Toggles from the controller's actual state. A click while a dialog holds the pause
        // therefore sends an unpause that lowers the count.
        SetPaused(!QuestManager.Instance.Controller.IsPaused);
    }
    void OnBattleSpeed(IMessage msg)
    {
        // Pausing around the change keeps the battle still while the speed is updated, and the
        // paired SetPaused(false) brings the count back.
        SetPaused(true);
        // Speed moves in 0.5 steps and wraps once it passes 1.5: 0.5 → 1.0 → 1.5 → 0.5.
        float newSpeed = Context.Instance.BattleSetting.Speed + 0.5f;
        if (newSpeed > 1.5f)
        {
            newSpeed = 0.5f;
        }
        Context.Instance.BattleSetting.Speed = newSpeed;
        Context.Instance.BattleSetting.Save();
        UpdateSpeedIcon();
        SetPaused(false);
    }
    void OnBattleState(IMessage msg)
    {
        SetPaused((int)msg.Data == 0);
    }

    void OnBattleAuto()
    {
        // Auto can only be toggled on a quest that is already cleared; otherwise an alert is shown
        // and nothing changes.
        if (!GameSystem.Service.QuestInfo[QuestManager.Instance.Current.QuestID].IsCleared)
        {
            MessageBox.Show(SystemTextID.GUI_BATTLE_AUTO_ALERT);
            return;
        }

        SetPaused(true);
        Context.Instance.BattleSetting.Auto = !Context.Instance.BattleSetting.Auto;
        if (Context.Instance.BattleSetting.Auto)
        {
            GameSystem.Service.OnAutoBattleEnabled();
        }
        UpdateAutoIcon();
        SetPaused(false);
    }

    void SetPaused(bool isPaused)
    {
        if (isPaused)
        {
            ++pauseCount;
            // Example: two pause requests raise the count to 2 but call Pause only once. The first
            // release drops it to 1 and leaves the battle paused, and the second reaches 0 and
            // calls Resume.
            if (pauseCount == 1)
            {
                QuestManager.Instance.Controller.Pause();
            }
        }
        else
        {
            --pauseCount;
            if (pauseCount == 0)
            {
                QuestManager.Instance.Controller.Resume();
            }
        }
        UpdateIcon();
    }
    void UpdateIcon()
    {
        stateIcon.spriteName = QuestManager.Instance.Controller.IsPaused ? "button_04b" : "button_04c";
    }
    void UpdateSpeedIcon()
    {
        // Speeds below 1, above 1 and exactly 1 each get their own sprite.
        if (Context.Instance.BattleSetting.Speed < 1)
        {
            speedIcon.spriteName = "button_04d";
        }
        else if (Context.Instance.BattleSetting.Speed > 1)
        {
            speedIcon.spriteName = "button_04f";
        }
        else
        {
            speedIcon.spriteName = "button_04e";
        }
    }
    void UpdateAutoIcon()
    {
        // Gray marks auto as on and white marks it as off.
        autoIcon.color = Context.Instance.BattleSetting.Auto ? Color.gray : Color.white;
    }

}
