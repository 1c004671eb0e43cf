/*
 * Starts on positive tactics and shows the first page. Each OnNext toggles the Context's tactic
 * type between positive and passive and advances the navigator; any value other than positive
 * becomes positive.
 */
using UnityEngine;

using Veltetor.CSAGA;

public class TacticStage : Stage
{
	public PresetNavigator navigator;
	
	protected override void Initialize()
	{
		Singleton<Context>.Instance.TacticType = (int)eSkillType.Positive;

		navigator.Next(0);
		
		base.Initialize();
	}

	protected override void OnNext()
	{
		if (Singleton<Context>.Instance.TacticType == (int)eSkillType.Positive) {
			Singleton<Context>.Instance.TacticType = (int)eSkillType.Passive;
		} else {
			Singleton<Context>.Instance.TacticType = (int)eSkillType.Positive;
		}

		navigator.Next();
	}
}
