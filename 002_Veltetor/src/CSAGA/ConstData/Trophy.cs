/*
 * Defines the trophy kinds as numbered enum values, and constant rows for a trophy and for its
 * name text, both derived from ConstDataObject.
 */
namespace Veltetor.CSAGA.ConstData
{
    public enum TrophyType
    {
        Progressive = 1,
        Daily = 2,
        DailyCounter = 3,
        Challenge = 4,
        PVP = 5,
    }

    public class Trophy : ConstDataObject
    {
        public TrophyIDSet n_IDSET;
        public TrophyType n_LEGACY_TYPE;
        public int[] n_EFFECT;
        public int n_BONUS_LINK;
    }

    public class TrophyText : ConstDataObject
    {
        public string s_NAME;
    }
}
