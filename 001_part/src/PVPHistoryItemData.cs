/// <summary>
/// Wraps one server PVP history record so the history list can render it.
/// </summary>
public class PVPHistoryItemData
{
    public Veltetor.CSAGA.Data.PVPHistoryV2 Origin;
}
