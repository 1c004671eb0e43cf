/*
 * Renders one row of the player's defense history: the attacker's name and card, a win or lose
 * label with a coloured point change, the time elapsed, and the revenge status. Clicking a lost
 * row that has not been revenged asks the service for the revenge target. When that reply arrives,
 * the row stores the target in Context as a revenge PVPPlayerItemData and sends SelectPVPPlayer,
 * which PVPPage handles by building waves and opening battle preparation. The query handler is
 * attached per click and detached on reply or destroy.
 */
using UnityEngine;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.ConstData;

public class PVPHistoryItemRenderer : ItemRenderer<PVPHistoryItemData>
{
    public UILabel playerName;
    public UnitLoader unit;
    public UILabel result;
    public UILabel timestamp;
    public UILabel revenge;

    protected override void ApplyChange(PVPHistoryItemData data)
    {
        playerName.text = data.Origin.AttackName;
        unit.CardID = data.Origin.AttackCard;
        unit.ApplyChange();
        string resultText = string.Empty;
        if (data.Origin.IsDefenseWin)
        {
            // The "[-]" prefix resets NGUI colour, so a defense win shows in the default colour
            // and a loss shows in grey.
            resultText = string.Format("[-]{0}", ConstData.GetSystemText(SystemTextID.WIN));
        }
        else
        {
            resultText = string.Format("[BBBBBB]{0}", ConstData.GetSystemText(SystemTextID.LOSE));
        }
        // A zero point change adds no suffix at all.
        if (data.Origin.Point != 0)
        {
            if (data.Origin.IsDefenseWin)
            {
                // Only argument {1} is used, so the point is appended after the colour tag; a win
                // shows a plus sign, e.g. 12 becomes "+12", while a loss shows the value with
                // whatever sign it already carries.
                resultText += string.Format("[00ff00]+{1}", resultText, data.Origin.Point);
            }
            else
            {
                resultText += string.Format("[ff0000]{1}", resultText, data.Origin.Point);
            }
        }
        result.text = resultText;
        timestamp.text = UIUtils.FormatTimeDiff(GameSystem.Service.CurrentTime, data.Origin.Timestamp, false);
        // A defense the player won has no revenge status, so the label is cleared.
        if (data.Origin.IsDefenseWin)
        {
            revenge.text = string.Empty;
        }
        else
        {
            if (data.Origin.IsRevenged)
            {
                revenge.text = "[AAAAAA]" + ConstData.GetSystemText(SystemTextID.PVP_REVENGED);
            }
            else
            {
                revenge.text = "[FF7700]" + ConstData.GetSystemText(SystemTextID.PVP_CAN_REVENGE);
            }
        }
    }

    private void OnClick()
    {
        // Wins and rows already revenged ignore clicks.
        if (data.Origin.IsDefenseWin || data.Origin.IsRevenged)
        {
            return;
        }
        // Removing before adding keeps exactly one subscription when the row is clicked repeatedly
        // before a reply.
        GameSystem.Service.OnPVPQuery -= OnPVPQuery;
        GameSystem.Service.OnPVPQuery += OnPVPQuery;
        GameSystem.Service.PVPQuery(data.Origin.Ticket);
    }

    private void OnPVPQuery()
    {
        // Detach first so later PVPQuery replies started elsewhere do not re-run this row's
        // revenge selection.
        GameSystem.Service.OnPVPQuery -= OnPVPQuery;
        Context.Instance.PVPPlayer = new PVPPlayerItemData()
        {
            Origin = GameSystem.Service.PVPInfo.RevengeTarget,
            IsRevenge = true
        };
        Message.Send(MessageID.SelectPVPPlayer);
    }

    void OnDestroy()
    {
        // The service may already be gone during teardown, so unsubscribe only while it is
        // available.
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnPVPQuery -= OnPVPQuery;
        }
    }
}
