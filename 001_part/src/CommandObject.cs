/*
 * Turns fight actions into queued, ordered presentation operations: player heals, skill chains,
 * power-ups, poison, and enemy attack, idle or heal. Each Execute creates a LiveOperationQueue and
 * registers it with FightManager.Instance.ManageQueue first. It then collects IOperation objects
 * in play order and enqueues them as one SequentialOperationChain. Heal and damage numbers come
 * from DamageCalculator, and passive and leader skills adjust them after random rolls against
 * their trigger rates. Most commands end their chain with DetectFightEndOperation, but
 * CharPowerUpCommand and EnemyIdleCommand do not.
 */
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA.ConstData;

/// <summary>
/// Heals the party for an action of a given level and trigger type, then applies passive bonuses.
/// When matching leader skills give a multiplier, any heal beyond missing HP is turned into an
/// attack on the current target.
/// </summary>
public class CharHealCommand : IFightCommand
{
    /// <summary>
    /// The acting unit; its element, type and passive list decide which bonuses apply.
    /// </summary>
    private FightUnit attacker;
    /// <summary>
    /// Passed to DamageCalculator and checked against the packed level ranges of ACT_ITEM passives.
    /// </summary>
    private int ActionLV;
    /// <summary>
    /// Compared as a bit flag for ACT_ITEM passives and by exact equality for ACT_COMBO passives.
    /// </summary>
    private ActItem.ACT_TYPE TriggerType;

    public CharHealCommand(FightUnit unit, int lv, ActItem.ACT_TYPE type)
    {
        attacker = unit;
        ActionLV = lv;
        TriggerType = type;
    }

