/*
 * Computes attack and heal amounts, picks enemy actions, and runs a character's normal attack.
 * Each DamageBase subclass is one step that reads the shared DamageCalculator (attacker, defender,
 * skillData, actionLv) and changes its running value, damageEffect or recover. Some steps add a
 * base amount and others scale whatever has built up, so the result depends on the order in which
 * the calculator runs them. EnemyAISystem walks an enemy's AI table to choose a command.
 * CharAttackCommand gets a normal-attack result, adds passive-skill bonuses, and queues the
 * on-screen operations.
 */
using UnityEngine;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using System.Collections.Generic;

//基础攻击力
public class OriginATK : DamageBase
{
	public OriginATK(DamageCalculator cal) : base(cal) {}
	
	public override void Calculate ()
	{
		// Action level 1 gives no bonus, and each level above it adds the table variable as a
		// percent: actionLv 3 with a variable of 10 gives LVFactor 20, so the value is multiplied
		// by 1.2.
		float LVFactor = (Calculator.actionLv - 1) * ConstData.Tables.GetVariablef(VariableID.ACTLv_ATK);
		float value = Calculator.attacker.FinalATK;
		// With REV_BOOST active, the recovery stat is added on top of attack.
		if (Calculator.attacker.GetBuff(BuffType.REV_BOOST) != null)
		{
			value += Calculator.attacker.FinalREV;
		}
		//计算改变攻击力的Buff
		Buff buff = Calculator.attacker.GetBuff(BuffType.ElementLVUpATK); 
		if (buff != null)
		{
			// XValue is treated as a percentage of the value built so far.
			value *= buff.XValue / 100;
		}

		// The value is added rather than assigned, so it builds on whatever earlier steps left in
		// Calculator.value.
		Calculator.value += value * (1 + LVFactor / 100);
	}
}

//技能/羁绊 自身倍率
public class SkillBonusEffect : DamageBase
{
	public SkillBonusEffect(DamageCalculator cal) : base(cal) {}
	
	public override void Calculate ()
	{
		// n_EFFECT_X is a percent of the current total: 250 multiplies it by 2.5.
		float bonus = Calculator.skillData.n_EFFECT_X / 100f;
		Calculator.value *= bonus;
	}
}

//属性计算
public class ElementEffect : DamageBase
{
	/// <summary>
	/// The attack's element is fixed at construction and compared against the defender's element.
	/// </summary>
	BaseUnit.ELEMENT AttackElement;
	
	public ElementEffect(DamageCalculator cal, BaseUnit.ELEMENT element)
	{
		Calculator = cal;
		AttackElement = element;
	}
	
	public override void Calculate ()
	{
		// A null defender means the target is the player side.
		if (Calculator.defender == null)  //攻击玩家的时候不需要计算
			return;
		
		// The factor stays 1 for any pairing not listed below, such as the same element or
		// light/dark against fire, water or wind.
		float factor = 1;
		BaseUnit.ELEMENT DefElement = Calculator.defender.Element;
		//火-》风    水-》火    风-》水   光-》暗  暗-》光
		if ((AttackElement == BaseUnit.ELEMENT.FIRE && DefElement == BaseUnit.ELEMENT.WIND)||
			(AttackElement == BaseUnit.ELEMENT.WATER && DefElement == BaseUnit.ELEMENT.FIRE)||
			(AttackElement == BaseUnit.ELEMENT.WIND && DefElement == BaseUnit.ELEMENT.WATER)||
			(AttackElement == BaseUnit.ELEMENT.LIGHT && DefElement == BaseUnit.ELEMENT.DARK)||
			(AttackElement == BaseUnit.ELEMENT.DARK && DefElement == BaseUnit.ELEMENT.LIGHT))
		{
			// The weakness multiplier comes from the table, and each active WEAKUP tactic
			// compounds it: a table value of 1.5 with one tactic whose Z is 20 gives 1.5 × 1.2 =
			// 1.8.
			factor = ConstData.Tables.GetVariablef(VariableID.WEAKNESS);
			Calculator.damageEffect = DamageResult.DAMAGE_EFFECT.WEAK;
			
			foreach (Tactics item in FightManager.Instance.TacticList)
			{
				if(item.n_EFFECT == TacticsEffect.WEAKUP)
				{
					factor *= (float)(100 + item.n_EFFECT_Z)/100;
				}
			}
		}
		//火-》水  水-》风  风-》火
		else if ((AttackElement == BaseUnit.ELEMENT.FIRE && DefElement == BaseUnit.ELEMENT.WATER)||
				(AttackElement == BaseUnit.ELEMENT.WATER && DefElement == BaseUnit.ELEMENT.WIND)||
				(AttackElement == BaseUnit.ELEMENT.WIND && DefElement == BaseUnit.ELEMENT.FIRE))
		{
			// Only fire, water and wind have resist pairings, and RESISTUP tactics compound the
			// resist factor the same way WEAKUP does.
			factor = ConstData.Tables.GetVariablef(VariableID.RESIST);
			Calculator.damageEffect = DamageResult.DAMAGE_EFFECT.RESIST;
			
			foreach (Tactics item in FightManager.Instance.TacticList)
			{
				if(item.n_EFFECT == TacticsEffect.RESISTUP)
				{
					factor *= (float)(100 + item.n_EFFECT_Z)/100;
				}
			}
		}
		
		Calculator.value *= factor;
	}
}

