/*
 * Enumerates schedule kinds, whose numeric values have one gap.
 */
namespace Veltetor.CSAGA
{
	public enum EventScheduleType
    {
        None,
        Quest,
        Gacha,
        Rescue,
        /// <summary>
        /// No member has value 4, which leaves PVP at 6 and MainQuest at 7.
        /// </summary>
        Crusade = 5,
        PVP,
        MainQuest
    }
}