    public void Execute()
    {
        // The queue is registered with the manager before anything is built; the whole action list
        // is enqueued into it only at the end of Execute.
        LiveOperationQueue updates = new LiveOperationQueue();
        FightManager.Instance.ManageQueue(updates);
        List<IOperation> lstAction = new List<IOperation>();
        // Base heal, with no skill data and no target.
        DamageCalculator calculator = new DamageCalculator(null, attacker, null, ActionLV);
        DamageResult damage = calculator.NormalHeal();
        List<Skill> JITLeaderSkillList = FightManager.Instance.JITLeaderSkillList;
        // Sums n_EFFECT_X over leader skills triggered on ACTIVE_SKILL whose element mask and type
        // mask both match the attacker; a mask of 0 matches anything. For example, two matching
        // leaders with 50 and 30 give multip 80. The over-heal attack and ATTACK_HP passives are
        // used only when this sum is above 0.
        int multip = 0;
        for (int i = 0; i < JITLeaderSkillList.Count; i++)
        {
            Skill skillData = JITLeaderSkillList[i];
            if (skillData.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ACTIVE_SKILL)
            {
                if (skillData.n_TARGET_X == 0 || (skillData.n_TARGET_X & (int)attacker.Element) > 0)
                    if (skillData.n_TARGET_Y == 0 || (skillData.n_TARGET_Y & attacker.Type) > 0)
                    {
                        multip += skillData.n_EFFECT_X;
                    }
            }
        }
        List<Skill> lstPassive = new List<Skill>();
        // Current HP as a 0..100 percentage, e.g. HP 300 of MaxHP 1200 gives 25; HP_-windowed
        // passives compare against it.
        float percent = (float)FightManager.Instance.HP / FightManager.Instance.MaxHP * 100f;

        bool isFX = false;
        // Both bonuses collect percentage points above 100: an effect value of 130 adds 30.
        int healBonus = 0;
        float overHealBonus = 0;

        for (int i = 0; i < attacker.PassiveSkillList.Count; i++)
        {
            Skill skillData = attacker.PassiveSkillList[i];

            // HEAL_HP passives fire when percent lies inside [n_TRIGGER_X, n_TRIGGER_Y] inclusive
            // and the roll Next(0,100) is below the rate, so rate 100 always fires and 0 never
            // does. FX_OVERHEAL_BONUS raises only the heal; other effects are queued for
            // PassiveSkillOperation.
            if (skillData.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.HEAL_HP)
            {
                if (percent >= skillData.n_TRIGGER_X && percent <= skillData.n_TRIGGER_Y
                    && MathUtils.Random.Next(0, 100) < skillData.n_TRIGGER_RATE)
                {
                    if (skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)
                    {
                        healBonus += (skillData.n_EFFECT_Y - 100);
                        isFX = true;
                    }
                    else
                        lstPassive.Add(skillData);
                }
            }

            // n_TRIGGER_Y packs a level range: the tens digit is the minimum and the ones digit
            // the maximum, so 25 allows levels 2 to 5. The roll only happens if the earlier checks
            // pass, and only FX_OVERHEAL_BONUS effects count here.
            if (skillData.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ACT_ITEM)
            {
                if ((skillData.n_TRIGGER_X & (int)TriggerType) > 0
                    && ActionLV >= (int)(skillData.n_TRIGGER_Y / 10f) && ActionLV <= skillData.n_TRIGGER_Y % 10
                    && MathUtils.Random.Next(0, 100) < skillData.n_TRIGGER_RATE
                    && skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)
                {
                    healBonus += (skillData.n_EFFECT_Y - 100);
                    overHealBonus += (skillData.n_EFFECT_X - 100);
                    isFX = true;
                }
            }

            // Fires only when the trigger type matches exactly and the attacker already has more
            // than one logged action.
            if (skillData.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ACT_COMBO)
            {
                if (skillData.n_TRIGGER_X == (int)TriggerType
                    && attacker.ActionLogList.Count > 1
                    && MathUtils.Random.Next(0, 100) < skillData.n_TRIGGER_RATE
                    && skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)
                {
                    healBonus += (skillData.n_EFFECT_Y - 100);
                    overHealBonus += (skillData.n_EFFECT_X - 100);
                    isFX = true;
                }
            }

            // ATTACK_HP passives use the same HP window but matter only when an over-heal attack
            // can happen.
            if (multip > 0 && skillData.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ATTACK_HP)
            {
                if (percent >= skillData.n_TRIGGER_X && percent <= skillData.n_TRIGGER_Y
                    && MathUtils.Random.Next(0, 100) < skillData.n_TRIGGER_RATE)
                {
                    if (skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)
                    {
                        overHealBonus += (skillData.n_EFFECT_X - 100);
                        isFX = true;
                    }
                    else
                        lstPassive.Add(skillData);
                }
            }
        }
        // With healBonus 20 the heal is scaled by 1.2; the result is truncated to an int for
        // display and the over-heal maths.
        damage.Damage *= (healBonus + 100) / 100f;
        int add = (int)damage.Damage;

        if (isFX)
            lstAction.Add(new PlayFXToCharOperation(attacker.Side, attacker.Index, "PassiveFX"));
        // Index 0 is the player-side position, as in the other commands' player damage text.
        lstAction.Add(new DamageTextOperation(0, DamageTextOperation.TEXT_TYPE.HEAL, add, damage.Effect));

        if (multip > 0)
        {
            FightEnemy target = FightManager.Instance.GetTarget();
            // Over-heal is the heal minus HP missing from GetTotalHP. For example, add 500, total
            // 1000 and HP 800 give 300; an overHealBonus of 50 makes it 450. A zero or negative
            // result skips the attack.
            int overHeal = add - (FightManager.Instance.GetTotalHP() - FightManager.Instance.HP);
            overHeal = (int)(overHeal * (overHealBonus + 100) / 100f);

            if (target != null && overHeal > 0)
            {
                DamageCalculator DamageCal = new DamageCalculator(null, attacker, target, 0);
                damage = DamageCal.OverHealAttack(overHeal, multip);
                int apply = (int)damage.Damage;

                lstAction.Add(new AttackEnemyOperation(attacker.Index));
                lstAction.Add(new ShootPlayOperation(BaseUnit.SIDE.ALLY, attacker.Index, BaseUnit.SIDE.ENEMY, target.Index, 0.2f));
                // An ABSORB result shows as a heal on the enemy instead of a hit.
                if (damage.Effect == DamageResult.DAMAGE_EFFECT.ABSORB)
                    lstAction.Add(new DamageTextOperation(target.Index, DamageTextOperation.TEXT_TYPE.HEAL, apply, damage.Effect));
                else
                {
                    lstAction.Add(new EnemyHitOperation(target.Index, apply));
                    lstAction.Add(new DamageTextOperation(target.Index, DamageTextOperation.TEXT_TYPE.DAMAGE, apply, damage.Effect));
                }
            }
        }

        // Non-FX passives run after the visible heal and attack, and before the fight-end check.
        if (lstPassive.Count > 0)
            lstAction.Add(new PassiveSkillOperation(attacker, lstPassive));
        lstAction.Add(new DetectFightEndOperation());

        updates.Enqueue(new SequentialOperationChain(lstAction));
    }
}

/// <summary>
/// Runs a unit's active or power skill, following its n_SKILL_LINK chain, or runs a given list of
/// passive skills. Every skill is turned into operations by SkillBehavior.
/// </summary>
public class CharSkillCommand : IFightCommand
{
    private FightUnit attacker;
    /// <summary>
    /// True for the active skill; false selects PowerSkill in Execute.
    /// </summary>
    private bool isActiveSkill;
    private int ActionLV;
    private ActItem.ACT_TYPE TriggerType;

    /// <summary>
    /// Set only by the list constructor; it skips the passive-bonus gathering in SkillBehavior and
    /// the skill-link chain.
    /// </summary>
    private bool isPassiveSkill;
    private List<Skill> passiveSkillList;

    public CharSkillCommand(FightUnit unit, bool aSkill, int lv, ActItem.ACT_TYPE type)
    {
        attacker = unit;
        isActiveSkill = aSkill;
        ActionLV = lv;
        TriggerType = type;
        isPassiveSkill = false;
    }

