/*
 * Holds the state of one battle as a single shared instance, created on first access and dropped
 * when the quest ends. SetAllyData and SetEnemyData fill the unit tables. Init or Reset then hands
 * every unit to the scene manager and counts the load callbacks; when all have arrived, the needed
 * textures are preloaded and the init callback runs. During the fight, actions become command
 * objects that run at once, while HP, group buffs, the combo chain and challenge counters are kept
 * here. DetectFightEnd ends the fight as a loss, a wave change or a win, and the result goes back
 * through the stored callbacks.
 */
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 战斗数据管理
/// </summary>
public class FightManager {
	/// <summary>
	/// 主动技能可用的最大属性数
	/// </summary>
	public const int MAX_ELEMENT_COUNT = 6;
	/// <summary>
	/// 主动技能可用的最大类型数
	/// </summary>
	public const int MAX_TYPE_COUNT = 4;

	/// <summary>
	/// 战斗场景管理类
	/// </summary>
	public FightPlayManager playManager;

	//战斗数据
	/// <summary>
	/// 用于展示服务器HP的HP值
	/// </summary>
	public int HP;
	/// <summary>
	/// 总HP
	/// </summary>
	public int MaxHP;
	/// <summary>
	/// 目前打的哪个怪物
	/// </summary>
	public int TargetIndex;
	/// <summary>
	/// 己方信息
	/// </summary>
	public Dictionary<int, FightUnit> UnitDict;
	/// <summary>
	/// 敌方信息
	/// </summary>
	public Dictionary<int, FightEnemy> EnemyDict;
	/// <summary>
	/// 可选显示Icon的BuffID
	/// </summary>
	public List<int> GroupBuffList;
	/// <summary>
	/// 己方全局Buff信息
	/// </summary>
	public Dictionary<int, Buff> PlayerBuffDict;
	/// <summary>
	/// 敌方全局Buff信息
	/// </summary>
	public Dictionary<int, Buff> EnemyBuffDict;
	/// <summary>
	/// JIT的队长被动信息
	/// </summary>
	public List<Skill> JITLeaderSkillList = new List<Skill>();
	/// <summary>
	/// 队长技能收集列表
	/// </summary>
	public List<int> LSCollectList = new List<int>();
	/// <summary>
	/// 战术表信息
	/// </summary>
	public List<Tactics> TacticList = new List<Tactics>();
	/// <summary>
	/// FX开关
	/// </summary>
	public bool isFXOn = true;
	/// <summary>
	/// 任务ID
	/// </summary>
	public int QuestID;
	/// <summary>
	/// 战斗初始化完成回调
	/// </summary>
	private Action FightInitHandler = null;
	/// <summary>
	/// 总任务数
	/// </summary>
	private int TotalCount;
	/// <summary>
	/// 总完成数
	/// </summary>
	private int CompleteCount;
	/// <summary>
	/// 是否重置
	/// </summary>
	private bool isReset = false;
	/// <summary>
	/// 敌方AI管理类
	/// </summary>
	private EnemyAISystem aiSystem;
	/// <summary>
	/// 目前进行到第几波
	/// </summary>
	public int Round;
	/// <summary>
	/// 总波数
	/// </summary>
	public int TotalRounds;
	/// <summary>
	/// 战斗是否结束
	/// </summary>
	public bool FightEnd = false;
	/// <summary>
	/// 战斗结束回调
	/// </summary>
	private Action<bool> FightEndHandler = null;
	/// <summary>
	/// 战斗失败回调
	/// </summary>
	private Action<bool> FightFaildHandler = null;
	/// <summary>
	/// 战斗是否胜利
	/// </summary>
	private bool IsWin = false;
	/// <summary>
	/// 动画管理列表
	/// </summary>
	private List<LiveOperationQueue> lstAllQueue = new List<LiveOperationQueue>();

	/// <summary>
	/// 说明与动画对应表
	/// </summary>
	public Dictionary<int, List<TeachContent>> teachDict = new Dictionary<int, List<TeachContent>>();

	/// <summary>
	/// QTE开关
	/// </summary>
	public bool QTEMode;
	/// <summary>
	/// QTE是否已通过
	/// </summary>
	public bool QTEClear;
	/// <summary>
	/// QTE护盾
	/// </summary>
	public bool QTEShield;
	/// <summary>
	/// QTE倍率
	/// </summary>
	public float TimePower;
	/// <summary>
	/// 是否开启定时器
	/// </summary>
	public bool needTimer = false;
	/// <summary>
	/// 战斗开始时间
	/// </summary>
	public float startTime = 0f;
	/// <summary>
	/// 限制时间
	/// </summary>
	public float totalTime = 0f;
	/// <summary>
	/// chain系统开关
	/// </summary>
	public bool isChainOn;
	/// <summary>
	/// chain计时时间总秒数
	/// </summary>
	public float chainTimeMax;
	/// <summary>
	/// chain计时剩余时间
	/// </summary>
	public float chainTime;
	/// <summary>
	/// 目前的combo数
	/// </summary>
	public int chain;

	//challenge数据
	/// <summary>
	/// 累积伤害值
	/// </summary>
	public int TotalDamage;
	/// <summary>
	/// 最大伤害
	/// </summary>
	public int MaxOutput;
	/// <summary>
	/// 最高连击数
	/// </summary>
	public int MaxChainCount;
	/// <summary>
	/// 主动技使用次数
	/// </summary>
	public int PowerSkillUse;
	/// <summary>
	/// 道具使用数据
	/// </summary>
	public Dictionary<int, int> ItemUseDict = new Dictionary<int, int>();
	/// <summary>
	/// 挑战目标用数据内容
	/// </summary>
	public List<int> powerList = new List<int>();
	/// <summary>
	/// 挑战目标数据
	/// </summary>
	public List<Challenge> ChallengeList = new List<Challenge>();

	/// <summary>
	/// PVP专用
	/// 波数
	/// </summary>
	public int PVPRound;
	/// <summary>
	/// 切换PVP模式
	/// </summary>
	public bool isPVP;

	/// <summary>
	/// 构造函数
	/// </summary>
	public FightManager() {
		// Every table is rebuilt here, so a fresh instance, made after ClearFight has dropped the
		// old one, starts with no units, buffs or animation queues.
		UnitDict = new Dictionary<int, FightUnit>();
		EnemyDict = new Dictionary<int, FightEnemy>();
		PlayerBuffDict = new Dictionary<int, Buff>();
		EnemyBuffDict = new Dictionary<int, Buff>();
		lstAllQueue = new List<LiveOperationQueue>();
		teachDict = new Dictionary<int, List<TeachContent>>();
		GroupBuffList = new List<int>();
		// 单体攻击
		GroupBuffList.Add((int)Buff.BUFF_TYPE.GUARD);
		// 全体攻击
		GroupBuffList.Add((int)Buff.BUFF_TYPE.BOARD_DROP);
		// AddBuff checks BuffIDs against this list: a listed ID is kept once per side in
		// PlayerBuffDict or EnemyBuffDict, and any other ID is stored on the single unit.
		GroupBuffList.Add((int)Buff.BUFF_TYPE.BOARD_UP);

		aiSystem = new EnemyAISystem();

		// ClearFight removes this listener and sets the instance to null. The next access to
		// Instance builds a new manager, and that manager registers the listener again.
		Message.AddListener(MessageID.EndQuest, ClearFight);
	}

