/*
 * Shows a tactic's name, level, description and icon in a message box. Show stores the tactic in
 * the context before opening the box, and OnReady reads it back from there. A missing text row
 * leaves the name and description empty.
 */
using UnityEngine;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA;

public class TacticInfo : MessageBox
{
	public TextureLoader icon;

	public static void Show(Tactics data)
	{
        Context.Instance.Tactics = data;

		MessageBox.Show("GameScene/Tactic/TacticInfo", string.Empty);
	}
	
	protected override void OnReady()
	{
		Tactics tactics = Context.Instance.Tactics;

		string name = string.Empty;
		string detail = string.Empty;
        TacticsText text = ConstData.Tables.TacticsText[tactics.n_ID];
        if (text != null)
        {
			name = text.s_NAME;
			detail = text.s_TEXT;
        }

		titleLabel.text = name + " " + ConstData.GetSystemText(SystemTextID.SID_LV) + tactics.n_LV.ToString();
		contentLabel.text = detail;
		icon.Load("ICON/" + tactics.s_ICON);
	}
}
