/*
 * Shows the rescue count on a button and opens the rescue info box on press. A coroutine refreshes
 * count/max each second until the rescue is missing or past its end, then hides the icon and
 * stops. The box offers a charge button only when the count is zero.
 */
using UnityEngine;
using System.Collections;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;

public class RescueInfo : MonoBehaviour
{
    public GameObject icon;
    public UILabel label;

    void Start()
    {
        StartCoroutine(RefreshRoutine());
    }

    IEnumerator RefreshRoutine()
    {
        while (true)
        {
            Rescue rescue = GameSystem.Service.QuestInfo.Rescue;
            if (rescue == null || rescue.EndTime < GameSystem.Service.CurrentTime)
            {
                icon.SetActive(false);
                break;
            }
            label.text = string.Format("{0}/{1}", rescue.Count, rescue.Max);
            yield return new WaitForSeconds(1);
        }
    }

    public void PopInfo()
    {
        Rescue rescue = GameSystem.Service.QuestInfo.Rescue;
        if (rescue == null)
        {
            return;
        }

        Message.Send(MessageID.PlaySound, SoundID.CLICK);

        // At zero count the box gets a green first button with a close callback; otherwise it has
        // a single button and no callback.
        if (rescue.Count == 0)
        {
            var box = MessageBox.Show("GameScene/Quest/RescueInfoMessageBox", string.Empty, SystemTextID.M0224, SystemTextID.M0138);
            box.callback = OnMessageBoxClose;
            box.colors = new ButtonColor[] { ButtonColor.Green, ButtonColor.None };
        }
        else
        {
            MessageBox.Show("GameScene/Quest/RescueInfoMessageBox", string.Empty, SystemTextID.M0138);
        }
    }

    void OnMessageBoxClose(int index)
    {
        if (index != 0)
            return;

        Rescue rescue = GameSystem.Service.QuestInfo.Rescue;
        // Re-reads the rescue and sends the charge request only if the count is still zero when
        // the first button is chosen.
        if(rescue.Count == 0)
        {
            Message.Send(MessageID.ChargeRescuePoint);
        }
    }
}
