/*
 * Runs a real-time fight on a Unity component, while FightManager.Instance holds the shared state
 * such as HP, chain, buffs and the time limit. Once running is set, each frame in Update ticks
 * buffs, lets the chain lapse and ends the fight when the time limit passes. It then counts down
 * each enemy's turn timer and skill cooldown and, in auto mode, uses a dashboard item every half
 * second. FightStart sets running and FightStop clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Veltetor.CSAGA.ConstData;

public class FightPlayManager : MonoBehaviour
{
	const float AUTO_INTERVAL = 0.5f;
	const float PLAY_TIME = 1f;

	public GameObject chainObj;
	public GameObject systemButton;
	public FightResLoader fxLoader;
	public DashBoard dashBoard;
	public UILabel hpLabel;
	public UILabel chainLabel;
	public string background;
	public List<Skill> leaderSkills;

	bool running;
	float autoTime;
	// enemy index -> seconds to its next turn, and turns its skill still charges
	Dictionary<int, float> enemyTime = new Dictionary<int, float>();
	Dictionary<int, int> enemyCD = new Dictionary<int, int>();

	public void PreloadResources(List<string> fx, List<string> cards, Action done)
	{
		fxLoader.BatchLoad(done, fx, cards);
	}

	public void InitBackground(string tex)
	{
		background = tex;
		FightManager.Instance.TexInitComplete();
	}

	public void ResetBackground()
	{
	}

	public void InitChar(int index, FightUnit unit, Action onReady)
	{
		if (onReady != null)
			onReady();
	}

	public void InitEnemy(FightEnemy enemy, int total, Action onReady)
	{
		enemyTime[enemy.Index] = enemy.Spd;
		enemyCD[enemy.Index] = 0;
		onReady();
	}

	public void InitLeaderSkillIcon(List<Skill> skills)
	{
		leaderSkills = skills;
	}

	// newWave: the wave's passive skills and the enemies' first skills come before the fight runs
	public void FightStart(bool newWave)
	{
		if (newWave)
		{
			FightManager.Instance.TriggerPassiveSkill(FightManager.PASSIVE_TRIGGER.WAVE_START);
			List<FightEnemy> list = FightManager.Instance.GetAllEnemy(true).FindAll(o => o.preSkillID > 0);
			for (int i = 0; i < list.Count; i++)
			{
				FightManager.Instance.SendCommand(new EnemySkillCommand(list[i], list[i].preSkillID, EnemySkillCommand.TRIGGER.PRE_ATTACK, i == list.Count - 1));
			}
			// When any pre-attack was sent, running stays false and touch stays as it was, so
			// Update does nothing until a later FightStart gets past this return.
			if (list.Count > 0)
				return;
		}
		running = true;
		EnableTouch(true);
		EnableSystemButton(true);
	}

	public void FightStop()
	{
		running = false;
	}

	public IEnumerator FightWinPlay()
	{
		yield return new WaitForSeconds(PLAY_TIME);
		FightManager.Instance.LeaveFight();
	}

	public void FightLosePlay(Action next)
	{
		StartCoroutine(RoundChange(next));
	}

	public IEnumerator RoundChange(Action next)
	{
		yield return new WaitForSeconds(PLAY_TIME);
		next();
	}

	public void RevivePlay()
	{
	}

	// the QTE wave ends at its enemy's turn or when its enemy falls: cleared unless a QTE shield stands
	public void QTEResultPlay()
	{
		FightStop();
		FightManager.Instance.QTEClear = !FightManager.Instance.QTEShield;
		FightManager.Instance.EndQTE();
	}

	public void ClearEnemy()
	{
		enemyTime.Clear();
		enemyCD.Clear();
	}

	public void SetEnemyCD(int index, int cd)
	{
		enemyCD[index] = cd;
	}

	public void EnableTouch(bool enable)
	{
		dashBoard.touchEnabled = enable;
	}

	public void EnableSystemButton(bool enable)
	{
		NGUITools.SetActive(systemButton, enable);
	}

	public void UpdateHP()
	{
		hpLabel.text = FightManager.Instance.HP + "/" + FightManager.Instance.MaxHP;
	}

	public void UpdateBuffIconByChar(BaseUnit.SIDE side, int index)
	{
	}

	public void UpdateGroupBuffIcon(BaseUnit.SIDE side)
	{
	}

	public void RefreshChain()
	{
		chainLabel.text = FightManager.Instance.chain.ToString();
	}

	public void ChainJump()
	{
	}

	void Update()
	{
		if (!running)
			return;
		float dt = Time.deltaTime;
		FightManager fm = FightManager.Instance;
		if (fm.ConsumeBuff(dt))
		{
			UpdateGroupBuffIcon(BaseUnit.SIDE.ALLY);
			UpdateGroupBuffIcon(BaseUnit.SIDE.ENEMY);
		}
		List<BaseUnit> units = fm.GetAllBaseBySide(BaseUnit.SIDE.ALLY);
		units.AddRange(fm.GetAllBaseBySide(BaseUnit.SIDE.ENEMY, true));
		foreach (BaseUnit unit in units)
		{
			if (unit.ConsumeBuff(dt))
				UpdateBuffIconByChar(unit.Side, unit.Index);
		}
		// Once chainTime runs out, the chain is set to zero, its object is hidden and the label is
		// refreshed to show 0.
		if (fm.chain > 0)
		{
			fm.chainTime -= dt;
			if (fm.chainTime <= 0)
			{
				fm.chain = 0;
				NGUITools.SetActive(chainObj, false);
				RefreshChain();
			}
		}
		// The limit uses real time since startup, so Time.timeScale does not stretch it. When it
		// is exceeded, HP drops to zero and the frame ends before any enemy acts.
		if (fm.needTimer && Time.realtimeSinceStartup - fm.startTime > fm.totalTime)
		{
			fm.AddHp(-fm.HP);
			fm.DetectFightEnd();
			return;
		}
		dashBoard.Tick(dt);
		foreach (FightEnemy enemy in fm.GetAllEnemy(true))
		{
			// Indexing throws if an enemy has not been through InitEnemy since the last
			// ClearEnemy. Example: with 0.4 left and dt 0.5, left is -0.1, so the timer resets to
			// a full Spd, the 0.1 overshoot is dropped and the enemy takes its turn.
			float left = enemyTime[enemy.Index] - dt;
			enemyTime[enemy.Index] = left > 0 ? left : enemy.Spd;
			if (left > 0)
				continue;
			// A cooldown uses up turns. Set to 2 by SetEnemyCD, the first turn drops it to 1 and
			// skips. The second turn drops it to 0, sets CDFinished and runs the AI. With 0 the AI
			// runs at once and CDFinished is not touched.
			if (enemyCD[enemy.Index] > 0)
			{
				enemyCD[enemy.Index]--;
				if (enemyCD[enemy.Index] > 0)
					continue;
				enemy.CDFinished = true;
			}
			fm.RunEnemyAI(enemy);
			// Checked after each AI run so that, once running is cleared, no further enemy acts
			// and auto play is skipped this frame.
			if (!running)
				return;
		}
		// autoTime resets to 0 rather than subtracting the interval, so at dt 0.3 an item is used
		// every second frame, i.e. every 0.6 seconds.
		if (Context.Instance.BattleSetting.Auto && dashBoard.touchEnabled)
		{
			autoTime += dt;
			if (autoTime >= AUTO_INTERVAL)
			{
				autoTime = 0;
				ActItem item = dashBoard.AutoPick();
				if (item != null)
					dashBoard.Use(item);
			}
		}
	}
}
