using System.Collections.Generic;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;

public class FightUnit : BaseUnit
{
	public int Rare;
	public int Luck;
	public Skill LeaderSkill;
	public Skill ActiveSkill;
	public Skill PowerSkill;
	public List<Skill> PassiveSkillList = new List<Skill>();
	public List<Skill> DefenseSkillList = new List<Skill>();
	// the item types this unit used in a row, all of one type
	public List<ActItem.ACT_TYPE> ActionLogList = new List<ActItem.ACT_TYPE>();
	// buff ID -> chance in percent to resist it
	public Dictionary<int, int> ResistDebuffList = new Dictionary<int, int>();

	int baseHp;
	int baseAtk;
	int baseRev;
	int hpRate = 100;
	int atkRate = 100;
	int revRate = 100;

	public void Init(int index, Card card)
	{
		Veltetor.CSAGA.ConstData.CardData data = card.Data;
		CardProperty property = card.Calc();
		property.Append(card.SelectEquipment());
		CardID = card.ID;
		Index = index;
		Side = SIDE.ALLY;
		baseHp = property.HP;
		baseAtk = property.Atk;
		baseRev = property.Rev;
		Spd = property.Charge / 100f;
		Rare = card.Rare;
		Luck = card.Luck;
		Element = (ELEMENT)data.n_TYPE;
		Type = data.n_GROUP;
		texName = data.s_FILENAME;
		LeaderSkill = ConstData.Tables.Skill[data.n_LEADER_SKILL];
		for (int i = 0; i < data.n_SKILL.Length; i++)
		{
			Skill skill = ConstData.Tables.Skill[data.n_SKILL[i]];
			if (skill == null)
				continue;
			if (skill.n_TYPE == 3)
				PassiveSkillList.Add(skill);
			else if (ActiveSkill == null)
				ActiveSkill = skill;
			else
				PowerSkill = skill;
		}
		if (PowerSkill == null)
			PowerSkill = ActiveSkill;
		MAX_BONUS_COUNT = 5;
		BONUS_EFFECT = 10f;
		CalculateTotalEffect();
	}

	// n_EFFECT: 1 ATK, 2 REV, 3 HP by n_EFFECT_X percent; 9 cuts the damage taken (see LeaderSkillDefense)
	public void AddLeaderSkillEffect(Skill skill)
	{
		switch (skill.n_EFFECT)
		{
		case 1:
			atkRate += skill.n_EFFECT_X - 100;
			break;
		case 2:
			revRate += skill.n_EFFECT_X - 100;
			break;
		case 3:
			hpRate += skill.n_EFFECT_X - 100;
			break;
		case 9:
			DefenseSkillList.Add(skill);
			break;
		}
	}

	// no tactic changes a unit's own values: they work in the damage steps and the chain
	public void ApplyTacticEffect(List<Tactics> tactics)
	{
	}

	public void CalculateTotalEffect()
	{
		Hp = baseHp * hpRate / 100;
		MaxHp = Hp;
		Atk = baseAtk * atkRate / 100;
		Rev = baseRev * revRate / 100;
		BonusCount = 0;
		FinalHP = Hp;
		FinalATK = Atk;
		FinalREV = Rev;
	}
}
