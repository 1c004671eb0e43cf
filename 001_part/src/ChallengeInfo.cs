/*
 * Shows the current quest's challenges: each slot gets the challenge text and a check that is
 * visible only when the quest state marks that challenge finished.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;

/// <summary>
/// チャレンジ情報表示クラス
/// </summary>
public class ChallengeInfo : UIBase
{
    /// <summary>
    /// チャレンジ達成チェックスプライトオブジェクト配列
    /// </summary>
    public GameObject[] icons;

    /// <summary>
    /// チャレンジ内容ラベルコンポーネント配列
    /// </summary>
    public UILabel[] labels;

    protected override void OnChange()
    {
        QuestItemData quest = Singleton<Context>.Instance.Quest;
        // With no challenges the slots keep whatever they showed before.
        if (quest.ChallengeList == null || quest.ChallengeList.Count == 0)
            return;
        QuestState state = GameSystem.Service.QuestInfo[quest.ID];
        for (int i = 0; i < icons.Length; i++)
        {
            // Slots past the challenge count get an empty label and a hidden check; labels must be
            // at least as long as icons.
            bool has = i < quest.ChallengeList.Count;
            icons[i].SetActive(has && state.IsChallegeFinish(i));
            labels[i].text = has ? ConstData.GetChallengeText(quest.ChallengeList[i].n_ID) : string.Empty;
        }
    }
}