//反击强化
public class CounterBonus : DamageBase
{
	public CounterBonus(DamageCalculator cal) : base(cal) {}
	
	public override void Calculate ()
	{
		float value = 0;
		// Bonus entries keyed by the defender's element are summed as percents: a total of 30
		// multiplies the value by 1.3.
		foreach (var kv in Calculator.attacker.CounterBonusDict)
		{
			if (kv.Key == (int)Calculator.defender.Element)
			{
				value += kv.Value;
			}
		}
		Calculator.value *= (value + 100)/100;
	}
}

//爆击
public class Critical : DamageBase
{
	public Critical(DamageCalculator cal) : base(cal) {}
	
	public override void Calculate ()
	{
		
	}
}

//攻击后回复HP (吸血)
public class RecoverHPAfterAttack : DamageBase
{
	public RecoverHPAfterAttack(DamageCalculator cal) : base(cal) {}
	
	public override void Calculate ()
	{
		// recover is taken from Calculator.value at the moment this step runs, so it only reflects
		// steps that ran before it: a Z of 20 on a value of 500 gives 100.
		float factor = Calculator.skillData.n_EFFECT_Z / 100f;
		Calculator.recover = Calculator.value * factor;
	}
}

//回复基础
public class OriginREV : DamageBase
{
	public OriginREV(DamageCalculator cal) : base(cal) {}
	
	public override void Calculate ()
	{
		// Mirrors OriginATK, with the recovery stat as the base and the ACTLv_REV variable for the
		// level factor.
		float LVFactor = (Calculator.actionLv-1) * ConstData.Tables.GetVariablef(VariableID.ACTLv_REV);
		float value = Calculator.attacker.FinalREV;
		if (Calculator.attacker.GetBuff(BuffType.REV_BOOST) != null)
		{
			value += Calculator.attacker.FinalATK;
		}
		//计算改变回复力的Buff
		Buff buff = Calculator.attacker.GetBuff(BuffType.ElementLVUpATK);
		if (buff != null)
		{
			// This uses the YValue of the same ElementLVUpATK buff that OriginATK reads XValue
			// from.
			value *= buff.YValue / 100;
		}
		
		Calculator.value += value * (1 + LVFactor / 100);
	}
}

//自身HP加成
public class HealerHPBonus : DamageBase
{
	public HealerHPBonus(DamageCalculator cal) : base(cal) {}
	
	public override void Calculate ()
	{
		float factor = Calculator.skillData.n_EFFECT_Y / 100f;
		// Adds a share of the attacker's current Hp: an EFFECT_Y of 10 with Hp 2000 adds 200.
		Calculator.value += Calculator.attacker.Hp * factor;
	}
}

