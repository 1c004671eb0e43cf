/*
 * A name entry dialog. It focuses the input on open and passes each edit through
 * UIUtils.RestrictPlayerName. On submit it rejects an empty name, and it only sends a rename
 * request when the name differs from the current one.
 */
using Veltetor.CSAGA;
using UnityEngine;

public class EditNameMessageBox : SubmitWindow
{
    public UIInput editName;

    protected override void OnReady()
    {
        editName.isSelected = true;
    }

    public void OnInputChange()
    {
        editName.value = UIUtils.RestrictPlayerName(editName.value);
    }

    protected override void OnCloseByClick()
    {
        Message.Send(MessageID.Back);
    }

    protected override bool OnSubmit()
    {
        if (string.IsNullOrEmpty(editName.value))
        {
            return false;
        }

        // An unchanged name returns true without a server call.
        if (editName.value != GameSystem.Service.PlayerInfo.Name)
        {
            GameSystem.Service.PlayerNameEdit(editName.value);
        }

        return true;
    }
}
