/*
 * Confirms one of three card upgrades, chosen by the AwakenGroup value in Context: 0 and -1 share
 * one panel, with -1 also showing luck values, and any other value shows an ability awaken row.
 * Initialize takes the card from Context, wires the buttons and calls Refresh. Refresh fills the
 * labels and material slots and sets the kizunaEnough, rareEnough and materialEnough flags.
 * OnConfirmClick turns those flags and the card's level into an error message, or on success sends
 * CardLuck or CardAwaken for the card's serial and destroys the screen.
 */
using UnityEngine;
using Veltetor.CSAGA;
using System;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Internal;
using Veltetor.CSAGA.Data;

public class CardAwakenConfirm : Stage
{
	public UILabel title;
	public GameObject awaken0Root;
	public GameObject awakenOtherRoot;
	public CardProfile awakenCurrent;
	public CardProfile awakenTarget;
	public UILabel awakenName;
	public UILabel awakenDetail;
	public UILabel reletionship;
	public UILabel itemTitle;
	public Item[] itemArray;
	public GameObject confirmButton;
	public GameObject cancelButton;
	public Stars currentStar;
	public Stars expectStar;
	public GameObject LuckObj;
	public UILabel currentLuck;
	public UILabel expectLuck;
	public GameObject rareObj;
	public UILabel rare;

	CardData card;
	/// <summary>
	/// Set by Refresh from the awaken row and read by OnConfirmClick, together with rareEnough, for
	/// every group except 0.
	/// </summary>
	bool kizunaEnough = true;
	bool materialEnough = true;
	bool rareEnough = true;
	CardProperty prop;
	Veltetor.CSAGA.ConstData.CardData data;
	int group;
	bool isCloseAll = false;

	protected override void Initialize()
	{
		card = Singleton<Context>.Instance.Card;
		prop = card.Origin.Calc();
		data = ConstData.Tables.Card[card.CardID];
		itemTitle.text = ConstData.Tables.GetSystemText(SystemTextID.CONSUMABLE);
		UIEventListener.Get(confirmButton).onClick = OnConfirmClick;
		UIEventListener.Get(cancelButton).onClick = OnCancelClick;
		// Removed again in OnDestroy, as long as GameSystem is still available then.
		GameSystem.Service.OnCardOperate += OnOperateComplete;
		Refresh();

		base.Initialize();
	}

	public void Refresh()
	{
		group = Singleton<Context>.Instance.AwakenGroup;
		// Groups 0 and -1 share awaken0Root, and the luck object is shown only for -1.
		NGUITools.SetActive(awaken0Root, group == 0 || group == -1);
		NGUITools.SetActive(awakenOtherRoot, group != 0 && group != -1);
		NGUITools.SetActive(LuckObj, group == -1);
		Awaken awaken = null;
		switch (group)
		{
			case 0:
				awakenCurrent.stars = currentStar;
				awakenCurrent.ApplyChange(card);
				awakenTarget.stars = expectStar;
				title.text = ConstData.Tables.GetSystemText(SystemTextID.CLASS_UP);
				// Picks the first group 0 row for this card whose n_RARE equals the card's current
				// rarity; the target preview is updated only when such a row exists.
				awaken = ConstData.Tables.Awaken.SelectFirst((o) =>
					o.n_CARDID == card.CardID && o.n_GROUP == 0 && o.n_RARE == card.Origin.Rare
				);
				if (awaken != null)
				{
					awakenTarget.UpdateProperty(-card.Origin.Exp, card.Origin.SelectEquipment(), 1);
				}
				break;
			case -1:
				awakenCurrent.stars = null;
				awakenCurrent.ApplyChange(card);
				awakenTarget.stars = null;
				title.text = ConstData.Tables.GetSystemText(SystemTextID._460_LUCK_UP);
				// The raised luck is set on the result of Clone rather than on card, so the
				// current profile keeps its value; a card with Luck 2 shows 2 and 3.
				CardData expected = card.Clone();
				expected.Luck = expected.Origin.Luck + 1;
				awakenTarget.ApplyChange(expected);
				currentLuck.text = card.Origin.Luck.ToString();
				expectLuck.text = expected.Luck.ToString();
				break;
			default:
				title.text = ConstData.Tables.GetSystemText(SystemTextID.ABILITY_AWAKEN);
				// Looks up the next level: a card at awaken level 2 in this group looks for the
				// row with n_LV 3 and gets a name ending in "Lv.3".
				int lv = card.Origin.GetAwakenLV(group) + 1;
				awaken = ConstData.Tables.Awaken.SelectFirst((o) =>
					o.n_CARDID == card.CardID && o.n_GROUP == group && o.n_LV == lv
				);
				string name = string.Empty;
				string detail = string.Empty;
				int kizuna = 0;
				if (awaken != null)
				{
					AwakenText t = ConstData.Tables.AwakenText[awaken.n_ID];
					if (t != null)
					{
						name = t.s_NAME + "Lv." + lv;
						detail = t.s_TEXT;
					}
					kizuna = awaken.n_KIZUNA;
					// The card's kizuna must reach the row's n_KIZUNA; rarity is compared only
					// when the row's n_RARE is above zero.
					kizunaEnough = kizuna <= card.Origin.Kizuna;
					if (awaken.n_RARE > 0)
					{
						rareObj.SetActive(true);
						rare.text = awaken.n_RARE.ToString();
						rareEnough = card.Origin.Rare >= awaken.n_RARE;
					}
				}
				awakenName.text = name;
				awakenDetail.text = detail;
				// Kizuna is divided by 100 and truncated by the cast, so 250 shows as "KLv.2".
				reletionship.text = "KLv." + (int)(kizuna / 100f);
				break;
		}
		// Reset on every Refresh so the flag reflects only the materials listed now.
		materialEnough = true;
		if (group == -1)
		{
			// The luck upgrade uses five slots, so itemArray needs at least five entries. Slot 0
			// takes the luck item with a count of n_LUCK_GIFT / 100 truncated, so 300 needs 3, and
			// slots 1 to 4 are cleared.
			for (int i = 0; i < 5; i++)
			{
				Item element = itemArray[i];
				if (i == 0)
				{
					element.ItemID = ConstData.Tables.LuckItemID;
					element.Count = -1;
					int count = (int)(data.n_LUCK_GIFT / 100f);
					if (element.ItemID > 0)
					{
						// Keeps {0} as a placeholder in the text after the required count, for
						// example "3({0})".
						element.CountFormat = count + "({0})";
					}
					else
					{
						element.CountFormat = string.Empty;
					}
					element.ApplyChange();
					if (count > GameSystem.Service.ItemInfo.Count(element.ItemID))
					{
						materialEnough = false;
					}
				}
				else
				{
					element.ItemID = 0;
					element.Count = -1;
					element.CountFormat = string.Empty;
					element.ApplyChange();
				}
			}
		}
		else if (awaken != null)
		{
			// One slot per material of the row, so itemArray must be at least as long as
			// n_MATERIAL, and n_COUNT is read with the same index.
			for (int i = 0; i < awaken.n_MATERIAL.Length; i++)
			{
				Item element = itemArray[i];
				element.ItemID = awaken.n_MATERIAL[i];
				element.Count = -1;
				int count = awaken.n_COUNT[i];
				if (element.ItemID > 0)
				{
					element.CountFormat = count + "({0})";
				}
				else
				{
					element.CountFormat = string.Empty;
				}
				element.ApplyChange();
				// Once one material is short, the remaining ones are not compared against the
				// inventory.
				if (materialEnough && count > GameSystem.Service.ItemInfo.Count(element.ItemID))
				{
					materialEnough = false;
				}
			}
		}
	}

