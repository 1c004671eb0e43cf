/*
 * Shows a team's 1-based number and, when a members container is set, one label per member with
 * card name and level, or "-" for an empty slot. Child labels are reused by position and missing
 * ones added.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;

public class CardTeamItemRenderer : ItemRenderer<CardTeamData>
{
    public UILabel label;
    public GameObject members;

    protected override void ApplyChange(CardTeamData data)
    {
        label.text = (data.Index + 1).ToString();
        if (members == null)
        {
            return;
        }
        Team team = GameSystem.Service.TeamInfo[data.Index];
        for (int i = 0; i < team.Members.Count; i++)
        {
            UILabel memberLabel = i < members.transform.childCount ? members.transform.GetChild(i).GetComponent<UILabel>() : NGUITools.AddChild<UILabel>(members);
            memberLabel.name = "Member" + i;
            // A for-loop variable is shared by all closures, so this copy keeps each click bound
            // to its own member position.
            int index = i;
            UIEventListener.Get(memberLabel.gameObject).onClick = delegate { Message.Send(MessageID.SwitchTeamMember, index); };
            Card card = GameSystem.Service.CardInfo[team.Members[i]];
            memberLabel.text = card != null ? ConstData.GetCardName(card.ID) + " Lv" + card.Calc().LV : "-";
        }
    }
}