	/// <summary>
	/// Single Object
	/// </summary>
	private static FightManager instance = null;

	/// <summary>
	/// The Single Object
	/// </summary>
	public static FightManager Instance {
		get {
			// Created lazily on first access, so SetPlayManager must still be called before any
			// method that touches playManager.
			if (instance == null) {
				instance = new FightManager();
			}

			return instance;
		}
	}

	/// <summary>
	/// 设置战斗场景管理类
	/// </summary>
	/// <param name="manager">战斗场景管理类</param>
	public void SetPlayManager(FightPlayManager manager) {
		playManager = manager;
	}

	/// <summary>
	/// 初始化己方信息
	/// </summary>
	/// <param name="teamIndex">队伍编号</param>
	public void SetAllyData(int teamIndex) {
		// Ally slots are keyed by member index plus one, so keys run from 1 and can have gaps
		// where a team member is empty or its card is missing.
		if (UnitDict.Count > 0) {
			UnitDict.Clear();
		}
		Team team = GameSystem.Service.TeamInfo[teamIndex];
		for (int i = 0; i < team.Members.Count; ++i) {
			if (!team.Members[i].IsEmpty) {
				Card card = GameSystem.Service.CardInfo[team.Members[i]];
				if (card != null) {
					FightUnit unit = new FightUnit();
					unit.Init(i + 1, card);
					UnitDict.Add(i + 1, unit);
				}
			}
		}
		// JIT leader skills are collected again for each team, so the list is cleared before slots
		// 1 and 2, the only leader positions, apply their skills.
		JITLeaderSkillList.Clear();
		FightUnit first = GetUnit(1);
		if (first != null && first.LeaderSkill != null) {
			ApplyLeaderSkillOfUnit(first.LeaderSkill);
		}
		FightUnit second = GetUnit(2);
		if (second != null && second.LeaderSkill != null) {
			ApplyLeaderSkillOfUnit(second.LeaderSkill);
		}

		// Totals are computed only after both leader skills are added, so their effects count in
		// FinalHP and therefore in MaxHP.
		foreach (FightUnit unit in UnitDict.Values) {
			unit.CalculateTotalEffect();
		}
		MaxHP = GetTotalHP();
		HP = MaxHP;
	}

	/// <summary>
	/// 为己方角色添加队长技能
	/// 并筛选出JIT队长技
	/// </summary>
	/// <param name="leaderSkill">技能信息</param>
	private void ApplyLeaderSkillOfUnit(Skill leaderSkill) {
		// canApply and isTargetFilter start false, so the JIT trigger cases only queue the skill
		// and apply no effect here, though the linked skill is still followed at the end.
		bool canApply = false;
		bool isTargetFilter = false;
		List<FightUnit> list = GetAllUnit();
		switch (leaderSkill.n_TRIGGER) {
			case 6://属性数包含
				{
					isTargetFilter = false;

					// Builds the set of distinct elements in the team. n_TRIGGER_X is the minimum
					// number of distinct elements, and n_TRIGGER_Y is an optional bit mask of
					// elements that must all be present.
					List<FightUnit.ELEMENT> lst = new List<FightUnit.ELEMENT>();
					for (int i = 0; i < list.Count; ++i) {
						FightUnit unit = list[i];
						if (!lst.Contains(unit.Element)) {
							lst.Add(unit.Element);
						}
					}

					if (lst.Count >= leaderSkill.n_TRIGGER_X) {
						if (leaderSkill.n_TRIGGER_Y == 0) {
							canApply = true;
						}
						else {
							List<FightUnit.ELEMENT> chklst = new List<FightUnit.ELEMENT>();
							for (int i = 0; i < MAX_ELEMENT_COUNT; ++i) {
								// Each bit i of n_TRIGGER_Y stands for the element whose value is
								// 2^i. For example, n_TRIGGER_Y = 5 sets bits 0 and 2, so the
								// elements with values 1 and 4 must both be in the team.
								int ele = (int)Math.Pow(2, i);
								if ((leaderSkill.n_TRIGGER_Y & ele) != 0) {
									chklst.Add((FightUnit.ELEMENT)ele);
								}
							}

							bool contain = true;
							for (int i = 0; i < chklst.Count; ++i) {
								if (!lst.Contains(chklst[i])) {
									contain = false;
									break;
								}
							}

							canApply = contain;
						}
					}
					else {
						canApply = false;
					}
				}
				break;
			case 7://分类数包含
				{
					isTargetFilter = false;

					// Works the same way as the element case, but counts distinct unit types and
					// checks up to MAX_TYPE_COUNT bits of n_TRIGGER_Y against the type values.
					List<int> lst = new List<int>();
					for (int i = 0; i < list.Count; ++i) {
						FightUnit unit = list[i];
						if (!lst.Contains(unit.Type)) {
							lst.Add(unit.Type);
						}
					}

					if (lst.Count >= leaderSkill.n_TRIGGER_X) {
						if (leaderSkill.n_TRIGGER_Y == 0) {
							canApply = true;
						}
						else {
							List<int> chklst = new List<int>();
							for (int i = 0; i < MAX_TYPE_COUNT; ++i) {
								int type = (int)Math.Pow(2, i);
								if ((leaderSkill.n_TRIGGER_Y & type) != 0) {
									chklst.Add(type);
								}
							}

							bool contain = true;
							for (int i = 0; i < chklst.Count; ++i) {
								if (!lst.Contains(chklst[i])) {
									contain = false;
									break;
								}
							}

							canApply = contain;
						}
					}
					else {
						canApply = false;
					}
				}
				break;
			case 15://低速
				{
					isTargetFilter = true;

					int nLow = 0;
					for (int i = 0; i < list.Count; ++i) {
						FightUnit unit = list[i];
						// n_TRIGGER_Y is a speed times 100. For example, 150 counts every unit
						// with Spd at or below 1.5, and the skill applies when at least
						// n_TRIGGER_X units qualify.
						if (unit.Spd <= leaderSkill.n_TRIGGER_Y / 100f) {
							++nLow;
						}
					}

					canApply = nLow >= leaderSkill.n_TRIGGER_X;
				}
				break;
			case 16://高速
				{
					isTargetFilter = true;

					int nHigh = 0;
					for (int i = 0; i < list.Count; ++i) {
						FightUnit unit = list[i];
						// This is the mirror of the low-speed case: units with Spd at or above
						// n_TRIGGER_Y / 100 are counted.
						if (unit.Spd >= leaderSkill.n_TRIGGER_Y / 100f) {
							++nHigh;
						}
					}

					canApply = nHigh >= leaderSkill.n_TRIGGER_X;
				}
				break;
			case 8:
			case 9:
			case 10:
			case 11:
			case 12:
			case 14:
				// These triggers are checked later in the fight, so the skill is only listed here
				// for InitLeaderSkillIcon and gets no effect yet.
				JITLeaderSkillList.Add(leaderSkill);
				break;
			default:
				// Any other trigger applies at once, but only to the units that pass the element
				// and type filters below.
				canApply = true;
				isTargetFilter = true;
				break;
		}

		if (canApply) {
			foreach (FightUnit unit in UnitDict.Values) {
				if (isTargetFilter) {
					// A mask of 0 accepts every unit. Otherwise the unit's element bit must be in
					// n_TARGET_X and its type bits must overlap n_TARGET_Y.
					if (leaderSkill.n_TARGET_X == 0 || (leaderSkill.n_TARGET_X & (int)unit.Element) != 0) {
						if (leaderSkill.n_TARGET_Y == 0 || (leaderSkill.n_TARGET_Y & unit.Type) != 0) {
							unit.AddLeaderSkillEffect(leaderSkill);
						}
					}
				}
				else {
					unit.AddLeaderSkillEffect(leaderSkill);
				}
			}
		}

		// Linked skills are applied by recursion with the same rules. A chain ends at a link of 0
		// or at a skill ID missing from the table.
		if (leaderSkill.n_SKILL_LINK > 0) {
			Skill link = ConstData.Tables.Skill[leaderSkill.n_SKILL_LINK];
			if (link != null) {
				ApplyLeaderSkillOfUnit(link);
			}
		}
	}

