/*
 * Ends the fight at once. It registers a new queue with the fight manager, kills every enemy
 * returned by GetAllEnemy(true) in parallel, and then checks whether the fight is over.
 */
using UnityEngine;

using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;

public class EndQTECommand : IFightCommand
{
	public EndQTECommand()
	{}
	public void Execute()
	{
		LiveOperationQueue queue = new LiveOperationQueue();
		FightManager.Instance.ManageQueue(queue);
		
		List<IOperation> lstAction = new List<IOperation>();	
		List<IOperation> lstParallelAction = new List<IOperation>();
		// 所有NPC瞬杀
		List<FightEnemy> enemyList = FightManager.Instance.GetAllEnemy(true);
		for (int i = 0; i < enemyList.Count; ++i)
		{
			FightEnemy target = enemyList[i];
			lstParallelAction.Add(new EnemyForceDeadOperation (target.Index));
		}
		// The kills sit in one parallel chain inside a sequential chain, so the end check waits
		// for all of them.
		lstAction.Add(new ParallelOperationChain(lstParallelAction));

		lstAction.Add(new DetectFightEndOperation());
		queue.Enqueue(new SequentialOperationChain(lstAction));
	}
}
