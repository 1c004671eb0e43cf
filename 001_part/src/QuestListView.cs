/*
 * Hosts a quest list prefab inside a view and adds a challenge reward button while the view is
 * shown. Initialize creates the prefab, then a coroutine waits frame by frame for IsInitialized
 * before choosing the appendix tip and completing initialization.
 */
using UnityEngine;
using System.Collections;
using Veltetor.CSAGA;
public class QuestListView : View
{
    public GameObject prefab;

    private GameObject challengeObj;

    private QuestListBase list;

    protected override void Initialize()
    {
        list = Singleton<UIManager>.Instance.AddChild(gameObject, prefab).GetComponent<QuestListBase>();
        StartCoroutine(WaitFor(list));
    }

    private IEnumerator WaitFor(QuestListBase list)
    {
        while (!list.IsInitialized)
        {
            yield return new WaitForEndOfFrame();
        }
        // Only lists that opt in change the appendix: the tip text when ShowTip is true, none
        // otherwise.
        if (list.DynamicAppendix)
        {
            if (list.ShowTip)
            {
                appendixTextID = SystemTextID.TipInformationDoubleYen;
            }
            else
            {
                appendixTextID = SystemTextID.None;
            }
        }
        InitializeComplete();
    }

    public override void OnShowEnd()
    {
        if (list != null && list.HasChallenge)
        {
            // The button arrives through a callback, so challengeObj stays null until then. Both
            // hiding and destroying the view release it.
            Singleton<ResourceManager>.Instance.CreatePrefabInstance("GameScene/Challenge/ChallengeRewardButton", go =>
            {
                challengeObj = go;
            });
        }
        base.OnShowEnd();
    }

    public override void OnHideEnd()
    {
        if (challengeObj != null)
        {
            Destroy(challengeObj);
            challengeObj = null;
        }
        base.OnHideEnd();
    }

    protected override void OnDestroy()
    {
        if (challengeObj != null)
        {
            Destroy(challengeObj);
            challengeObj = null;
        }
        base.OnDestroy();
    }
}