    /// <summary>
    /// Passive mode fixes ActionLV at 1 for DamageCalculator; TriggerType is never checked because
    /// passive mode skips the trigger scan.
    /// </summary>
    public CharSkillCommand(FightUnit unit, List<Skill> lst)
    {
        attacker = unit;
        isActiveSkill = false;
        passiveSkillList = lst;
        isPassiveSkill = true;

        ActionLV = 1;
        TriggerType = ActItem.ACT_TYPE.Useless;
    }

    // 回傳nextID
    private int SkillBehavior(List<IOperation> lstAction, Skill skillData)
    {
        // Builds the operations for one skill into lstAction: first it gathers triggered passives,
        // then it switches on n_EFFECT. After that it applies DAMAGE_BACK, rolls the status buff
        // and queues leftover passives.
        int totalDamage = 0;
        BaseUnit.ELEMENT ElementType = attacker.Element;
        // Non-FX passives go to the plain lists and are run later as PassiveSkillOperation.
        // FX_OVERHEAL_BONUS passives go to the Percent lists and scale numbers. ACT-triggered FX
        // passives go to lstFX_CD.
        List<Skill> lstFXAttack = new List<Skill>();
        List<Skill> lstFXCure = new List<Skill>();
        List<Skill> lstFXPercentAttack = new List<Skill>();
        List<Skill> lstFXPercentCure = new List<Skill>();
        List<Skill> lstFX_CD = new List<Skill>();

        // Passives are scanned only for ATTACK or HEAL skills that are neither leader skills nor
        // run in passive mode, so other effects get no bonuses.
        if (!isPassiveSkill && skillData.n_TYPE != (int)Skill.TYPE.LEADER)
        {
            if (skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.ATTACK ||
                skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.HEAL)
            {

                // HP percentage, e.g. 600 of 1200 gives 50, checked against each passive's
                // inclusive window.
                float percent = (float)FightManager.Instance.HP / FightManager.Instance.MaxHP * 100f;

                for (int i = 0; i < attacker.PassiveSkillList.Count; i++)
                {
                    Skill skillData2 = attacker.PassiveSkillList[i];

                    if (skillData2.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.HEAL_HP)
                    {
                        if (percent >= skillData2.n_TRIGGER_X && percent <= skillData2.n_TRIGGER_Y
                            && MathUtils.Random.Next(0, 100) < skillData2.n_TRIGGER_RATE)
                        {
                            if (skillData2.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)
                                lstFXPercentCure.Add(skillData2);
                            else
                                lstFXCure.Add(skillData2);
                        }
                    }
                    if (skillData2.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ATTACK_HP)
                    {
                        if (percent >= skillData2.n_TRIGGER_X && percent <= skillData2.n_TRIGGER_Y
                            && MathUtils.Random.Next(0, 100) < skillData2.n_TRIGGER_RATE)
                        {
                            if (skillData2.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)
                                lstFXPercentAttack.Add(skillData2);
                            else
                                lstFXAttack.Add(skillData2);
                        }
                    }

                    // ACT_ITEM and ACT_COMBO triggers apply only to the power skill, not the
                    // active skill; the level packing matches CharHealCommand (tens digit minimum,
                    // ones digit maximum).
                    if (!isActiveSkill)
                    {
                        if (skillData2.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ACT_ITEM)
                        {
                            if ((skillData2.n_TRIGGER_X & (int)TriggerType) > 0
                                && ActionLV >= (int)(skillData2.n_TRIGGER_Y / 10f) && ActionLV <= skillData2.n_TRIGGER_Y % 10
                                && MathUtils.Random.Next(0, 100) < skillData2.n_TRIGGER_RATE
                                && skillData2.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)
                            {
                                lstFX_CD.Add(skillData2);
                            }
                        }

                        if (skillData2.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ACT_COMBO)
                        {
                            if (skillData2.n_TRIGGER_X == (int)TriggerType
                                && attacker.ActionLogList.Count > 1
                                && MathUtils.Random.Next(0, 100) < skillData2.n_TRIGGER_RATE
                                && skillData2.n_EFFECT == (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS)
                            {
                                lstFX_CD.Add(skillData2);
                            }
                        }
                    }

                }
            }
        }

        List<Skill> lstPassive = new List<Skill>();
        // lstFX starts with the ACT-triggered bonuses, so they feed both the attack and the heal
        // branch.
        List<Skill> lstFX = new List<Skill>(lstFX_CD);

        // Fetched once and shared by the SINGLE attack target and the over-heal attack.
        FightEnemy target = FightManager.Instance.GetTarget();

        switch (skillData.n_EFFECT)
        {
            case (int)Skill.EFFECT_TYPE.ATTACK:
            case (int)Skill.EFFECT_TYPE.GRAVITY:
                lstAction.Add(new AttackEnemyOperation(attacker.Index));

                List<FightEnemy> targetList = new List<FightEnemy>();
                // Only enemy-targeted skills with SINGLE or ALL range fill the list; otherwise no
                // enemy is hit and totalDamage stays 0.
                if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.ENEMY)
                {
                    switch (skillData.n_TARGET_TYPE)
                    {
                        case (int)Skill.TARGET_RANGE.SINGLE:
                            targetList.Add(target);
                            break;
                        case (int)Skill.TARGET_RANGE.ALL:
                            targetList = FightManager.Instance.GetAllEnemy(true);
                            break;
                    }
                }

                lstFX.AddRange(lstFXPercentAttack);
                lstPassive.AddRange(lstFXAttack);

                // The FX plays when any target is listed, even if that target is later skipped as
                // dead or null.
                if (lstFX.Count > 0 && targetList.Count > 0)
                    lstAction.Add(new PlayFXToCharOperation(attacker.Side, attacker.Index, "PassiveFX"));

                List<IOperation> parallelOps = new List<IOperation>();
                for (int i = 0; i < targetList.Count; i++)
                {
                    FightEnemy tempEnemy = targetList[i];
                    // Null or non-living enemies are skipped, so a SINGLE skill on a missing
                    // target produces no hit.
                    if (tempEnemy == null || tempEnemy.LifeStatus != FightEnemy.LIFE_STATUS.LIVE)
                        continue;
                    DamageCalculator DamageCal = new DamageCalculator(skillData, attacker, tempEnemy, ActionLV);
                    DamageResult damage;
                    // Gravity damage gets no FX bonus and keeps the attacker's element for
                    // DAMAGE_BACK.
                    if (skillData.n_EFFECT == (int)Skill.EFFECT_TYPE.GRAVITY)
                        damage = DamageCal.GravityAttack();
                    else
                    {
                        damage = DamageCal.AttackSkill();

                        // A positive n_EFFECT_Y overrides the element used later for the
                        // DAMAGE_BACK hit.
                        if (skillData.n_EFFECT_Y > 0)
                            ElementType = (BaseUnit.ELEMENT)skillData.n_EFFECT_Y;

                        // Attack bonuses use n_EFFECT_X: two FX passives with 130 and 120 give 50,
                        // so damage is scaled by 1.5. The sum is recomputed for each target but is
                        // the same every time.
                        int aBonus = 0;
                        for (int r = 0; r < lstFX.Count; r++)
                        {
                            Skill temp = lstFX[r];
                            aBonus += (temp.n_EFFECT_X - 100);
                        }
                        damage.Damage *= (aBonus + 100) / 100f;
                    }

                    int apply = (int)damage.Damage;
                    // Sums truncated damage over all targets for the DAMAGE_BACK step.
                    totalDamage += apply;

                    // Each target gets its own shoot/hit/text chain; all target chains play in
                    // parallel.
                    List<IOperation> sequenceOps = new List<IOperation>();
                    sequenceOps.Add(new ShootPlayOperation(FightUnit.SIDE.ALLY, attacker.Index, FightUnit.SIDE.ENEMY, tempEnemy.Index, 0.2f));
                    if (damage.Effect == DamageResult.DAMAGE_EFFECT.ABSORB)
                        sequenceOps.Add(new DamageTextOperation(tempEnemy.Index, DamageTextOperation.TEXT_TYPE.HEAL, apply, damage.Effect));
                    else
                    {
                        sequenceOps.Add(new EnemyHitOperation(tempEnemy.Index, apply));
                        sequenceOps.Add(new DamageTextOperation(tempEnemy.Index, DamageTextOperation.TEXT_TYPE.DAMAGE, apply, damage.Effect));
                    }
                    parallelOps.Add(new SequentialOperationChain(sequenceOps));
                }
                if (parallelOps.Count > 0)
                    lstAction.Add(new ParallelOperationChain(parallelOps));

                break;
            case (int)Skill.EFFECT_TYPE.HEAL:

                // Same leader-skill multiplier rule as CharHealCommand: masks of 0 match anything,
                // and the sum of n_EFFECT_X enables the over-heal attack.
                List<Skill> JITLeaderSkillList = FightManager.Instance.JITLeaderSkillList;
                int multip = 0;
                for (int i = 0; i < JITLeaderSkillList.Count; i++)
                {
                    Skill skillData2 = JITLeaderSkillList[i];
                    if (skillData2.n_TRIGGER == (int)FightManager.PASSIVE_TRIGGER.ACTIVE_SKILL)
                    {
                        if (skillData2.n_TARGET_X == 0 || (skillData2.n_TARGET_X & (int)attacker.Element) > 0)
                            if (skillData2.n_TARGET_Y == 0 || (skillData2.n_TARGET_Y & attacker.Type) > 0)
                            {
                                multip += skillData2.n_EFFECT_X;
                            }
                    }
                }
                lstFX.AddRange(lstFXPercentCure);
                lstPassive.AddRange(lstFXCure);
                // ATTACK_HP passives only take part when an over-heal attack is possible, matching
                // CharHealCommand.
                if (multip > 0)
                {
                    lstFX.AddRange(lstFXPercentAttack);
                    lstPassive.AddRange(lstFXAttack);
                }

                if (lstFX.Count > 0)
                    lstAction.Add(new PlayFXToCharOperation(attacker.Side, attacker.Index, "PassiveFX"));

                DamageCalculator DamageCal2 = new DamageCalculator(skillData, attacker, null, ActionLV);
                DamageResult res = DamageCal2.HealSkill();

                int healBonus = 0;
                float overHealBonus = 0;

                // Heal scaling uses n_EFFECT_Y and over-heal scaling uses n_EFFECT_X, each as
                // points above 100.
                for (int i = 0; i < lstFX.Count; i++)
                {
                    Skill temp = lstFX[i];
                    healBonus += (temp.n_EFFECT_Y - 100);
                    overHealBonus += (temp.n_EFFECT_X - 100);
                }

                res.Damage *= (healBonus + 100) / 100f;

                int add = (int)res.Damage;
                lstAction.Add(new DamageTextOperation(0, DamageTextOperation.TEXT_TYPE.HEAL, add, res.Effect));

                if (multip > 0)
                {
                    // Same over-heal formula as CharHealCommand. This attack's damage is not added
                    // to totalDamage, so DAMAGE_BACK ignores it.
                    int overHeal = add - (FightManager.Instance.GetTotalHP() - FightManager.Instance.HP);
                    overHeal = (int)(overHeal * (overHealBonus + 100) / 100f);

                    if (target != null && overHeal > 0)
                    {
                        DamageCalculator DamageCal = new DamageCalculator(null, attacker, target, 0);
                        DamageResult damage = DamageCal.OverHealAttack(overHeal, multip);
                        int apply = (int)damage.Damage;

                        lstAction.Add(new AttackEnemyOperation(attacker.Index));
                        lstAction.Add(new ShootPlayOperation(BaseUnit.SIDE.ALLY, attacker.Index, BaseUnit.SIDE.ENEMY, target.Index, 0.2f));
                        if (damage.Effect == DamageResult.DAMAGE_EFFECT.ABSORB)
                            lstAction.Add(new DamageTextOperation(target.Index, DamageTextOperation.TEXT_TYPE.HEAL, apply, damage.Effect));
                        else
                        {
                            lstAction.Add(new EnemyHitOperation(target.Index, apply));
                            lstAction.Add(new DamageTextOperation(target.Index, DamageTextOperation.TEXT_TYPE.DAMAGE, apply, damage.Effect));
                        }
                    }
                }
                break;
            case (int)Skill.EFFECT_TYPE.CHANGE_BOARD:
                // Board effects pass n_EFFECT_X, n_EFFECT_Y and n_TARGET_TYPE straight to the
                // operation along with the caster's index.
                lstAction.Add(new ChangeBoardOperation(skillData.n_EFFECT_X, skillData.n_EFFECT_Y, skillData.n_TARGET_TYPE, attacker.Index));
                break;
            case (int)Skill.EFFECT_TYPE.LEVEL_UP:
                lstAction.Add(new ItemLvUpOperation(skillData.n_EFFECT_X, skillData.n_EFFECT_Y, skillData.n_TARGET_TYPE, attacker.Index));
                break;
            case (int)Skill.EFFECT_TYPE.LOCK:
                lstAction.Add(new LockItemOperation(skillData.n_EFFECT_X, skillData.n_TARGET_TYPE, attacker.Index));
                break;
            case (int)Skill.EFFECT_TYPE.ACTION_INC:
                // n_EFFECT_X is in hundredths, so 50 adds 0.5 action; only ally targets receive
                // it.
                float ap = skillData.n_EFFECT_X / 100f;

                List<BaseUnit> targets = GetTargets(skillData);
                for (int i = 0; i < targets.Count; i++)
                {
                    BaseUnit target2 = targets[i];
                    if (target2.Side == FightUnit.SIDE.ALLY)
                        lstAction.Add(new AddActionOperation(target2.Index, ap));
                }
                break;
            case (int)Skill.EFFECT_TYPE.DISPEL_STUN:
                // Stun removal goes to every filtered target, whatever its side, all in parallel.
                List<IOperation> parallelOps2 = new List<IOperation>();
                List<BaseUnit> targets2 = GetTargets(skillData);
                for (int i = 0; i < targets2.Count; i++)
                {
                    BaseUnit target2 = targets2[i];
                    parallelOps2.Add(new CureStunOperation(target2.Side, target2.Index, skillData.n_EFFECT_X));
                }
                if (parallelOps2.Count > 0)
                    lstAction.Add(new ParallelOperationChain(parallelOps2));
                break;
            case (int)Skill.EFFECT_TYPE.CD_INC:
                // Cooldown time is added only to ally targets.
                float cdToAdd = skillData.n_EFFECT_X;
                List<BaseUnit> targets3 = GetTargets(skillData);
                for (int i = 0; i < targets3.Count; i++)
                {
                    BaseUnit target2 = targets3[i];
                    if (target2.Side == FightUnit.SIDE.ALLY)
                        lstAction.Add(new AddCDTimeOperation(target2.Index, cdToAdd));
                }
                break;
            case (int)Skill.EFFECT_TYPE.BIND_BOARD:
                lstAction.Add(new BindItemOperation(skillData.n_EFFECT_X, skillData.n_TARGET_TYPE, attacker.Index));
                break;
            case (int)Skill.EFFECT_TYPE.CHAIN_INC:
                // Flat n_EFFECT_X plus n_EFFECT_Y percent of the current chain, truncated. For
                // example, X 2, Y 50 and chain 7 give 2 + 3 = 5.
                int add2 = skillData.n_EFFECT_X + (int)(skillData.n_EFFECT_Y / 100f * FightManager.Instance.chain);
                lstAction.Add(new AddChainOperation(add2));
                break;
        }

        // With a DAMAGE_BACK buff, the total damage this skill dealt is also dealt to the player,
        // using ElementType.
        if (attacker.GetBuff(BuffType.DAMAGE_BACK) != null && totalDamage > 0)
        {
            lstAction.Add(new PlayerHitOperation(totalDamage, ElementType));
            lstAction.Add(new DamageTextOperation(0, DamageTextOperation.TEXT_TYPE.DAMAGE, totalDamage, DamageResult.DAMAGE_EFFECT.NONE));
        }

        // The status step runs for every skill. A rate of 0 never applies, because Next(0,100) is
        // never below 0, and 100 always applies.
        if (skillData.n_STATUS_TARGET == (int)Skill.STATUS_TARGET.ONLY_SELF)
        {
            if (MathUtils.Random.Next(0, 100) < skillData.n_STATUS_RATE)
            {
                Buff newBuff = new Buff(skillData.n_STATUS_TYPE, skillData.n_STATUS_X, skillData.n_STATUS_Y, skillData.n_STATUS_Z, skillData.n_DURATION);
                lstAction.Add(new AddBuffOperation(attacker.Side, attacker.Index, newBuff));
            }
        }
        else
        {
            List<BaseUnit> targets = GetTargets(skillData);
            // Group buffs get one roll and are added once at index 0 of the first target's side
            // instead of to each target.
            if (FightManager.Instance.GroupBuffList.Contains(skillData.n_STATUS_TYPE))
            {
                if (targets.Count > 0)
                {
                    if (MathUtils.Random.Next(0, 100) < skillData.n_STATUS_RATE)
                    {
                        Buff newBuff = new Buff(skillData.n_STATUS_TYPE, skillData.n_STATUS_X, skillData.n_STATUS_Y, skillData.n_STATUS_Z, skillData.n_DURATION);
                        lstAction.Add(new AddBuffOperation(targets[0].Side, 0, newBuff));
                    }
                }
            }
            else
            {
                // Other buffs roll separately for each target, and each success gets its own Buff
                // instance.
                List<IOperation> parallelOps = new List<IOperation>();
                for (int i = 0; i < targets.Count; i++)
                {
                    BaseUnit finalTarget = targets[i];
                    if (MathUtils.Random.Next(0, 100) < skillData.n_STATUS_RATE)
                    {
                        Buff newBuff = new Buff(skillData.n_STATUS_TYPE, skillData.n_STATUS_X, skillData.n_STATUS_Y, skillData.n_STATUS_Z, skillData.n_DURATION);
                        parallelOps.Add(new AddBuffOperation(finalTarget.Side, finalTarget.Index, newBuff));
                    }

                }
                if (parallelOps.Count > 0)
                    lstAction.Add(new ParallelOperationChain(parallelOps));
            }
        }

        // Queued passives run after the skill's own effects.
        if (lstPassive.Count > 0)
            lstAction.Add(new PassiveSkillOperation(attacker, lstPassive));

        return skillData.n_SKILL_LINK;
    }

