/*
 * Fills a chapter list row's label with the name looked up from the chapter's number and type.
 */
using Veltetor;
using Veltetor.CSAGA;

/// <summary>
/// チャプター一覧UIで使うアイテム描画クラス
/// </summary>
public class ChapterItemRenderer : ItemRenderer<Chapter>
{
    /// <summary>
    /// 名称ラベルコンポーネント
    /// </summary>
    public UILabel label;
    protected override void ApplyChange(Chapter data)
    {
        label.text = ConstData.GetChaperName(data.No, data.Type);
    }
}