	/// <summary>
	/// 初始化敌方信息
	/// </summary>
	/// <param name="eventId">敌方Event编号</param>
	public void SetEnemyData(int eventId) {
		// Old enemies are cleared from the scene as well as from the table, so a new wave never
		// shows leftover sprites.
		if (EnemyDict.Count > 0) {
			ClearEnemyData();
		}
		QTEMode = false;
		QTEClear = false;
		if (!isPVP) {
			QuestEvent quest = ConstData.Tables.QuestEvent[eventId];
			if (quest != null) {
				// n_VALUE_ and n_POS are read as parallel arrays, so n_POS needs at least as many
				// entries as n_VALUE_. Slots with an ID of 0 or less are skipped, but the slot
				// index is still kept as the key.
				int[] mobId = quest.n_VALUE_;
				int[] mobPos = quest.n_POS;
				for (int i = 0; i < mobId.Length; ++i) {
					int mid = mobId[i];
					int pos = mobPos[i];
					if (mid > 0) {
						Mob m = ConstData.Tables.Mob[mid];
						if (m != null) {
							FightEnemy enemy = new FightEnemy();
							enemy.Init(i + 1, m, pos);
							EnemyDict.Add(i + 1, enemy);

							// A single mob of class 3 in the wave puts the whole wave in QTEMode.
							// RunEnemyAI and CallQuestEnd both branch on this flag.
							if (m.n_CLASS == 3) {
								QTEMode = true;
							}
						}
					}
				}
			}
		}
		else {
			// In PVP the wave is one enemy built from the PVPWaves entry at PVPRound, which Init
			// and Reset set to round + 1.
			PVPWaveItemData pData = Singleton<Context>.Instance.PVPWaves.List[PVPRound];
			FightEnemy enemy = new FightEnemy();
			enemy.Init(1, pData.Convert(), 0);
			EnemyDict.Add(1, enemy);
		}
	}

	/// <summary>
	/// 战斗准备
	/// </summary>
	/// <param name="round">波数</param>
	/// <param name="total_round">共计波数</param>
	/// <param name="questId">任务编号</param>
	/// <param name="callback">初次加载回调</param>
	/// <param name="endCallback">战斗胜利回调</param>
	/// <param name="failCallback">战斗失败回调</param>
	public void Init(int round, int total_round, int questId, Action callback, Action<bool> endCallback, Action<bool> failCallback) {
		Debug.Log("Fight Init");
		// The combo chain is switched on for each fight from a table variable; ChainAdd does
		// nothing while it is off.
		isChainOn = ConstData.Tables.GetVariable(VariableID.V_BATTLE_COMBO_FLG) > 0;
		isReset = false;
		FightEnd = false;
		QuestID = questId;
		Round = round;
		TotalRounds = total_round;
		PVPRound = round + 1;
		FightEndHandler = endCallback;
		FightFaildHandler = failCallback;
		FightInitHandler = callback;
		PlayerBuffDict.Clear();
		EnemyBuffDict.Clear();
		powerList.Clear();
		TacticList.Clear();

		TotalDamage = 0;
		MaxOutput = 0;
		MaxChainCount = 0;
		PowerSkillUse = 0;
		ItemUseDict.Clear();
		ChallengeList.Clear();
		if (!isPVP) {
			// Challenge goals are loaded only for PVE quests; for PVP the list stays empty, so
			// SetChallenge does nothing.
			foreach (Challenge challenge in ConstData.Tables.Challenge.Select(o => o.n_STAGEID == questId)) {
				ChallengeList.Add(challenge);
			}
		}

		// PreloadRes starts only after TexInitComplete has been called this many times. That is
		// one more than the allies and enemies given the callback below, and empty ally slots pass
		// null, so they are not counted.
		TotalCount = UnitDict.Count + EnemyDict.Count + 1;
		CompleteCount = 0;
		// All five ally slots are sent to the scene, and empty ones get null so their display can
		// be cleared.
		for (int i = 1; i <= 5; ++i) {
			if (UnitDict.ContainsKey(i)) {
				playManager.InitChar(i, UnitDict[i], TexInitComplete);
			}
			else {
				playManager.InitChar(i, null, null);
			}
		}
		playManager.UpdateHP();
		
		int totalEnemy = EnemyDict.Count;
		foreach (FightEnemy enemy in EnemyDict.Values) {
			playManager.InitEnemy(enemy, totalEnemy, TexInitComplete);
		}
		// These defaults stay in use when the quest has no QuestDesign row.
		string bgTex = "bg_battle_001";
		int board = 1;
		QuestDesign qd = ConstData.Tables.QuestDesign[questId];
		if (qd != null) {
			bgTex = qd.s_BG;
			board = qd.n_BOARD;
			//处理时间限制关卡
			if(!isPVP) {
				// A timed quest turns on the timer, but nothing here turns it off. Only
				// RequestRevive clears needTimer, so the flag can carry over to later fights on
				// the same instance.
				if(qd.n_QUEST_TYPE == QuestType.T_END_TIMEER && qd.n_COUNT == 0) {
					needTimer = true;
					totalTime = ConstData.Tables.GetVariablef(VariableID.V_BATTLE_COMBO_LIMIT);
				}
			}
		}

		// Real time is used, so the clock does not stop when Time.timeScale changes. Challenge
		// type 5 measures elapsed time from this value.
		startTime = Time.realtimeSinceStartup;

		Dictionary<int, int> dict = new Dictionary<int, int>();
		// Only the highest owned level of each tactic group is kept. For example, owning group 3
		// at levels 1 and 2 leaves {3: 2}, and the entry with group 3 and level 2 is then looked
		// up.
		foreach (int id in GameSystem.Service.TacticsInfo.List) {
			Tactics item = ConstData.Tables.Tactics[id];
			if (item != null) {
				if (!dict.ContainsKey(item.n_GROUP)) {
					dict.Add(item.n_GROUP, item.n_LV);
				}
				else {
					int lv = dict[item.n_GROUP];
					if (item.n_LV > lv) {
						dict[item.n_GROUP] = item.n_LV;
					}
				}
			}
		}
		foreach (KeyValuePair<int, int> pair in dict) {
			Tactics s = ConstData.Tables.Tactics.SelectFirst(o => o.n_GROUP == pair.Key && o.n_LV == pair.Value);
			if (s != null) {
				TacticList.Add(s);
			}
		}

		// Tactics are applied after the leader skills from SetAllyData, and MaxHP is then worked
		// out again so any HP bonus from tactics is counted.
		foreach (FightUnit unit in UnitDict.Values) {
			unit.ApplyTacticEffect(TacticList);
		}

		MaxHP = GetTotalHP();
		HP = MaxHP;
		playManager.dashBoard.Init(board);
		playManager.InitLeaderSkillIcon(JITLeaderSkillList);
		playManager.InitBackground(bgTex);
	}

