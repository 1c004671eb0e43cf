/*
 * Heads the current Context card with its gallery number, name and stars, and offers lock and
 * favourite toggles for cards that have their own non-external serial. Lock changes stay local
 * while the view is open and are sent to the service once in OnDestroy, and only if the state
 * differs from the one seen at ApplyChange. A favourite change is sent to the service at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardTitle : MonoBehaviour {
	
	public bool showNo = true;
	public UILabel label;
	public Stars stars;
	public GameObject statusObj;
	public GameObject favoriteObj;
	public GameObject lckObj;

	CardData card;
	int cardId;
	/// <summary>
	/// Lock state at ApplyChange; OnDestroy compares against it so that toggling twice sends
	/// nothing.
	/// </summary>
	bool originIsLocked;

	void Start()
	{
		ApplyChange();
	}

	void OnDestroy()
	{
		if(card.IsLocked != originIsLocked)
		{
			List<Veltetor.Serial> locks = new List<Veltetor.Serial>();
			List<Veltetor.Serial> unlocks = new List<Veltetor.Serial>();
			// Exactly one list holds the card's serial, matching its final state.
			if(card.IsLocked)
				locks.Add(card.Origin.Serial);
			else
				unlocks.Add(card.Origin.Serial);
			GameSystem.Service.CardLock(locks, unlocks);
		}
	}

	public void ApplyChange()
	{
		card = Singleton<Context>.Instance.Card;
		cardId = card.CardID;
		originIsLocked = card.IsLocked;
		var cardData = ConstData.Tables.Card[cardId];
		var cardText = ConstData.Tables.CardText[cardId];
		if(showNo)
			label.text =
				ConstData.GetSystemText(SystemTextID.see_no, cardData.n_GALLERY.ToString("D3")) + " " + cardText.s_NAME;
		else
			label.text = cardText.s_NAME;
		if(card.Origin != null)
			stars.viewCount = card.Origin.Rare;
		else
			stars.viewCount = cardData.n_RARE;
		stars.ApplyChange();
		// Status icons apply only to owned cards with a real, non-external serial. Lock and
		// favourite icons start white and are greyed when off.
		if(card.Origin != null && !card.Origin.Serial.IsEmpty && !card.Origin.Serial.IsExternal)
		{
			statusObj.SetActive(true);
			if(!card.IsLocked)
			{
				var items = lckObj.GetComponentsInChildren<UISprite>();
				foreach(var item in items)
					item.color = Color.gray;
			}
			// Cards whose n_GIFT is 0 cannot be favourites, so the favourite icon is hidden.
			if(cardData.n_GIFT == 0)
				favoriteObj.SetActive(false);
			else if(Singleton<Context>.Instance.FavoriteCard.Value != card.Origin.Serial.Value)
			{
				var items = favoriteObj.GetComponentsInChildren<UISprite>();
				foreach(var item in items)
					item.color = Color.gray;
			}
		}
	}

	public void SetLock()
	{
		// Only the local flag and icons change here; the service is told in OnDestroy.
		card.IsLocked = !card.IsLocked;
		if(card.IsLocked)
		{
			Message.Send(MessageID.PlaySound, SoundID.CLICK);
			var items = lckObj.GetComponentsInChildren<UISprite>();
			foreach(var item in items)
				item.color = Color.white;
		}
		else
		{
			Message.Send(MessageID.PlaySound, SoundID.CANCEL); 
			var items = lckObj.GetComponentsInChildren<UISprite>();
			foreach(var item in items)
				item.color = Color.gray;
		}
	}

	public void SetFavorite()
	{
		// The explanation box appears on every tap, even when the card is already the favourite.
		MessageBox.Show(ConstData.GetSystemText(SystemTextID.gift_box_msg, ConstData.Tables.DailyFavoriteKizuna / 100)).title = 
			ConstData.GetSystemText(SystemTextID.gift_box_title);
		// Already the favourite: no service call and no change.
		if(Singleton<Context>.Instance.FavoriteCard.Value == card.Origin.Serial.Value)
			return;
		Singleton<Context>.Instance.FavoriteCard.Value = card.Origin.Serial.Value;
		GameSystem.Service.SetFavorite(card.Origin.Serial);
		var items = favoriteObj.GetComponentsInChildren<UISprite>();
		foreach(var item in items)
			item.color = Color.white;
	}
}
