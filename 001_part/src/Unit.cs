/*
 * ApplyChange writes the card ID, rarity and level into the label.
 */
using UnityEngine;

public class Unit : MonoBehaviour
{
	public int CardID;
	public int Rare;
	public int LV;
	public bool IsExternal;
	public UILabel label;

	public void ApplyChange()
	{
		label.text = CardID + " R" + Rare + " Lv" + LV;
	}
}
