/*
 * Shows a reward icon chosen by IconType, with an optional name label. OnChange destroys the
 * current content, raises serial and builds the new look. Card and item prefabs load
 * asynchronously through ResourceManager, while currencies, stamina and manual icons are built as
 * sprites at once, and quests and tactics as textures. ShowInfo opens the matching detail view for
 * cards, items and tactics.
 */
using UnityEngine;

using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.GameSource;

// 显示一个带角标的icon
public class Icon : UIBase
{
	public DropType IconType;
	public int IconID;
	/// <summary>
	/// Count is shown in the name label and, for cards in ShowInfo, converted to experience.
	/// </summary>
	public int Count;
	public int Rare;
	public int Luck;
	public bool fitParent = true;	// 是否fit自己的父节点大小

	public UILabel iconName;

	public string manualIconSprite;	// 直接定义使用的图片icon
	public string manualIconName;	// 直接使用的名称
	public Vector2 manualIconSize = Vector2.zero;

	/// <summary>
	/// When positive, baseDepth is added to each layer depth: baseDepth 10 puts the icon at 13 and
	/// its border at 12, while at zero they use 3 and 2.
	/// </summary>
	public int baseDepth;	// 放置的基准起始depth

	// 当前显示的内容
	GameObject content;

	// 当前序列号值，用作标识，物体的异步加载完成后检查一次以防下一次刷新已加载但未显示的物体
	int serial;

	// 显示物品的详情
	public void ShowInfo()
	{
		switch (IconType){
		case DropType.Card:
			{
				var exp = CardUtils.CalcExp(IconID, Count);
				// The card screen reads a dummy card built from IconID, Rare and the experience
				// for Count; Luck overrides the dummy's value only when it is positive.
				Singleton<Context>.Instance.Card = new CardData{ CardID = IconID, Origin = CardUtils.GenerateDummy(IconID, Rare, exp) };
				if(Luck > 0){
					Singleton<Context>.Instance.Card.Luck = Luck;
				}
				Message.Send(MessageID.SwitchStage, StageID.CardInfo);
			}
			
			break;
		case DropType.Item:
			{
				var itemData = ConstData.Tables.Item[IconID];
				if(itemData.n_TYPE == ItemType.Equipment)
					Message.Send(MessageID.ShowMessageBox, MessageBoxContext.Create("Common/EquipmentInfo3", new EquipmentData(){ ItemID = IconID }));
				else
					ItemInfo.Show(IconID);
			}

			break;
		case DropType.Tactics:
			{
				var constData = ConstData.Tables.Tactics[IconID];
				TacticInfo.Show(constData);
			}
			break;
		}
	}

	// 改变显示的图标
	protected override void OnChange()
	{
		// 破坏可能存在的物体
		if (content != null) {
			Destroy(content);
			content = null;
		}

		serial++;	// 异步加载必须强烈检查此标志

		// Types without a case here leave the icon empty after the old content is destroyed.
		switch (IconType){
		case DropType.Card:
			ShowCard();
			break;
		case DropType.Item:
			ShowItem();
			break;
		case DropType.Coin:
			ShowCoin();
			break;
		case DropType.Crystal:
			ShowCrystal();
			break;
		case DropType.Gem:
			ShowGem();
			break;
		case DropType.HP:
			ShowFP();
			break;
		case DropType.ManualIcon:
			ShowManualIcon();
			break;
		case DropType.Quest:
			ShowQuest();
			break;
		case DropType.Tactics:
			ShowTactics();
			break;
		}
	}

	protected override void OnDestroy ()
	{
		serial = -1;
		base.OnDestroy();
	}

	// 显示卡片
	private void ShowCard()
	{
		var cardData = ConstData.Tables.Card[IconID];
		
		// 设置名称
		if (iconName != null) {
			iconName.text = string.Format("{0} {1}", ConstData.GetCardName(cardData.n_ID), ConstData.GetSystemText(SystemTextID.Title_DropCardPostfix, Count));
		}

		// The serial captured now is compared inside the callback. If OnChange ran again in the
		// meantime, for example moving serial from 4 to 5, the late object is destroyed instead of
		// shown, and content stays with the newer load.
		var current = serial;
		Singleton<ResourceManager>.Instance.CreatePrefabInstance(gameObject, "Template/Unit", (o) => {
			if (IsDestroyed) {
				return;
			}
			if (current != serial) {
				Destroy(o);
				return;
			}
			content = o;
			var unit = o.GetComponent<Unit>();

			unit.CardID = IconID;
			unit.Rare = Rare;
			unit.ApplyChange();

			FitParent(o);
		});
	}

	// 显示物品
	private void ShowItem()
	{
		UpdateDrop(ConstData.GetItemName(IconID));
		var current = serial;
		Singleton<ResourceManager>.Instance.CreatePrefabInstance(gameObject, "Template/Item", (o) => {
			if (IsDestroyed) {
				return;
			}
			if (current != serial) {
				Destroy(o);
				return;
			}
			content = o;
			var compItem = o.GetComponent<Item>();

			compItem.ItemID = IconID;

			// 隐藏物品数量
			compItem.Count = 0;
			compItem.ApplyChange();

			// 排版到物品之上
			if (iconName != null) {
				iconName.depth = compItem.GetComponent<UIWidget>().depth + 3;
			}

			FitParent(o);
		});
	}

