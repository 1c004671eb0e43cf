/*
 * Shows the sprite and the system text found at position Index in the parallel sprites and texts
 * arrays, so Index must be valid for both arrays.
 */
using UnityEngine;

using Veltetor.CSAGA;
using Veltetor.CSAGA.GameSource;

public class ComplexIcon : UIBase
{
	public string[] sprites;
	public SystemTextID[] texts;

	public UISprite sprite;
	public UILabel text;

	public int Index;

	protected override void OnChange()
	{
		text.text = ConstData.GetSystemText(texts[Index]);
		sprite.spriteName = sprites[Index];
	}
}