	void OnConfirmClick(GameObject btn)
	{
		ErrorCode error = ErrorCode.Success;
		switch (group)
		{
			case 0:
				// Group 0 only requires the calculated level to have reached its maximum. Every
				// other group, including -1, is checked on kizuna and rarity, and a rarity
				// shortage overrides a kizuna one.
				if (prop.LV < prop.LVMax)
				{
					error = ErrorCode.LvNotEnough;
				}
				break;
			default:
				if (!kizunaEnough)
				{
					error = ErrorCode.KizunaNotEnough;
				}
				if (!rareEnough)
				{
					error = ErrorCode.RareNotEnough;
				}
				break;
		}
		// Materials are checked only after the other conditions pass, so at most one error is
		// shown and the screen stays open.
		if (error == ErrorCode.Success)
		{
			if (!materialEnough)
			{
				error = ErrorCode.ItemNotEnough;
			}
		}
		if (error != ErrorCode.Success)
		{
			MessageBox.Show(ConstData.Tables.GetErrorText(error));
			return;
		}
		isCloseAll = true;
		if (group == -1)
		{
			GameSystem.Service.CardLuck(card.Origin.Serial);
		}
		else
		{
			GameSystem.Service.CardAwaken(card.Origin.Serial, group);
		}
		Destroy(gameObject);
	}

	void OnCancelClick(GameObject btn)
	{
		isCloseAll = false;
		Destroy(gameObject);
	}

	/// <summary>
	/// Each long-press handler shows item info for its own fixed slot and does nothing for a slot
	/// whose ItemID is 0 or less.
	/// </summary>
	public void OnLongPress1()
	{
		Item itme = itemArray[0];
		if (itme.ItemID > 0)
		{
			ItemInfo.Show(itme.ItemID);
		}
	}

	public void OnLongPress2()
	{
		Item itme = itemArray[1];
		if (itme.ItemID > 0)
		{
			ItemInfo.Show(itme.ItemID);
		}
	}

	public void OnLongPress3()
	{
		Item itme = itemArray[2];
		if (itme.ItemID > 0)
		{
			ItemInfo.Show(itme.ItemID);
		}
	}

	public void OnLongPress4()
	{
		Item itme = itemArray[3];
		if (itme.ItemID > 0)
		{
			ItemInfo.Show(itme.ItemID);
		}
	}

	public void OnLongPress5()
	{
		Item itme = itemArray[4];
		if (itme.ItemID > 0)
		{
			ItemInfo.Show(itme.ItemID);
		}
	}

	protected override void OnDestroy()
	{
		if (GameSystem.IsAvailable)
		{
			GameSystem.Service.OnCardOperate -= OnOperateComplete;
		}
		base.OnDestroy();
	}

	void OnOperateComplete(CardOpertaionType type, SyncCard cardDiff, PropertyDiff playerDiff)
	{
	}
}
