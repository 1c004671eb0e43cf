/*
 * When forward navigation ends, sends NextChapter carrying the number of the chapter now current.
 */
using UnityEngine;
using Veltetor;
using Veltetor.CSAGA;

/// <summary>
/// チャプターナビゲータークラス。
/// </summary>
public class ChapterNavigator : Navigator
{
    protected override void OnForwardEnd(ItemRenderer renderer)
    {
        Chapter chapter = GetData<Chapter>(Current);
        Message.Send(MessageID.NextChapter, chapter.No);
    }
}