//敌人/玩家血量加成
public class TargetHPBonus : DamageBase
{
	/// <summary>
	/// The percent of the target's HP, given at construction.
	/// </summary>
	int Value;

	public TargetHPBonus(DamageCalculator cal, int value)
	{
		Calculator = cal;
		this.Value = value;
	}
	
	public override void Calculate ()
	{ 
		float factor = Value / 100f;
		float targetHp = 0;
		// With no defender, the target is the player team, so the shared HP pool in FightManager
		// is used.
		if (Calculator.defender != null)
			targetHp = Calculator.defender.Hp;
		else
			targetHp = FightManager.Instance.HP;
			
		// A Value of 5 against 4000 HP adds 200.
		Calculator.value += targetHp * factor;
	}
}

//敌人/玩家 MaxHP加成
public class TargetMaxHPBonus : DamageBase
{
	int Value;
	
	public TargetMaxHPBonus(DamageCalculator cal, int value)
	{
		Calculator = cal;
		Value = value;
	}
	
	public override void Calculate ()
	{
		float factor = Value / 100f;
		float targetMaxHp = 0;
		if (Calculator.defender != null)
			targetMaxHp = Calculator.defender.MaxHp;
		else
			targetMaxHp = FightManager.Instance.MaxHP;
			
		
		// Same as TargetHPBonus, but uses maximum HP: a Value of 5 against 4000 MaxHP adds 200.
		Calculator.value += targetMaxHp * factor;
	}
}

//敌人CD
public class TargetCDBonus : DamageBase
{
	/// <summary>
	/// Defines no Calculate override, so it inherits DamageBase's behaviour unchanged.
	/// </summary>
	public TargetCDBonus(DamageCalculator cal) : base(cal) {}
}

//Buff状态下的攻击力上升
public class AttackBuff : DamageBase
{
	public AttackBuff(DamageCalculator cal) : base(cal) {}
	
	public override void Calculate ()
	{
		//玩家自身
		Buff buff = Calculator.attacker.GetBuff(BuffType.ATK_RATE_BOOST);
		if (buff != null)
		{
			// XValue is added to 100 and used as a percent scale on the running value.
			Calculator.value *= (100 + buff.XValue) / 100;
		}
	}
}

//Buff状态下的攻击力下降
public class DefenseBuff : DamageBase
{
	BaseUnit.ELEMENT AttackElement;
	
	public DefenseBuff(DamageCalculator cal, BaseUnit.ELEMENT element)
	{
		Calculator = cal;
		AttackElement = element;
	}
	
	public override void Calculate ()
	{
		//玩家阵营
		BaseUnit.SIDE Side = BaseUnit.SIDE.ALLY;
		//玩家Buff
		if (Calculator.defender != null)
		{
			Side = Calculator.defender.Side;
		}

		// A YValue of 0 applies the side-wide DEF_RATE_BOOST to every element. Any other YValue
		// must equal the attack element's int value, and XValue is then used as a percent scale.
		Buff buff = FightManager.Instance.GetGroupBuff(Side, BuffType.DEF_RATE_BOOST);
		if (buff != null)
		{	
			//全属性||同属性
			if (buff.YValue == 0 || (int)AttackElement == buff.YValue)
				Calculator.value *= buff.XValue / 100;
		}
		//Buff状态下的吸收/反弹
		if (Calculator.defender != null)
		{
			// DEFENSE_BOOST does not change the value; it only sets ABSORB, which
			// CharAttackCommand turns into heal text instead of a hit.
			buff = Calculator.defender.GetBuff(BuffType.DEFENSE_BOOST);
			if (buff != null)
			{
				//全属性||同属性
				if (buff.XValue == 0 || (int)AttackElement == buff.XValue)
				{
					Calculator.damageEffect = DamageResult.DAMAGE_EFFECT.ABSORB;
				}
			}
		}
	}
}

//Buff状态下的治疗力下降
public class HealDebuff : DamageBase
{
	public HealDebuff(DamageCalculator cal) : base(cal) {}
	
	public override void Calculate ()
	{
	}
}

