/*
 * Button that cycles the shared difficulty through 1, 2 and 3, then back to 1. Each click updates
 * the caption and background sprite and broadcasts NextDifficulty. Start asks the quest manager to
 * set up the difficulty before the first refresh.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor;

/// <summary>
/// 難易度切り替えスイッチクラス
/// </summary>
public class DifficultySwitch : MonoBehaviour
{
    /// <summary>
    /// 難易度名取得コンポーネント
    /// </summary>
    public UILabel label;
    /// <summary>
    /// 背景スプライトコンポーネント
    /// </summary>
    public UISprite background;

    void Start()
    {
        Singleton<QuestManager>.Instance.SetupDifficulty();
        RefreshButton();
    }
    void OnClick()
    {
        // Example: 3 becomes 4, which is above 3 and wraps to 1; the check only catches values
        // above 3.
        Context.Instance.Difficulty++;
        if (Context.Instance.Difficulty > 3)
        {
            Context.Instance.Difficulty = 1;
        }
        RefreshButton();
        Message.Send(MessageID.NextDifficulty);
    }
    void RefreshButton()
    {
        // Any value other than 2 or 3, including 1 or an out-of-range value, shows the normal
        // caption and sprite.
        switch (Context.Instance.Difficulty)
        {
            case 2:
                label.text = ConstData.GetSystemText(SystemTextID.CaptionDifficultyHard);
                background.spriteName = "button_08";
                break;
            case 3:
                label.text = ConstData.GetSystemText(SystemTextID.CaptionDifficultyLunatic);
                background.spriteName = "button_05";
                break;
            default:
                label.text = ConstData.GetSystemText(SystemTextID.CaptionDifficultyNormal);
                background.spriteName = "button_04";
                break;
        }
    }
}