    private List<BaseUnit> GetTargets(Skill skillData)
    {
        // Resolves n_TARGET and n_TARGET_TYPE to units, then keeps only those that match the
        // element and type masks.
        List<BaseUnit> targets = new List<BaseUnit>();
        // SELF returns the attacker at once and skips the mask filter.
        if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.SELF)
        {
            targets.Add(attacker);
            return targets;
        }
        // OTHER means every ally except the caster.
        if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.OTHER)
        {
            targets = FightManager.Instance.GetAllBaseBySide(FightUnit.SIDE.ALLY, false);
            targets.Remove(attacker);
        }
        else
        {
            switch (skillData.n_TARGET_TYPE)
            {
                case (int)Skill.TARGET_RANGE.SINGLE:
                    if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.ENEMY)
                        targets.Add(FightManager.Instance.GetTarget());
                    else
                        targets.Add(attacker);
                    break;
                case (int)Skill.TARGET_RANGE.ALL:
                    if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.ENEMY)
                        targets = FightManager.Instance.GetAllBaseBySide(FightUnit.SIDE.ENEMY, true);
                    else
                        targets = FightManager.Instance.GetAllBaseBySide(FightUnit.SIDE.ALLY, false);
                    break;
                default:
                    if (skillData.n_TARGET == (int)Skill.TARGET_TYPE.ENEMY)
                        targets = FightManager.Instance.GetAllBaseBySide(FightUnit.SIDE.ENEMY, true);
                    else
                        targets = FightManager.Instance.GetAllBaseBySide(FightUnit.SIDE.ALLY, false);
                    // Target types 11 to 19 pick a random subset whose size is the ones digit. For
                    // 13 with 5 units, the list is shuffled and indices 4 and 3 are removed,
                    // leaving 3. If the count is not below the unit count, every unit is kept
                    // unshuffled. Filtering happens after the pick, so fewer may remain.
                    if (skillData.n_TARGET_TYPE > 10 && skillData.n_TARGET_TYPE < 20)
                    {
                        int RandomCnt = skillData.n_TARGET_TYPE % 10;
                        int totalUnit = targets.Count;
                        if (RandomCnt < totalUnit)
                        {
                            MathUtils.Shuffle(targets);
                            for (int i = totalUnit - 1; i >= RandomCnt; --i)
                            {
                                targets.RemoveAt(i);
                            }
                        }
                    }
                    break;
            }
        }

        List<BaseUnit> results = new List<BaseUnit>();
        for (int i = 0; i < targets.Count; i++)
        {
            BaseUnit a = targets[i];
            // A mask of 0 accepts every element or type; otherwise any shared bit passes.
            if (skillData.n_TARGET_X == 0 || ((int)a.Element & skillData.n_TARGET_X) != 0)
            {
                if (skillData.n_TARGET_Y == 0 || (a.Type & skillData.n_TARGET_Y) != 0)
                {
                    results.Add(a);
                }
            }
        }
        return results;
    }

    public void Execute()
    {
        LiveOperationQueue updates = new LiveOperationQueue();
        FightManager.Instance.ManageQueue(updates);

        List<IOperation> lstAction = new List<IOperation>();

        // The active skill first plays its cut-in and records its ID in powerList.
        if (isActiveSkill)
        {
            lstAction.Add(new CutInOperation(attacker, attacker.ActiveSkill.n_ID));
            FightManager.Instance.powerList.Add(attacker.ActiveSkill.n_ID);
        }

        Skill nowSkill = null;
        if (!isPassiveSkill)
        {
            if (isActiveSkill)
                nowSkill = attacker.ActiveSkill;
            else
                nowSkill = attacker.PowerSkill;

            // Runs the skill and then each linked skill in turn; nextID starts at the skill's own
            // ID only to enter the loop. It stops when a link is 0 or negative, or after 11 skills
            // because of the safety counter.
            int safety = 0;
            int nextID = nowSkill.n_ID;
            while (nextID > 0)
            {
                nextID = SkillBehavior(lstAction, nowSkill);
                nowSkill = ConstData.Tables.Skill[nextID];
                safety++;
                if (safety > 10)
                    break;
            }
        }
        else
        {
            // Passive mode plays one FX, then runs each listed skill once and ignores their links.
            lstAction.Add(new PlayFXToCharOperation(attacker.Side, attacker.Index, "PassiveFX"));

            for (int i = 0; i < passiveSkillList.Count; i++)
            {
                SkillBehavior(lstAction, passiveSkillList[i]);
            }
        }
        // After an active skill, passives triggered by ACTIVE_SKILL are fired.
        if (isActiveSkill)
            lstAction.Add(new TriggerSkillOperation(FightManager.PASSIVE_TRIGGER.ACTIVE_SKILL));

        lstAction.Add(new DetectFightEndOperation());

        updates.Enqueue(new SequentialOperationChain(lstAction));
    }
}