//触发效果
public class TriggerLSkillEffect : DamageBase
{
	/// <summary>
	/// Selects whether matching skills add their EFFECT_X (ATTACK) or EFFECT_Y (HEAL).
	/// </summary>
	TYPE Type;
	/// <summary>
	/// The attacker's column index, passed to the board column check for trigger 9.
	/// </summary>
	int AttackerIndex;

	public TriggerLSkillEffect(DamageCalculator cal, TriggerLSkillEffect.TYPE type, int atkIndex)
	{
		Calculator = cal;
		Type = type;
		AttackerIndex = atkIndex;
	}
	
	public override void Calculate ()
	{
		// Only ally attackers receive these leader-skill bonuses.
		if (Calculator.attacker.Side != BaseUnit.SIDE.ALLY)
			return;
		
		List<Skill> jitLeaderSkillList = FightManager.Instance.JITLeaderSkillList;
		// Each matching skill adds its percent over 100, so the bonuses sum rather than compound:
		// skills of 150 and 120 give a factor of 70, which multiplies the value by 1.7.
		int factor = 0;
		for (int i = 0; i < jitLeaderSkillList.Count; i++) 
		{
			Skill skill = jitLeaderSkillList[i];
			bool conditionTrigger = false;
			
			switch (skill.n_TRIGGER)
			{
			// TRIGGER_X packs min × 100 + max: 305 means total levels 3 to 5 inclusive, for the
			// item given by TRIGGER_Y.
			case 8:   // 技能等级 
				int totalLv = FightManager.Instance.playManager.dashBoard.GetTotalLvByItem(skill.n_TRIGGER_Y);
				int minLv = (int)(skill.n_TRIGGER_X / 100f);
				int maxLv = skill.n_TRIGGER_X % 100;
				if (totalLv <= maxLv && totalLv >= minLv)
					conditionTrigger = true;
				break;

			case 9:  // 转珠
				// TRIGGER_X packs two ids as tens and ones: 23 gives ids 2 and 3.
				int id1 = (int)(skill.n_TRIGGER_X / 10f);
				int id2 = skill.n_TRIGGER_X % 10;
				conditionTrigger = FightManager.Instance.playManager.dashBoard.HasItemOnColumn
					(AttackerIndex, skill.n_TRIGGER_Y, id1, id2);
				break;
				
			case 10:    // 当前珠的持续时间
				// TRIGGER_X is in tenths: 25 requires a TimePower of at least 2.5.
				conditionTrigger = FightManager.Instance.TimePower >= (skill.n_TRIGGER_X / 10f);
				break;
				
			case 11:    // 收集的珠子
				// X and Y each pack id × 10 + required count: an X of 32 needs two collected
				// entries of id 3. An id matching both slots counts only toward the first.
				int c_id1 = (int)(skill.n_TRIGGER_X / 10f);
				int c_id2 = (int)(skill.n_TRIGGER_Y / 10f);
				int c_count1 = skill.n_TRIGGER_X % 10;
				int c_count2 = skill.n_TRIGGER_Y % 10;
				List<int> lsCollectList = FightManager.Instance.LSCollectList;
				for(int n = 0; n < lsCollectList.Count; ++n)
				{
					int id = lsCollectList[n];
					if( id == c_id1)
					{
						--c_count1;
					}
					else if( id == c_id2)
					{
						--c_count2;
					}
				}
				conditionTrigger = (c_count1 <= 0) && (c_count2 <= 0);
				break;

			case 14: // combo数
				// Trigger numbers not handled here leave conditionTrigger false, so those skills
				// never contribute.
				conditionTrigger = FightManager.Instance.chain >= skill.n_TRIGGER_X;
				break;
			}
			
			// n_TARGET_X and n_TARGET_Y are bitmasks tested against the attacker's element and
			// type, and 0 means any.
			bool filterC_A = skill.n_TARGET_X == 0 ||
				((skill.n_TARGET_X & (int)Calculator.attacker.Element) > 0);
			bool filterC_B = skill.n_TARGET_Y == 0 ||
				((skill.n_TARGET_Y & Calculator.attacker.Type) > 0);

			// Only FX_OVERHEAL_BONUS skills feed the factor.
			if (conditionTrigger && filterC_A && filterC_B && skill.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)
			{
				switch (Type)
				{
				case TYPE.ATTACK:
					factor += skill.n_EFFECT_X - 100;
					break;
				case TYPE.HEAL:
					factor += skill.n_EFFECT_Y - 100;
					break;
				}
			}
		}

		Calculator.value *= (factor + 100) / 100f;
	}

