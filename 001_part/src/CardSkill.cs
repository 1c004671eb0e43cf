using UnityEngine;

/// <summary>
/// Shows a skill's name, tip and active cooldown for SkillID whenever the UI changes. An optional
/// prefix system text wraps the name.
/// </summary>
public class CardSkill : UIBase
{
	public SystemTextID prefix;
	public int SkillID;
	public UILabel skillName;
	public ScrollableLabel skillTip;
	public UILabel skillTip2;
	public UILabel skillCD;

	protected override void OnChange ()
	{
		if(skillCD != null)
		{
			var skill = ConstData.Tables.Skill[SkillID];
			// The cooldown is shown only for skills with type 2 and a positive n_CD. Otherwise the
			// text is cleared.
			if(skill != null && skill.n_TYPE == 2 && skill.n_CD > 0)
			{
				skillCD.text = ConstData.GetSystemText(SystemTextID.SKILL_TYPE_ACTIVE_CD, skill.n_CD);
			}
			else
			{
				skillCD.text = string.Empty;
			}
		}
		if(SkillID == 0)
		{
			skillName.text = "(none)";
			SetTip("(none)");
		}
		else
		{
			var skill = ConstData.Tables.SkillText[SkillID];
			if(skill != null)
			{
				skillName.text = Format(skill.s_NAME);
				SetTip(skill.s_TIP);
			}
			else
			{
				// Skills without a text row show a placeholder carrying their ID, so missing data
				// is visible.
				skillName.text = Format(string.Format("SKILL({0})", SkillID));
				SetTip(string.Format("SKILL({0})", SkillID));
			}
		}
	}

	string Format(string name)
	{
		// With no prefix set the name passes through unchanged; otherwise it is inserted into the
		// prefix text.
		if(prefix == SystemTextID.__NULL__)
			return name;
		else
			return ConstData.GetSystemText(prefix, name);
	}

	/// <summary>
	/// Writes to whichever tip widgets are assigned, one or both.
	/// </summary>
	void SetTip(string text)
	{
		if(skillTip != null)
		{
			skillTip.Text = text;
			skillTip.ApplyChange();
		}
		if(skillTip2 != null)
			skillTip2.text = text;
	}
}
