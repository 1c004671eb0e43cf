/*
 * Sets a label's text from an event: EventID looks the event up directly, InteractiveID calls it
 * through EventUtils, and EventText is the fallback when neither yields one.
 */
using UnityEngine;
using Veltetor.CSAGA;

public class InteractiveLabel : UIBase
{
    public int InteractiveID;
    public int EventID;
    public string EventText;

    public UILabel label;

    protected override void OnStart()
    {
        // Falls back to a UILabel on the same object when none was assigned.
        if (this.label == null)
        {
            this.label = this.GetComponent<UILabel>();
        }
    }

    protected override void OnChange()
    {
        Veltetor.CSAGA.ConstData.EventShow evt = null;
        if (EventID != 0)
        {
            evt = ConstData.Tables.EventShow[EventID];
        }
        else if (InteractiveID != 0)
        {
            evt = EventUtils.CallEvent(InteractiveID);
        }

        if (evt == null)
        {
            this.label.text = string.IsNullOrEmpty(EventText) ? string.Empty : EventText;
        }
        else
        {

            // The event text is formatted with the player's name as its argument.
            this.label.text = ConstData.Tables.Format(
                ConstData.GetEventText(evt.n_ID)
                , GameSystem.Service.PlayerInfo.Name
            );
        }
    }
}
