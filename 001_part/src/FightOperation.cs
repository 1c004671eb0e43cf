/*
 * Fight steps run as queued operations: Execute runs the subclass's Step at once, then schedules
 * OperationComplete after duration seconds, or through the DelayInvoke overload without a delay.
 * Each subclass keeps its arguments from the constructor and in Step calls into the FightManager
 * singleton or its play manager's dashboard, so effects land when the operation executes, not when
 * it is built.
 */
using System.Collections.Generic;
using Veltetor.CSAGA.ConstData;

public abstract class FightOperation : OperationBase
{
	/// <summary>
	/// Zero or less completes without a timed wait.
	/// </summary>
	protected float duration;

	protected FightManager Fight
	{
		get { return FightManager.Instance; }
	}

	public override void Execute()
	{
		Step();
		if (duration > 0)
			Coroutine.DelayInvoke(OperationComplete, duration);
		else
			Coroutine.DelayInvoke(OperationComplete);
	}

	protected virtual void Step()
	{
	}
}

public class DamageTextOperation : FightOperation
{
	public enum TEXT_TYPE
	{
		DAMAGE,
		HEAL,
	}

	int index;
	TEXT_TYPE type;
	int value;

	// a heal text also heals: index 0 is the player's team, others the enemy at that index
	public DamageTextOperation(int index, TEXT_TYPE type, int value, DamageResult.DAMAGE_EFFECT effect)
	{
		this.index = index;
		this.type = type;
		this.value = value;
	}

	protected override void Step()
	{
		if (type != TEXT_TYPE.HEAL)
			return;
		if (index == 0)
		{
			Fight.AddHp(value);
			// Only a player heal redraws the team HP display.
			Fight.playManager.UpdateHP();
		}
		else if (Fight.GetEnemy(index) != null)
		{
			Fight.GetEnemy(index).AddHp(value);
		}
	}
}

public class DetectFightEndOperation : FightOperation
{
	protected override void Step()
	{
		Fight.DetectFightEnd();
	}
}

public class AddActionOperation : FightOperation
{
	int index;
	float amount;

	public AddActionOperation(int index, float amount)
	{
		this.index = index;
		this.amount = amount;
	}

	protected override void Step()
	{
		// Feeds the column's active-skill gauge; a full gauge turns an item Active.
		Fight.playManager.dashBoard.AddAction(index, amount);
	}
}

public class AddCDTimeOperation : FightOperation
{
	int index;
	float time;

	public AddCDTimeOperation(int index, float time)
	{
		this.index = index;
		this.time = time;
	}

	protected override void Step()
	{
		// Goes to the same DashBoard gauge, with time used as the amount.
		Fight.playManager.dashBoard.AddAction(index, time);
	}
}

public class AddBuffOperation : FightOperation
{
	BaseUnit.SIDE side;
	int index;
	Buff buff;

	public AddBuffOperation(BaseUnit.SIDE side, int index, Buff buff)
	{
		this.side = side;
		this.index = index;
		this.buff = buff;
	}

	protected override void Step()
	{
		// Ally buffs first pass ResistDebuff and are not added when it returns true; enemy buffs
		// are added directly.
		if (side == BaseUnit.SIDE.ALLY && Fight.ResistDebuff(index, buff.BuffID))
			return;
		Fight.AddBuff(side, index, buff);
	}
}

public class AddChainOperation : FightOperation
{
	int count;

	public AddChainOperation(int count)
	{
		this.count = count;
	}

	protected override void Step()
	{
		// Adds count chain links at once, where an item use adds via the no-argument ChainAdd.
		Fight.ChainAdd(count);
	}
}

public class AttackEnemyOperation : FightOperation
{
	public AttackEnemyOperation(int attackerIndex)
	{
	}
}

public class AttackPlayerOperation : FightOperation
{
	public AttackPlayerOperation(int enemyIndex)
	{
	}
}

public class BindItemOperation : FightOperation
{
	int type;
	int range;
	int index;

	public BindItemOperation(int type, int range, int index)
	{
		this.type = type;
		this.range = range;
		this.index = index;
	}

	protected override void Step()
	{
		// Each matching item locks for five seconds, counted down by DashBoard.Tick.
		Fight.playManager.dashBoard.LockItems(type, range, index);
	}
}

/// <summary>
/// Behaves exactly as BindItemOperation.
/// </summary>
public class LockItemOperation : BindItemOperation
{
	public LockItemOperation(int type, int range, int index) : base(type, range, index)
	{
	}
}

public class ChangeBoardOperation : FightOperation
{
	int from;
	int to;
	int range;
	int index;

	public ChangeBoardOperation(int from, int to, int range, int index)
	{
		this.from = from;
		this.to = to;
		this.range = range;
		this.index = index;
	}

	protected override void Step()
	{
		// From 0 matches any type; to is cast to ACT_TYPE unchanged.
		Fight.playManager.dashBoard.ChangeItems(from, to, range, index);
	}
}

public class ItemLvUpOperation : FightOperation
{
	int type;
	int add;
	int range;
	int index;

	public ItemLvUpOperation(int type, int add, int range, int index)
	{
		this.type = type;
		this.add = add;
		this.range = range;
		this.index = index;
	}

	protected override void Step()
	{
		Fight.playManager.dashBoard.LevelUpItems(type, add, range, index);
	}
}

