/*
 * Keeps the grid of tappable action items: three for each of the five columns that has a unit, and
 * one action gauge per column numbered from 1. Use applies a tapped item through FightManager,
 * redraws it and fills the column's gauge, and a full gauge turns one item of the column Active.
 * Tick must run each frame so ages and locks advance, and fight operations change, level up or
 * lock items through Select.
 */
using System.Collections.Generic;
using UnityEngine;
using Veltetor;

public class DashBoard : MonoBehaviour
{
	public const int COLUMNS = 5;
	public const int ROWS = 3;
	public const int MAX_LV = 5;
	const float LOCK_TIME = 5f;
	/// <summary>
	/// Attack is listed twice, so a draw gives it 2 in 5 and Heal, Skill and PowerUp 1 in 5 each;
	/// Useless, Poison and Active are never drawn.
	/// </summary>
	static readonly ActItem.ACT_TYPE[] drawTypes = { ActItem.ACT_TYPE.Attack, ActItem.ACT_TYPE.Attack,
		ActItem.ACT_TYPE.Heal, ActItem.ACT_TYPE.Skill, ActItem.ACT_TYPE.PowerUp };

	public bool touchEnabled;
	List<ActItem> items = new List<ActItem>();
	float[] action = new float[COLUMNS + 1];
	int maxLv = 1;

	// board: the highest level a drawn item has
	public void Init(int board)
	{
		// Clamped to 1..MAX_LV, so 0 becomes 1 and 9 becomes 5.
		maxLv = Mathf.Max(1, Mathf.Min(board, MAX_LV));
		for (int i = 0; i < items.Count; i++)
		{
			Destroy(items[i].gameObject);
		}
		items.Clear();
		for (int c = 1; c <= COLUMNS; c++)
		{
			action[c] = 0;
			if (FightManager.Instance.GetUnit(c) == null)
				continue;
			for (int r = 0; r < ROWS; r++)
			{
				ActItem item = NGUITools.AddChild<ActItem>(gameObject);
				item.gameObject.name = "Item" + c + r;
				item.board = this;
				item.Column = c;
				item.label = item.gameObject.AddComponent<UILabel>();
				Draw(item);
				items.Add(item);
			}
		}
	}

	void Draw(ActItem item)
	{
		item.Set(drawTypes[MathUtils.Random.Next(0, drawTypes.Length)], MathUtils.Random.Next(1, maxLv + 1));
		item.Age = 0;
		item.LockTime = 0;
	}

	public void Use(ActItem item)
	{
		FightManager fm = FightManager.Instance;
		FightUnit unit = fm.GetUnit(item.Column);
		if (!touchEnabled || item.LockTime > 0 || item.Type == ActItem.ACT_TYPE.Useless || unit == null
			|| unit.GetBuff((int)BuffID.ABNORMAL_5) != null)
			return;
		ActItem.ACT_TYPE type = item.Type;
		int lv = item.Level;
		// The age is read before Draw resets it to 0, so it must come first.
		fm.TimePower = item.Age;
		fm.LSCollectList.Add((int)type);
		int used = 0;
		fm.ItemUseDict.TryGetValue((int)type, out used);
		fm.ItemUseDict[(int)type] = used + 1;
		// The log holds a run of one type only; a different type starts a new run.
		if (unit.ActionLogList.Count > 0 && unit.ActionLogList[0] != type)
			unit.ActionLogList.Clear();
		unit.ActionLogList.Add(type);
		Draw(item);
		switch (type)
		{
		case ActItem.ACT_TYPE.Attack:
			fm.CharAttack(item.Column, fm.GetTarget().Index, lv, type);
			break;
		case ActItem.ACT_TYPE.Heal:
			fm.CharHeal(item.Column, lv, type);
			break;
		case ActItem.ACT_TYPE.Skill:
			fm.CharSkill(item.Column, lv, type);
			break;
		case ActItem.ACT_TYPE.PowerUp:
			fm.CharPowerUp(item.Column, lv);
			break;
		case ActItem.ACT_TYPE.Poison:
			fm.CharPoison(lv);
			break;
		case ActItem.ACT_TYPE.Active:
			// Using Active empties its gauge, and the closing AddAction is skipped so this tap
			// does not start refilling it.
			action[item.Column] = 0;
			fm.PowerSkillUse++;
			fm.ActiveSkill(item.Column);
			break;
		}
		fm.ChainAdd();
		fm.TriggerPassiveSkillByItem(item.Column, type, lv);
		if (type != ActItem.ACT_TYPE.Active)
			AddAction(item.Column, 1);
	}

