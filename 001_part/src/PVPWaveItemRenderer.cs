/*
 * Shows one wave's card and a 1-based "WAVE n" label, with the toggle on when this wave is the
 * selected wave in Context. A first click selects the wave; a click on the already selected wave
 * sends ChangePVPWaveCard, which PVPPage turns into the card list page. A long press selects the
 * wave and opens its card info after a 0.2-second delay.
 */
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;
using UnityEngine;

public class PVPWaveItemRenderer : ItemRenderer<PVPWaveItemData>
{
    public SimpleToggle toggle;
    public UILabel wave;
    public UnitLoader card;

    protected override void ApplyChange(PVPWaveItemData data)
    {
        card.CardID = data.Card.ID;
        card.Rare = data.Card.Rare;
        card.ApplyChange();
        wave.text = "WAVE" + (data.Wave + 1);
        toggle.value = (data == Context.Instance.PVPWave);
    }

    private void OnClick()
    {
        Message.Send(MessageID.PlaySound, SoundID.CLICK);
        if (Context.Instance.PVPWave != data)
        {
            SelectWave();
        }
        else
        {
            Message.Send(MessageID.ChangePVPWaveCard);
        }
    }

    private void OnLongPress()
    {
        Message.Send(MessageID.PlaySound, SoundID.CLICK);
        if (Context.Instance.PVPWave != this.data)
        {
            SelectWave();
        }
        // This local shadows the data field, so the field is reached through this.data.
        CardData data = new CardData()
        {
            Origin = this.data.Card,
            CardID = this.data.Card.ID
        };
        Coroutine.DelayInvoke(() =>
        {
            CardInfo.Show(data);
        }, 0.2F);
    }

    private void SelectWave()
    {
        Context.Instance.PVPWave = data;
        toggle.value = true;
        Message.Send(MessageID.SelectPVPWave);
    }
}
