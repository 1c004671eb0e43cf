/*
 * Damage and heal math as a pipeline: each DamageBase step holds the shared DamageCalculator and
 * adjusts its value, recover and damageEffect in Calculate. Each public calculator method picks a
 * fixed list of steps, and Run executes them in order, then packs the three fields into a
 * DamageResult, so step order shapes the result.
 */
using Veltetor.CSAGA.ConstData;

public abstract class DamageBase
{
	protected DamageCalculator Calculator;

	protected DamageBase()
	{
	}

	protected DamageBase(DamageCalculator cal)
	{
		Calculator = cal;
	}

	public virtual void Calculate()
	{
	}
}

public class DamageCalculator
{
	public Skill skillData;
	public BaseUnit attacker;
	public BaseUnit defender;
	public int actionLv;
	public float value;
	public float recover;
	public DamageResult.DAMAGE_EFFECT damageEffect = DamageResult.DAMAGE_EFFECT.NONE;

	/// <summary>
	/// Fields start at zero and NONE and Run never resets them, so a second call on one instance
	/// starts from the previous call's value.
	/// </summary>
	public DamageCalculator(Skill skillData, BaseUnit attacker, BaseUnit defender, int actionLv)
	{
		this.skillData = skillData;
		this.attacker = attacker;
		this.defender = defender;
		this.actionLv = actionLv;
	}

	private BaseUnit.ELEMENT SkillElement()
	{
		// A positive n_EFFECT_Y on the skill overrides the attacker's element; zero or less keeps
		// the attacker's own.
		if (skillData.n_EFFECT_Y > 0)
		{
			return (BaseUnit.ELEMENT)skillData.n_EFFECT_Y;
		}
		return attacker.Element;
	}

	private DamageResult Run(params DamageBase[] steps)
	{
		for (int i = 0; i < steps.Length; i++)
		{
			steps[i].Calculate();
		}
		return new DamageResult(value, recover, damageEffect);
	}

	public DamageResult NormalAttack()
	{
		return Run(new OriginATK(this), new ElementEffect(this, attacker.Element), new CounterBonus(this), new Critical(this),
			new AttackBuff(this), new DefenseBuff(this, attacker.Element),
			new TriggerLSkillEffect(this, TriggerLSkillEffect.TYPE.ATTACK, attacker.Index), new ChainEffect(this));
	}

	public DamageResult NormalHeal()
	{
		// The heal effect is set before the steps run, so the steps can read or change it.
		damageEffect = DamageResult.DAMAGE_EFFECT.HEAL;
		return Run(new OriginREV(this), new HealDebuff(this), new TriggerLSkillEffect(this, TriggerLSkillEffect.TYPE.HEAL, attacker.Index));
	}

	public DamageResult AttackSkill()
	{
		BaseUnit.ELEMENT element = SkillElement();
		return Run(new OriginATK(this), new SkillBonusEffect(this), new ElementEffect(this, element), new AttackBuff(this),
			new DefenseBuff(this, element), new LeaderSkillDefense(this, element), new ChainEffect(this), new RecoverHPAfterAttack(this));
	}

	public DamageResult HealSkill()
	{
		damageEffect = DamageResult.DAMAGE_EFFECT.HEAL;
		return Run(new OriginREV(this), new SkillBonusEffect(this), new HealerHPBonus(this), new HealDebuff(this));
	}

	public DamageResult GravityAttack()
	{
		return Run(new TargetHPBonus(this, skillData.n_EFFECT_X), new TargetMaxHPBonus(this, skillData.n_EFFECT_Z), new TargetCDBonus(this),
			new DefenseBuff(this, attacker.Element));
	}

	public DamageResult EnemyAttack()
	{
		return Run(new OriginATK(this), new AttackBuff(this), new DefenseBuff(this, attacker.Element), new LeaderSkillDefense(this, attacker.Element));
	}

	public DamageResult EnemyHeal()
	{
		damageEffect = DamageResult.DAMAGE_EFFECT.HEAL;
		return Run(new OriginREV(this), new HealDebuff(this));
	}

	public DamageResult OverHealAttack(int overHeal, int multip)
	{
		// The over-heal is scaled by a percentage before the steps: 300 over-heal with multip 150
		// gives 45000 / 100f = 450.
		value = overHeal * multip / 100f;
		return Run(new ElementEffect(this, attacker.Element), new DefenseBuff(this, attacker.Element));
	}
}
