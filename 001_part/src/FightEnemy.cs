/*
 * An enemy combatant with three Init overloads. The first takes a Mob row, with its AI group,
 * opening skill and talk, and death skill and talk. The second copies an existing FightUnit onto
 * the enemy side. The third takes a PVP mob with its card, skills and prolog lines. Each overload
 * resets the bonus and final stats so that later copies find them set. AddHp then keeps HP in
 * range and records death.
 */
using UnityEngine;

using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public class FightEnemy : BaseUnit
{
	public enum LIFE_STATUS
	{
		LIVE,
		DEAD,
	}

	public int EnemyID;
	public LIFE_STATUS LifeStatus;
	public float initPosX;
	public Mob mobData;
	//选中的素材生成进入战场的
	public FightUnit copyData;
	public Dictionary<int, MobAI> AIData;
	public int TalkID;

	public int aiIndex;
	public int firstAI;
	public int preSkillID;
	public int deathSkillID;
	public int deathTalkID;
	public bool deathSkillPass=false;

	public bool CDFinished;
	public IFightCommand  inCDCommand;

	public string PVPTalk = string.Empty;
	public List<Skill> PVPSkills = new List<Skill>();
	public List<string> PVPTalks = new List<string> ();

	public FightEnemy ()
	{
	
	}

	public void Init(int index, Mob data, float initX)
	{
		mobData = data;
		EnemyID = data.n_ID;
		Index = index;
		Side = SIDE.ENEMY;
		MaxHp = data.n_HP;
		Hp = MaxHp;
		Atk = data.n_ATK;
		Spd = data.f_CHARGE;
		LifeStatus = LIFE_STATUS.LIVE;
		Element = (ELEMENT)data.n_TYPE;
		// 0x7FFF sets the low 15 bits, so any GetTargets type filter within those bits matches
		// this enemy.
		Type = 0x7FFF;
		texName = data.s_FILENAME;
		preSkillID = data.n_FIRST_SKILL;
		TalkID = data.n_FIRST_WORD;
		deathSkillID = data.n_DEATH_SKILL;
		deathTalkID = data.n_DEATH_WORD;
		initPosX = initX;
		AIData = new Dictionary<int, MobAI> ();
		// Starts from 999999 and keeps the smallest MobAI id in the mob's group as both aiIndex
		// and firstAI. With no rows in the group, both stay 999999.
		int aiIndex = 999999;
		foreach (MobAI ma in ConstData.Tables.MobAI.Select(o => o.n_GROUP == data.n_MOBAI)) {
			AIData.Add (ma.n_ID, ma);
			if(ma.n_ID<aiIndex){
				aiIndex = ma.n_ID;
			}
		}
		this.aiIndex = aiIndex;
		this.firstAI = aiIndex;

		// 为了避免复制数据时访问null，所有属性初始化
		BonusCount = 0;
		FinalHP = MaxHp;
		FinalATK = Atk;
		FinalREV = Rev;
		MAX_BONUS_COUNT = 0;
		BONUS_EFFECT = 0f;
	}

	public void Init(int index, FightUnit unit, float initX)
	{	
		copyData = unit;
		Index = index;
		Side = SIDE.ENEMY;
		MaxHp = unit.Hp;
		Hp = MaxHp;
		Atk = unit.Atk;
		Rev = unit.Rev;
		Spd = unit.Spd;
		LifeStatus = LIFE_STATUS.LIVE;
		Element = unit.Element;
		Type = unit.Type;
		texName = unit.texName;
		initPosX = initX;
		
		// 为了避免复制数据时访问null，所有属性初始化
		BonusCount = 0;
		FinalHP = MaxHp;
		FinalATK = Atk;
		FinalREV = Rev;
		MAX_BONUS_COUNT = 0;
		BONUS_EFFECT = 0f;
	}
	
	public void Init(int index, PVPMob mob, float initX)
	{
		// Element and texture come from the card row, while the stats come from the PVP mob.
		Veltetor.CSAGA.ConstData.CardData card = ConstData.Tables.Card [mob.CardID];
		Index = index;
		Side = SIDE.ENEMY;
		MaxHp = mob.HP;
		Hp = MaxHp;
		Atk = mob.Atk;
		Rev = mob.Rev;
		Spd = mob.Charge;
		LifeStatus = LIFE_STATUS.LIVE;
		Element = (ELEMENT)card.n_TYPE;
		Type = 0x7FFF;
		texName = card.s_FILENAME;
		initPosX = initX;
		PVPSkills.Clear ();
		foreach (int id in mob.Skills) {
			PVPSkills.Add (ConstData.Tables.Skill [id]);
		}
		// The prologs are copied into a new list, so later changes to PVPTalks do not touch
		// mob.Prologs.
		PVPTalks = new List<string> (mob.Prologs);

		BonusCount = 0;
		FinalHP = MaxHp;
		FinalATK = Atk;
		FinalREV = Rev;
		MAX_BONUS_COUNT = 0;
		BONUS_EFFECT = 0f;
	}

	/// <summary>
	/// Adds add to Hp, clamps the result to between 0 and MaxHp, and returns the new value.
	/// Example: Hp 30 with add -50 gives 0 and DEAD. No call here sets LIVE again, so healing a
	/// dead enemy raises Hp but leaves it DEAD.
	/// </summary>
	public int AddHp (int add)
	{
		Hp += add;
		if (Hp > MaxHp) {
			Hp = MaxHp;
		} else if (Hp <= 0) {
			Hp = 0;
			LifeStatus = LIFE_STATUS.DEAD;
		}
		return Hp;
	}
}