/// <summary>
/// Applies a bonus to a unit. If AddProbBonus reports success, the rise in total HP is shown as a
/// heal. The unit always gains BonusCount actions.
/// </summary>
public class CharPowerUpCommand : IFightCommand
{
    private FightUnit attacker;
    private int BonusCount;

    public CharPowerUpCommand(FightUnit unit, int count)
    {
        attacker = unit;
        BonusCount = count;
    }

    public void Execute()
    {
        LiveOperationQueue updates = new LiveOperationQueue();
        FightManager.Instance.ManageQueue(updates);
        List<IOperation> lstAction = new List<IOperation>();

        // The snapshot must come before AddProbBonus so the difference measures only what the
        // bonus added.
        int oldTotalHp = FightManager.Instance.GetTotalHP();
        if (attacker.AddProbBonus(BonusCount))
        {
            int newTotalHp = FightManager.Instance.GetTotalHP();
            int add = newTotalHp - oldTotalHp;

            // Max HP is refreshed after the difference is taken, and the HP display is updated
            // through the queued operation.
            FightManager.Instance.RefreshMaxHp();

            lstAction.Add(new UpdateTotalHPOperation());
            lstAction.Add(new DamageTextOperation(0, DamageTextOperation.TEXT_TYPE.HEAL, add, DamageResult.DAMAGE_EFFECT.NONE));
        }
        // Added even when AddProbBonus returns false.
        lstAction.Add(new AddActionOperation(attacker.Index, BonusCount));

        updates.Enqueue(new SequentialOperationChain(lstAction));
    }
}