	/// <summary>
	/// 战斗初始化阶段的通用完成回调
	/// </summary>
	public void TexInitComplete() {
		// This is called once by each unit setup and compared with TotalCount. A count past
		// TotalCount never triggers the preload again.
		CompleteCount++;

		if (CompleteCount == TotalCount) {
			PreloadRes();
		}
	}

	/// <summary>
	/// 预加载所需的贴图资源
	/// </summary>
	private void PreloadRes() {
		List<string> fxs = new List<string>();
		List<string> cards = new List<string>();
		// On a wave reset, the FX, ally cards and tutorial images are already loaded, so only the
		// new enemies' cards are added.
		if (!isReset) {
			fxs.Add("UpgradeFX");
			fxs.Add("DowngradeFX");
			fxs.Add("ActionFX");
			fxs.Add("ChangeFX");
			fxs.Add("BuffFX");
			fxs.Add("DebuffFX");
			fxs.Add("StunFX");
			fxs.Add("HealFX");
			fxs.Add("HitFX");
			fxs.Add("CircleLightFX");
			fxs.Add("QTECheckFX");
			fxs.Add("BulletFX");

			fxs.Add("SpeedFX");
			fxs.Add("AddActionFX");
			fxs.Add("PassiveFX");
			fxs.Add("SoulFX");

			foreach (FightUnit unit in UnitDict.Values) {
				string res = "CARD/CARD_" + unit.texName;
				// Card paths are removed when repeated, so two units with the same texture are
				// loaded once.
				if (!cards.Contains(res)) {
					cards.Add(res);
				}
			}

			// Quest 1 also loads the five tutorial images.
			if (Instance.QuestID == 1) {
				cards.Add("TUTORIAL/battle_tutorial01");
				cards.Add("TUTORIAL/battle_tutorial02");
				cards.Add("TUTORIAL/battle_tutorial03");
				cards.Add("TUTORIAL/battle_tutorial04");
				cards.Add("TUTORIAL/battle_tutorial05");
			}
		}

		foreach (FightEnemy enemy in EnemyDict.Values) {
			string res = "CARD/CARD_" + enemy.texName;
			if (!cards.Contains(res)) {
				cards.Add(res);
			}
		}

		// FightInitHandler is passed on, so the caller's init callback runs only after the preload
		// finishes.
		playManager.PreloadResources(fxs, cards, FightInitHandler);
	}

	/// <summary>
	/// 重置战斗场景（PVE专用）
	/// </summary>
	/// <param name="round">波数</param>
	/// <param name="callback">加载完成回调</param>
	/// <param name="endCallback">战斗胜利回调</param>
	/// <param name="failCallback">战斗失败回调</param>
	public void Reset(int round, Action callback, Action<bool> endCallback, Action<bool> failCallback) {
		// This is used between waves. isReset keeps PreloadRes from loading the ally resources
		// again, and HP, buffs, challenges and tactics carry over unchanged.
		isReset = true;
		FightEnd = false;
		Round = round;
		PVPRound = round + 1;
		FightEndHandler = endCallback;
		FightFaildHandler = failCallback;
		FightInitHandler = callback;
		playManager.ResetBackground();

		// Here only the enemies send load callbacks, so the count has no extra step, unlike Init.
		TotalCount = EnemyDict.Count;
		CompleteCount = 0;
		int totalEnemy = EnemyDict.Count;
		foreach (FightEnemy enemy in EnemyDict.Values) {
			playManager.InitEnemy(enemy, totalEnemy, TexInitComplete);
		}
	}

	/// <summary>
	/// 取得己方角色信息
	/// </summary>
	/// <param name="index">位置编号</param>
	/// <returns>参数位置的己方角色信息</returns>
	public FightUnit GetUnit(int index) {
		FightUnit unit = null;
		if (UnitDict.ContainsKey(index)) {
			unit = UnitDict[index];
		}

		return unit;
	}

	/// <summary>
	/// 取得所有己方角色
	/// </summary>
	/// <returns>所有己方角色信息的列表</returns>
	public List<FightUnit> GetAllUnit() {
		// Returns a new list, so callers can change it without touching UnitDict.
		List<FightUnit> list = new List<FightUnit>();
		foreach (FightUnit unit in UnitDict.Values) {
			list.Add(unit);
		}

		return list;
	}

	/// <summary>
	/// 取得敌方角色信息
	/// </summary>
	/// <param name="index">位置编号</param>
	/// <returns>参数位置的敌方角色信息</returns>
	public FightEnemy GetEnemy(int index) {
		FightEnemy item = null;
		if (EnemyDict.ContainsKey(index)) {
			item = EnemyDict[index];
		}

		return item;
	}

	/// <summary>
	/// 取得所有敌方角色
	/// </summary>
	/// <param name="ignoreDead">是否忽略死亡单位</param>
	/// <returns>所有敌方角色信息的列表</returns>
	public List<FightEnemy> GetAllEnemy(bool ignoreDead) {
		List<FightEnemy> list = new List<FightEnemy>();
		foreach (FightEnemy item in EnemyDict.Values) {
			// With ignoreDead set, only enemies whose LifeStatus is LIVE are kept.
			if (!ignoreDead || item.LifeStatus == FightEnemy.LIFE_STATUS.LIVE) {
				list.Add(item);
			}
		}

		return list;
	}

	/// <summary>
	/// 根据阵容取得单位列表
	/// </summary>
	/// <param name="side">阵容</param>
	/// <param name="ignoreDead">是否排除死亡单位</param>
	/// <returns>参数阵容中所有单位的列表</returns>
	public List<BaseUnit> GetAllBaseBySide(BaseUnit.SIDE side, bool ignoreDead = false) {
		List<BaseUnit> list = new List<BaseUnit>();
		// ignoreDead filters only the enemy side. Allies are always returned, because they share
		// one HP pool and have no life state of their own here.
		if (side == BaseUnit.SIDE.ALLY) {
			foreach (FightUnit item in UnitDict.Values) {
				list.Add(item);
			}
		}
		else {
			foreach (FightEnemy item in EnemyDict.Values) {
				if (!ignoreDead || item.LifeStatus == FightEnemy.LIFE_STATUS.LIVE) {
					list.Add(item);
				}
			}
		}

		return list;
	}

	/// <summary>
	/// 取得己方总HP
	/// </summary>
	/// <returns>所有己方角色总HP</returns>
	public int GetTotalHP() {
		int ret = 0;
		foreach (FightUnit unit in UnitDict.Values) {
			// The party's HP is the sum of every ally's FinalHP, so any change to a unit's stats
			// needs RefreshMaxHp to update MaxHP.
			ret += unit.FinalHP;
		}

		return ret;
	}

	/// <summary>
	/// 取得默认攻击目标
	/// </summary>
	/// <returns>默认指定为第一位的敌方角色</returns>
	public FightEnemy GetTarget() {
		// Keeps the chosen target while it is alive. Otherwise it falls back to the first living
		// enemy in dictionary order.
		FightEnemy target = GetEnemy(TargetIndex);
		if (target != null && target.LifeStatus == FightEnemy.LIFE_STATUS.LIVE) {
			return target;
		}

		foreach (FightEnemy item in EnemyDict.Values) {
			target = item;
			if (item.LifeStatus == FightEnemy.LIFE_STATUS.LIVE) {
				return item;
			}
		}

		// If no enemy is alive, this returns the last enemy visited, which can be dead. It returns
		// null when the table is empty.
		return target;
	}

