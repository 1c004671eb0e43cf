/*
 * Shows queued rewards one popup at a time. The static Show overloads put drop IDs or reward
 * entries into a queue on the shared context and request the QuestDrop message box. Each popup's
 * Start dequeues one entry and fills the icon. OnDestroy requests another popup while either queue
 * still holds entries, so closing popups walks through the whole queue.
 */
using UnityEngine;
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

/// <summary>
/// クエストドロップ表示クラス
/// </summary>
public class QuestDrop : MonoBehaviour
{
    /// <summary>
    /// ドロップアイコンコンポーネント
    /// </summary>
    public Icon icon;

    private Drop data;

    /// <summary>
    /// クエストドロップUIを表示する静的メソッド
    /// </summary>
    public static void Show(Reward reward)
    {
        Show(new Reward[] { reward });
    }
    /// <summary>
    /// クエストドロップUIを表示する静的メソッド
    /// </summary>
    public static void Show(IEnumerable<Reward> rewards)
    {
        // Each call replaces the queue, discarding anything still waiting in it.
        Context.Instance.Rewards = new Queue<Reward>(rewards);
        Message.Send(MessageID.ShowMessageBox, MessageBoxContext.Create("GameScene/Quest/QuestDrop"));
    }

    /// <summary>
    /// クエストドロップUIを表示する静的メソッド
    /// </summary>
    public static void Show(int dropId)
    {
        Show(new int[] { dropId });
    }

    /// <summary>
    /// クエストドロップUIを表示する静的メソッド
    /// </summary>
    public static void Show(IEnumerable<int> drops)
    {
        Context.Instance.Drops = new Queue<int>(drops);
        Message.Send(MessageID.ShowMessageBox, MessageBoxContext.Create("GameScene/Quest/QuestDrop"));
    }

    void Start()
    {
        // Drop IDs are consumed before rewards, so a popup shows a queued drop whenever one
        // remains.
        if (Context.Instance.Drops.Count > 0)
        {
            int dropId = Context.Instance.Drops.Dequeue();
            data = ConstData.Tables.Drop[dropId];
            icon.IconType = data.n_DROP_TYPE;
            icon.IconID = data.n_DROP_ID;
            icon.Count = data.n_COUNT;
            icon.Rare = data.n_RARE;
        }
        else if (Context.Instance.Rewards.Count > 0)
        {
            Reward reward = Context.Instance.Rewards.Dequeue();
            icon.IconType = reward.Type;
            icon.IconID = reward.Value2;
            if (reward.Type == DropType.Card)
            {
                // For cards Value1 packs the count and rarity: 2300 gives count 2 and rarity 3;
                // the tens and ones digits are dropped.
                icon.Count = reward.Value1 / 1000;
                icon.Rare = (reward.Value1 % 1000) / 100;
            }
            else
            {
                icon.Count = reward.Value1;
            }
        }

        icon.ApplyChange();
    }
    void OnDestroy()
    {
        if (Context.Instance.Drops.Count > 0 || Context.Instance.Rewards.Count > 0)
        {
            // Chains the next popup as this one closes; because Start dequeues, each box shows a
            // different entry.
            Message.Send(MessageID.ShowMessageBox, MessageBoxContext.Create("GameScene/Quest/QuestDrop"));
        }
    }
}