	public enum TYPE
	{
		ATTACK,
		HEAL,
	}
	
}

//ChainEffect连击倍率
public class ChainEffect : DamageBase
{
	public ChainEffect(DamageCalculator cal) : base(cal) {}
	
	public override void Calculate ()
	{
		// The chain bonus applies only while chaining is on and the attacker is an ally.
		if(FightManager.Instance.isChainOn && Calculator.attacker.Side == BaseUnit.SIDE.ALLY)
		{
			float chainLimit = ConstData.Tables.GetVariablef(VariableID.CHAIN_LIMIT);
			if(FightManager.Instance.chain > chainLimit)
			{
				// Only links beyond the limit count: a limit of 5, a chain of 8 and a bonus
				// variable of 10 give 0.3, so the value is multiplied by 1.3.
				float extraBonus = (FightManager.Instance.chain - chainLimit) * ConstData.Tables.GetVariablef(VariableID.CHAIN_BONUS) / 100f;
				Calculator.value *= (1 + extraBonus);
			}
		}
	}
}

//队长技防御力下降
public class LeaderSkillDefense : DamageBase
{
	BaseUnit.ELEMENT Element;
	
	public LeaderSkillDefense(DamageCalculator cal, BaseUnit.ELEMENT element)
	{
		Calculator = cal;
		Element = element;
	}
	
	public override void Calculate ()
	{
		// Leader defense only reduces attacks on the player side, either a null defender or a
		// non-enemy defender.
		if (Calculator.defender != null && Calculator.defender.Side == BaseUnit.SIDE.ENEMY)
			return;
		
		// Unit 1 is used as the leader whose defense skills apply.
		FightUnit LeaderUnit = FightManager.Instance.GetUnit(1);
		if (LeaderUnit != null)
		{
			for (int i = 0; i < LeaderUnit.DefenseSkillList.Count; i++)
			{
				Skill defSkill = LeaderUnit.DefenseSkillList[i];
				// A nonzero TRIGGER_X is an element bitmask, and a match scales the value by
				// EFFECT_X percent. Several matching skills compound.
				if (defSkill.n_TRIGGER_X > 0)  //指定属性有效的情况
				{
					if (((int)Element & defSkill.n_TRIGGER_X) != 0)
					{Calculator.value *= defSkill.n_EFFECT_X / 100f;}
				}
				//属性匹配的情况下
				else
				{
					BaseUnit.ELEMENT atkElem = Element;
					BaseUnit.ELEMENT defElem = LeaderUnit.Element;
					bool trigger = false;
					// Otherwise TRIGGER_Y relates the attack element to the leader's element: 1
					// for same, 2 for attack strong against leader, 3 for attack weak against it.
					// Any other value never triggers.
					switch (defSkill.n_TRIGGER_Y)
					{
					case 1:  //同属性
						if (atkElem == defElem)
							trigger = true;
						break;					
					case 2:  //强属性
						if ((atkElem == BaseUnit.ELEMENT.FIRE && defElem == BaseUnit.ELEMENT.WIND)||
				(atkElem == BaseUnit.ELEMENT.WATER && defElem == BaseUnit.ELEMENT.FIRE)||
				(atkElem == BaseUnit.ELEMENT.WIND && defElem == BaseUnit.ELEMENT.WATER)||
				(atkElem == BaseUnit.ELEMENT.LIGHT && defElem == BaseUnit.ELEMENT.DARK)||
				(atkElem == BaseUnit.ELEMENT.DARK && defElem == BaseUnit.ELEMENT.LIGHT))
							trigger = true;
						break;
					case 3:  //弱属性
						if ((atkElem == BaseUnit.ELEMENT.FIRE && defElem == BaseUnit.ELEMENT.WATER)||
				(atkElem == BaseUnit.ELEMENT.WATER && defElem == BaseUnit.ELEMENT.WIND)||
				(atkElem == BaseUnit.ELEMENT.WIND && defElem == BaseUnit.ELEMENT.FIRE))
							trigger = true;
						break;
					}
					if (trigger)
					{Calculator.value *= defSkill.n_EFFECT_X / 100f;}
				}
			}
		}
	}
}