	/// <summary>
	/// 检测战斗是否结束
	/// </summary>
	public void DetectFightEnd() {
		// The guard makes the end handling run once, even when several commands finish in the same
		// frame.
		if (FightEnd) {
			return;
		}

		// Loss is checked before the enemy wipe, so when HP and the last enemy both reach zero
		// together, the fight counts as a loss.
		if (HP <= 0) {
			FightEnd = true;
			IsWin = false;

			playManager.EnableTouch(false);
			playManager.EnableSystemButton(false);
			playManager.FightStop();
			// Queued animations are cleared so that no pending action plays after the result.
			ClearAllQueue();
			if(isPVP == true) {
				// PVP gives no revive and goes straight to the result. PVE first offers a revive
				// after the loss animation.
				playManager.FightLosePlay(CallQuestEnd);
			}else {
				playManager.FightLosePlay(RequestRevive);
			}
		}
		else {
			// has stays true only when no enemy is LIVE, so an empty enemy table also counts as
			// a win.
			bool has = true;
			foreach (FightEnemy item in EnemyDict.Values) {
				if (item.LifeStatus == FightEnemy.LIFE_STATUS.LIVE) {
					has = false;
					break;
				}
			}

			if (has) {
				FightEnd = true;
				IsWin = true;

				playManager.EnableTouch(false);
				playManager.EnableSystemButton(false);
				playManager.FightStop();
				ClearAllQueue();
				// Challenges are judged only when the final wave is won.
				if(Round == TotalRounds - 1) {
					SetChallenge();
				}
				FightEndPlay();
			}
		}
	}

