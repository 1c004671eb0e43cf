/*
 * Shows the tutorial row chosen in Context.TutorialID. The title is the deepest non-zero grouping
 * level's text, taking event before sub before main, and the body is the function text.
 */
using UnityEngine;
using Veltetor.CSAGA;

public class TutorialMessageBox : MessageBox
{
	public UILabel title;
	public UILabel content;

    protected override void OnReady()
    {
		var setup = ConstData.Tables.Setup [Singleton<Context>.Instance.TutorialID];
		var text = ConstData.Tables.SetupText [Singleton<Context>.Instance.TutorialID];
		if (setup.n_EVENT != 0) {
			title.text = text.s_EVENT_TEXT;
		} else if (setup.n_SUB != 0) {
			title.text = text.s_SUB_TEXT;
		} else if (setup.n_MAIN != 0) {
			title.text = text.s_MAIN_TEXT;
		} else {
			title.text = string.Empty;
		}
		content.text = text.s_FUNCTION_TEXT;
	}
}
