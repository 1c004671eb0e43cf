using Veltetor.CSAGA.Data;
using Veltetor;

/// <summary>
/// カード成長表示のアイテムのデータ表現クラス
/// </summary>
public class CardGrowData
{
    /// <summary>
    /// カードデータ
    /// </summary>
    public Card Origin;
    /// <summary>
    /// 経験度の変化量
    /// </summary>
    public ValuePair Exp;
    /// <summary>
    /// 絆値の変化量
    /// </summary>
    public ValuePair Kizuna;
}
