/*
 * A tappable board cell holding an action type and level; Set updates both and the label text, and
 * a click hands the cell to its DashBoard's Use.
 */
using UnityEngine;

public class ActItem : MonoBehaviour
{
	public enum ACT_TYPE
	{
		Useless = 0,
		Attack = 1,
		Heal = 2,
		Skill = 4,
		PowerUp = 8,
		Poison = 16,
		Active = 32,
	}

	public ACT_TYPE Type;
	public int Level;
	public int Column;
	// seconds on the board, and seconds it stays locked
	public float Age;
	public float LockTime;
	public DashBoard board;
	public UILabel label;

	public void Set(ACT_TYPE type, int level)
	{
		Type = type;
		Level = level;
		label.text = type + " " + level;
	}

	void OnClick()
	{
		board.Use(this);
	}
}