public class EnemyAISystem
{
	public EnemyAISystem() {}
	
	public IFightCommand GetEnemyBehavior(FightEnemy enemy)
	{
		// Talk state is cleared each turn so a previous line is not shown again.
		enemy.TalkID = 0;
		
		enemy.PVPTalk = string.Empty;
		
		// In PVP, HP bands choose a skill slot: above 66% slot 0, above 33% slot 1, otherwise slot
		// 2. A null slot falls through to the next band, while a failed roll gives a plain attack.
		// Three PVPSkills entries are indexed.
		if (FightManager.Instance.isPVP)
		{
			float HPRate = (float)enemy.Hp / (float)enemy.MaxHp;
			Skill triggerSkill = null;
			if (HPRate > 0.66f && enemy.PVPSkills[0] != null)
			{
				if (MathUtils.Random.Next(0, 100) < enemy.PVPSkills[0].n_TRIGGER_RATE)
				{
					triggerSkill = enemy.PVPSkills[0];
					if (enemy.PVPTalks.Count > 0)
						enemy.PVPTalk = enemy.PVPTalks[0];
				}
			}
			else if (HPRate > 0.33f && enemy.PVPSkills[1] != null)
			{
				if (MathUtils.Random.Next(0, 100) < enemy.PVPSkills[1].n_TRIGGER_RATE)
				{
					triggerSkill = enemy.PVPSkills[1];
					if (enemy.PVPTalks.Count > 1)
						enemy.PVPTalk = enemy.PVPTalks[1];
				}
			}
			else if (enemy.PVPSkills[2] != null && MathUtils.Random.Next(0, 100) < enemy.PVPSkills[2].n_TRIGGER_RATE)
			{
				triggerSkill = enemy.PVPSkills[2];
				if (enemy.PVPTalks.Count > 2)
					enemy.PVPTalk = enemy.PVPTalks[2];
			}			

			if (triggerSkill != null)
			{
				return new EnemySkillCommand(enemy, triggerSkill.n_ID, true);
			}
			else
			{
				return new EnemyAttackCommand(enemy);
			}
		}
		
		Mob mobData = enemy.mobData;

		// An enemy with no AI id or an empty AI table always just attacks.
		if (mobData.n_MOBAI == 0 || enemy.AIData.Count == 0)
		{
			return new EnemyAttackCommand(enemy);
		}
		
		
		bool done = false;
		int count = 0;
		// The AI table is walked as a state machine from aiIndex. After 100 steps without reaching
		// an action, the enemy idles, which ends tables that loop through jumps.
		while (!done)
		{
			count ++;
			if (count > 100)
			{
				return new EnemyIdleCommand(enemy);
			}
			
			MobAI ai = enemy.AIData[enemy.aiIndex];

			switch (ai.n_CONDITION)
			{
			case 1:  //HP检查
				// The HP percent (0–100) must fall inside X to Y inclusive.
				float hpRate = (float)enemy.Hp / (float)enemy.MaxHp * 100;
				done = (hpRate >= ai.n_CONDITION_X && hpRate <= ai.n_CONDITION_Y);
				break;
			
			case 2:  //概率
				done = MathUtils.Random.Next(0, 100) < ai.n_CONDITION_X;	
				break;
				
			case 3:  //Buff检查
				// An X of -1 means any buff and a Y of -1 means any debuff; otherwise X and Y are
				// specific buff ids. An unknown condition leaves done false and follows ACT_FALSE.
				done = 
					(ai.n_CONDITION_X == -1 && enemy.GetBuffCount() > 0) ||
					(enemy.GetBuff(ai.n_CONDITION_X) != null) ||
					(ai.n_CONDITION_Y == -1 && enemy.GetDebuffCount() > 0) ||
					(enemy.GetBuff(ai.n_CONDITION_Y) != null);
				break;
				
			case 4:  //棋盘检查
				done = FightManager.Instance.playManager.dashBoard.GetItemCountByType(ai.n_CONDITION_X) >= ai.n_CONDITION_Y;
				break;
			}

			if (done)
			{
				// The next index is stored before acting, so the next call resumes from there, and
				// 0 jumps back to firstAI.
				if (ai.n_ACT_TRUE == 0)  //回到开头
					enemy.aiIndex = enemy.firstAI;
				else
					enemy.aiIndex = ai.n_ACT_TRUE;
				
				switch (ai.n_ACT)
				{
				case 0:
					// Action 0 is a pure jump, so the loop continues at the new index.
					done = false;
					break;
				case 1:
					enemy.TalkID = ai.n_MOB_SPEAK;
					if (ai.n_ACT_X > 0)
					{
						// ACT_X is 1-based into the mob's skill list.
						int SkillID = mobData.n_MOBSKILL[ai.n_ACT_X - 1];
						Skill SkillData = ConstData.Tables.Skill[SkillID];
						//处于CD中
						if (SkillData != null && SkillData.n_CD > 0)
						{
							// A skill with a cooldown is parked in inCDCommand with CDFinished
							// false, and a CD command is returned in its place.
							enemy.inCDCommand = new EnemySkillCommand(enemy, SkillID);
							enemy.CDFinished = false;
							return new EnemyCDCommand(enemy, SkillID);
						}
						return new EnemySkillCommand(enemy, SkillID);
					}
					return new EnemyAttackCommand(enemy);
				case 2:
					enemy.TalkID = ai.n_MOB_SPEAK;
					return new EnemyIdleCommand(enemy);
				}
			
			}
			else //不满足条件情况下
			{
				if (ai.n_ACT_FALSE == 0)  //回到开头
					enemy.aiIndex = enemy.firstAI;
				else
					enemy.aiIndex = ai.n_ACT_FALSE;
			}
			
		}
		// Reached only when a condition passes with an n_ACT other than 0, 1 or 2.
		return null;
	}
}

