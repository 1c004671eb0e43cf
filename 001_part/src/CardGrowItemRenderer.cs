/*
 * Renders one card's growth row. It spawns a unit prefab, shows the level, experience and bond
 * gauges, and animates them when the settlement play message arrives. OnStart requests the unit
 * asynchronously and subscribes to the play and skip messages. ApplyChange draws the starting
 * values once the unit exists, and OnPlay drives a 0.3 second tween whose callback moves from the
 * start values toward start plus difference. OnSkip stops the tween and jumps to the final values,
 * while currentProgress carries the last gauge value between tween steps.
 */
using UnityEngine;
using Veltetor.CSAGA.Data;
using Veltetor;
using Veltetor.CSAGA;

/// <summary>
/// カード成長表示で使うアイテム描画クラス
/// </summary>
public class CardGrowItemRenderer : ItemRenderer<CardGrowData>
{
    /// <summary>
    /// カードレベルを表示するユニットコンポーネント。
    /// </summary>
    public Unit unit;
    /// <summary>
    /// 経験値を表示するゲージコンポーネント。
    /// </summary>
    public UIProgressBar exp;
    /// <summary>
    /// 絆値を表示するゲージコンポーネント。
    /// </summary>
    public UIProgressBar kizuna;
    /// <summary>
    /// 経験値アイコンゲームオブジェクト。
    /// </summary>
    public GameObject icon;

    private TweenFloatValue tweener;

    /// <summary>
    /// Last experience gauge value drawn; a drop below it marks a level boundary being crossed.
    /// </summary>
    private float currentProgress;

    protected override void OnStart()
    {
        Singleton<ResourceManager>.Instance.CreatePrefabInstance(gameObject, "GameScene/Card/Unit", OnUnitCreateComplete);
        Message.AddListener(MessageID.PlayQuestSettlement, OnPlay);
        Message.AddListener(MessageID.SkipQuestSettlement, OnSkip);
    }

    void OnDestroy()
    {
        Message.RemoveListener(MessageID.PlayQuestSettlement, OnPlay);
        Message.RemoveListener(MessageID.SkipQuestSettlement, OnSkip);
    }

    void OnPlay()
    {
        if (data.Origin == null)
        {
            return;
        }
        // Reset so the first tween step cannot be mistaken for a wrap.
        currentProgress = 0;
        tweener = TweenFloatValue.Begin(gameObject, 0.3f, 1);
        tweener.OnValueChanged = OnTweenValueChange;
    }

    void OnTweenValueChange(float val)
    {
        if (data.Exp != null)
        {
            // Example: OriginValue 100, Diff 50, val 0.5 gives 125; the int cast truncates any
            // fraction.
            int exp = data.Exp.OriginValue + (int)(data.Exp.Diff * val);
            CardProperty prop = data.Origin.Calc(exp);
            unit.LV = prop.LV;
            this.exp.value = prop.ExpProgress;
            unit.ApplyChange();
            // Progress falling, for example from 0.9 to 0.1, means a level was passed, so the icon
            // fades in over 0.1 seconds.
            if (prop.ExpProgress < currentProgress)
            {
                icon.SetActive(true);
                icon.GetComponent<UIWidget>().alpha = 0;
                TweenAlpha.Begin(icon, 0.1f, 1);
            }
            currentProgress = prop.ExpProgress;
        }
        if (data.Kizuna != null)
        {
            int kizuna = data.Kizuna.OriginValue + (int)(data.Kizuna.Diff * val);
            // Only the part within the current hundred is shown: 250 gives 50, which is a gauge of
            // 0.5.
            this.kizuna.value = (kizuna % 100) / 100.0f;
        }
    }
    void OnSkip()
    {
        if (data.Origin == null)
        {
            return;
        }
        tweener.enabled = false;
        // Value 1 draws the end state directly: start plus the full difference.
        OnTweenValueChange(1);
    }
    void OnUnitCreateComplete(GameObject obj)
    {
        unit = obj.GetComponent<Unit>();
        // The unit arrives asynchronously, so this call draws whatever data was set before it
        // existed.
        ApplyChange();
    }

    protected override void ApplyChange(CardGrowData data)
    {
        // Until the unit prefab is created nothing is drawn; OnUnitCreateComplete repeats this
        // call.
        if (unit == null)
            return;
        if (data.Origin == null)
        {
            unit.CardID = 0;
            unit.IsExternal = false;
            this.exp.gameObject.SetActive(false);
            this.kizuna.gameObject.SetActive(false);
        }
        else
        {
            unit.CardID = data.Origin.ID;
            unit.IsExternal = data.Origin.Serial.IsExternal;
            // Without a change record the card's own experience and bond are shown; otherwise the
            // start values are shown.
            CardProperty prop = data.Origin.Calc(data.Exp == null ? data.Origin.Exp : data.Exp.OriginValue);
            int kizuna = data.Kizuna == null ? data.Origin.Kizuna : data.Kizuna.OriginValue;
            unit.LV = prop.LV;
            this.exp.value = prop.ExpProgress;
            this.kizuna.value = (kizuna % 100) / 100.0f;
        }
        unit.ApplyChange();
    }
}
