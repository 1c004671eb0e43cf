/*
 * Runs the fight rules against the ConstData tables read from the streaming assets folder, through
 * the FightManager singleton that each test resets before use. The damage test traces element
 * factors, a tactic with a running chain, and a leader's defense skill through DamageCalculator.
 * The buff test counts timers down on a unit and on the player side's group buffs. The AI test
 * builds three MobAI rows by hand and steps EnemyAISystem through them, reading the command it
 * returns and the enemy's TalkID.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Veltetor.CSAGA.ConstData;
using Xunit;

namespace Game.Tests
{
    // The fight's rules on the shipped design data: damage steps, buff time and the enemy AI.
    public class FightTests
    {
        /// <summary>
        /// Tests add tactics, units and buffs to the one shared FightManager, so it is cleared
        /// after each load before a test fills it again.
        /// </summary>
        private static Tables Load()
        {
            Tables tables = Tables.Load(Path.Combine(Application.streamingAssetsPath, "ConstData"));
            FightManager.Instance.ClearFight();
            return tables;
        }

        /// <summary>
        /// Builds one AI row: a condition with two arguments, an act with one argument, a speak id,
        /// and the row ids that n_ACT_TRUE and n_ACT_FALSE point to.
        /// </summary>
        private static MobAI Row(int id, int condition, int x, int y, int act, int actX, int speak, int onTrue, int onFalse)
        {
            MobAI row = new MobAI();
            row.n_ID = id;
            row.n_CONDITION = condition;
            row.n_CONDITION_X = x;
            row.n_CONDITION_Y = y;
            row.n_ACT = act;
            row.n_ACT_X = actX;
            row.n_MOB_SPEAK = speak;
            row.n_ACT_TRUE = onTrue;
            row.n_ACT_FALSE = onFalse;
            return row;
        }

        [Fact]
        public void DamageStepsApplyElementChainAndLeaderDefense()
        {
            Tables tables = Load();
            FightManager fight = FightManager.Instance;
            FightEnemy fire = new FightEnemy();
            fire.Init(1, tables.Mob[1], 0);
            FightUnit water = new FightUnit();
            water.Element = BaseUnit.ELEMENT.WATER;
            water.FinalATK = 100;

            // A WATER attacker with 100 ATK against the FIRE mob gives 150, a factor of 1.5 marked
            // WEAK; the WIND case below gives 50, a factor of 0.5.
            DamageResult weak = new DamageCalculator(null, water, fire, 1).NormalAttack();
            Assert.Equal(150f, weak.Damage, 3);
            Assert.Equal(DamageResult.DAMAGE_EFFECT.WEAK, weak.Effect);
            fire.Element = BaseUnit.ELEMENT.WIND;
            Assert.Equal(50f, new DamageCalculator(null, water, fire, 1).NormalAttack().Damage, 3);
            // FIRE is set back so the chain check starts again from the 150 weak hit.
            fire.Element = BaseUnit.ELEMENT.FIRE;

            fight.TacticList.Add(tables.Tactics[1]);
            fight.isChainOn = true;
            fight.chain = 12;
            // With tactic 1 in the list and a chain of 12 switched on, two factors of 1.1 stack on
            // the 150 weak hit: 150 × 1.1 × 1.1 = 181.5.
            Assert.Equal(150f * 1.1f * 1.1f, new DamageCalculator(null, water, fire, 1).NormalAttack().Damage, 2);

            FightUnit leader = new FightUnit();
            leader.Element = BaseUnit.ELEMENT.FIRE;
            Skill guard = new Skill();
            guard.n_TRIGGER_Y = 1;
            guard.n_EFFECT_X = 80;
            leader.DefenseSkillList.Add(guard);
            // EnemyAttack gets no target here, and the leader is the only unit in UnitDict.
            fight.UnitDict.Add(1, leader);
            // The only change between the two enemy attacks is the enemy's element: 32 when it
            // matches the FIRE leader and 40 when it is WATER. That is a factor of 0.8 in the
            // matching case, with guard's n_EFFECT_X set to 80.
            Assert.Equal(32f, new DamageCalculator(null, fire, null, 1).EnemyAttack().Damage, 3);
            fire.Element = BaseUnit.ELEMENT.WATER;
            Assert.Equal(40f, new DamageCalculator(null, fire, null, 1).EnemyAttack().Damage, 3);
        }

        [Fact]
        public void BuffsRunOutWithTime()
        {
            Load();
            FightManager fight = FightManager.Instance;
            FightUnit unit = new FightUnit();
            // Timers: the unit's ATK buff has 3 and the abnormal has 5; the group DEF buff added
            // below has 1.
            unit.AddBuff(new Buff(BuffType.ATK_RATE_BOOST, 20, 0, 0, 3));
            unit.AddBuff(new Buff((int)BuffID.ABNORMAL_5, 0, 0, 0, 5));
            fight.PlayerBuffDict.Add(BuffType.DEF_RATE_BOOST, new Buff(BuffType.DEF_RATE_BOOST, 50, 0, 0, 1));

            // After 2 nothing has run out (3→1, 5→3), so the call returns false. The next 1.5 ends
            // the ATK buff (1→-0.5) and leaves 1.5 on the abnormal.
            Assert.False(unit.ConsumeBuff(2));
            Assert.True(unit.ConsumeBuff(1.5f));
            Assert.Null(unit.GetBuff(BuffType.ATK_RATE_BOOST));
            Assert.Equal(1.5f, unit.GetBuff((int)BuffID.ABNORMAL_5).TimeLeft, 3);
            // CureStun removes the abnormal, leaving the unit with no buffs or debuffs at all.
            Assert.True(unit.CureStun(2));
            Assert.Equal(0, unit.GetBuffCount() + unit.GetDebuffCount());
            // The group DEF buff's 1 is used up exactly by 1, and GetGroupBuff for the ALLY side
            // then finds nothing.
            Assert.True(fight.ConsumeBuff(1));
            Assert.Null(fight.GetGroupBuff(BaseUnit.SIDE.ALLY, BuffType.DEF_RATE_BOOST));
        }

        [Fact]
        public void EnemyAIFollowsItsConditions()
        {
            TestLoop.Start();
            Tables tables = Load();
            FightManager fight = FightManager.Instance;
            GameObject scene = new GameObject("Fight");
            fight.SetPlayManager(scene.AddComponent<FightPlayManager>());
            fight.playManager.dashBoard = scene.AddComponent<DashBoard>();
            // The dashboard and a unit in UnitDict are set up before the AI runs.
            fight.UnitDict.Add(1, new FightUnit());
            fight.playManager.dashBoard.Init(1);
            FightEnemy enemy = new FightEnemy();
            enemy.Init(1, tables.Mob[1], 0);
            enemy.AIData = new Dictionary<int, MobAI>();
            // Row chain: 1 fails to 2, 2 fails to 3, and 3 goes back to 1 either way. Only row 3
            // speaks 8, only row 1 speaks 9, and only row 2 has act 1.
            enemy.AIData.Add(1, Row(1, 1, 0, 50, 2, 0, 9, 0, 2));
            enemy.AIData.Add(2, Row(2, 3, -1, 0, 1, 1, 0, 0, 3));
            enemy.AIData.Add(3, Row(3, 4, 0, 3, 2, 0, 8, 1, 1));
            enemy.aiIndex = 1;
            enemy.firstAI = 1;
            EnemyAISystem ai = new EnemyAISystem();

            // TalkID 8 shows that the first call fell through rows 1 and 2 and acted on row 3 (act
            // 2, which yields the idle command).
            Assert.IsType<EnemyIdleCommand>(ai.GetEnemyBehavior(enemy));
            Assert.Equal(8, enemy.TalkID);
            enemy.AddBuff(new Buff(BuffType.ATK_RATE_BOOST, 20, 0, 0, 3));
            // Once the ATK buff is added, row 2 now passes, and its act 1 comes back as a skill
            // command held inside a cooldown command.
            Assert.IsType<EnemyCDCommand>(ai.GetEnemyBehavior(enemy));
            Assert.IsType<EnemySkillCommand>(enemy.inCDCommand);
            // Damage of Hp/2 + 1 puts the enemy just under half its HP. After that, row 1 acts
            // (idle, speak 9).
            enemy.AddHp(-enemy.Hp / 2 - 1);
            Assert.IsType<EnemyIdleCommand>(ai.GetEnemyBehavior(enemy));
            Assert.Equal(9, enemy.TalkID);
        }
    }
}
