/*
 * Kinds of things a drop, gift or reward can hand out, carried in serialized data as int values.
 */
namespace Veltetor.CSAGA
{
    public enum DropType : int
    {
        None = 0,
        Card = 1,
        Item = 2,
        Gem = 3,
        Coin = 4,
        Crystal = 5,
        /// <summary>
        /// HP takes FriendPoint's value, 8, so the two names are equal and a stored 8 reads back as
        /// the same drop type.
        /// </summary>
        HP = FriendPoint,
        TalkPoint = 7,
        FriendPoint = 8,
        QuestCount = 9,
        Tactics = 10,
        Quest = 11,
        ManualIcon = 12,
    }
}
