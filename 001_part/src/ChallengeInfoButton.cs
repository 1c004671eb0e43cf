/*
 * Shows the toggle object only when the current quest has challenges. It keeps the caption in step
 * with the context's ChallengeInfoButtonState, refreshing it at start and on each switch-end
 * message.
 */
using UnityEngine;
using Veltetor.CSAGA;

/// <summary>
/// チャレンジInfoボタンクラス
/// </summary>
public class ChallengeInfoButton : MonoBehaviour
{
    /// <summary>
    /// 表示/消灯するゲームオブジェクト
    /// </summary>
    public GameObject obj;

    /// <summary>
    /// 表示内容
    /// </summary>
    public UILabel label;

    void Start()
    {
        obj.SetActive(Singleton<Context>.Instance.Quest.ChallengeList.Count > 0);
        Message.AddListener(MessageID.SwicthChallengeInfoEnd, OnSwicthChallengeInfoEnd);
        UpdateText();
    }
    void OnEnable()
    {
        // Rechecked on every enable, so visibility follows whichever quest is current when the
        // object reappears.
        obj.SetActive(Singleton<Context>.Instance.Quest.ChallengeList.Count > 0);
    }
    void OnDestroy()
    {
        Message.RemoveListener(MessageID.SwicthChallengeInfoEnd, OnSwicthChallengeInfoEnd);
    }
    void OnSwicthChallengeInfoEnd()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        // State 0 shows the challenge-count caption; any other value shows the reward caption.
        label.text = ConstData.GetSystemText(Singleton<Context>.Instance.ChallengeInfoButtonState == 0 ? SystemTextID.CaptionCheckChallengeNum : SystemTextID.CaptionCheckReward);
    }
}
