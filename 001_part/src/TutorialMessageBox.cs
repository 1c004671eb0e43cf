using UnityEngine;
using Veltetor.CSAGA;
using Cls = Veltetor.CSAGA.ConstData.Setup;
using Opt = Veltetor.CSAGA.ConstData.SetupText;

public class TutorialMessageBox : MessageBox
{
	public UILabel title;
	public UILabel content;

    protected override void OnReady()
    {
		var cls = ConstData.Tables.Setup [Singleton<Context>.Instance.TutorialID];
		var opt = ConstData.Tables.SetupText [Singleton<Context>.Instance.TutorialID];
		if (cls.n_EVENT != 0) {
			title.text = opt.s_EVENT_TEXT;
		} else if (cls.n_SUB != 0) {
			title.text = opt.s_SUB_TEXT;
		} else if (cls.n_MAIN != 0) {
			title.text = opt.s_MAIN_TEXT;
		} else {
			title.text = string.Empty;
		}
		content.text = opt.s_FUNCTION_TEXT;
	}
}
