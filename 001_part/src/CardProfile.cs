/*
 * Shows a card's picture, level, stats, bond, luck, equipment slots, stars and awakenings, with
 * optional previews of extra experience, other equipment or higher rarity. It works on a card
 * handed to ApplyChange or, failing that, the current card from the shared Context. UpdateProperty
 * computes the stats, writes every assigned widget, and stores the result in Property. Another
 * profile can point at this one through reference and use its Property as the baseline for
 * colouring stat changes. Cards with stat bonuses get an endless loop on opQueue that swaps each
 * base stat label with its plus label every two seconds; OnDestroy clears the loop and
 * unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Network = Veltetor.CSAGA.Net.Network;
using Veltetor.CSAGA.Net;
using Data = Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;

public class CardProfile : MonoBehaviour
{
	public TextureLoader pic;
	public UnitLoader icon;
	public UILabel type;
	public UISprite attribute;
	public UILabel lv;
	public UILabel expLeft;
	public UIProgressBar expProgress;
	public UILabel hp;
	public UILabel atk;
	public UILabel rev;
	public UILabel cng;
	public UILabel kizuna;
	public UIProgressBar kizunaProgress;
	public GameObject kizunaObj;
	public UILabel luck;
	public Stars stars;
	public UILabel hpPlus;
	public UILabel atkPlus;
	public UILabel revPlus;
	public ItemList equipments;
	public ItemList awakens;
	/// <summary>
	/// When set with a computed Property, stat labels are coloured against that profile's values
	/// rather than against this card's own diffs.
	/// </summary>
	public CardProfile reference;

	/// <summary>
	/// Set only through Initialize; data is the constant-table row for card.CardID and stays in
	/// step with it.
	/// </summary>
	CardData card;
	Veltetor.CSAGA.ConstData.CardData data;
	public Data.CardProperty Property;

	/// <summary>
	/// Holds at most one looping tween, which TweenProperty replaces on each update.
	/// </summary>
	Veltetor.LiveOperationQueue opQueue = new Veltetor.LiveOperationQueue();

	/// <summary>
	/// Binds the profile to the given card, so Start will not fall back to Context, and then draws
	/// it using the card's own equipment.
	/// </summary>
	public void ApplyChange(CardData card)
	{
		Initialize(card);
		UpdateProperty(0);
	}

	/// <summary>
	/// The preview values are applied on top of the card's stored state: exp is added to its
	/// experience and awakenLv to its rarity. The raised rarity feeds both the stat calculation and
	/// the star count.
	/// </summary>
	public void UpdateProperty(int exp, IEnumerable<Data.Equipment> appends, int awakenLv = 0)
	{
		if(card == null)
			Initialize();
		int rare = card.Origin.Rare + awakenLv;
		var p = card.Origin.Calc(card.Origin.Exp + exp, rare, card.Luck);
		if(appends != null)
			p.Append(appends);
		if(lv != null)
			lv.text = string.Format("{0}/{1}", p.LV, p.LVMax);
		if(icon != null)
		{
			icon.LV = p.LV;
			icon.ApplyChange();
		}
		if(attribute != null)
			attribute.spriteName = string.Format("attribute_{0:000}", data.n_TYPE);
		// Against a reference, the colour shows how this card compares with that profile. Without
		// one, the baseline is the stat minus its diff.
		if(reference != null && reference.Property != null)
		{
			if(hp != null)
				hp.text = Format(reference.Property.HP, p.HP);
			if(atk != null)
				atk.text = Format(reference.Property.Atk, p.Atk);
			if(rev != null)
				rev.text = Format(reference.Property.Rev, p.Rev);
		}
		else
		{
			if(hp != null)
				hp.text = Format(p.HP - p.HPDiff, p.HP);
			if(atk != null)
				atk.text = Format(p.Atk - p.AtkDiff, p.Atk);
			if(rev != null)
				rev.text = Format(p.Rev - p.RevDiff, p.Rev);
		}
		if(hpPlus != null)
			hpPlus.text = "+" + p.HPPlus;
		if(atkPlus != null)
			atkPlus.text = "+" + p.AtkPlus;
		if(revPlus != null)
			revPlus.text = "+" + p.RevPlus;

		if(kizunaObj != null)
		{
			// Cards without a serial have no bond to show.
			if(card.Origin.Serial.IsEmpty)
				kizunaObj.SetActive(false);
			else
			{
				kizunaObj.SetActive(true);
				if(kizuna != null)
					kizuna.text = ConstData.GetSystemText(SystemTextID.CARD_KIZUNA_FORMAT, card.Origin.Kizuna / 100);
				if(kizunaProgress != null)
					kizunaProgress.value = (card.Origin.Kizuna % 100) / 100f;
			}
		}

		if(luck != null)
		{
			if(card.Luck > 0)
				luck.text = card.Luck.ToString();
			else
				luck.text = card.Origin.Luck.ToString();
		}
		if(cng != null)
		{
			if(reference != null && reference.Property != null)
				cng.text = Format(reference.Property.Charge, p.Charge);
			else
				cng.text = Format(p.ChargeDiff != null && p.ChargeDiff.Count > 0 ? 100 : p.Charge, p.Charge);
		}
		if(expLeft != null)
		{
			if(p.LV < p.LVMax)
				expLeft.text = (p.Next - card.Origin.Exp - exp).ToString();
			else
				expLeft.text = "--";
			expProgress.value = p.ExpProgress;
		}
		if(equipments != null)
		{
			List<EquipmentData> eqData = new List<EquipmentData>();
			// Non-formal cards get an empty list, which clears the slot display. Empty slots are
			// still added with a null Origin so that every slot shows.
			if(card.Origin.IsFormal)
			{
				for(int i = 0; i < card.Origin.SlotCount; ++i)
				{
					var eq = new EquipmentData();
					eq.Type = Veltetor.CSAGA.ItemType.Equipment;
					eq.Origin = card.Origin.GetEquipment(i);
					if(eq.Origin != null)
						eq.ItemID = eq.Origin.ID;
					eqData.Add(eq);
				}
			}
			equipments.Setup(eqData);
		}
		if(stars != null)
		{
			stars.viewCount = rare;
			stars.ApplyChange();
		}
		if(awakens != null)
		{
			List<CardAwakenData> awakenDatas = new List<CardAwakenData>();
			for (int j = 1; j <= ConstData.Tables.AwakenCount; ++j)
			{
				CardAwakenData awaken = new CardAwakenData();
				awaken.LV = card.Origin.GetAwakenLV(j);
				// Unawakened groups look up level 1 so that they still display. Groups without a
				// table row for this card are skipped.
				int compareLv = awaken.LV > 0 ? awaken.LV : 1;
				awaken.Origin = ConstData.Tables.Awaken.SelectFirst(
					o => o.n_CARDID == card.CardID && o.n_GROUP == j && o.n_LV == compareLv);
				if(awaken.Origin == null)
					continue;
				awakenDatas.Add(awaken);
			}
			awakens.Setup(awakenDatas);
		}
		// Assigned last because TweenProperty, and any profile that uses this one as its
		// reference, read it.
		Property = p;

		TweenProperty();
	}

	/// <summary>
	/// Float stats: a drop is tagged with NGUI colour [00ffff], a rise with [ff0000], and an equal
	/// value is left plain. The value is shown with up to two decimals.
	/// </summary>
	string Format(float originVal, float newVal)
	{
		if(originVal > newVal)
			return "[00ffff]" + newVal.ToString("0.##");
		else if(originVal < newVal)
			return "[ff0000]" + newVal.ToString("0.##");
		else
			return newVal.ToString("0.##");
	}

	/// <summary>
	/// Integer stats use the opposite tags: a drop gets [ff0000] and a rise [00ffff].
	/// </summary>
	string Format(int originVal, int newVal)
	{
		if(originVal > newVal)
			return "[ff0000]" + newVal.ToString();
		else if(originVal < newVal)
			return "[00ffff]" + newVal.ToString();
		else
			return newVal.ToString();
	}

	/// <summary>
	/// Previews extra experience with the card's currently selected equipment and no awakening.
	/// </summary>
	public void UpdateProperty(int exp)
	{
		if(card == null)
			Initialize();
		UpdateProperty(exp, card.Origin.SelectEquipment(), 
		               0
		               );
	}

	/// <summary>
	/// If ApplyChange was not called before Start, this draws the Context card, which also sets the
	/// card and data that the widgets below read.
	/// </summary>
	void Start()
	{
		GameSystem.Service.OnEquipmentReplace += OnEquipmentReplace;
		if(card == null)
			UpdateProperty(0);
		if(pic != null)
			pic.Load("CARD/CARD_" + data.s_FILENAME);
		if(icon != null)
		{
			icon.CardID = card.CardID;
			icon.ApplyChange();
		}
		if(type != null)
			type.text = ConstData.GetGroupText(data.n_GROUP);
	}

	void OnDestroy()
	{
		// Stops the endless tween loop before the labels it animates go away.
		opQueue.Clear();
		// Skipped when GameSystem is gone, for example during shutdown.
		if(GameSystem.IsAvailable)
			GameSystem.Service.OnEquipmentReplace -= OnEquipmentReplace;
	}

	void OnEquipmentReplace()
	{
		UpdateProperty(0);
	}

	void Initialize()
	{
		Initialize(Singleton<Context>.Instance.Card);
	}

	void Initialize(CardData card)
	{
		this.card = card;
		data = ConstData.Tables.Card[card.CardID];
	}

	void TweenProperty()
	{
		// An earlier loop may have stopped halfway through a swap, so all labels are reset to base
		// visible and plus hidden.
		if(!opQueue.IsEmpty)
		{
			opQueue.Clear();
			hp.alpha = rev.alpha = atk.alpha = 1f;
			hpPlus.alpha = revPlus.alpha = atkPlus.alpha = 0f;
		}
		List<Veltetor.IOperation> alphaUp = new List<Veltetor.IOperation>();
		if(hpPlus != null && Property.HPPlus > 0)
		{
			alphaUp.Add(new TweenAlphaOperation(hp.gameObject, 1f, 1f, 0f));
			alphaUp.Add(new TweenAlphaOperation(hpPlus.gameObject, 1f, 0f, 1f));
		}
		if(atkPlus != null && Property.AtkPlus > 0)
		{
			alphaUp.Add(new TweenAlphaOperation(atk.gameObject, 1f, 1f, 0f));
			alphaUp.Add(new TweenAlphaOperation(atkPlus.gameObject, 1f, 0f, 1f));
		}
		if(revPlus != null && Property.RevPlus > 0)
		{
			alphaUp.Add(new TweenAlphaOperation(rev.gameObject, 1f, 1f, 0f));
			alphaUp.Add(new TweenAlphaOperation(revPlus.gameObject, 1f, 0f, 1f));
		}
		// Without any positive bonus nothing is queued and the labels stay as they are.
		if(alphaUp.Count == 0)
			return;
		Veltetor.ParallelOperationChain showPlus = new Veltetor.ParallelOperationChain(alphaUp);
		
		List<Veltetor.IOperation> alphaDown = new List<Veltetor.IOperation>();
		if(hpPlus != null && Property.HPPlus > 0)
		{
			alphaDown.Add(new TweenAlphaOperation(hp.gameObject, 1f, 0f, 1f));
			alphaDown.Add(new TweenAlphaOperation(hpPlus.gameObject, 1f, 1f, 0f));
		}
		if(atkPlus != null && Property.AtkPlus > 0)
		{
			alphaDown.Add(new TweenAlphaOperation(atk.gameObject, 1f, 0f, 1f));
			alphaDown.Add(new TweenAlphaOperation(atkPlus.gameObject, 1f, 1f, 0f));
		}
		if(revPlus != null && Property.RevPlus > 0)
		{
			alphaDown.Add(new TweenAlphaOperation(rev.gameObject, 1f, 0f, 1f));
			alphaDown.Add(new TweenAlphaOperation(revPlus.gameObject, 1f, 1f, 0f));
		}
		Veltetor.ParallelOperationChain hidePlus = new Veltetor.ParallelOperationChain(alphaDown);
		
		List<Veltetor.IOperation> loop = new List<Veltetor.IOperation>();
		loop.Add(new DelayOperation(2f));
		loop.Add(showPlus);
		loop.Add(new DelayOperation(2f));
		loop.Add(hidePlus);
		// Wait, show the plus labels, wait, show the base labels again, repeated int.MaxValue
		// times.
		opQueue.Enqueue(new Veltetor.LoopOperation(new Veltetor.SequentialOperationChain(loop), int.MaxValue));
	}
}
