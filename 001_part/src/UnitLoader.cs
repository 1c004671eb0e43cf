/*
 * ApplyChange stores the picture path for CardID in path.
 */
using UnityEngine;

public class UnitLoader : MonoBehaviour
{
	public int CardID;
	public int Rare;
	public int LV;
	public string path;

	public void ApplyChange()
	{
		path = ConstData.GetCardPicPath(CardID);
	}
}