/// <summary>
/// Deals poison damage to the player as a percentage of MaxHP that grows with item level.
/// </summary>
public class PoisonCommand : IFightCommand
{
    private int ItemLV;

    public PoisonCommand(int lv)
    {
        ItemLV = lv;
    }

    public void Execute()
    {
        LiveOperationQueue updates = new LiveOperationQueue();
        FightManager.Instance.ManageQueue(updates);
        List<IOperation> lstAction = new List<IOperation>();

        // Percent is the initial value plus the increment for each level above 1. With init 5, inc
        // 2 and level 3 it is 9%, so MaxHP 1000 gives 90 damage after truncation.
        float f = ConstData.Tables.GetVariablef(Veltetor.CSAGA.VariableID.F_GAME_POISON_INIT) + (ItemLV - 1) * ConstData.Tables.GetVariablef(Veltetor.CSAGA.VariableID.F_GAME_POISON_INC);
        int poison = (int)(f / 100f * FightManager.Instance.MaxHP);
        // Poison damage has no element.
        lstAction.Add(new PlayerHitOperation(poison, BaseUnit.ELEMENT.NONE));
        lstAction.Add(new DamageTextOperation(0, DamageTextOperation.TEXT_TYPE.DAMAGE, poison, DamageResult.DAMAGE_EFFECT.NONE));
        lstAction.Add(new DetectFightEndOperation());

        updates.Enqueue(new SequentialOperationChain(lstAction));
    }
}

