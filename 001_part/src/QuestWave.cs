using Veltetor.CSAGA;
using Veltetor;

/// <summary>
/// WAVEリザルトUIクラス
/// </summary>
public class QuestWave : UIBase
{
    /// <summary>
    /// 現在のクエストリザルト
    /// </summary>
    public static QuestWave current { get; private set; }

    /// <summary>
    /// 模様テキスト
    /// </summary>
    public UILabel label;

    /// <summary>
    /// WAVE を設定する。
    /// </summary>
    public int Wave;
    /// <summary>
    /// WAVE 総数を設定する。
    /// </summary>
    public int TotalWave;
    protected override void OnStart()
    {
        current = this;
        base.OnStart();
    }
    protected override void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
        base.OnDestroy();
    }
    protected override void OnChange()
    {
        label.text = string.Format("{0}/{1}", Wave, TotalWave);
    }
    private void Update()
    {
    }
}
