/*
 * Settings menu row that hides SPACE nodes and shows others' Text. A click makes the node current
 * and sends Next to SetupPage.OnNext.
 */
using UnityEngine;
using Veltetor.CSAGA;

public class SetupItemRenderer : ItemRenderer<SetupData>
{
	public UILabel label;

	protected override void ApplyChange (SetupData data)
	{
		if (data.Action == SetupData.ACTION.SPACE) {
			gameObject.SetActive (false);
		} else {
			gameObject.SetActive (true);
			label.text = data.Text;
		}
	}

	void OnClick ()
	{
		Singleton<Context>.Instance.SetupData = data;
		Message.Send (MessageID.Next);
	}
}