	/// <summary>
	/// 复活
	/// </summary>
	public void RequestRevive() {
		QuestDesign design = ConstData.Tables.QuestDesign[QuestID];
		// When n_REVIVE is 0 no revive is offered. In a timed quest the player is asked first, and
		// "yes" (1) calls StayAtCurrentLevel before the quest ends.
		if (design.n_REVIVE == 0) {
			//如果是时间限制关卡
			if (design.n_QUEST_TYPE == QuestType.T_END_TIMEER && design.n_COUNT == 0) {
				needTimer = false;
				MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.S_NO_REVIVE_CONTINUE), (res) => {
					//选择是时
					if (res == 1) {
						GameSystem.Service.StayAtCurrentLevel();
					}
					//选择否时
					CallQuestEnd();
				});
			//不是时间限制关卡
			}else {
				CallQuestEnd();
			}
		}
		else {
			// When revives are allowed, this sends Continue and does not end the quest. The result
			// later arrives through OnRevive.
			Message.Send(MessageID.Continue);
		}
	}

	/// <summary>
	/// 复活
	/// </summary>
	/// <param name="isSucc">是否复活成功</param>
	public void OnRevive(bool isSucc) {
		if (isSucc) {
			playManager.RevivePlay();
			Revive();
		}
		else {
			CallQuestEnd();
		}
	}

	/// <summary>
	/// 进行动画的冲突管理
	/// </summary>
	/// <param name="queue">动画队列</param>
	public void ManageQueue(LiveOperationQueue queue) {
		lstAllQueue.Add(queue);
	}

	/// <summary>
	/// 播放FX
	/// </summary>
	/// <param name="fxName">FX名称</param>
	/// <param name="pos">发射点</param>
	/// <param name="parent">FX的Parent</param>
	/// <returns>FXController</returns>
	public FXController PlayFX(string fxName, Vector3 pos, GameObject parent = null) {
		if (isFXOn) {
			// While isFXOn is false, effects are skipped and null is returned, so callers have to
			// handle null.
			return playManager.fxLoader.PlayFX(fxName, pos, parent);
		}

		return null;
	}

	/// <summary>
	/// 飞行的FX
	/// </summary>
	/// <param name="fxName">FX名称</param>
	/// <param name="pos">发射点</param>
	/// <param name="fromParent">FX的Parent</param>
	/// <param name="toParent">飞行目的地Parent</param>
	/// <param name="duration">飞行时间</param>
	/// <returns>FXController</returns>
	public FXController FlyFX(string fxName, Vector3 pos, GameObject fromParent, GameObject toParent, float duration, bool upToDown) {
		return playManager.fxLoader.FlyFX(fxName, pos, fromParent, toParent, duration, upToDown);
	}

	/// <summary>
	/// 己方角色攻击行动
	/// </summary>
	/// <param name="charId">执行攻击的角色编号</param>
	/// <param name="enemyId">攻击目标编号</param>
	/// <param name="lv">行动等级</param>
	/// <param name="triggerType">触发的行动类型</param>
	public void CharAttack(int charId, int enemyId, int lv, ActItem.ACT_TYPE triggerType) {
		FightUnit unit = GetUnit(charId);
		FightEnemy target = GetEnemy(enemyId);
		SendCommand(new CharAttackCommand(unit, target, lv, triggerType));
	}

	/// <summary>
	/// 己方角色回复行动
	/// </summary>
	/// <param name="charId">执行回复的角色编号</param>
	/// <param name="lv">行动等级</param>
	/// <param name="triggerType">触发的行动类型</param>
	public void CharHeal(int charId, int lv, ActItem.ACT_TYPE triggerType) {
		FightUnit unit = GetUnit(charId);
		SendCommand(new CharHealCommand(unit, lv, triggerType));
	}

	/// <summary>
	/// 己方角色Buff行动
	/// </summary>
	/// <param name="charId">执行Buff的角色编号</param>
	/// <param name="lv">行动等级</param>
	/// <param name="triggerType">触发的行动类型</param>
	public void CharSkill(int charId, int lv, ActItem.ACT_TYPE triggerType) {
		FightUnit unit = GetUnit(charId);
		SendCommand(new CharSkillCommand(unit, false, lv, triggerType));
	}

	/// <summary>
	/// 己方角色普攻后再附加的Buff行动
	/// </summary>
	public void PassiveSkill(FightUnit unit, List<Skill> lst) {
		SendCommand(new CharSkillCommand(unit, lst));
	}

	/// <summary>
	/// 己方角色能量上升行动
	/// </summary>
	/// <param name="charId">执行操作的角色编号</param>
	/// <param name="lv">行动等级</param>
	public void CharPowerUp(int charId, int lv) {
		FightUnit unit = GetUnit(charId);
		SendCommand(new CharPowerUpCommand(unit, lv));
	}

	/// <summary>
	/// 毒伤
	/// </summary>
	/// <param name="lv">毒伤程度</param>
	public void CharPoison(int lv) {
		SendCommand(new PoisonCommand(lv));
	}

	/// <summary>
	/// 主动技能行动
	/// </summary>
	/// <param name="charId"></param>
	public void ActiveSkill(int charId) {
		FightUnit unit = GetUnit(charId);
		SendCommand(new CharSkillCommand(unit, true, 1, ActItem.ACT_TYPE.Useless));
	}

	/// <summary>
	/// 指定敌方的行动
	/// </summary>
	/// <param name="enemy">执行敌方行动的角色编号</param>
	public void RunEnemyAI(FightEnemy enemy) {
		// While a wave is in QTEMode, enemies take no normal turn; the QTE result animation plays
		// instead.
		if (QTEMode) {
			playManager.QTEResultPlay();
			return;
		}
		// A command held back by a cooldown runs once when CDFinished is set. The flag is cleared
		// first, so the command is not sent twice.
		if (enemy.CDFinished && enemy.inCDCommand != null) {
			enemy.CDFinished = false;
			SendCommand(enemy.inCDCommand);
		}
		else {
			// In PVP the enemy heals before its AI action on every turn that has no pending
			// cooldown command.
			if(isPVP) {
				SendCommand(new EnemyHealCommand(enemy));
			}
			IFightCommand cmd = aiSystem.GetEnemyBehavior(enemy);
			if (cmd != null) {
				SendCommand(cmd);
			}
		}
	}
	
	/// <summary>
	/// QTE结束
	/// </summary>
	public void EndQTE() {
		SendCommand(new EndQTECommand());
	}

	/// <summary>
	/// 执行一个行动
	/// </summary>
	/// <param name="cmd">对应的行动指令</param>
	public void SendCommand(IFightCommand cmd) {
		// Commands run at once and in the same call; nothing is queued here.
		cmd.Execute();
	}

	/// <summary>
	/// 增加战斗HP
	/// </summary>
	/// <param name="add">变化值</param>
	/// <returns>HP修改后的值</returns>
	public int AddHp(int add) {
		// HP is clamped to the range 0 to MaxHP. For example, HP 100 with add -150 gives 0.
		HP += add;
		if (HP > MaxHP) {
			HP = MaxHP;
		}
		else if (HP < 0) {
			HP = 0;
		}
		// Damage is counted by the requested amount, not the clamped change: in the example above,
		// TotalDamage grows by 150. Challenge type 4 reads this value.
		if(add < 0) {
			TotalDamage -= add;
		}
		return HP;
	}

	/// <summary>
	/// 刷新总HP
	/// </summary>
	public void RefreshMaxHp() {
		MaxHP = GetTotalHP();
	}

	/// <summary>
	/// 增加Buff
	/// </summary>
	/// <param name="side">大队编号</param>
	/// <param name="index">角色编号</param>
	/// <param name="b">Buff信息</param>
	public void AddBuff(BaseUnit.SIDE side, int index, Buff b) {
		Dictionary<int, Buff> dict;
		BaseUnit unit;
		if (side == BaseUnit.SIDE.ALLY) {
			dict = PlayerBuffDict;
			unit = GetUnit(index);
		}
		else {
			dict = EnemyBuffDict;
			unit = GetEnemy(index);
		}

		// Group buffs are kept once per side. A new one replaces the old one when its ReplaceValue
		// is equal or higher, so an equal value refreshes the buff.
		if (GroupBuffList.Contains(b.BuffID)) {
			if (dict.ContainsKey(b.BuffID)) {
				Buff buff = dict[b.BuffID];
				if (b.ReplaceValue >= buff.ReplaceValue) {
					dict[b.BuffID] = b;
				}
			}
			else {
				dict.Add(b.BuffID, b);
			}
			playManager.UpdateGroupBuffIcon(side);
		}
		else {
			// Any other buff goes onto the unit at index, and only player units can then set off
			// passive skills tied to that BuffID.
			unit.AddBuff(b);
			if (side == BaseUnit.SIDE.ALLY) {
				TriggerPassiveSkillByBuff(index, b.BuffID);
			}
			playManager.UpdateBuffIconByChar(unit.Side, unit.Index);
		}
	}

	/// <summary>
	/// 返回全局Buff
	/// </summary>
	/// <param name="side">大队</param>
	/// <param name="id">BuffID</param>
	/// <returns>全局Buff</returns>
	public Buff GetGroupBuff(BaseUnit.SIDE side, int id) {
		Dictionary<int, Buff> dict = PlayerBuffDict;
		if (side == BaseUnit.SIDE.ENEMY) {
			dict = EnemyBuffDict;
		}
		if (dict.ContainsKey(id)) {
			return dict[id];
		}

		return null;
	}

	/// <summary>
	/// Buff有效时间衰减
	/// </summary>
	/// <param name="sec">衰减时间</param>
	/// <returns>是否有Buff失效</returns>
	public bool ConsumeBuff(float sec) {
		bool ret = false;
		// Expired IDs are collected first and removed after the loop, because changing a
		// Dictionary during foreach throws. Only group buffs lose time here.
		List<int> delList = new List<int>();
		foreach (Buff item in PlayerBuffDict.Values) {
			item.TimeLeft -= sec;
			if (item.TimeLeft <= 0) {
				delList.Add(item.BuffID);
				ret = true;
			}
		}
		for (int i = 0; i < delList.Count; ++i) {
			int id = delList[i];
			PlayerBuffDict.Remove(id);
		}
		List<int> enemyDelList = new List<int>();
		foreach (Buff item in EnemyBuffDict.Values) {
			item.TimeLeft -= sec;
			if (item.TimeLeft <= 0) {
				enemyDelList.Add(item.BuffID);
				ret = true;
			}
		}
		for (int i = 0; i < enemyDelList.Count; ++i) {
			int id = enemyDelList[i];
			EnemyBuffDict.Remove(id);
		}

		return ret;
	}

	/// <summary>
	/// 复活
	/// </summary>
	public void Revive() {
		// A revive fills HP to the current total again. FightEnd is then cleared and the end check
		// runs again, in case the revived state already wins or loses.
		MaxHP = GetTotalHP();
		HP = MaxHP;
		playManager.UpdateHP();
		playManager.EnableSystemButton(true);
		playManager.FightStart(false);
		FightEnd = false;
		DetectFightEnd();
	}

	/// <summary>
	/// 清止敌人相关信息
	/// </summary>
	public void ClearEnemyData() {
		playManager.ClearEnemy();
		EnemyDict.Clear();
	}

	/// <summary>
	/// 清除战斗数据
	/// </summary>
	public void ClearFight() {
		// Resets the time scale, in case the fight left it changed. Dropping the instance ends
		// this manager's life, and all of its state goes with it.
		Time.timeScale = 1f;
		Message.RemoveListener(MessageID.EndQuest, ClearFight);
		instance = null;
	}

	/// <summary>
	/// 被动技能触发
	/// </summary>
	/// <param name="trigger">触发时机</param>
	public void TriggerPassiveSkill(PASSIVE_TRIGGER trigger, FightUnit.ELEMENT element = FightUnit.ELEMENT.NONE) {
		// Each unit collects its own passives, and only units with at least one triggered skill
		// send a command.
		foreach (FightUnit unit in UnitDict.Values) {
			List<Skill> lst = new List<Skill>();
			// A unit that has buff 102 triggers no passive skills here.
			if (unit.GetBuff((int)Buff.BUFF_TYPE.STUN) == null) {
				for (int i = 0; i < unit.PassiveSkillList.Count; ++i) {
					Skill skill = unit.PassiveSkillList[i];
					// Skills with n_EFFECT 8 are skipped. A skill fires when its trigger matches
					// and the random roll falls below n_TRIGGER_RATE, so a rate of 30 fires for
					// rolls 0 to 29.
					if (skill.n_EFFECT != (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS &&
						skill.n_TRIGGER == (int)trigger &&
						Veltetor.MathUtils.Random.Next(0, 100) < skill.n_TRIGGER_RATE
					) {
						// Being-hit triggers also need the attacking element's bit in n_TRIGGER_X.
						if (trigger == PASSIVE_TRIGGER.PLAYER_HIT) {
							if ((skill.n_TRIGGER_X & (int)element) != 0) {
								lst.Add(skill);
							}
						}
						else {
							lst.Add(skill);
						}
					}
				}
			}

			if (lst.Count > 0) {
				PassiveSkill(unit, lst);
			}
		}
	}

	/// <summary>
	/// 使用卡牌道具时的触发
	/// </summary>
	/// <param name="index">角色编号</param>
	/// <param name="type">道具行动类型</param>
	/// <param name="lv">行动等级</param>
	public void TriggerPassiveSkillByItem(int index, ActItem.ACT_TYPE type, int lv) {
		FightUnit unit = GetUnit(index);
		if (unit != null) {
			List<Skill> lst = new List<Skill>();
			for (int i = 0; i < unit.PassiveSkillList.Count; ++i) {
				Skill skill = unit.PassiveSkillList[i];
				// n_TRIGGER_X is a bit mask of item types. The tens digit of n_TRIGGER_Y is the
				// lowest level and its ones digit is the highest; for example, 25 accepts levels 2
				// to 5.
				if (skill.n_EFFECT != (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS &&
					skill.n_TRIGGER == (int)PASSIVE_TRIGGER.ACT_ITEM &&
					(skill.n_TRIGGER_X & (int)type) > 0 &&
					lv >= (int)(skill.n_TRIGGER_Y / 10f) &&
					lv <= (skill.n_TRIGGER_Y % 10) &&
					Veltetor.MathUtils.Random.Next(0, 100) < skill.n_TRIGGER_RATE
				) {
					lst.Add(skill);
				}
				// A combo passive needs an exact type match and more than one entry in the unit's
				// action log. It rolls apart from the item check, so one skill can be added twice.
				if(skill.n_EFFECT != (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS &&
					skill.n_TRIGGER == (int)PASSIVE_TRIGGER.ACT_COMBO &&
					skill.n_TRIGGER_X == (int)type &&
					unit.ActionLogList.Count > 1 &&
					Veltetor.MathUtils.Random.Next(0, 100) < skill.n_TRIGGER_RATE
				) {
					lst.Add(skill);
				}
			}

			if (lst.Count > 0) {
				PassiveSkill(unit, lst);
			}
		}
	}

	/// <summary>
	/// 以ID为条件的被动技能触发
	/// </summary>
	/// <param name="index">角色编号</param>
	/// <param name="trigger">触发条件</param>
	public void TriggerPassiveSkillById(int index, PASSIVE_TRIGGER trigger) {
		FightUnit unit = GetUnit(index);
		if (unit != null) {
			List<Skill> lst = new List<Skill>();
			for (int i = 0; i < unit.PassiveSkillList.Count; ++i) {
				Skill skill = unit.PassiveSkillList[i];
				if (skill.n_EFFECT != (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS &&
					skill.n_TRIGGER == (int)trigger &&
					Veltetor.MathUtils.Random.Next(0, 100) < skill.n_TRIGGER_RATE
				) {
					lst.Add(skill);
				}
			}

			if (lst.Count > 0) {
				PassiveSkill(unit, lst);
			}
		}
	}

	/// <summary>
	/// 因Buff触发被动技
	/// </summary>
	/// <param name="index">角色编号</param>
	/// <param name="buffId">BuffID</param>
	public void TriggerPassiveSkillByBuff(int index, int buffId) {
		FightUnit unit = GetUnit(index);
		if (unit != null) {
			List<Skill> lst = new List<Skill>();
			if (unit.GetBuff((int)Buff.BUFF_TYPE.STUN) == null) {
				for (int i = 0; i < unit.PassiveSkillList.Count; ++i) {
					Skill skill = unit.PassiveSkillList[i];
					// The roll is made before the BuffID is compared, and only skills whose
					// n_TRIGGER_X equals buffId are added.
					if (skill.n_EFFECT != (int)Skill.EFFECT_TYPE.FX_OVERHEAL_BONUS &&
						skill.n_TRIGGER == (int)PASSIVE_TRIGGER.BUFF &&
						Veltetor.MathUtils.Random.Next(0, 100) < skill.n_TRIGGER_RATE &&
						skill.n_TRIGGER_X == buffId
					) {
						lst.Add(skill);
					}
				}
			}

			if (lst.Count > 0) {
				PassiveSkill(unit, lst);
			}
		}
	}

	/// <summary>
	/// 判断是否抵抗Debuff
	/// </summary>
	/// <param name="index">角色编号</param>
	/// <param name="buffId">BuffID</param>
	/// <returns>true:抵抗</returns>
	public bool ResistDebuff(int index, int buffId) {
		FightUnit unit = GetUnit(index);
		if (unit != null) {
			// A unit with no resistance entry for this buff never resists it. Otherwise, it
			// resists when the stored value is greater than a roll from 0 to 100.
			if (!unit.ResistDebuffList.ContainsKey(buffId)) {
				return false;
			}

			return unit.ResistDebuffList[buffId] > Veltetor.MathUtils.Random.Next(0, 100);
		}

		return false;
	}
	
	/// <summary>
	/// chain增加一个单位
	/// </summary>
	/// <param name="add">值</param>
	public void ChainAdd(int add = 1) {
		if (isChainOn) {
			chain += add;
			playManager.ChainJump();
			// The chain window is rebuilt on every hit: the base seconds, plus a tenth of
			// n_EFFECT_Z for each time-extend tactic, minus a penalty for each combo above the
			// threshold, but never below the minimum.
			float comboThreshold = ConstData.Tables.GetVariablef(VariableID.V_BATTLE_COMBO_MAX);
			chainTimeMax = ConstData.Tables.GetVariablef(VariableID.V_BATTLE_COMBO_SEC);
			foreach (Tactics item in TacticList) {
				if (item.n_EFFECT == TacticsEffect.T_TIME_EXTEND) {
					chainTimeMax += item.n_EFFECT_Z / 10f;
				}
			}
			//如果当前连击数大于结算值
			if (chain > comboThreshold) {
				// For example, base 3, one tactic with Z 10 (adding 1), threshold 10, chain 12 and
				// penalty 0.2 give 4 - 2 × 0.2 = 3.6 seconds.
				chainTimeMax -= (chain - comboThreshold) * ConstData.Tables.GetVariablef(VariableID.V_BATTLE_COMBO_PENA);
				float min = ConstData.Tables.GetVariablef(VariableID.V_BATTLE_COMBO_MIN);
				if (chainTimeMax < min) {
					chainTimeMax = min;
				}
			}
			// The countdown starts full again on each hit, so a steady run of hits keeps the chain
			// going.
			chainTime = chainTimeMax;
			NGUITools.SetActive(playManager.chainObj, true);
			playManager.RefreshChain();

			if (chain > MaxChainCount) {
				MaxChainCount = chain;
			}
		}
	}

	/// <summary>
	/// 处理战斗胜利播放情况
	/// </summary>
	private void FightEndPlay() {
		// The last wave plays the win sequence. Earlier waves play the wave change, which ends in
		// CallQuestEnd with IsWin set to true.
		if (Round == TotalRounds - 1) {
			playManager.StartCoroutine(playManager.FightWinPlay());
		}
		else {
			playManager.StartCoroutine(playManager.RoundChange(CallQuestEnd));
		}
	}

	/// <summary>
	/// 主动离开该战斗
	/// </summary>
	public void LeaveFight() {
		CallQuestEnd();
	}

	/// <summary>
	/// 朝面板返回战斗结果
	/// </summary>
	private void CallQuestEnd() {
		// An unfinished QTE wave reports failure through the fail handler, whatever the win flag
		// says.
		if (QTEMode && !QTEClear) {
			FightFaildHandler.Invoke(true);
		}
		else {
			FightEndHandler.Invoke(IsWin);
		}
	}

	/// <summary>
	/// 清除所有排队中的动作
	/// </summary>
	private void ClearAllQueue() {
		// Every registered queue is cleared and then the list is dropped, so the next fight starts
		// with no queues.
		for (int i = 0; i < lstAllQueue.Count; ++i) {
			LiveOperationQueue queue = lstAllQueue[i];
			if (queue != null) {
				queue.Clear();
			}
		}
		lstAllQueue.Clear();
	}

	/// <summary>
	/// 判定挑战目标
	/// </summary>
	private void SetChallenge() {
		foreach (Challenge item in ChallengeList) {
			if (item == null) {
				continue;
			}
			switch (item.n_TYPE) {
				case 1://同属性角色作战成功
					{
						// n_TYPE_[0] is the element value and n_TYPE_[1] the minimum count. The
						// count is sent with the ID.
						int eleType = item.n_TYPE_[0];
						int total = 0;
						foreach (FightUnit unit in UnitDict.Values) {
							if (unit == null) {
								continue;
							}
							if ((int)unit.Element == eleType) {
								++total;
							}
						}
						if (total >= item.n_TYPE_[1]) {
							GameSystem.Service.SetChallenge(new int[] { item.n_ID, total });
						}
					}
					break;
				case 2://同职业角色作战成功
					{
						int csType = item.n_TYPE_[0];
						int total = 0;
						foreach (FightUnit unit in UnitDict.Values) {
							if (unit == null) {
								continue;
							}
							if (unit.Type == csType) {
								++total;
							}
						}
						if (total >= item.n_TYPE_[1]) {
							GameSystem.Service.SetChallenge(new int[] { item.n_ID, total });
						}
					}
					break;
				case 3://输出的最大伤害
					{
						if (MaxOutput >= item.n_TYPE_[0]) {
							GameSystem.Service.SetChallenge(new int[] { item.n_ID, MaxOutput });
						}
					}
					break;
				case 4://承受的累积伤害
					{
						// This passes when the damage taken is at or below the limit.
						if (TotalDamage <= item.n_TYPE_[0]) {
							GameSystem.Service.SetChallenge(new int[] { item.n_ID, TotalDamage });
						}
					}
					break;
				case 5://在指定时间内消灭所有敌人
					{
						// Real seconds since Init are compared with the limit and reported cut
						// down to whole seconds.
						float timeCost = Time.realtimeSinceStartup - Instance.startTime;
						if (timeCost <= item.n_TYPE_[0]) {
							GameSystem.Service.SetChallenge(new int[] { item.n_ID, (int)timeCost });
						}
					}
					break;
				case 6://使用道具在指定个数以下
					{
						int itemId = item.n_TYPE_[0];
						// An item never used counts as 0 uses, so it passes and reports 0.
						if (!ItemUseDict.ContainsKey(itemId) || ItemUseDict[itemId] <= item.n_TYPE_[1]) {
							int total = 0;
							if (ItemUseDict.ContainsKey(itemId)) {
								total = ItemUseDict[itemId];
							}
							GameSystem.Service.SetChallenge(new int[] { item.n_ID, total });
						}
					}
					break;
				case 7://达到指定连击数
					{
						if (MaxChainCount >= item.n_TYPE_[0]) {
							GameSystem.Service.SetChallenge(new int[] { item.n_ID, MaxChainCount });
						}
					}
					break;
				case 8://主动技使用回数为指定数以下
					{
						if (PowerSkillUse <= item.n_TYPE_[0]) {
							GameSystem.Service.SetChallenge(new int[] { item.n_ID, PowerSkillUse});
						}
					}
					break;
				case 9://使用指定职员作战成功
					{
						List<int> lst = new List<int>();
						foreach(FightUnit unit in UnitDict.Values) {
							if(unit == null) {
								continue;
							}
							lst.Add(unit.CardID);
						}
						bool allFull = true;
						// Every positive card ID in n_TYPE_ must be on the team, and zero entries
						// are ignored. The report is the challenge ID followed by the team's card
						// IDs.
						foreach(int cardNo in item.n_TYPE_) {
							if(cardNo <= 0) {
								continue;
							}
							if(!lst.Contains(cardNo)) {
								allFull = false;
								break;
							}
						}
						if(allFull) {
							lst.Insert(0, item.n_ID);
							GameSystem.Service.SetChallenge(lst.ToArray());
						}
					}
					break;
				case 10://队伍总幸运数达到角色数
					{
						int total = 0;
						foreach(FightUnit unit in UnitDict.Values) {
							if(unit == null) {
								continue;
							}
							total += unit.Luck;
						}
						// This passes when the team's total Luck reaches the target.
						if(total >= item.n_TYPE_[0]) {
							GameSystem.Service.SetChallenge(new int[] { item.n_ID,total});
						}
					}
					break;
				case 11://队伍总稀有度小于角色数
					{
						int total = 0;
						foreach(FightUnit unit in UnitDict.Values) {
							if(unit == null) {
								continue;
							}
							total += unit.Rare;
						}
						if(total <= item.n_TYPE_[0]) {
							GameSystem.Service.SetChallenge(new int[] { item.n_ID, total });
						}
					}
					break;
				case 12://发动指定队长技
					{
						FightUnit main = GetUnit(1);
						FightUnit sub = GetUnit(2);
						List<FightUnit> lst = new List<FightUnit>() { main, sub };
						bool finish = false;
						foreach(FightUnit unit in lst) {
							if(unit == null) {
								continue;
							}
							Skill lead = unit.LeaderSkill;
							// Walks each leader's n_SKILL_LINK chain until the table gives no
							// skill. The first skill whose trigger matches is reported, and the
							// search stops there.
							while(lead != null) {
								if(lead.n_TRIGGER == item.n_TYPE_[0]) {
									GameSystem.Service.SetChallenge(new int[] { item.n_ID, lead.n_ID});
									finish = true;
									break;
								}
								lead = ConstData.Tables.Skill[lead.n_SKILL_LINK];
							}
							if(finish) {
								break;
							}
						}
					}
					break;
			}
		}
	}

	/// <summary>
	/// 被动触发条件枚举
	/// </summary>
	public enum PASSIVE_TRIGGER {
		/// <summary>
		/// 自己被攻击
		/// </summary>
		PLAYER_HIT = 1,
		/// <summary>
		/// 使用道具
		/// </summary>
		ACT_ITEM = 2,
		/// <summary>
		/// 波次开始
		/// </summary>
		WAVE_START = 3,
		/// <summary>
		/// 攻击伤害值
		/// </summary>
		ATTACK_HP = 4,
		/// <summary>
		/// 恢复值
		/// </summary>
		HEAL_HP = 5,
		/// <summary>
		/// 主动技使用
		/// </summary>
		ACTIVE_SKILL = 12,
		/// <summary>
		/// 动作槽满
		/// </summary>
		ACTION_FULL = 13,
		/// <summary>
		/// Buff
		/// </summary>
		BUFF = 17,
		/// <summary>
		/// 相同属性卡连续使用
		/// </summary>
		ACT_COMBO = 18,
	}
}
