/*
 * Confirm window for publishing the account. OnSubmit calls AccountPublish. The OnAccountPublish
 * reply marks success and opens a message with the public id and token, and closing that message
 * sends Back.
 */
using UnityEngine;

using Veltetor.CSAGA;
using Veltetor.CSAGA.Comm.Network;

public class PublishConfirmMessageBox : SubmitWindow
{
    private bool isSucc;

    protected override void OnReady()
    {
        GameSystem.Service.OnAccountPublish += OnAccountPublish;
    }

    void OnAccountPublish(string token)
    {
        isSucc = true;
        // Separators go in at 6 and then at 3, so "123456789" becomes "123456,789" and then
        // "123,456,789". Inserting the later position first keeps index 3 valid.
        MessageBoxContext mbc = MessageBox.Show(
            ConstData.GetSystemText(SystemTextID.info_Accoun_publish_success,
                GameSystem.Service.Profile.PublicID.Insert(6, ",").Insert(3, ","), token)
            );
        mbc.pivot = UIWidget.Pivot.Left;
        mbc.height = 500;
        mbc.width = 600;
        mbc.callback = index =>
        {
            Message.Send(MessageID.Back);
        };
    }

    protected override bool IsSucc
    {
        get { return isSucc; }
    }

    /// <summary>
    /// Button 0 goes to the base handler, and button 1 opens the URL from the current setup row's
    /// s_STRING. Any other index marks success before the base handler.
    /// </summary>
    protected override void OnClickButton(int index)
    {
        if (index == 0)
        {
            base.OnClickButton(index);
        }
        else if (index == 1)
        {
            Application.OpenURL(Singleton<Context>.Instance.SetupData.Origin.s_STRING);
        }
        else
        {
            isSucc = true;
            base.OnClickButton(index);
        }
    }

    protected override void OnDestroy()
    {
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnAccountPublish -= OnAccountPublish;
        }
        base.OnDestroy();
    }

    protected override bool OnSubmit()
    {
        GameSystem.Service.AccountPublish();
        return true;
    }
}
