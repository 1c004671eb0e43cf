/*
 * Edits a whole team at once through the card serials in Context.Cards. Every select or
 * selection-change message rebuilds a five-slot preview from those serials. Confirm pads the list
 * to five and writes it to the team in Context.TeamIndex before going back.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// チームのカードを一括で選択するページ
/// </summary>
public class CardTeamMemberBatchSelectPage : CardListPage
{
	/// <summary>
	/// 決定ボタン
	/// </summary>
	public UIButton confirmButton;
	/// <summary>
	/// 現在のパーティ
	/// </summary>
	public ItemList itemList;
	
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Initialize()
	{
		// Preview rows get a CardBatchSelectPreviewItemRenderer added if the row object lacks one.
		itemList.GetItemRendererFunc = OnGetItemRenderer;
		Message.AddListener(MessageID.Confirm, OnConfirm, false);
		Message.AddListener(MessageID.SelectItem, OnSelectItem, false);
		// Selection changes share the select handler, so any change rebuilds the preview.
		Message.AddListener(MessageID.SelectedChange, OnSelectItem, false);
		Refresh();
		base.Initialize();
	}
	
	ItemRenderer OnGetItemRenderer(GameObject obj)
	{
		CardBatchSelectPreviewItemRenderer renderer = NGUITools.AddMissingComponent<CardBatchSelectPreviewItemRenderer>(obj);
		return renderer;
	}
	
	/// <summary>
	/// 破棄
	/// </summary>
	protected override void OnDestroy()
	{
		Message.RemoveListener(MessageID.Confirm, OnConfirm);
		Message.RemoveListener(MessageID.SelectItem, OnSelectItem);
		Message.RemoveListener(MessageID.SelectedChange, OnSelectItem);
		base.OnDestroy();
	}
	
	/// <summary>
	/// 決定
	/// </summary>
	void OnConfirm()
	{
		// Padding works on a copy, leaving Context.Cards unchanged; 0 marks an empty slot, e.g.
		// three cards become [a, b, c, 0, 0].
		List<Veltetor.Serial> members = new List<Veltetor.Serial>(Singleton<Context>.Instance.Cards);
		while(members.Count < 5) members.Add(0);
		GameSystem.Service.TeamUpdate(Singleton<Context>.Instance.TeamIndex, members);
		OnBack();
	}
	
	/// <summary>
	/// 項目選択
	/// </summary>
	protected override void OnSelectItem(IMessage msg)
	{
		Refresh();
	}
	
	void Refresh()
	{
		List<CardData> cardList = new List<CardData>(5);
		foreach(long serial in Singleton<Context>.Instance.Cards)
		{
			CardData cardData = new CardData(){ Origin = GameSystem.Service.CardInfo[serial] };
			if(cardData.Origin != null)
				cardData.CardID = cardData.Origin.ID;
			cardList.Add(cardData);
		}
		// Confirm is enabled only when the first slot, the leader, resolves to a real card; an
		// empty list disables it.
		confirmButton.isEnabled = cardList.Count > 0 && cardList[0].Origin != null;
		while(cardList.Count < 5) cardList.Add(new CardData());
		itemList.Setup(cardList);
	}
}