/// <summary>
/// One enemy attacks the player: it talks, animates, shoots, hits with its own element, shows
/// damage text and checks for the fight's end.
/// </summary>
public class EnemyAttackCommand : IFightCommand
{
    private FightEnemy attacker;
    public EnemyAttackCommand(FightEnemy enemy)
    {
        attacker = enemy;
    }

    public void Execute()
    {
        LiveOperationQueue updates = new LiveOperationQueue();
        FightManager.Instance.ManageQueue(updates);
        List<IOperation> lstAction = new List<IOperation>();

        // Enemy damage is calculated at level 1 with no skill data.
        DamageCalculator DamageCal = new DamageCalculator(null, attacker, null, 1);
        DamageResult damage = DamageCal.EnemyAttack();
        int apply = (int)damage.Damage;

        lstAction.Add(new EnemyTalkOperation(attacker, false));
        lstAction.Add(new AttackPlayerOperation(attacker.Index));

        // Shoots at ally index 0, the same player-side position used for the damage text.
        lstAction.Add(new ShootPlayOperation(BaseUnit.SIDE.ENEMY, attacker.Index, BaseUnit.SIDE.ALLY, 0, 0.2f));

        lstAction.Add(new PlayerHitOperation(apply, attacker.Element));

        lstAction.Add(new DamageTextOperation(0, DamageTextOperation.TEXT_TYPE.DAMAGE, apply, damage.Effect));

        lstAction.Add(new DetectFightEndOperation());

        updates.Enqueue(new SequentialOperationChain(lstAction));
    }
}