/// <summary>
/// Runs one character's normal attack on a target enemy and queues its display.
/// </summary>
public class CharAttackCommand : IFightCommand
{
	FightUnit attacker;
	FightEnemy defender;
	int ActionLV;
	ActItem.ACT_TYPE TriggerType;
	
	//FightEnemy enemy代表瞄准的Enemy对象
	public CharAttackCommand(FightUnit unit, FightEnemy enemy, int lv, ActItem.ACT_TYPE type)
	{
		attacker = unit;
		defender = enemy;
		ActionLV = lv;
		TriggerType = type;
	}
	
	public void Execute()
	{
		// The queue is registered with FightManager first, and every operation is added to it at
		// the end as a single sequential chain.
		LiveOperationQueue queue = new LiveOperationQueue();
		FightManager.Instance.ManageQueue(queue);
		List<IOperation> operations = new List<IOperation>();
		
		//伤害表现
		DamageCalculator calculator = new DamageCalculator(null, attacker, defender, ActionLV);
		DamageResult result = calculator.NormalAttack();
		List<Skill> extraPassive = new List<Skill>(); //额外的伤害技能
		
		//被动原生技能发动
		float HpRate = (float)FightManager.Instance.HP / (float)FightManager.Instance.MaxHP * 100;
		bool extraAttack = false;
		int totalBonus = 0;
		for (int i = 0; i < attacker.PassiveSkillList.Count; i++)
		{
			Skill skillData = attacker.PassiveSkillList[i];
			//HPRate起动技能
			if (skillData.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ATTACK_HP)
			{
				// ATTACK_HP passives need the team HP inside an inclusive window and a passed
				// roll. Bonus effects add to totalBonus, and any other effect is saved for
				// PassiveSkillOperation.
				if (HpRate >= skillData.n_TRIGGER_X && HpRate <= skillData.n_TRIGGER_Y)
				{
					if (MathUtils.Random.Next(0, 100) < skillData.n_TRIGGER_RATE)
					{
						if (skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)  //原地加成
						{
							totalBonus += skillData.n_EFFECT_X - 100;
							extraAttack = true;
						}
						else
						{
							extraPassive.Add(skillData);
						}
					}
				}
			}
			//ActionLV起动技能
			if (skillData.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ACT_ITEM)
			{
				// TRIGGER_X is a bitmask of act types, and TRIGGER_Y packs min × 10 + max action
				// level: 25 allows levels 2 to 5. Only bonus effects are used here.
				if ((skillData.n_TRIGGER_X & (int)TriggerType) > 0)
				{
					if (ActionLV >= (int)(skillData.n_TRIGGER_Y / 10f) && ActionLV <= (skillData.n_TRIGGER_Y % 10))
					{
						if (MathUtils.Random.Next(0, 100) < skillData.n_TRIGGER_RATE)
						{
							if (skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)  //原地加成
							{
								totalBonus += skillData.n_EFFECT_X - 100;
								extraAttack = true;
							}
						}
					}
				}
			}
			//队列, Effect:8
			if (skillData.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ACT_COMBO)
			{
				if (skillData.n_TRIGGER_X == (int)TriggerType)
				{
					// ACT_COMBO needs more than one entry in the attacker's action log.
					if (attacker.ActionLogList.Count > 1)
					{
						if (MathUtils.Random.Next(0, 100) < skillData.n_TRIGGER_RATE)
						{
							if (skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)  //原地加成
							{
								totalBonus += skillData.n_EFFECT_X - 100;
								extraAttack = true;
							}
						}
					}
				}
			}
		}
		
		// Passive bonuses add before scaling: two passives of 130 and 150 give 80, so the damage
		// is multiplied by 1.8.
		result.Damage *= (totalBonus + 100) / 100f;

		// The damage is truncated once, and the same integer is used for every hit and text below.
		int intDamage = (int)result.Damage;

		if (extraAttack)
		{
			operations.Add(new PlayFXToCharOperation(attacker.Side, attacker.Index, "PassiveFX"));
			//动画表现  操作添加 特效播放(攻击方/当前体，播放，闪亮)
		}
		
		//攻击动作
		operations.Add(new AttackEnemyOperation(attacker.Index));
		operations.Add(new ShootPlayOperation(BaseUnit.SIDE.ALLY, attacker.Index, BaseUnit.SIDE.ENEMY, defender.Index, 0.2f));
		
		// On absorb, the enemy shows a heal number and no hit operation is queued.
		if (result.Effect == DamageResult.DAMAGE_EFFECT.ABSORB)  //如果是攻击吸收（反弹），回血
		{
			operations.Add(new DamageTextOperation(defender.Index, DamageTextOperation.TEXT_TYPE.HEAL, 
				intDamage, result.Effect));
		}
		else //正常伤害
		{
			operations.Add(new EnemyHitOperation(defender.Index, intDamage));
			operations.Add(new DamageTextOperation(defender.Index, DamageTextOperation.TEXT_TYPE.DAMAGE, 
				intDamage, result.Effect));
		}
		
		//伤害反弹
		if (attacker.GetBuff(BuffType.DAMAGE_BACK) != null && intDamage > 0)
		{
			operations.Add(new PlayerHitOperation(intDamage, attacker.Element));
			operations.Add(new DamageTextOperation(0, DamageTextOperation.TEXT_TYPE.DAMAGE,
				intDamage, DamageResult.DAMAGE_EFFECT.NONE));
		}
		
		//额外伤害技
		if (extraPassive.Count > 0)
		{
			operations.Add(new PassiveSkillOperation(attacker, extraPassive));
		}
		//最后，检查战斗是否结束
		operations.Add(new DetectFightEndOperation());

		queue.Enqueue(new SequentialOperationChain(operations));
	}
}
