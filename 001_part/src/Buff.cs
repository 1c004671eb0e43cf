/*
 * Holds one status effect from the skill table: a type code, three effect parameters (X, Y, Z) and
 * the time left. It is built in EnemySkillCommand and handed to AddBuffOperation.
 */
using UnityEngine;
using System.Collections.Generic;

public class Buff
{
	public enum BUFF_TYPE
	{
		POWER_UP = 1,
		GUARD = 2,
		SPEED_UP = 3,
		ABSORB = 4,
		LINK = 5,
		CHAIN_SHIELD = 6,
		ATK_ADD_DEF = 7,

		// 负面状态
		SPEED_DOWN = 101,
		STUN = 102,
		BOUNCE = 103,
		WEAK = 104,
		SILENT = 105,

		// 特殊计时器
		BOARD_DROP = 201,
		BOARD_UP = 202,
	}

	public int BuffID;
	public float XValue;
	public float YValue;
	public float ZValue;
	public float TimeLeft;
	public List<int> ReplaceByXList;
	public float ReplaceValue;
	public bool NeedRefresh;

	public Buff (int id, float x, float y, float z, float time)
	{
		ReplaceByXList = new List<int> ();
		ReplaceByXList.Add ((int)BUFF_TYPE.POWER_UP);
		ReplaceByXList.Add ((int)BUFF_TYPE.SPEED_UP);
		ReplaceByXList.Add ((int)BUFF_TYPE.SPEED_DOWN);
		
		NeedRefresh = true;
		BuffID = id;
		XValue = x;
		YValue = y;
		ZValue = z;
		TimeLeft = time;
		// ReplaceValue copies XValue only for POWER_UP, SPEED_UP and SPEED_DOWN. For every other
		// type it keeps the float default of 0.
		if (ReplaceByXList.Contains (BuffID)) {
			ReplaceValue = XValue;
		}
	}
}
