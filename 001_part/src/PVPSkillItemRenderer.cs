/*
 * Renders one candidate skill of a wave with its icon and cooldown, tinting it white when selected
 * and grey otherwise, and showing its tip text only when selected. Clicking picks the skill within
 * its pair and notifies PVPSkillView to refresh every row.
 */
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using System;
using UnityEngine;

public class PVPSkillItemRenderer : ItemRenderer<PVPSkillItemData>
{
    public UILabel description;
    public UILabel lv;
    public TextureLoader icon;
    public GameObject mask;

    private static readonly Color GRAY = new Color(0.3F, 0.3F, 0.3F);

    protected override void ApplyChange(PVPSkillItemData data)
    {
        int skillId = data.Wave.Origin.Skills[data.Index];
        var skill = ConstData.Tables.Skill[skillId];
        icon.Load("ICON/" + skill.s_EFFECT_USE);
        lv.text = ConstData.GetSystemText(SystemTextID.SKILL_CD, skill.n_CD);
        // A skill counts as selected when its index appears anywhere in Selections.
        bool selected = data.Wave.Selections.Contains(data.Index);
        TweenColor.Begin(icon.gameObject, 0.1F, selected ? Color.white : GRAY);
        mask.SetActive(false);
        // Unselected rows leave the description label untouched, so the text comes from whichever
        // selected rows wrote it.
        if (selected)
        {
            // A skill without a text entry falls back to showing its ID, as in "SKILL(42)".
            var des = ConstData.Tables.SkillText[skillId];
            if (des != null)
            {
                description.text = des.s_TIP;
            }
            else
            {
                description.text = string.Format("SKILL({0})", skillId);
            }
        }
    }

    private void OnClick()
    {
        Message.Send(MessageID.PlaySound, SoundID.CLICK);
        // Skills compete in pairs: slot Index/2 holds the chosen index, e.g. indexes 2 and 3 both
        // write Selections[1]. Clicking the skill that is already chosen does nothing.
        if (data.Wave.Selections[data.Index / 2] == data.Index)
        {
            return;
        }
        data.Wave.Selections[data.Index / 2] = data.Index;
        Context.Instance.PVPWaves.IsChanged = true;
        Message.Send(MessageID.SelectPVPSkill);
    }
}