	// 显示每日搜索
	public void ShowQuest()
	{
		// Quest and tactics icons are textures at depth 3 without a border, and their names leave
		// out the count.
		content = AddTexture(gameObject, "UI/ICON_DAILY_DISCOVER", 3);
		var name = ConstData.GetSubQuestName(IconID);
		UpdateDrop(name, true);
	}

	// 显示银币
	private void ShowCrystal()
	{
		UpdateDrop(ConstData.GetSystemText(SystemTextID.Title_DropCrystal));
		AddIcon("img_crystal", 1);
	}

	// 显示央票
	private void ShowCoin()
	{
		UpdateDrop(ConstData.GetSystemText(SystemTextID.Title_DropCoin));
		AddIcon("img_token", 2);
	}

	// 显示钻石
	private void ShowGem()
	{
		UpdateDrop(ConstData.GetSystemText(SystemTextID.Title_DropGem));
		AddIcon("img_diamond", 3);
	}

	// 显示体力
	private void ShowFP()
	{
		UpdateDrop(ConstData.GetSystemText(SystemTextID.Title_DropHP));
		AddIcon("button_friend");
	}

	// 显示技能
	private void ShowTactics()
	{
		var tactics = ConstData.Tables.Tactics[IconID];
		content = AddTexture(gameObject, "ICON/" + tactics.s_ICON, 3);
		var text = ConstData.Tables.TacticsText[IconID];
		UpdateDrop(text.s_NAME, true);
	}

	// 显示自定义icon
	private void ShowManualIcon()
	{
		if (iconName != null) {
			iconName.text = manualIconName;
		}

		var go = AddIcon(manualIconSprite);
		// 设置图标大小
		if (go != null && manualIconSize != Vector2.zero) {
			var w = go.GetComponent<UIWidget>();
			w.width = (int)manualIconSize.x;
			w.height = (int)manualIconSize.y;
		}
	}

	// 加入图标，边框
	GameObject AddIcon(string spriteName, int borderIndex = 0)
	{
		if (string.IsNullOrEmpty(spriteName)) {
			return null;
		}

		// An empty holder becomes content, so one Destroy in OnChange removes the icon and its
		// border together. An empty sprite name returns null before this and leaves content unset.
		content = new GameObject();
		Singleton<UIManager>.Instance.SetIdentity(gameObject, content);

		var go = AddIcon(content, spriteName, 3);

		if (borderIndex > 0) {
			// A positive borderIndex adds a border sprite at depth 2 under the icon (for example,
			// 2 formats to IC_UNDER_002) and shrinks the icon to 0.8 scale. ShowFP passes no
			// index, so its icon stays full size and unframed.
			AddIcon(content, string.Format("IC_UNDER_{0:000}", borderIndex), 2);
			// 对物品进行小小的缩放
			go.transform.localScale = new Vector3(0.8f, 0.8f);
		}

		return go;
	}

	// 加入图标，但不带边框
	GameObject AddIcon(GameObject parent, string spriteName, int depth)
	{
		var go = new GameObject();
		Singleton<UIManager>.Instance.SetIdentity(parent, go);
		var sprite = go.AddComponent<UISprite>();
		sprite.depth = baseDepth > 0 ? baseDepth + depth : depth;

		var loader = go.AddComponent<SpriteLoader>();
		loader.spriteName = spriteName;
		loader.Load("UI_COMMON/UI_COMMON");

		// The sprite is fitted to this icon's widget when fitParent is set; textures from
		// AddTexture are not fitted.
		FitParent(go);

		return go;
	}

	GameObject AddTexture(GameObject parent, string path, int depth)
	{
		var go = new GameObject();
		Singleton<UIManager>.Instance.SetIdentity(parent, go);
		var tex = go.AddComponent<UITexture>();
		tex.depth = baseDepth > 0 ? baseDepth + depth : depth;

		Singleton<ResourceManager>.Instance.LoadTexture(path, tex);

		return go;
	}

	// 更新名称
	public void RefreshIconName()
	{
		// Passes manualIconName as the name, so when it is empty the label gets an empty name
		// followed by " x Count".
		UpdateDrop(manualIconName);
	}

	// 更新掉落
	private void UpdateDrop(string name, bool ignoreCount = false)
	{
		if (iconName != null) {
			// A non-empty manualIconName overrides every computed name, including the count.
			if (string.IsNullOrEmpty(manualIconName)) {
				if(ignoreCount){
					iconName.text = name;
				}else{
					iconName.text = string.Format("{0} x {1}", name, Count);
				}
			} else {
				iconName.text = manualIconName;
			}
		}
	}

	// 安装父类适配
	void FitParent(GameObject obj)
	{
		if (!fitParent) {
			return;
		}

		// 令UIWidget与FitParent控制器一同出现
		var fit = NGUITools.AddMissingComponent<FitParent>(obj);
		// Written with global:: because in expression position the name FitParent would resolve to
		// this method rather than to the component class.
		fit.behavior = global::FitParent.BEHAVIOR.WIDGET;

		// The added FitParent anchors the loaded object to this icon's widget in its own Start.
		fit.parent = gameObject.GetComponent<UIWidget>();
		fit.target = obj.GetComponent<UIWidget>();
	}
}
