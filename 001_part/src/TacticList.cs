/*
 * Lists the tactics of the Context's current type, one entry per group. Each entry holds the
 * highest learned level, or null when no level is learned, paired with the ID of the next level.
 * The list is built on Initialize and again on each RefreshTactics message until the view is
 * destroyed.
 */
using System;
using System.Collections.Generic;

using Veltetor.CSAGA;
using Veltetor.CSAGA.Internal;
using Veltetor.CSAGA.ConstData;

public class TacticList : View
{
	public ItemList itemList;

	protected override void Initialize()
	{
		if (Singleton<Context>.Instance.TacticType == (int)eSkillType.Positive) {
			appendixTextID = SystemTextID.Title_Positive;
		} else {
			appendixTextID = SystemTextID.Title_Passive;
		}

		// 注册消息
		Message.AddListener(MessageID.RefreshTactics, RefreshInfo);

		RefreshInfo();

		base.Initialize();
	}

	// 刷新技能显示
	void RefreshInfo()
	{
		var map = new Dictionary<int, Tactics>();
		var list = new List<TacticItemData>();

		// 选择技能类型相等的ConstData
		foreach (var c in ConstData.Tables.Tactics.Select(o => o.n_TYPE == Singleton<Context>.Instance.TacticType)) {
			// Example: for group 7 with levels 1 to 3, where levels 1 and 2 are learned, level 2
			// is kept whatever the order, because a null placeholder is replaced by any learned
			// entry.
			if (GameSystem.Service.TacticsInfo.List.Contains(c.n_ID)) {
				if (!map.ContainsKey(c.n_GROUP)) {
					map.Add(c.n_GROUP, c);
				} else {
					var current = map[c.n_GROUP];
					if (current == null || c.n_LV > current.n_LV) {
						map[c.n_GROUP] = c;
					}
				}
			} else {
				if (!map.ContainsKey(c.n_GROUP)) {
					map.Add(c.n_GROUP, null);
				}
			}
		}

		// 未启用或尚未开始构建技能树的ConstData为空
		foreach (var pair in map) {
			var nextLv = 1;
			if (pair.Value != null) {
				nextLv = pair.Value.n_LV + 1;
			}
			var next = ConstData.Tables.Tactics.SelectFirst(o => o.n_GROUP == pair.Key && o.n_LV == nextLv);
			// nextID stays 0 when the group has no next level, as happens for a fully learned
			// group.
			var nextID = 0;
			if (next != null) {
				nextID = next.n_ID;
			}
			list.Add(new TacticItemData{ constData = pair.Value, nextID = nextID });
		}

		itemList.Setup(list);
	}

	protected override void OnDestroy()
	{
		// 移除消息注册
		Message.RemoveListener(MessageID.RefreshTactics, RefreshInfo);

		base.OnDestroy();
	}
}