public class CureStunOperation : FightOperation
{
	BaseUnit.SIDE side;
	int index;
	int seconds;

	public CureStunOperation(BaseUnit.SIDE side, int index, int seconds)
	{
		this.side = side;
		this.index = index;
		this.seconds = seconds;
	}

	protected override void Step()
	{
		// Side picks the ally unit or the enemy at the index; buff icons refresh only when
		// CureStun returns true.
		BaseUnit unit = side == BaseUnit.SIDE.ALLY ? (BaseUnit)Fight.GetUnit(index) : Fight.GetEnemy(index);
		if (unit != null && unit.CureStun(seconds))
			Fight.playManager.UpdateBuffIconByChar(side, index);
	}
}

public class CutInOperation : FightOperation
{
	public CutInOperation(BaseUnit unit, int skillId)
	{
	}
}

public class EnemyCDOperation : FightOperation
{
	int index;
	int cd;

	public EnemyCDOperation(int index, int cd)
	{
		this.index = index;
		this.cd = cd;
	}

	protected override void Step()
	{
		Fight.playManager.SetEnemyCD(index, cd);
	}
}

public class EnemyForceDeadOperation : FightOperation
{
	int index;

	public EnemyForceDeadOperation(int index)
	{
		this.index = index;
	}

	protected override void Step()
	{
		FightEnemy enemy = Fight.GetEnemy(index);
		// Adding minus the current Hp leaves the enemy at zero.
		enemy.AddHp(-enemy.Hp);
	}
}

public class EnemyHitOperation : FightOperation
{
	int index;
	int damage;

	public EnemyHitOperation(int index, int damage)
	{
		this.index = index;
		this.damage = damage;
	}

	protected override void Step()
	{
		FightEnemy enemy = Fight.GetEnemy(index);
		// Hits on a missing or dead enemy are dropped before counting toward MaxOutput.
		if (enemy == null || enemy.LifeStatus == FightEnemy.LIFE_STATUS.DEAD)
			return;
		if (damage > Fight.MaxOutput)
			Fight.MaxOutput = damage;
		// A lethal hit on an enemy with an unused death skill leaves it at 1 HP instead, so Hp 50
		// hit for 80 ends at 1; the fight stops, the death skill is sent, and the flag allows this
		// once.
		if (damage >= enemy.Hp && enemy.deathSkillID > 0 && !enemy.deathSkillPass)
		{
			enemy.deathSkillPass = true;
			enemy.AddHp(1 - enemy.Hp);
			Fight.playManager.FightStop();
			Fight.SendCommand(new EnemySkillCommand(enemy, enemy.deathSkillID, EnemySkillCommand.TRIGGER.DEATH, true));
			return;
		}
		enemy.AddHp(-damage);
		// In QTE mode a kill clears the QTE unless a QTE shield was raised.
		if (Fight.QTEMode && enemy.LifeStatus == FightEnemy.LIFE_STATUS.DEAD)
			Fight.QTEClear = !Fight.QTEShield;
	}
}

public class EnemyTalkOperation : FightOperation
{
	public EnemyTalkOperation(FightEnemy enemy, bool flag)
	{
	}
}

public class FightStartOperation : FightOperation
{
	protected override void Step()
	{
		Fight.playManager.FightStart(false);
	}
}

public class PassiveSkillOperation : FightOperation
{
	FightUnit unit;
	List<Skill> skills;

	public PassiveSkillOperation(FightUnit unit, List<Skill> skills)
	{
		this.unit = unit;
		this.skills = skills;
	}

	protected override void Step()
	{
		Fight.PassiveSkill(unit, skills);
	}
}

public class PlayFXToCharOperation : FightOperation
{
	public PlayFXToCharOperation(BaseUnit.SIDE side, int index, string fx)
	{
	}
}

public class PlayerHitOperation : FightOperation
{
	int damage;
	BaseUnit.ELEMENT element;

	public PlayerHitOperation(int damage, BaseUnit.ELEMENT element)
	{
		this.damage = damage;
		this.element = element;
	}

	protected override void Step()
	{
		// Damage comes off the shared team HP, then the display updates and PLAYER_HIT passives
		// fire with the hit's element.
		Fight.AddHp(-damage);
		Fight.playManager.UpdateHP();
		Fight.TriggerPassiveSkill(FightManager.PASSIVE_TRIGGER.PLAYER_HIT, element);
	}
}

public class QTEShieldOperation : FightOperation
{
	public QTEShieldOperation(Skill skill)
	{
	}

	protected override void Step()
	{
		// With the shield up, a later QTE kill leaves the QTE not cleared.
		Fight.QTEShield = true;
	}
}

public class ShootPlayOperation : FightOperation
{
	public ShootPlayOperation(BaseUnit.SIDE from, int fromIndex, BaseUnit.SIDE to, int toIndex, float duration)
	{
		// Only the duration is kept; Execute waits that long before completing.
		this.duration = duration;
	}
}

public class TriggerSkillOperation : FightOperation
{
	FightManager.PASSIVE_TRIGGER trigger;

	public TriggerSkillOperation(FightManager.PASSIVE_TRIGGER trigger)
	{
		this.trigger = trigger;
	}

	protected override void Step()
	{
		Fight.TriggerPassiveSkill(trigger);
	}
}

public class UpdateTotalHPOperation : FightOperation
{
	protected override void Step()
	{
		Fight.playManager.UpdateHP();
	}
}
