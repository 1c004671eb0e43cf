/*
 * Queues an enemy's cooldown turn. It looks up the skill, plays the enemy's talk, applies the
 * skill's n_CD through EnemyCDOperation, and then checks for the end of the fight, in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public class EnemyCDCommand : IFightCommand
{
    private FightEnemy attacker;
    private int SkillID;
	
	public EnemyCDCommand (FightEnemy unit, int skillId)
	{
		attacker = unit;
		SkillID = skillId;
	}

	public void Execute ()
	{
		Skill skillData = ConstData.Tables.Skill [SkillID];
		// A null skill row returns before any queue is created, so nothing is registered with the
		// fight manager.
		if (skillData == null) {
			return;
		}
		LiveOperationQueue queue = new LiveOperationQueue ();
		FightManager.Instance.ManageQueue (queue);
		List<IOperation> lstAction = new List<IOperation>();
		lstAction.Add (new EnemyTalkOperation (attacker,false));
		lstAction.Add (new EnemyCDOperation (attacker.Index, skillData.n_CD));
		lstAction.Add (new DetectFightEndOperation ());
		queue.Enqueue (new SequentialOperationChain (lstAction));
	}
}