/// <summary>
/// The enemy only talks; no fight-end check is queued because nothing changes HP.
/// </summary>
public class EnemyIdleCommand : IFightCommand
{
    private FightEnemy attacker;
    public EnemyIdleCommand(FightEnemy enemy)
    {
        attacker = enemy;
    }

    public void Execute()
    {
        LiveOperationQueue updates = new LiveOperationQueue();
        FightManager.Instance.ManageQueue(updates);
        List<IOperation> lstAction = new List<IOperation>();

        lstAction.Add(new EnemyTalkOperation(attacker, false));

        updates.Enqueue(new SequentialOperationChain(lstAction));
    }
}

/// <summary>
/// An enemy heals itself; heal text shows at its own index, followed by the fight-end check.
/// </summary>
public class EnemyHealCommand : IFightCommand
{
    private FightEnemy attacker;
    public EnemyHealCommand(FightEnemy enemy)
    {
        attacker = enemy;
    }

    public void Execute()
    {
        LiveOperationQueue updates = new LiveOperationQueue();
        FightManager.Instance.ManageQueue(updates);
        List<IOperation> lstAction = new List<IOperation>();

        // Enemy heal is calculated at level 1 with no skill data.
        DamageCalculator DamageCal = new DamageCalculator(null, attacker, null, 1);
        DamageResult damage = DamageCal.EnemyHeal();
        int apply = (int)damage.Damage;

        lstAction.Add(new DamageTextOperation(attacker.Index, DamageTextOperation.TEXT_TYPE.HEAL, apply, damage.Effect));
        lstAction.Add(new DetectFightEndOperation());

        updates.Enqueue(new SequentialOperationChain(lstAction));
    }
}
