/*
 * Declares TrophyIDSet as an int-based enum with no named members.
 */
namespace Veltetor.CSAGA
{
    public enum TrophyIDSet : int
    {
    }
}