	public void AddAction(int column, float amount)
	{
		FightUnit unit = FightManager.Instance.GetUnit(column);
		if (unit == null || unit.ActiveSkill == null)
			return;
		action[column] += amount;
		// Nothing happens below the skill's CD, and a column never gets a second Active item; with
		// n_CD 4, the fourth filled action turns an item Active.
		if (action[column] < unit.ActiveSkill.n_CD || Select((int)ActItem.ACT_TYPE.Active, 0, column).Count > 0)
			return;
		// Type 0 matches every item of the column, so the first created there becomes Active.
		List<ActItem> list = Select(0, 0, column);
		list[0].Set(ActItem.ACT_TYPE.Active, 1);
		FightManager.Instance.TriggerPassiveSkillById(column, FightManager.PASSIVE_TRIGGER.ACTION_FULL);
	}

	// the items of a type (0: any) on the column (range 0) or on the whole board
	List<ActItem> Select(int type, int range, int column)
	{
		return items.FindAll(o => (type == 0 || (int)o.Type == type) && (range != 0 || o.Column == column));
	}

	public void ChangeItems(int from, int to, int range, int column)
	{
		foreach (ActItem item in Select(from, range, column))
		{
			item.Set((ActItem.ACT_TYPE)to, item.Level);
		}
	}

	public void LevelUpItems(int type, int add, int range, int column)
	{
		foreach (ActItem item in Select(type, range, column))
		{
			// Levels stay within 1..MAX_LV, so level 2 with add -3 becomes 1.
			item.Set(item.Type, Mathf.Max(1, Mathf.Min(item.Level + add, MAX_LV)));
		}
	}

	public void LockItems(int type, int range, int column)
	{
		foreach (ActItem item in Select(type, range, column))
		{
			item.LockTime = LOCK_TIME;
		}
	}

	public void Tick(float dt)
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].Age += dt;
			items[i].LockTime -= dt;
		}
	}

	// the item the auto battle taps: an active skill first, else the highest level, poison last
	public ActItem AutoPick()
	{
		ActItem best = null;
		int bestScore = -1;
		for (int i = 0; i < items.Count; i++)
		{
			ActItem item = items[i];
			if (item.LockTime > 0 || item.Type == ActItem.ACT_TYPE.Useless)
				continue;
			// Active scores 100, Poison 0 and others their level; ties keep the earlier item.
			int score = item.Type == ActItem.ACT_TYPE.Active ? 100 : item.Type == ActItem.ACT_TYPE.Poison ? 0 : item.Level;
			if (score > bestScore)
			{
				best = item;
				bestScore = score;
			}
		}
		return best;
	}

	public int GetTotalLvByItem(int itemType)
	{
		int total = 0;
		foreach (ActItem item in Select(itemType, 1, 0))
		{
			total += item.Level;
		}
		return total;
	}

	// at least count items of type1 or type2 on the column
	public bool HasItemOnColumn(int column, int count, int type1, int type2)
	{
		return Select(type1, 0, column).Count + Select(type2, 0, column).Count >= count;
	}

	public int GetItemCountByType(int itemType)
	{
		return Select(itemType, 1, 0).Count;
	}
}
