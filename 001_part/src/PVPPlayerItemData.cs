/// <summary>
/// Pairs an opponent record with a flag marking it as a revenge target.
/// </summary>
public class PVPPlayerItemData
{
    public Veltetor.CSAGA.Data.PVPPlayer Origin;

    /// <summary>
    /// リべンジならtrue
    /// </summary>
    public bool IsRevenge;
}
