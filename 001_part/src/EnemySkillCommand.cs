/*
 * Turns an enemy's skill into a queued sequence of operations. Execute queues the talk and an
 * optional cut-in. It then walks the skill's n_SKILL_LINK chain, calling SkillBehavior once per
 * linked skill. SkillBehavior adds the effect's operations and any status buff, using GetTargets
 * to pick and filter the units. Death and pre-attack triggers add a forced death or a fight start
 * before the final end check.
 */
using UnityEngine;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public class EnemySkillCommand : IFightCommand
{
	/// <summary>
	/// NONE is a normal skill, PRE_ATTACK an opening skill and DEATH a skill cast on death. Any
	/// trigger other than NONE suppresses the cut-in and is passed to the talk operation as true.
	/// </summary>
	public enum TRIGGER
	{
		NONE,
		PRE_ATTACK,
		DEATH,
	}

	private FightEnemy attacker;
	private int SkillID;
	private TRIGGER Trigger;
	/// <summary>
	/// When true with PRE_ATTACK, Execute appends FightStartOperation after the skill chain.
	/// </summary>
	private bool goWhenEnd;
	/// <summary>
	/// Set only by the PVP constructor; it suppresses the cut-in.
	/// </summary>
	private bool isPVP;

	public EnemySkillCommand (FightEnemy unit, int skillId)
	{
		attacker = unit;
		SkillID = skillId;
		Trigger = TRIGGER.NONE;
		goWhenEnd = false;
		isPVP = false;
	}

	public EnemySkillCommand (FightEnemy unit, int skillId, bool pvp)
	{
		attacker = unit;
		SkillID = skillId;
		Trigger = TRIGGER.NONE;
		goWhenEnd = false;
		isPVP = pvp;
	}

	/// <summary>
	/// The triggered constructor always leaves isPVP false.
	/// </summary>
	public EnemySkillCommand (FightEnemy unit, int skillId, TRIGGER trigger, bool finalPreAttack)
	{
		attacker = unit;
		SkillID = skillId;
		Trigger = trigger;
		goWhenEnd = finalPreAttack;
		isPVP = false;
	}

	/// <summary>
	/// Appends the operations for one skill to lstAction and returns its n_SKILL_LINK. Execute uses
	/// that value as the id of the next skill in the chain; 0 or less ends the chain.
	/// </summary>
	private int SkillBehavior (List<IOperation> lstAction, Skill skillData)
	{
		switch (skillData.n_EFFECT) {
		case (int)Skill.EFFECT_TYPE.ATTACK:
		case (int)Skill.EFFECT_TYPE.GRAVITY:
			{
				// The attack animation is queued on its own first, so the shot, the hit and the
				// damage text run together after it. Damage is computed with a null target and a
				// factor of 1.
				lstAction.Add (new AttackPlayerOperation (attacker.Index));
				List<IOperation> lstParallelAction = new List<IOperation> ();
				BaseUnit.ELEMENT effectElement = attacker.Element;
				DamageCalculator damageCalculator = new DamageCalculator (skillData, attacker, null, 1);
				DamageResult damageResult;
				if (skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.GRAVITY) {
					damageResult = damageCalculator.GravityAttack ();
				} else {
					damageResult = damageCalculator.AttackSkill ();
					// Only the ATTACK effect can override the element, and only when n_EFFECT_Y is
					// positive. GRAVITY always uses the attacker's element.
					if (skillData.n_EFFECT_Y > 0) {
						effectElement = (BaseUnit.ELEMENT)skillData.n_EFFECT_Y;
					}
				}
				// The cast truncates the damage toward zero, for example 123.9 becomes 123.
				int damageToPlayer = (int)damageResult.Damage;
				lstParallelAction.Add (new ShootPlayOperation (BaseUnit.SIDE.ENEMY, attacker.Index, BaseUnit.SIDE.ALLY, 0, 0.2f));
				lstParallelAction.Add (new PlayerHitOperation (damageToPlayer, effectElement));
				lstParallelAction.Add (new DamageTextOperation (0, DamageTextOperation.TEXT_TYPE.DAMAGE, damageToPlayer, damageResult.Effect));
				lstAction.Add (new ParallelOperationChain (lstParallelAction));
				break;
			}
		case (int)Skill.EFFECT_TYPE.HEAL:
			{
				List<BaseUnit> targets = GetTargets (skillData);
				List<IOperation> lstParallelAction = new List<IOperation> ();
				for (int i = 0; i < targets.Count; i++) {
					BaseUnit target = targets [i];
					DamageCalculator damageCalculator = new DamageCalculator (skillData, attacker, target, 1);
					DamageResult healResult = damageCalculator.HealSkill ();
					int healValue = (int)healResult.Damage;
					lstParallelAction.Add (new DamageTextOperation (target.Index, DamageTextOperation.TEXT_TYPE.HEAL, healValue, healResult.Effect));
				}
				// With no targets left after filtering, no empty parallel chain is added.
				if (lstParallelAction.Count > 0) {
					lstAction.Add (new ParallelOperationChain (lstParallelAction));
				}
				break;
			}
		case (int)Skill.EFFECT_TYPE.CHANGE_BOARD:
			lstAction.Add (new ChangeBoardOperation (skillData.n_EFFECT_X, skillData.n_EFFECT_Y, skillData.n_TARGET_TYPE, attacker.Index));
			break;
		case (int)Skill.EFFECT_TYPE.LEVEL_UP:
			lstAction.Add (new ItemLvUpOperation (skillData.n_EFFECT_X, skillData.n_EFFECT_Y, skillData.n_TARGET_TYPE, attacker.Index));
			break;
		case (int)Skill.EFFECT_TYPE.LOCK:
			lstAction.Add (new LockItemOperation (skillData.n_EFFECT_X, skillData.n_TARGET_TYPE, attacker.Index));
			break;
		case (int)Skill.EFFECT_TYPE.ACTION_INC:
			{
				// 缩短CD
				float cdToShort = skillData.n_EFFECT_X / 100f;
				List<BaseUnit> targets = GetTargets(skillData);
				for(int i = 0; i < targets.Count; i++)
				{
					BaseUnit target = targets[i];
					if (target.Side == BaseUnit.SIDE.ENEMY)
					{
						lstAction.Add (new AddActionOperation (target.Index, cdToShort));
					}
				}

				break;
			}
		case (int)Skill.EFFECT_TYPE.CD_INC: {
				// 增加CD
				float cdToAdd = skillData.n_EFFECT_X;
				List<BaseUnit> targets = GetTargets (skillData);
				for (int i = 0; i < targets.Count; i++) {
					BaseUnit target = targets [i];
					if (target.Side == BaseUnit.SIDE.ENEMY) {
						lstAction.Add (new AddCDTimeOperation (target.Index, cdToAdd));
					}
				}
				
				break;
			}
		case (int)Skill.EFFECT_TYPE.BIND_BOARD:
			lstAction.Add (new BindItemOperation (skillData.n_EFFECT_X, skillData.n_TARGET_TYPE, attacker.Index));
			break;
		// Effect 14 queues a QTEShieldOperation. In Execute the same value also forces the skill
		// chain to stop after this skill.
		case 14:
			lstAction.Add (new QTEShieldOperation (skillData));
			break;
		}

		// Buff			
		if (skillData.n_STATUS_TARGET == (int)Skill.STATUS_TARGET.ONLY_SELF) {
			// The status roll succeeds when Next(0,100) is below n_STATUS_RATE. A rate of 0 never
			// applies the buff.
			if (MathUtils.Random.Next (0, 100) < skillData.n_STATUS_RATE) {
				Buff buff = new Buff (skillData.n_STATUS_TYPE, skillData.n_STATUS_X, skillData.n_STATUS_Y, skillData.n_STATUS_Z, skillData.n_DURATION);
				lstAction.Add (new AddBuffOperation (attacker.Side, attacker.Index, buff));
			}
		} else {
			List<BaseUnit> targets = GetTargets (skillData);
			// A group buff makes one roll and one buff at index 0 on the first target's side. It
			// is skipped when no target survives the filters.
			if (FightManager.Instance.GroupBuffList.Contains (skillData.n_STATUS_TYPE)) {
				if (targets.Count > 0) {
					if (MathUtils.Random.Next (0, 100) < skillData.n_STATUS_RATE) {
						Buff buff = new Buff (skillData.n_STATUS_TYPE, skillData.n_STATUS_X, skillData.n_STATUS_Y, skillData.n_STATUS_Z, skillData.n_DURATION);
						lstAction.Add (new AddBuffOperation (targets [0].Side, 0, buff));
					}
				}
			} else{
				// Every other buff rolls separately for each target, so some targets can get it
				// while others miss.
				List<IOperation> lstParallelAction = new List<IOperation> ();
				for (int i = 0; i < targets.Count; i++) {
					BaseUnit target = targets [i];
					if (MathUtils.Random.Next (0, 100) < skillData.n_STATUS_RATE) {
						Buff buff = new Buff (skillData.n_STATUS_TYPE, skillData.n_STATUS_X, skillData.n_STATUS_Y, skillData.n_STATUS_Z, skillData.n_DURATION);
						lstParallelAction.Add (new AddBuffOperation (target.Side, target.Index, buff));
					}
				}
				if (lstParallelAction.Count > 0) {
					lstAction.Add (new ParallelOperationChain (lstParallelAction));
				}
			}
		}
		
		return skillData.n_SKILL_LINK;
	}

	/// <summary>
	/// Builds the candidate list from n_TARGET, then n_TARGET_TYPE, and then keeps only the units
	/// that match both bitmask filters. The attacker's ENEMY side is opposite the player's ALLY
	/// side, so ENEMY targeting picks ALLY units.
	/// </summary>
	private List<BaseUnit> GetTargets (Skill skillData)
	{
		List<BaseUnit> targets = new List<BaseUnit> ();
		if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.SELF) {
			targets.Add (attacker);
			return targets;
		} else if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.OTHER) {
			//自身以外
			targets = FightManager.Instance.GetAllBaseBySide(BaseUnit.SIDE.ENEMY, false);
			targets.Remove(attacker);
		} else {
			switch (skillData.n_TARGET_TYPE) {
			case (int)Skill.TARGET_RANGE.SINGLE:
				if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.ENEMY) {
					targets.Add (FightManager.Instance.GetUnit (1));
				} else {
					targets.Add (attacker);
				}
				break;
			case (int)Skill.TARGET_RANGE.ALL:
				if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.ENEMY) {
					targets = FightManager.Instance.GetAllBaseBySide (BaseUnit.SIDE.ALLY, false);
				} else {
					targets = FightManager.Instance.GetAllBaseBySide (BaseUnit.SIDE.ENEMY, true);
				}
				break;
			default:
				// AllyEnemy随机多个
				if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.ENEMY) {
					targets = FightManager.Instance.GetAllBaseBySide (BaseUnit.SIDE.ALLY, false);
				} else {
					targets = FightManager.Instance.GetAllBaseBySide (BaseUnit.SIDE.ENEMY, true);
				}
				// For values 11 to 19, the ones digit caps the number of targets. Example: 13 with
				// 5 candidates shuffles the list, removes indices 4 and 3, and keeps 3 random
				// units. With 3 or fewer candidates all of them stay.
				if (skillData.n_TARGET_TYPE > 10 && skillData.n_TARGET_TYPE < 20) {
					//攻击几个敌人
					int maxEnemy = skillData.n_TARGET_TYPE % 10;
					
					int currentEnemy = targets.Count;
					if (maxEnemy < currentEnemy) {
						MathUtils.Shuffle (targets);
						for (int e = currentEnemy - 1; e >= maxEnemy; e--) {
							targets.RemoveAt (e);
						}
					}
				}
				break;
			}
		}
		List<BaseUnit> ret = new List<BaseUnit> ();
		for (int i = 0; i < targets.Count; i++) {
			BaseUnit u = targets [i];
			// A zero mask means no filter. Otherwise any shared bit passes: n_TARGET_X 5 (binary
			// 101) keeps units whose element value has bit 0 or bit 2 set.
			if (skillData.n_TARGET_X == 0 || (((int)u.Element) & skillData.n_TARGET_X) != 0) {
				if (skillData.n_TARGET_Y == 0 || (u.Type & skillData.n_TARGET_Y) != 0) {
					ret.Add (u);
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Builds the whole turn as one sequential chain and enqueues it on a fresh queue registered
	/// with the fight manager.
	/// </summary>
	public void Execute ()
	{
		Skill skillData = ConstData.Tables.Skill [SkillID];
		if (skillData == null) {
			return;
		}
		LiveOperationQueue queue = new LiveOperationQueue ();
		FightManager.Instance.ManageQueue (queue);
		List<IOperation> lstAction = new List<IOperation> ();

		if (Trigger == TRIGGER.DEATH) {
			// This must run before the talk operation is built, so a death skill speaks its death
			// line.
			attacker.TalkID = attacker.deathTalkID;
		}
		lstAction.Add (new EnemyTalkOperation (attacker,Trigger!=TRIGGER.NONE));
		// The cut-in plays only for a non-PVP, untriggered skill with n_CD above 0.
		if (!isPVP && Trigger == TRIGGER.NONE && skillData.n_CD > 0) { // PVP和特殊技能不转场
			lstAction.Add (new CutInOperation (attacker,SkillID));
		}
		// Each pass adds 1 to count and the loop breaks once count passes 10, so at most 11 linked
		// skills run. Effect 14 adds 10 more. Example: as the first skill, count goes 10 and then
		// 11, and the loop stops after that one skill.
		int count = 0;
		int nextSkill = skillData.n_ID;
		while (nextSkill > 0) {
			// 增加施放QTE计数
			if (skillData.n_EFFECT==14)
				count += 10;
			nextSkill = SkillBehavior (lstAction, skillData);
			skillData = ConstData.Tables.Skill [nextSkill];
			count++;
			if (count > 10) {
				break;
			}
		}

		if (Trigger == TRIGGER.DEATH) {
			lstAction.Add (new EnemyForceDeadOperation (attacker.Index));
		}
		// && binds tighter than ||, so this reads as (PRE_ATTACK and goWhenEnd) or DEATH.
		if (Trigger == TRIGGER.PRE_ATTACK && goWhenEnd || Trigger == TRIGGER.DEATH) {
			lstAction.Add (new FightStartOperation ());
		}
		lstAction.Add (new DetectFightEndOperation ());
		queue.Enqueue (new SequentialOperationChain (lstAction));
	}
}
