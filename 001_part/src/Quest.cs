/*
 * When the quest scene starts, downloads the patch for the current quest, using the PVP variant
 * when its ID equals the PVP quest ID. It plays the quest once DownloadEnd arrives.
 */
using Veltetor.CSAGA;
using UnityEngine;

public class Quest : MonoBehaviour
{
    void Start()
    {
        Message.AddListener(MessageID.DownloadEnd, OnDownloadEnd);
        if (Singleton<QuestManager>.Instance.Current.QuestID != ConstData.Tables.PVPQuestID)
        {
            Singleton<PatchManager>.Instance.DownloadQuestPatch(Singleton<QuestManager>.Instance.Current);
        }
        else
        {
            Singleton<PatchManager>.Instance.DownloadPVPQuestPatch(Singleton<QuestManager>.Instance.Current);
        }
    }

    void OnDownloadEnd()
    {
        Message.RemoveListener(MessageID.DownloadEnd, OnDownloadEnd);
        Singleton<QuestManager>.Instance.PlayQuest();
    }
}
